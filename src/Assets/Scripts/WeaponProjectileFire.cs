/*
 * Flies the same arc as WeaponProjectile: aimed at the player's position at spawn, rising first
 * and falling later, and destroyed on hitting level geometry or a target.
 */
using UnityEngine;

public class WeaponProjectileFire : MonoBehaviour {
	public int teamId;
	Vector3 target;
	public int force;
	float upForce = 0.25f;

	void Start () {
		GameObject player = GameObject.Find ("player");
		if (player) {
			target = player.transform.position;
		}
		GetComponent<CuboldBase> ().changeAnimation ("iddle");
	}

	void Update () {
	}

	void FixedUpdate() {
		Vector3 move = target - transform.position;
		move.Normalize ();
	
		upForce -= Time.deltaTime * 0.15f;

		Vector3 up = new Vector3(0,0,0);
		up.y += upForce;

		up += move * 0.1f;

		transform.position += up;

		transform.Rotate (Time.deltaTime*100, Time.deltaTime * 40, Time.deltaTime * 200);
	}

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.layer == 9) { // hit level
			Destroy(this.gameObject);
			return;
		}
		DestructableController destructable = other.gameObject.GetComponent<DestructableController> ();
		CuboldController cBase = other.gameObject.GetComponent<CuboldController> ();

		// Only objects with both a DestructableController and a CuboldController of another team
		// take damage; allies and anything else are passed through.
		if (destructable != null && cBase != null) { //hit target
			if (cBase.teamId != teamId) {
				destructable.TakeDamage (1, this.transform.position, force);
				Destroy(this.gameObject);
			}
		}
	}
}
