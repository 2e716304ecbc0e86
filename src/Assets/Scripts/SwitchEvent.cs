/*
 * While the player stands in this trigger, pressing Fire3 queues a bridge cutscene. Input is
 * turned off and the camera moves to the bridge, the bridge rotates down while a part is spawned,
 * then the camera returns and input resumes.
 */
using UnityEngine;

public class SwitchEvent : MonoBehaviour {
	bool active;
	public GameObject bridge;
	public GameObject part;

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.CompareTag("Player"))
		{
			GameSystem.Instance.collectItemUI.AddRangeObject(this.gameObject);
			active = true;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.CompareTag("Player"))
		{
			GameSystem.Instance.collectItemUI.RemoveRangeObject(this.gameObject);
			active = false;
		}
	}

	void Start () {
		active = false;
	}

	void Update () {
		if (active) {
			if (Input.GetButtonDown ("Fire3")) {
				GameSystem.Instance.collectItemUI.RemoveRangeObject(this.gameObject);
				active = false;

				GameSystem.Instance.processQueueManager.ChangeGameState(false);
				GameSystem.Instance.processQueueManager.setCameraTarget(bridge);
				GameSystem.Instance.processQueueManager.Wait(1.5f, true);

				GameSystem.Instance.processQueueManager.RotateObject(bridge, Quaternion.Euler(-90, 0,0) , 1, 2, true);
				GameSystem.Instance.processQueueManager.SpawnObject(part, new Vector3(1.21f, 0, -14.87f), new Vector3(0,0,0));

				GameSystem.Instance.processQueueManager.Wait(1.5f, true);
				GameSystem.Instance.processQueueManager.setCameraTarget(null);

				GameSystem.Instance.processQueueManager.ChangeGameState(true);
				// Removes only this component, so the switch cannot fire twice; the queued steps
				// still run because they live in the queue manager.
				Destroy (this);
			}
		}
	}
}
