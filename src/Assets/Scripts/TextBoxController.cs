/*
 * Shows a message letter by letter and animates the box open and closed by scaling its height.
 * done means the whole text is shown. active stays true after that until SetActive(false) is
 * called, which is the signal the queue manager waits for.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TextBoxController : MonoBehaviour {
	public float LetterTime = 0.05f;
	public Text fill;
	public Text outline;

	public int id;


	int displayedChars;
	float counter;
	bool active;
	bool open;
	bool done = true;
	string message = string.Empty;

	public bool IsDone()
	{
		return done;
	}

	public bool IsActive()
	{
		return active;
	}

	public bool IsOpen()
	{
		return open;
	}

	IEnumerator process_open(float time)
	{
		float t = 0.0f;
		while (true) {
			float done = t / time;
			if (done > 1.0f)
				done = 1.0f;
			// Cubic ease-in: at half the time the height is 0.125.
			this.transform.localScale = new Vector3 (1.0f,done*done*done, 1.0f);
			if (done >= 1.0f)
				break;
			
			yield return 0;
			t += Time.deltaTime;
		}
	}

	IEnumerator process_close(float time)
	{
		float t = 0.0f;
		while (true) {
			float done = t / time;
			if (done > 1.0f)
				done = 1.0f;

			// Eases out instead: at half the time done becomes 0.875, so the height is already
			// down to 0.125.
			done  = 1.0f - done;
			done = done * done * done;
			done = 1.0f - done;

			this.transform.localScale = new Vector3 (1.0f, 1.0f-done, 1.0f);
			if (done >= 1.0f)
				break;

			yield return 0;
			t += Time.deltaTime;
		}
	}

	public void OpenBox() {
		this.StartCoroutine(process_open(0.1f));
		open = true;
	}

	public void CloseBox() {
		this.StartCoroutine(process_close(0.1f));
		open = false;
	}

	public void SetActive(bool b)
	{
		active = b;
	}

	public void ChangeText(string newText)
	{
		message = newText;
		done = false;
		active = true;
		displayedChars = 0;
		counter = 0.0f;
	}

	void SetText(string text)
	{
		fill.text = text;
		outline.text = text;
	}

	void Start () {
	}
	
	public void FinishNow()
	{
		done = true;
		SetText (message);
	}

	void Update () {
		if (!done) {
			counter += Time.deltaTime;
			if(counter > LetterTime)
			{
				// The counter is reset rather than reduced, so at most one letter appears per
				// frame; with LetterTime 0.05 that is just under 20 letters a second.
				counter = 0.0f;
				displayedChars++;
				Debug.Log (displayedChars);
				if(displayedChars >= message.Length)
				{
					done = true;
					SetText(message);
				}
				else
				{
					SetText(message.Substring(0, displayedChars));
				}
			}
		}
	}
}
