/*
 * Interaction point that ends the game. While the player stands in its trigger it is listed in the
 * shared prompt UI, and pressing Fire3 hands two closing text lines and a 3000 fade-out to the
 * process queue manager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EndDialog : MonoBehaviour
{
    private bool active;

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
        // active is cleared and the prompt removed before anything is queued, so the dialog runs
        // once per visit. The player has to leave and re-enter the trigger to start it again.
        if(this.active && Input.GetButtonDown("Fire3"))
        {
            //detach usable from the world
            GameSystem.Instance.collectItemUI.RemoveRangeObject(this.gameObject);
            //forget about us if we are close
            this.active = false;
            //dialog fun!
            GameSystem.Instance.processQueueManager.ChangeGameState(false);
            GameSystem.Instance.processQueueManager.InsertText(String.Empty, "Flusenbart: Mein Kind, den Göttern sei Dank bist du nicht in seine Hände gefallen!", 0, false, true);
            GameSystem.Instance.processQueueManager.InsertText(String.Empty, "[Ende!]", 0, true, true);
            GameSystem.Instance.processQueueManager.FadeScreenOut(3000, true);
        }
    }
}
