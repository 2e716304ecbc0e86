/*
 * Runs a scripted sequence of game actions in order. Public methods such as FadeScreenIn,
 * InsertText or RotateObject only append a ProcessElement holding a numeric id and parameters.
 * Update takes the head of the list, dispatches on its id and removes it, at most one element per
 * frame. Timed actions run as coroutines. When an element asks to wait, Update sets blocking and
 * the coroutine clears it when it finishes, so the elements behind it stay queued until then. A
 * key-wait element halts the queue until Jump is pressed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ProcessQueueManager : MonoBehaviour {

	public TextBoxController mainTextBox;


	/// <summary>
	/// Only index 0 is ever read, and Update removes it after dispatch, so elements run strictly in
	/// the order they were added.
	/// </summary>
	List<ProcessElement> proccesses = new List<ProcessElement>();
	bool waitKey;
	/// <summary>
	/// While true, Update takes no new element; only the coroutine of the waiting element sets it
	/// back to false.
	/// </summary>
	bool blocking = false;

	// Use this for initialization
	public void Start () {
		waitKey = false;
	}

	/// <summary>
	/// Raises the fade panel's alpha from 0 to 1 over time seconds. done is clamped so the last
	/// frame sets full opacity; with time 2 and t 1, for example, the alpha is 0.5.
	/// </summary>
	IEnumerator process_FadeScreenOut(float time, bool waitUntilDone = true)
	{
		GameSystem.Instance.FadePanel.gameObject.SetActive (true);
		float t = 0.0f;
		while (true) {
			float done = t / time;
			if (done > 1.0f)
				done = 1.0f;
			GameSystem.Instance.FadePanel.canvasRenderer.SetAlpha (done);
			if (done >= 1.0f)
				break;
			
			yield return 0;
			t += Time.deltaTime;
		}
		// Only a waiting element set blocking, so only it may clear it; a non-waiting coroutine
		// must leave the flag alone because a later waiting element may own it by then.
		if (waitUntilDone)
			blocking = false;
	}

	/// <summary>
	/// Mirrors the fade out, taking alpha from 1 to 0. The panel is activated first so the fade
	/// shows even if the panel was hidden.
	/// </summary>
	IEnumerator process_FadeScreenIn(float time, bool waitUntilDone = true)
	{
		GameSystem.Instance.FadePanel.gameObject.SetActive (true);
		float t = 0.0f;
		while (true) {
			float done = t / time;
			if (done > 1.0f)
				done = 1.0f;
			GameSystem.Instance.FadePanel.canvasRenderer.SetAlpha (1.0f-done);
			if (done >= 1.0f)
				break;

			yield return 0;
			t += Time.deltaTime;
		}
		if (waitUntilDone)
			blocking = false;
	}

	/// <summary>
	/// Only lets time seconds pass, so it pauses the queue only when waitUntilDone is true.
	/// </summary>
	IEnumerator process_Wait(float time, bool waitUntilDone = true)
	{
		float t = 0.0f;
		while (true) {
			float done = t / time;
			if (done > 1.0f)
				done = 1.0f;
			if (done >= 1.0f)
				break;

			yield return 0;
			t += Time.deltaTime;
		}
		if (waitUntilDone)
			blocking = false;
	}

	/// <summary>
	/// Opens the box if it is closed and starts typing, then yields until the controller stops
	/// being active, which ProcessEnterInput causes on a press after the text is complete.
	/// </summary>
	IEnumerator process_showTextBox(string speaker, string message, bool closeOnEnd, TextBoxController controller, bool waitUntilDone = true)
	{
		if (controller.IsOpen () == false)
			controller.OpenBox ();
		controller.ChangeText (message);

		while (controller.IsActive () == true) {
			yield return 0;
		}

		if(closeOnEnd)
			controller.CloseBox ();
		if (waitUntilDone)
			blocking = false;
	}

	/// <summary>
	/// speedType 1 applies smoothstep 3v²−2v³ and 2 a cubic ease-in v³; any other value is linear.
	/// At half time val is 0.5 for types 0 and 1 and 0.125 for type 2. The start is captured once,
	/// so the lerp runs between fixed endpoints.
	/// </summary>
	IEnumerator process_moveObject(GameObject obj, Vector3 posTo, float time, int speedType, bool waitUntilDone = true)
	{
		Vector3 start = obj.transform.localPosition;
		float t = 0.0f;
		while (true) {
			float done = t / time;
			if (done > 1.0f)
				done = 1.0f;

			float val = done;

			if (speedType == 1) {
				val = val * val * (3 - 2 * val);
			}

			if (speedType == 2) {
				val = val * val * val;
			} 

			obj.transform.localPosition = Vector3.Lerp (start, posTo, val);
			if (done >= 1.0f)
				break;

			yield return 0;
			t += Time.deltaTime;
		}
		if (waitUntilDone)
			blocking = false;
	}

	IEnumerator process_rotateObject(GameObject obj, Quaternion quatTo, float time, int speedType, bool waitUntilDone = true)
	{
		Quaternion start = obj.transform.localRotation;
		float t = 0.0f;
		while (true) {
			float done = t / time;
			if (done > 1.0f)
				done = 1.0f;

			float val = done;

			if (speedType == 1) {
				val = val * val * (3 - 2 * val);
			}

			if (speedType == 2) {
				val = val * val * val;
			} 

			obj.transform.localRotation = Quaternion.Lerp (start, quatTo, val);
			if (done >= 1.0f)
				break;

			yield return 0;
			t += Time.deltaTime;
		}
		if (waitUntilDone)
			blocking = false;
	}

	public void FadeScreenOut(float time, bool waitUntilDone = true)
	{
		ProcessElement element = new ProcessElement ();
		element.id = 1;
		element.WaitUntilDone = waitUntilDone;
		element.float_param1 = time;

		proccesses.Add (element);
	}

	public void FadeScreenIn(float time, bool waitUntilDone = true)
	{
		ProcessElement element = new ProcessElement ();
		element.id = 2;
		element.WaitUntilDone = waitUntilDone;
		element.float_param1 = time;

		proccesses.Add (element);
	}

	public void Wait(float time, bool waitUntilDone = true)
	{
		ProcessElement element = new ProcessElement ();
		element.id = 3;
		element.WaitUntilDone = waitUntilDone;
		element.float_param1 = time;

		proccesses.Add (element);
	}

	/// <summary>
	/// The close flag is set if either closeOnEnd or newPage is true, so both end with the box
	/// closed.
	/// </summary>
	public void InsertText(string speaker, string message, int textboxId = 0, bool closeOnEnd = false, bool waitUntilDone = true, bool newPage = false)
	{
		ProcessElement element = new ProcessElement ();
		element.id = 4;
		element.WaitUntilDone = waitUntilDone;
		element.string_param1 = speaker;
		element.string_param2 = message;
		element.int_param1 = textboxId;
		element.bool_param1 = closeOnEnd || newPage;

		proccesses.Add (element);
	}

	/// <summary>
	/// Unlike fade, wait and text, moving and rotating default to not waiting, so the queue carries
	/// on while the object moves.
	/// </summary>
	public void MoveObject(GameObject obj, Vector3 posTo, float time, int speedType, bool waitUntilDone = false)
	{
		ProcessElement element = new ProcessElement ();
		element.id = 5;
		element.WaitUntilDone = waitUntilDone;
		element.object_param1 = obj;
		element.vector3_param1 = posTo;
		element.float_param1 = time;
		element.int_param1 = speedType;

		proccesses.Add (element);
	}

	/// <summary>
	/// Update reads the id as follows: 0 fades the music out, 1 is main, 2 woods, 3 castle and 4
	/// intro; any other value does nothing.
	/// </summary>
	public void ChangeBackgroundMusic(int id)
	{
		ProcessElement element = new ProcessElement ();
		element.id = 6;
		element.int_param1 = id;

		proccesses.Add (element);
	}

	public void resetGame()
	{
		ProcessElement element = new ProcessElement ();
		element.id = 7;

		proccesses.Add (element);
	}

	public void setCameraTarget(GameObject newTarget)
	{
		ProcessElement element = new ProcessElement ();
		element.id = 8;
		element.object_param1 = newTarget;

		proccesses.Add (element);
	}

	public void RotateObject(GameObject obj, Quaternion quat, float time, int speedType, bool waitUntilDone = false)
	{
		ProcessElement element = new ProcessElement ();
		element.id = 9;
		element.WaitUntilDone = waitUntilDone;
		element.object_param1 = obj;
		element.quat_param1 = quat;
		element.float_param1 = time;
		element.int_param1 = speedType;

		proccesses.Add (element);
	}

	/// <summary>
	/// rot holds Euler angles in degrees, which Update converts with Quaternion.Euler when it
	/// instantiates a copy of obj.
	/// </summary>
	public void SpawnObject(GameObject obj, Vector3 position, Vector3 rot)
	{
		ProcessElement element = new ProcessElement ();
		element.id = 10;
		element.WaitUntilDone = false;
		element.object_param1 = obj;
		element.vector3_param1 = position;
		element.vector3_param2 = rot;

		proccesses.Add (element);
	}

	public void ChangeGameState(bool CharacterInput)
	{
		ProcessElement element = new ProcessElement ();
		element.id = 11;
		element.WaitUntilDone = false;
		element.bool_param1 = CharacterInput;

		proccesses.Add (element);
	}

	public void InsertDecision(string quest1, GameObject call1, string quest2, GameObject call2, bool waitUntilDone = true)
	{
		ProcessElement element = new ProcessElement ();
		element.id = 12;
		element.WaitUntilDone = waitUntilDone;
		element.string_param1 = quest1;
		element.string_param2 = quest2;
		element.object_param1 = call1;
		element.object_param2 = call2;

		proccesses.Add (element);
	}

    public void ActivateObject(GameObject obj, bool active) {
        ProcessElement element = new ProcessElement();
        element.id = 13;
        element.WaitUntilDone = false;
        element.object_param1 = obj;
        element.bool_param1 = active;

        proccesses.Add(element);
    }

	public void WaitForKey () {
		ProcessElement element = new ProcessElement ();
		element.id = 14;

		proccesses.Add (element);
	}

	public void startGame()
	{
		ProcessElement element = new ProcessElement ();
		element.id = 15;

		proccesses.Add (element);
	}

	/// <summary>
	/// A press while text is still typing shows it in full. A press after typing has ended clears
	/// active, which lets process_showTextBox finish and, if it was waiting, unblock the queue.
	/// </summary>
	public void ProcessEnterInput () 
	{
		if(mainTextBox.IsDone () == false)
		{
			mainTextBox.FinishNow ();
		}
		else if(mainTextBox.IsActive() == true)
		{
			mainTextBox.SetActive(false);
		}
	}
	
	// Update is called once per frame
	public void Update () 
	{
		// On the frame Jump is pressed the flag is cleared and execution falls through, so the
		// next element can start in that same frame.
		if (waitKey == true) {
			if (Input.GetButtonDown ("Jump")) {
				waitKey = false;
			} else
				return;
		}
		if (blocking == false) {
			if (proccesses.Count > 0) {
				// blocking is set before StartCoroutine because the coroutine runs to its first
				// yield inside that call. If the coroutine finished there and cleared blocking,
				// setting the flag afterwards would leave the queue stuck.
				if (proccesses [0].WaitUntilDone == true) {
					blocking = true;
				}
				if (proccesses[0].id == 1) { //FadeScreenOut
					StartCoroutine (process_FadeScreenOut (proccesses [0].float_param1, proccesses[0].WaitUntilDone));
				}

				if (proccesses[0].id == 2) { //FadeScreenIn
					StartCoroutine (process_FadeScreenIn (proccesses [0].float_param1, proccesses[0].WaitUntilDone));
				}

				if (proccesses[0].id == 3) { //Wait
					StartCoroutine (process_Wait (proccesses [0].float_param1, proccesses[0].WaitUntilDone));
				}

				if (proccesses[0].id == 4) { //Text
					StartCoroutine (process_showTextBox (proccesses [0].string_param1, proccesses [0].string_param2, proccesses [0].bool_param1, mainTextBox, proccesses[0].WaitUntilDone));
				}

				if (proccesses[0].id == 5) { // move
					StartCoroutine (process_moveObject (proccesses [0].object_param1, proccesses [0].vector3_param1, proccesses [0].float_param1, proccesses [0].int_param1,  proccesses[0].WaitUntilDone));
				}

				if (proccesses[0].id == 6) { //Change BG music
					if(proccesses[0].int_param1 == 1)
					{
						GameSystem.Instance.soundSystem.PlayMainTheme();
					}
					else if(proccesses[0].int_param1 == 2)
					{
						GameSystem.Instance.soundSystem.PlayWoodsTheme();
					}
					else if(proccesses[0].int_param1 == 0)
					{
						GameSystem.Instance.soundSystem.FadeOtherOut ();
					}
					else if(proccesses[0].int_param1 == 3)
					{
						GameSystem.Instance.soundSystem.PlayCastleTheme();
					}
					else if(proccesses[0].int_param1 == 4)
					{
						GameSystem.Instance.soundSystem.PlayIntroTheme();
					}
				}

				if (proccesses[0].id == 7) { //resetGame
					// Respawns enemies at every tagged spawner, reactivates the player, adds 2 to
					// the life bar, places the player at the death position and resets the camera.
					GameObject[] spawners = GameObject.FindGameObjectsWithTag("EnemySpawner");
					for(int i = 0; i < spawners.Length; i++)
					{
						spawners[i].GetComponent<EnemySpawner>().respawn();
					}
					GameSystem.Instance.player.SetActive(true);
					GameSystem.Instance.lifeBar.Increase(2);
					GameSystem.Instance.player.transform.position = GameSystem.Instance.deathPosition.position;
					GameSystem.Instance.ResetCamera();
				}

				// A null object returns the camera to the player's transform.
				if (proccesses[0].id == 8) {
					if (proccesses[0].object_param1 == null) {
						GameSystem.Instance.cameraTarget = GameSystem.Instance.player.transform;
					} else
						GameSystem.Instance.cameraTarget = proccesses [0].object_param1.transform;
				}

				if (proccesses[0].id == 9) { //Rotate
					StartCoroutine (process_rotateObject (proccesses [0].object_param1, proccesses [0].quat_param1, proccesses [0].float_param1, proccesses [0].int_param1,  proccesses[0].WaitUntilDone));
				}

				if (proccesses[0].id == 10) { //instantiate
					Instantiate(proccesses[0].object_param1, proccesses[0].vector3_param1, Quaternion.Euler(proccesses[0].vector3_param2));
				}

				if (proccesses[0].id == 11) { //change gamemode
					GameSystem.Instance.characterInput = proccesses[0].bool_param1;
				}

				if (proccesses[0].id == 13) { //activate
					proccesses[0].object_param1.SetActive (proccesses [0].bool_param1);
				}

				if (proccesses [0].id == 14) { //waitforkey
					waitKey = true;
				}

				if (proccesses [0].id == 15) { //Start Game
					GameSystem.Instance.groupUI.gameObject.SetActive (true);
					GameSystem.Instance.lifeBar.gameObject.SetActive (true);
					GameSystem.Instance.gameActive = true;
					GameSystem.Instance.setFreeCamera (false);
				}
				proccesses.RemoveAt (0);
			}
		}
	}
}
