using UnityEngine;

public class HeadlessNickSequence : MonoBehaviour
{
    bool isOn;

    public GameObject gilHead;

    void Start()
    {
       isOn = false;
    }

    void OnTriggerEnter(Collider other)
    {
        // isOn makes this fire only once per instance, and only for objects tagged "Player".
        if (isOn == false && other.gameObject.CompareTag("Player"))
        {
            isOn = true;
            // Stops the game, looks at the head, shows the line, and then hands the camera and
            // game state back.
            GameSystem.Instance.processQueueManager.ChangeGameState(false);
            GameSystem.Instance.processQueueManager.setCameraTarget(gilHead);
            GameSystem.Instance.processQueueManager.Wait(1.5f);
            GameSystem.Instance.processQueueManager.InsertText("Knight", "Oh, good day sire! As you can see, I'm imprisoned without guilt! Help me, please!", newPage:true);
            GameSystem.Instance.processQueueManager.Wait(1.5f);
            GameSystem.Instance.processQueueManager.setCameraTarget(null);
            GameSystem.Instance.processQueueManager.ChangeGameState(true);
        }
    }

    void Update()
    {

    }
}
