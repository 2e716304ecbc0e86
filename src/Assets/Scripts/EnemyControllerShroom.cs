/*
 * Jumping melee enemy that wakes when the player is within 4 units. While ACTIVE it hops toward
 * the player every 1.5 seconds at 3 to 12 units away, attacks within 3 units and goes dormant
 * beyond 12. The NavMeshAgent only supplies a direction: it neither moves nor rotates the body and
 * is synced back to the transform every step. Coroutines time the jumps and attacks, and the
 * attack coroutine is the only way out of ATTACK.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyControllerShroom : MonoBehaviour
{
    private CuboldController cBase;
    private Transform target;
    private NavMeshAgent agent;
    private Rigidbody rigidBody;
    private float timer;
    private AI_ACTION aiAction;
    private bool attackDone;
    private bool flying;
    private float waitToJump;
    public GameObject attackParticle;
    public bool ThinkYouself = true;

    // Start is called before the first frame update
    void Start()
    {
        this.target = GameObject.FindGameObjectWithTag("Player").transform;
        this.rigidBody = this.GetComponent<Rigidbody>();
        this.cBase = this.GetComponent<CuboldController>();
        this.cBase.changeAnimation("iddle");
        this.agent = this.GetComponent<NavMeshAgent>();
        this.agent.autoBraking = true;
        this.agent.enabled = false;
        this.agent.updateRotation = false;
        // With updatePosition off, the agent plans paths but only the Rigidbody moves the body, so
        // nextPosition is pushed back each step below.
        this.agent.updatePosition = false;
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
    /// The velocity is overwritten, not added to, 0.8 s after the jump animation starts. It uses
    /// the direction captured when the jump was scheduled.
    /// </summary>
    private IEnumerator startJump(Vector3 dir)
    {
        float v = 0f;
        while(v < 0.8f)
        {
		    yield return 0;
            v += Time.deltaTime;
        }
        this.rigidBody.velocity = dir;
    }

    private IEnumerator startAttack()
    {
        {
            float v = 0f;
            while(v < 0.5f)
            {
                yield return 0;
                v += Time.deltaTime;
            }
        }
        // After a 0.5 s wind-up the hitbox stays live for 3 s, and then the state returns to
        // ACTIVE.
        this.cBase.activeWeapon.GetComponent<WeaponTrigger>().isAttacking = true;
        Instantiate(this.attackParticle, this.transform.position, Quaternion.Euler(-90,0,0));
        {
            float v = 0f;
            while(v < 3.0f)
            {
                yield return 0;
                v += Time.deltaTime;
            }
        }
        this.cBase.activeWeapon.GetComponent<WeaponTrigger>().isAttacking = false;
        this.aiAction = AI_ACTION.AI_ACTIVE;
        this.cBase.setNextAnimation("iddle2");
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
        if(this.aiAction == AI_ACTION.AI_IDDLE && this.ThinkYouself && Vector3.Distance(this.transform.position, target.position) < 4f)
        {
            this.aiAction = AI_ACTION.AI_ACTIVE;
            this.cBase.changeAnimation("spawn");
            this.cBase.setNextAnimation("iddle2");
            this.waitToJump = 1.5f;
            this.agent.enabled = true;
        }
        if (this.aiAction == AI_ACTION.AI_ACTIVE && this.ThinkYouself)
        {
            this.agent.nextPosition = this.transform.position;
            this.agent.destination = target.position;
            // The jump cooldown only runs while ACTIVE. It is reset to 1.5 on waking and on every
            // jump.
            if(waitToJump > 0)
            {
                this.waitToJump -= Time.deltaTime;
            }
            if(Vector3.Distance(this.transform.position, target.position) < 3f)
            {
                this.aiAction = AI_ACTION.ATTACK;
                this.cBase.setNextAnimation("attack");
                StartCoroutine(this.startAttack());
            }
            else
            if(Vector3.Distance(this.transform.position, target.position) < 12f)
            {
                if(this.waitToJump <= 0)
                {
                    this.waitToJump = 1.5f;
                    this.cBase.changeAnimation("jump");
                    this.cBase.setNextAnimation("iddle2");
                    // desiredVelocity is scaled by 10 and given a fixed upward speed of 10; for
                    // example, (0.3, 0, 0.4) becomes (3, 10, 4).
                    Vector3 dir = 10 * this.agent.desiredVelocity;
                    dir.y = 10;
                    Debug.Log(dir);
                    StartCoroutine(this.startJump(dir));
                }
            }
            else
            {
                // Going dormant leaves the agent enabled. Waking again needs the player back
                // within 4 units.
                this.aiAction = AI_ACTION.AI_IDDLE;
                this.cBase.setNextAnimation("iddle");
            }
        }
    }
}
