/*
 * Deals damage on contact while isAttacking is set, using the wielder's position as the hit
 * origin. Objects without a CuboldController are damaged regardless of team.
 */
using UnityEngine;

public class WeaponTrigger : MonoBehaviour {
	public int teamId;
	public bool isAttacking;
	public GameObject wielder;
	public int force;
	public bool deactivateAfterHit;

	void Start () {
		
	}
	
	void Update () {
	
	}

	public void Activate() {
		this.enabled = true;
	}

	public void Deactivate() {
		this.enabled = false;
		isAttacking = false;
	}

	void OnTriggerStay(Collider other) {

		if (!isAttacking)
			return;

		DestructableController destructable = other.gameObject.GetComponent<DestructableController> ();
		CuboldController cBase = other.gameObject.GetComponent<CuboldController> ();

		if (destructable != null) {
			if (cBase != null) { //hit target
				if (cBase.teamId != teamId) {
					destructable.TakeDamage (1, wielder.transform.position, force);
				}
			} else {
				destructable.TakeDamage (1, wielder.transform.position, force);
			}
			// Without this, OnTriggerStay would deal damage again on every physics step while the
			// objects overlap.
			if(deactivateAfterHit)
				isAttacking = false;
		}
	}
}
