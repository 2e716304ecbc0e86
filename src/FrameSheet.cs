/*
 * Holds a character's named frames, each a mesh with its texture, and its named animations. The
 * lookup methods return null for unknown names, and CuboldBase checks for that.
 */
using System.Collections.Generic;
using UnityEngine;


public class FrameSheet
{	
	private Dictionary<string, MeshFrame> frameDictionary = new Dictionary<string, MeshFrame>();
	private Dictionary<string, FrameAnimation> animationDictionary = new Dictionary<string, FrameAnimation>();
	

	public FrameSheet ()
	{

	}

	public FrameAnimation createAnimation(string name) {
		FrameAnimation anim = new FrameAnimation(name);
		// A name already in use is replaced. The new animation is returned so the caller can add
		// its frames.
		animationDictionary[name] = anim;
		return anim;
	}

	public int GetFrameCount() {
		return frameDictionary.Count;
	}

	public FrameAnimation getAnimation(string name) {
		if(animationDictionary.ContainsKey(name)) {
			return animationDictionary[name];
		}
		return null;
	}

	public MeshFrame AddFrame(string name, Mesh m, Texture2D t) {
		// Adding a frame under an existing name replaces the earlier one.
		frameDictionary[name] = new MeshFrame(m,t);
		return frameDictionary[name];
	}

	public MeshFrame GetFrame(string name) {
		if(frameDictionary.ContainsKey(name)) {
			return frameDictionary[name];
		}
		return null;
	}

}
