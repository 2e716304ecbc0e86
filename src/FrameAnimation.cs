/*
 * Named, ordered list of frame names. CuboldBase turns each name into a mesh and texture through a
 * FrameSheet.
 */
using System.Collections.Generic;

public class FrameAnimation
{
	private string name;
	private List<string> frames = new List<string>();

	public FrameAnimation (string n)
	{
		name = n;
	}

	public string getName() {
		return name;
	}

	public void addFrame(string n) {
		frames.Add (n);
	}

	public int getFrameCount() {
		return frames.Count;
	}

	/// <summary>
	/// An index outside 0 to getFrameCount()-1 throws, as the List indexer does.
	/// </summary>
	public string getFrame(int id) {
		return frames[id];
	}
}
