/*
 * Drives an enemy with a state machine in FixedUpdate. The idle, hunting, follow and escape states
 * build a movement vector for the CuboldController, and the attack state times a strike through
 * the weapon's WeaponTrigger. After TakeDamage, all AI pauses until the body is grounded and no
 * longer rising.
 */
using UnityEngine;



public enum AI_ACTION { AI_IDDLE, AI_HUNTING, AI_ESCAPE, ATTACK, AI_FOLLOW, AI_ACTIVE, AI_HIDDEN }


public class SimpleEnemyController : MonoBehaviour {
	CuboldController cBase;
	Transform target;
	Rigidbody rigidBody;
	float timer = 0.0f;

	public bool ThinkYouself = true;

	AI_ACTION aiAction;
	bool attackDone;
	bool flying = false;


	void Start () {
		target = GameObject.FindGameObjectWithTag ("Player").transform;
		cBase = GetComponent<CuboldController> ();
		rigidBody = GetComponent<Rigidbody>();
		aiAction = AI_ACTION.AI_IDDLE;
	}
	
	void Update () {
		
	}

	public float GetDistanceToTarget()
	{
		return Vector3.Distance(transform.position, target.position);
	}

	void DetectTargets() {

	}

	public void TakeDamage (Vector3 dir, int dmg) {
		if (rigidBody) {
			// Scales dir by 8 times a random factor between 0.6 and 1.5, so a unit dir gets an
			// impulse between 4.8 and 12.
			rigidBody.AddForce (dir * 8.0f * Random.Range(0.6f, 1.5f), ForceMode.Impulse);
			flying = true;
		}
	}

	public void ChangeAction(AI_ACTION act) {
		// A running attack cannot be overridden; it returns to idle by itself after 0.7 s.
		if(aiAction != AI_ACTION.ATTACK)
			aiAction = act;
	}

	void FixedUpdate () {
		if (flying) {
			if (rigidBody.velocity.y <= 0.0f && cBase.IsGrounded()) {
				flying = false;
			}
		} else {
			Vector3 move = new Vector3 (0,0,0);
			DetectTargets ();

			if (aiAction == AI_ACTION.ATTACK) {
				timer += Time.deltaTime;
				// The weapon only hurts between 0.4 s and 0.7 s into the attack; attackDone stops
				// the hit start from being set again on every step.
				if (timer > 0.4 && !attackDone) {
					cBase.activeWeapon.GetComponent<WeaponTrigger> ().isAttacking = true;
					attackDone = true;
				} 
				if (timer > 0.7) {
					cBase.activeWeapon.GetComponent<WeaponTrigger> ().isAttacking = false;
					aiAction = AI_ACTION.AI_IDDLE;
				} 
			}

			


			if (aiAction == AI_ACTION.AI_IDDLE)
			{
				if(ThinkYouself == true && Vector3.Distance(transform.position, target.position) < 9.0f)
					aiAction = AI_ACTION.AI_HUNTING;
			}

			// Chases with magnitude 0.5 and gives up only beyond 6 units, below the 9 that started
			// the hunt, so the state does not flip back and forth at one distance.
			if (aiAction == AI_ACTION.AI_HUNTING) {
				move = transform.position - target.position;
				move.Normalize ();
				move *= -0.5f;

				float distanceToPlayer = Vector3.Distance(transform.position, target.position);

				if (distanceToPlayer < 2.0f) { // now the enemy will attack you
					attackDone = false;
					timer = 0.0f;
					cBase.changeAnimation("attack");
					aiAction = AI_ACTION.ATTACK;
				} else if(ThinkYouself && (distanceToPlayer > 6.0f)) {
					aiAction = AI_ACTION.AI_IDDLE;
				} 
			}

			if (aiAction == AI_ACTION.AI_FOLLOW) {
				move = transform.position - target.position;
				move.Normalize ();
				move *= -0.3f;

				float distance = Vector3.Distance(transform.position, target.position);

				if (distance < 2.0f) { // now the enemy will attack you
					attackDone = false;
					timer = 0.0f;
					cBase.changeAnimation("attack");
					aiAction = AI_ACTION.ATTACK;
				} else if(distance < 5f) {
					// Between 2 and 5 units the follower stands still instead of closing in.
					move *= 0.0f;
				} 
			}

			if (aiAction == AI_ACTION.AI_ESCAPE) {
				move = transform.position - target.position;
				move.Normalize ();
				move *= 0.8f;

				if (Vector3.Distance(transform.position, target.position) > 12.0f) {
					aiAction = AI_ACTION.AI_IDDLE;
				}
			}

			if (cBase && aiAction != AI_ACTION.ATTACK) {
				cBase.ProcessMovement (move);
			}
		}
	}
}
