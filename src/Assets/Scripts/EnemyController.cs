/*
 * Runs an enemy through a state machine in FixedUpdate. It stays hidden until the player is within
 * 6 units, then a spawn animation and a 1.7-second coroutine take it to idle. From idle it starts
 * hunting within 9 units; while hunting it attacks within 2 units and gives up beyond 12. The
 * NavMeshAgent only supplies a desired velocity, which is handed to
 * CuboldController.ProcessMovement. TakeDamage knocks the body back and pauses all AI until it
 * lands.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyController : MonoBehaviour
{
    private CuboldController cBase;
    private Transform target;
    private NavMeshAgent agent;
    public MeshRenderer zombieRenderer;
    private Rigidbody rigidBody;
    private float timer;
    private AI_ACTION aiAction;
    private bool attackDone;
    private bool flying;
    public bool ThinkYouself = true;

    // Start is called before the first frame update
    void Start()
    {
        this.target = GameObject.FindGameObjectWithTag("Player").transform;
        this.cBase = this.GetComponent<CuboldController>();
        this.rigidBody = this.GetComponent<Rigidbody>();
        this.agent = this.GetComponent<NavMeshAgent>();
        this.agent.autoBraking = false;
        // The agent stays off until the enemy starts hunting or lands after a knockback.
        this.agent.enabled = false;
        this.agent.updateRotation = false;
        this.aiAction = AI_ACTION.AI_HIDDEN;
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

    /// <summary>
    /// dmg and str are not used here. The impulse is dir scaled by 8 and by a random 0.6 to 1.5, so
    /// a unit dir gives a strength of 4.8 to 12.
    /// </summary>
    public void TakeDamage(Vector3 dir, int dmg, int str)
    {
        if(this.rigidBody)
        {
            this.agent.enabled = false;
            this.rigidBody.AddForce(dir * 8f * UnityEngine.Random.Range(0.6f, 1.5f), ForceMode.Impulse);
            this.flying = true;
        }
    }

    public void ChangeAction(AI_ACTION act)
    {
        // An attack in progress cannot be interrupted; only the timer in FixedUpdate ends it.
        if(this.aiAction == AI_ACTION.ATTACK)
        {
            return;
        }

        this.aiAction = act;
    }

    private IEnumerator setIddle()
    {
        float v = 0f;
        while(v < 1.7f)
        {
		    yield return 0;
            v += Time.deltaTime;
        }
        this.aiAction = AI_ACTION.AI_IDDLE;
    }

    void FixedUpdate()
    {
        if(this.flying)
        {
            // Landing counts once the body stops rising and CuboldController reports ground. Until
            // then every other state is skipped.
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
            // The weapon hitbox is live from 0.4 s to 0.7 s into the attack. attackDone makes sure
            // it is switched on in only one step.
            if(timer > 0.4 && !attackDone)
            {
                this.cBase.activeWeapon.GetComponent<WeaponTrigger>().isAttacking = true;
                this.attackDone = true;
            }
            if(timer > 0.7)
            {
                this.cBase.activeWeapon.GetComponent<WeaponTrigger>().isAttacking = false;
                // Going back to idle lets the idle check below resume hunting in the same step if
                // the player is still within 9 units.
                this.aiAction = AI_ACTION.AI_IDDLE;
            }
        }
        if (this.aiAction == AI_ACTION.AI_HIDDEN && this.ThinkYouself && Vector3.Distance(this.transform.position, target.position) < 6f)
        {
            this.zombieRenderer.enabled = true;
            this.cBase.changeAnimation("spawn");
            this.cBase.setNextAnimation("iddle");
            StartCoroutine(this.setIddle());
            this.aiAction = AI_ACTION.AI_ACTIVE;
        }

        if (this.aiAction == AI_ACTION.AI_IDDLE && this.ThinkYouself && Vector3.Distance(this.transform.position, target.position) < 9f)
        {
            this.agent.enabled = true;
            this.agent.destination = target.position;
            this.aiAction = AI_ACTION.AI_HUNTING;
        }
        if (this.aiAction == AI_ACTION.AI_HUNTING)
        {
            this.agent.destination = target.position;
            float dis = Vector3.Distance(this.transform.position, target.position);
            if (dis < 2f)
            {
                this.attackDone = false;
                this.timer = 0.0f;
                this.cBase.changeAnimation("attack");
                this.aiAction = AI_ACTION.ATTACK;
            }
            else if (this.ThinkYouself && dis > 12f)
            {
                this.aiAction = AI_ACTION.AI_IDDLE;
                this.agent.enabled = false;
            }
        }

        // There is no movement while attacking, hidden or playing the spawn animation, so the
        // enemy stands still until setIddle finishes.
        if (this.cBase && this.aiAction != AI_ACTION.ATTACK && this.aiAction != AI_ACTION.AI_HIDDEN && this.aiAction != AI_ACTION.AI_ACTIVE)
        {
            this.cBase.ProcessMovement(this.agent.desiredVelocity);
        }
    }
}
