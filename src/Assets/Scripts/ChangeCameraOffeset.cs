/*
 * Trigger volume that turns the camera when the player walks in and, optionally, turns it back
 * when they walk out, by calling into the GameSystem component found on the object tagged
 * "GameSystem" at Start.
 */
using UnityEngine;

public class ChangeCameraOffeset : MonoBehaviour
{
    public Vector3 NewRotation;
    private bool IsIn;
    public float MoveTime = 1.0f;
    public bool ResetAfterLeaving = true;
    private GameSystem gs;

    // Start is called before the first frame update
    void Start()
    {
        this.IsIn = false;
        this.gs = GameObject.FindGameObjectWithTag("GameSystem").GetComponent<GameSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    
    void OnTriggerEnter(Collider other)
    {
        if(!this.IsIn)
        if(other.gameObject.CompareTag("Player"))
        {
            // IsIn is set only when a reset is wanted. With ResetAfterLeaving off, every entry
            // issues the rotation again and leaving does nothing.
            if(this.ResetAfterLeaving) this.IsIn = true;
            this.gs.RotateCameraTo(this.NewRotation, this.MoveTime);
        }
    }

    void OnTriggerExit(Collider other) 
    {
        if(this.IsIn && this.ResetAfterLeaving)
        if(other.gameObject.CompareTag("Player"))
        {
            this.IsIn = false;
            Debug.Log(this.name);
            this.gs.ResetCamera();
        }
    }
}
