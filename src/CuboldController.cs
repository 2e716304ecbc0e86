/*
 * Controls a character made of CuboldBase child parts. It sends animation names to every active
 * child part, and it moves and turns the character from a walk direction measured against the main
 * camera. It also swings the active weapon in a coroutine. isAttacking and the saved weapon pose
 * are shared by proceedAttack and disable, so a character turned off in the middle of a swing gets
 * its weapon back. hp set in the inspector becomes maxHp at Start.
 */
using UnityEngine;
using System.Collections;

public class CuboldController : MonoBehaviour {

	public CuboldBase cBase;
	public GameObject activeWeapon;

	public CuboldBase head;
	public CuboldBase torso;
	public CuboldBase leftHand;
	public CuboldBase rightHand;
	public CuboldBase feet;
	public CuboldBase cloth;
	public CuboldBase hair;

	private bool movingUp = false;
	
	private Vector3 lookVec = new Vector3(1.0f,0f,0f);
	private Vector3 playerFacingDir =  new Vector3();
	
	private int mDir = 0;
	private float rotTime = 0;
	private Quaternion startRot;
	
	public ParticleSystem footsteps;
	
	public int teamId;
	public int hp;
	private int maxHp;

	private bool isAttacking = false;
	
	private float movH;
	private float movV;
	
	private Vector3 oldPos;
	private Quaternion oldRot;


	void Awake () {
		// The first child is taken as the base part.
		cBase = transform.GetChild(0).GetComponent<CuboldBase>();
	}


	
	public void HealFull() {
		hp = maxHp;
	}
	
	void Start () {
		// HealFull restores this value.
		maxHp = hp;

		if(gameObject.tag == "Player") {
			GameSystem.Instance.lifeBar.SetMaxHp(hp);
			GameSystem.Instance.lifeBar.Increase(1);
			GameSystem.Instance.lifeBar.Increase(1);
			GameSystem.Instance.lifeBar.Increase(1);
		}
	}

	void Update () {
	
	}

	public bool IsGrounded() {
		Collider col = GetComponent<Collider>();
		// True when any collider overlaps a capsule of radius 0.6 that runs from the collider's
		// centre to 0.01 below its bottom.
		return Physics.CheckCapsule(col.bounds.center, new Vector3(col.bounds.center.x,col.bounds.min.y-0.01f,col.bounds.center.z), 0.6f);
	}



	public void setNextAnimation(string animName) {
		foreach (Transform child in transform) { 
			// Inactive children are skipped, so hidden parts keep the animation state they had.
			if(!child.gameObject.activeSelf) continue;


			CuboldBase scr = child.gameObject.GetComponent<CuboldBase>();
			if(scr != null) {
			if(scr != this) {
				scr.changeNextAnimation(animName);
			 } 
			}

		}

	}

	public void changeAnimation(string animName) {
		foreach (Transform child in transform) { 
			if(!child.gameObject.activeSelf) continue;


			CuboldBase scr = child.gameObject.GetComponent<CuboldBase>();
			if(scr != null) {
			if(scr != this) {
				scr.changeAnimation(animName);
			 } 
			}

		}

	}

	private void changeFrame(string frameN) {
		foreach (Transform child in transform) { 
			if(!child.gameObject.activeSelf) continue;


			CuboldBase scr = child.gameObject.GetComponent<CuboldBase>();
			if(scr != null) {
			if(scr != this) {
				scr.changeFrame(frameN);
			 } 
			}

		}

	}


	/// <summary>
	/// Holds the weapon out, tilts it and turns it 90 degrees around the character. It then sweeps
	/// it over about half a second (speed 2), eased by relax2. The original pose is restored at the
	/// end.
	/// </summary>
	private IEnumerator proceedAttack() {
		isAttacking = true;

		oldPos = activeWeapon.transform.localPosition;
		oldRot = activeWeapon.transform.localRotation;

		activeWeapon.transform.localPosition = new Vector3(26.0f,0,0);
		
		activeWeapon.transform.Rotate(0,0,-20);
		
		activeWeapon.GetComponent<WeaponTrigger>().isAttacking = true;

		#region swingSword
		activeWeapon.transform.RotateAround(transform.position, Vector3.up, -90);

		Vector3 tPos = activeWeapon.transform.localPosition;
		Quaternion tRot = activeWeapon.transform.localRotation;
		
		float speed = 2.0f;
		float f = 0.0f;
		while(f<1.0f) {
			float val = relax2(f);
			
			// Each step starts again from tPos and tRot before rotating, so rotations don't add up
			// between frames. At val 0 the angle is -40, and at val 1 it is +120.
			activeWeapon.transform.localPosition = tPos + new Vector3(0,3.0f*val,-5.0f*val);
			activeWeapon.transform.localRotation = tRot;
			activeWeapon.transform.RotateAround(transform.position, Vector3.up, -40 + 160.0f*val);

			yield return null;
			f += Time.deltaTime*speed;
		}
		#endregion

		activeWeapon.GetComponent<WeaponTrigger>().isAttacking = false;
		activeWeapon.transform.localPosition = oldPos;
		activeWeapon.transform.localRotation = oldRot;
		
		isAttacking = false;

		yield break;
	}



	public void disable() {
		// Puts the weapon back if a swing is still running, since the coroutine that would restore
		// it stops once the object is inactive.
		if(isAttacking) {
			activeWeapon.GetComponent<WeaponTrigger>().isAttacking = false;
			activeWeapon.transform.localPosition = oldPos;
			activeWeapon.transform.localRotation = oldRot;
			isAttacking = false;
		}
		this.gameObject.SetActive(false);
	}
	
	public void ProcessAttackButton() {
		// Ignoring presses during a swing keeps a second coroutine from overwriting the saved pose
		// in oldPos and oldRot.
		if(!isAttacking && activeWeapon != null && activeWeapon.gameObject.activeSelf) {
			StartCoroutine("proceedAttack");
		}
	}

	
	/// <summary>
	/// Quartic ease-in over the first half and cubic ease-out over the second. For example, f 0.25
	/// gives 0.03125, f 0.5 gives 0.5, f 0.75 gives 0.875+0.5=1.375, and f 1 gives 1.5.
	/// </summary>
	private float relax2(float f) {
		if(f<0.5f) {
			f *=2.0f;
			f = f*f*f*f;
			return f*0.5f;
		} else {
			f = (f-0.5f)/0.5f;
			f = relax(f);
			return f+0.5f;
		}
	}
	
	/// <summary>
	/// Cubic ease-out 1-(1-f)^3; for example, f 0.5 gives 0.875.
	/// </summary>
	private float relax(float f) {
		f = 1.0f- f;
		return 1.0f - (f*f*f);
	}
	
	public void ProcessMovement(Vector3 walkDir) {
		Vector3 inputState = Camera.main.transform.TransformDirection(Vector3.forward);
		inputState.y = 0;
		inputState = inputState.normalized;
		// (z,0,-x) turns the flattened camera forward a quarter turn about the y axis, giving the
		// camera's right on the ground. Forward (0,0,1) becomes (1,0,0).
		Vector3 inputStateHorizontal = new Vector3(inputState.z,0,-inputState.x);
		// movV and movH change only while there is input, so when standing still the last
		// direction picks the idle animation and the facing.
		if(walkDir.magnitude > 0.0f) {
			movV = Vector3.Dot(inputState, walkDir);
			movH = Vector3.Dot(inputStateHorizontal, walkDir);
		}
		
		if(isAttacking) {
			// The step is a fixed distance per call and is not scaled by time; during a swing it
			// drops from 0.1 to 0.04.
			transform.position += walkDir*0.1f*0.4f;
		} else {
			transform.position += walkDir*0.1f;
		}
		
		if(walkDir.magnitude > 0f) {
			// A move with a forward part above 0.1 along the camera's view plays the back-facing
			// walk.
			if(movV > 0.1) {
				changeAnimation("walk_b");
				movingUp = true;				
			} else {
				changeAnimation("walk");
				movingUp = false;
			}
			playerFacingDir = walkDir;
		} else {
			if(!movingUp) {
				changeAnimation("iddle");
			} else {
				changeAnimation("iddle_b");
			}
		}
		
		if(movH < -0.1) {
			// startRot and rotTime reset only when the side changes, so one turn blends from the
			// pose at that moment over 0.5 s (rotTime gains 2 per second).
			if(mDir != 1) {
				rotTime = 0;
				startRot = transform.rotation;
			}
			mDir = 1;
			lookVec = -inputState;
		} else if(movH > 0.1) {
			if(mDir != 2) {
				rotTime = 0;
				startRot = transform.rotation;
			}
			mDir = 2;
			lookVec = inputState;
		}
		rotTime += Time.deltaTime*2;
		if(rotTime>1.0f) rotTime = 1.0f;
		
		
		// mDir stays 0 until the first sideways input, and until then the rotation is left alone.
		if(mDir > 0) {
			transform.rotation= Quaternion.Lerp(startRot,Quaternion.LookRotation(lookVec),relax(rotTime));
		}
	}
}
