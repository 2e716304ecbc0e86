/*
 * Keeps one instance of a prefab for game resets. A spawned DestructableController reports its
 * death through isDead. respawn then either builds a new child under the spawner, or moves a
 * living instance back here and heals it.
 */
using UnityEngine;

public class EnemySpawner : MonoBehaviour {

	public GameObject creating;

	public GameObject spawnedObject;

	private bool dead = false;

	public bool respawnOnGameReset = false;

	public void isDead() {
		Debug.Log("MAKRED AS DEAD");
		dead = true;
	}

	public void respawn() {
		// A new instance is built only when all four hold: respawn is allowed, the instance is
		// marked dead, a prefab is set and the spawner is active. Any remains are destroyed first.
		if(respawnOnGameReset && dead && creating != null && this.gameObject.activeSelf) {
			if(spawnedObject != null) { GameObject.Destroy(spawnedObject); }
			spawnedObject = GameObject.Instantiate(creating,this.transform.position,Quaternion.identity, this.transform);
			DestructableController dstScr =  spawnedObject.GetComponent<DestructableController>();
			if(dstScr != null) {
				spawnedObject.GetComponent<DestructableController>().informSpawner = this;
			}
			dead = false;
		} else if(spawnedObject != null) {
			spawnedObject.transform.position = this.transform.position;
			spawnedObject.GetComponent<CuboldController>().HealFull();
		}
	}

	void Start () {
		dead = false;
	}

	void Update () {
	
	}
}
