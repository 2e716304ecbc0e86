/*
 * Removes its object after a delay. On Start a coroutine waits, then spawns the named particle
 * effect if one is set, then destroys the object.
 */
using UnityEngine;
using System.Collections;

public class DyingObject : MonoBehaviour {

	public float dyingSpeed = 0.3f;
	public string DeathParticleSpawn = string.Empty;

	IEnumerator die() {
		// The wait ends once f passes 1 plus a random 0 to 0.499. With dyingSpeed 0.3 and an extra
		// 0.2, that takes 1.2/0.3 = 4 s.
		int rnd = Random.Range(0,500);
		float add = rnd/1000.0f;
		float f = 0.0f;
		while(f < 1.0f+add) {
			yield return null;
			f += Time.deltaTime*dyingSpeed;
		}
		if(DeathParticleSpawn.Length > 0) {
			GameObject part = GameObject.Instantiate(Resources.Load("particles/"+DeathParticleSpawn), gameObject.transform.position, Quaternion.Euler(-90,0,0)) as GameObject;
			Destroy(part, part.GetComponent<ParticleSystem>().startLifetime*1.1f);
		}
		Destroy(this.gameObject);
		yield break;
	}
	
	void Start () {
		StartCoroutine("die");
	}

	void Update () {
	
	}
}
