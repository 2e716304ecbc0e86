/*
 * Enemy that wanders around its spawn point and spawns fire_object at close range. While idle it
 * picks a new random NavMesh destination near startingPoint every NextRandomPointTime seconds, and
 * it switches to ATTACK whenever the player is within 5 units. An attack spawns fire_object once
 * and returns to idle after 2 seconds. Movement follows the agent's desired velocity except during
 * attacks.
 */
using UnityEngine;

public class GargoyleController : MonoBehaviour
{
    private CuboldController cBase;
    private Transform target;
    private NavMeshAgent agent;
    private Vector3 startingPoint;
    private Rigidbody rigidBody;
    private float timer;
    private AI_ACTION aiAction;
    private bool attackDone;
    private bool flying;
    public GameObject fire_object;
    private float nextRandomPointIn;
    public bool ThinkYouself = true;
    public float NextRandomPointTime = 3f;
    public int RandomTravelDistance = 50;

    // Start is called before the first frame update
    void Start()
    {
        this.target = GameObject.FindGameObjectWithTag("Player").transform;
        this.startingPoint = this.transform.position;
        this.cBase = this.GetComponent<CuboldController>();
        this.rigidBody = this.GetComponent<Rigidbody>();
        this.agent = this.GetComponent<NavMeshAgent>();
        this.agent.autoBraking = false;
        this.agent.enabled = false;
        this.agent.updateRotation = false;
        this.aiAction = AI_ACTION.AI_IDDLE;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public float GetDistanceToTarget()
    {
        return Vector3.Distance(this.transform.position, target.position);
    }

    private void DetectTargets()
    {

    }

    public void TakeDamage(Vector3 dir, int dmg, int str)
    {
    }

    /// <summary>
    /// Rotates Vector3.left by a random whole-degree yaw, then scales it by a random integer below
    /// RandomTravelDistance times 0.1. With the default of 50, the destination is 0 to 4.9 units
    /// from startingPoint.
    /// </summary>
    public void moveRandom()
    {
        Vector3 newPos = Vector3.left;
        // Start leaves the agent off, so this is where navigation is first switched on.
        this.agent.enabled = true;
        newPos = Quaternion.Euler(0,UnityEngine.Random.Range(0, 360),0) * newPos;
        newPos = newPos * UnityEngine.Random.Range(0, RandomTravelDistance) * 0.1f;
        this.agent.destination = this.startingPoint + newPos;
    }

    public void ChangeAction(AI_ACTION act)
    {
        if(this.aiAction == AI_ACTION.ATTACK)
        {
            return;
        }

        this.aiAction = act;
    }

    void FixedUpdate()
    {
        if(this.flying)
        {
            if(this.rigidBody.velocity.y <= 0 && this.cBase.IsGrounded())
            {
                this.flying = false;
                this.agent.enabled = true;
            }
            return;
        }

        if(this.aiAction == AI_ACTION.ATTACK)
        {
            timer += Time.deltaTime;
            if(timer > 0.2 && !attackDone)
            {
                this.cBase.setNextAnimation("iddle");
                Instantiate(this.fire_object, this.transform.position + new Vector3(0f, 2f, 0f), Quaternion.identity);
                this.attackDone = true;
            }
            if(timer > 2)
            {
                // If the player is still within 5 units, the idle check below restarts the attack
                // in the same step, so attacks repeat every 2 seconds.
                this.aiAction = AI_ACTION.AI_IDDLE;
            }
        }

        if (this.aiAction == AI_ACTION.AI_IDDLE && this.ThinkYouself)
        {
            if(Vector3.Distance(this.transform.position, target.position) < 5f)
            {
                this.aiAction = AI_ACTION.ATTACK;
                this.attackDone = false;
                this.timer = 0.0f;
            }
            else
            if(this.nextRandomPointIn <= 0f)
            {
                // nextRandomPointIn starts at 0, so the first idle step picks a destination at
                // once.
                this.nextRandomPointIn = NextRandomPointTime;
                this.moveRandom();
            }
            else
            {
                // The countdown only runs while the gargoyle is idle and the player is out of
                // attack range.
                this.nextRandomPointIn -= Time.deltaTime;
            }
        }

        if (this.cBase && this.aiAction != AI_ACTION.ATTACK)
        {
            this.cBase.ProcessMovement(this.agent.desiredVelocity);
        }
    }
}
