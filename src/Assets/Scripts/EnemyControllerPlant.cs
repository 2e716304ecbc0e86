/*
 * Stationary ranged enemy with no navigation. It wakes when the player comes within 8 units. After
 * that, while the player is within 12 units, it fires projectile_object from 2 units above itself
 * about every 2 seconds, with each shot run through the ATTACK state timed in FixedUpdate.
 */
using UnityEngine;

public class EnemyControllerPlant : MonoBehaviour
{
    private CuboldController cBase;
    private Transform target;
    private Rigidbody rigidBody;
    private float timer;
    private AI_ACTION aiAction;
    private bool attackDone;
    private bool flying;
    public GameObject projectile_object;
    public bool ThinkYouself = true;

    // Start is called before the first frame update
    void Start()
    {
        this.target = GameObject.FindGameObjectWithTag("Player").transform;
        this.cBase = this.GetComponent<CuboldController>();
        this.cBase.changeAnimation("unplanted");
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
        if(this.aiAction == AI_ACTION.ATTACK)
        {
            timer += Time.deltaTime;
            // The projectile spawns 0.2 s into the attack, and attackDone limits it to once per
            // attack.
            if(timer > 0.2 && !attackDone)
            {
                this.cBase.setNextAnimation("iddle");
                Instantiate(this.projectile_object, this.transform.position + new Vector3(0f, 2f, 0f), Quaternion.identity);
                this.attackDone = true;
            }
            if(timer > 2)
            {
                // Going back to ACTIVE lets the check below start the next attack in the same
                // step, which sets the 2-second firing rhythm.
                this.aiAction = AI_ACTION.AI_ACTIVE;
            }
        }
        if (this.aiAction == AI_ACTION.AI_IDDLE && this.ThinkYouself && Vector3.Distance(this.transform.position, target.position) < 8f)
        {
            // Since 8 units is inside the 12-unit attack range, waking leads straight into the
            // first attack in the same step.
            this.aiAction = AI_ACTION.AI_ACTIVE;
            this.cBase.changeAnimation("spawn");
            this.cBase.setNextAnimation("iddle");
        }

        // Nothing moves the plant from ACTIVE back to idle, so once woken it fires whenever the
        // player is within 12 units.
        if (this.aiAction == AI_ACTION.AI_ACTIVE  && this.ThinkYouself && Vector3.Distance(this.transform.position, target.position) < 12f)
        {
            this.timer = 0f;
            this.attackDone = false;
            this.aiAction = AI_ACTION.ATTACK;
            this.cBase.changeAnimation("attack");
        }
    }
}
