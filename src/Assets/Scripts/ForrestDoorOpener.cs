/*
 * Door interaction. While the player stands in the trigger it is listed in the shared prompt UI,
 * and Fire3 swings leftDoor and rightDoor open through the process queue manager. A church door
 * opens only when the player's princess value is at least 100 and shows queued text whether it
 * opens or not; other doors open without text.
 */
using UnityEngine;

public class ForrestDoorOpener : MonoBehaviour
{
    private bool active;
    public GameObject leftDoor;
    public GameObject rightDoor;
    public bool isChurch;

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Player"))
        {
            GameSystem.Instance.collectItemUI.AddRangeObject(this.gameObject);
            this.active = true;
        }
    }

    private void OnTriggerExit(Collider other) 
    {
        if(other.gameObject.CompareTag("Player"))
        {
            GameSystem.Instance.collectItemUI.RemoveRangeObject(this.gameObject);
            this.active = false;
        }
    }

    private void Start()
    {
        this.active = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(this.active && Input.GetButtonDown("Fire3"))
        {
            //detach usable from the world
            GameSystem.Instance.collectItemUI.RemoveRangeObject(this.gameObject);
            //forget about us if we are close
            this.active = false;
            // The prompt entry is removed before either outcome, so even a refused church door
            // clears the prompt until the player re-enters the trigger.
            if(this.isChurch)
            {
                if(GameSystem.Instance.player.GetComponent<PlayerController>().getPrincessValue() >= 100)
                {
                    GameSystem.Instance.processQueueManager.ChangeGameState(false);
                    GameSystem.Instance.processQueueManager.InsertText(string.Empty, "Die Tür zur Kirche öffnet sich knarzend, als hätte deine perfide Tarnung sie wirksam getäuscht", 0, false, true);
                    GameSystem.Instance.processQueueManager.InsertText(string.Empty, "Herzlichen Glückwunsch!", 0, true, true);

                    // The doors turn to 70 degrees of yaw, positive for the right door and
                    // negative for the left.
                    GameSystem.Instance.processQueueManager.RotateObject(this.rightDoor, Quaternion.Euler(0f, 70f, 0f), 1f, 2);
                    GameSystem.Instance.processQueueManager.RotateObject(this.leftDoor, Quaternion.Euler(0f, -70f, 0f), 1f, 2);

                    // Destroy(this) removes only this component and leaves the doors and the
                    // trigger in place. With the component gone, entering the trigger no longer
                    // registers a prompt, so the door opens only once.
                    Destroy(this);
                    GameSystem.Instance.processQueueManager.ChangeGameState(true);
                }
                else
                {
                    GameSystem.Instance.processQueueManager.ChangeGameState(false);
                    GameSystem.Instance.processQueueManager.InsertText(string.Empty, "Die Tür zur Kirche rührt sich nicht.", 0, false, true);
                    GameSystem.Instance.processQueueManager.InsertText(string.Empty, "Vermutlich öffnet sie sich nur für die überlebenden Bauern, Adeligen, und die, die danach aussehen.", 0, true, true);
                    // The component survives a refusal, so the player can try again after raising
                    // the value.
                    GameSystem.Instance.processQueueManager.ChangeGameState(true);
                }
            }
            else
            {
                GameSystem.Instance.processQueueManager.RotateObject(this.rightDoor, Quaternion.Euler(0f, 70f, 0f), 1f, 2);
                GameSystem.Instance.processQueueManager.RotateObject(this.leftDoor, Quaternion.Euler(0f, -70f, 0f), 1f, 2);

                Destroy(this);
            }
        }
    }
}
