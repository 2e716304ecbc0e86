/*
 * Handles hits on an object. TakeDamage ignores hits during a cooldown, then takes the damage from
 * the life bar for the player or from CuboldController.hp for others. An object without a
 * CuboldController dies on any hit that gets past the cooldown. A dead player is turned off, and a
 * broken copy plus a queued fade and reset sequence take its place. Any other dead object loses
 * its AI and physics and breaks its child parts into debris, pickups or hidden parts. A hit that
 * doesn't kill flashes the meshes and passes the hit to whichever controllers are present.
 */
using UnityEngine;
using System.Collections;

public class DestructableController : MonoBehaviour {

	public string CreateParticle;
	/// <summary>
	/// Set from the Player tag at Start; the death copy sets it to false directly.
	/// </summary>
	private bool IsPlayer = false;
	public int DropHealth;
	public float DamageSafetytime;
	/// <summary>
	/// Counted down in Update; while it is above zero TakeDamage returns at once.
	/// </summary>
	private float DamageCooldown = 0.0f;


	public EnemySpawner informSpawner; 

	void Start () {
		if(this.gameObject.tag == "Player") {
			IsPlayer = true;
		}
	}

	void Update () {
		if(DamageCooldown > 0.0f) {
			DamageCooldown -= Time.deltaTime;
		}
	}

	IEnumerator Flash(GameObject obj) {
		MeshRenderer renderer = obj.GetComponent<MeshRenderer>();
		float i = 0.0f;
		while(i < 0.5f) {
			float per = i/0.5f;
			// Runs from red to white over 0.5 s; for example, at i 0.25 the colour is (1,0.5,0.5).
			// renderer.material gives this renderer its own material instance.
			renderer.material.color = new Color(1.0f,1.0f*per,1.0f*per,1);

			yield return null;
			i += Time.deltaTime;
		}
		renderer.material.color = Color.white;
	}

	void FlashAllChildren() {
		Transform[] childs = GetComponentsInChildren<Transform>();
		foreach(Transform t in childs) {
			GameObject o = t.gameObject;
			if(o != this.gameObject && o.GetComponent<MeshRenderer>() != null) {
				StartCoroutine(Flash(o));
			}
		}
	}

	public void TakeDamage(int dmg, Vector3 attackDir, int force) {
		if(DamageCooldown > 0.0f) return;
		DamageCooldown = DamageSafetytime;

		// attackDir is used as a position. The push points from it to this object, and y is forced
		// to 1.2 so every knockback has a lift. For example, with self at the origin and the
		// attacker at (-2,0,0), dir is (1,1.2,0).
		Vector3 dir = transform.position-attackDir;
		dir.Normalize();
		dir.y = 1.2f;

		bool die = true;
		CuboldController ctrl = GetComponent<CuboldController>();
		if(ctrl != null) {
			if(IsPlayer) {
				GameSystem.Instance.lifeBar.Decrease(dmg);
				// The player's death depends on the life bar's displayed hp, not on ctrl.hp.
				if(GameSystem.Instance.lifeBar.GetDisplayedHp() <= 0) {
					die = true;
				} else {
					die = false;
				}
			} else {
				ctrl.hp -= dmg;
				if(ctrl.hp <= 0) {
					die = true;
				} else {
					die = false;
				}
			}
		}

		if(IsPlayer && die) {
			Debug.Log("PLAYER IS DEAD ...");
			GetComponent<CuboldController>().disable();

			// disable has just turned this object off, so the copy starts inactive and is switched
			// on here. With IsPlayer false, the copy's TakeDamage(1000) goes through the
			// non-player branch and breaks it apart. The real player object stays inactive for the
			// reset.
			GameObject copy = GameObject.Instantiate(this.gameObject);
			copy.GetComponent<DestructableController>().IsPlayer = false;
			copy.gameObject.tag = "Untagged";
			Destroy(copy.GetComponent<PlayerController>());
			copy.SetActive(true);
			copy.GetComponent<DestructableController>().TakeDamage(1000, attackDir, force);
			copy.gameObject.AddComponent<DyingObject>();

			// These steps go into the process queue in order: a wait, a music change, a wait, a
			// fade out, the reset, a wait, a fade in and another music change.
			GameSystem.Instance.processQueueManager.Wait(1.0f,true);
			GameSystem.Instance.processQueueManager.ChangeBackgroundMusic(0);
			GameSystem.Instance.processQueueManager.Wait(1.0f,true);
			GameSystem.Instance.processQueueManager.FadeScreenOut(1.0f, true);

			GameSystem.Instance.processQueueManager.resetGame();

			GameSystem.Instance.processQueueManager.Wait(2.0f,true);
			GameSystem.Instance.processQueueManager.FadeScreenIn(1.0f, true);
			GameSystem.Instance.processQueueManager.ChangeBackgroundMusic(3);

		} else if(die) {
			if(CreateParticle.Length > 0) {
				GameObject particle = GameObject.Instantiate(Resources.Load("particles/"+CreateParticle), gameObject.transform.position, Quaternion.Euler(-90,0,0)) as GameObject;
				// The effect is destroyed at 1.1 times its start lifetime.
				Destroy(particle, particle.GetComponent<ParticleSystem>().startLifetime*1.1f);
			}
			if(DropHealth > 0) {
				// The int Range gives 0 to 1000, so the chance is (DropHealth+1)/1001; for
				// example, DropHealth 100 drops a pickup about 10% of the time.
				int val = Random.Range(0,1001);
				if(val <= DropHealth) {
					GameObject.Instantiate(Resources.Load("Items/HpCollectable"), gameObject.transform.position, Quaternion.identity);
				}
			}
			// The AI, navigation and physics components are removed so the body no longer acts or
			// collides as a unit.
			if(GetComponent<SimpleEnemyController>() != null) {
				Destroy(GetComponent<SimpleEnemyController>());
			}
			if(GetComponent<EnemyController>() != null) {
				Destroy(GetComponent<EnemyController>());
			}
			if(GetComponent<EnemyControllerPlant>() != null) {
				Destroy(GetComponent<EnemyControllerPlant>());
			}
			if(GetComponent<EnemyControllerOrc>() != null) {
				Destroy(GetComponent<EnemyControllerOrc>());
			}
			if(GetComponent<GargoyleController>() != null) {
				Destroy(GetComponent<GargoyleController>());
			}
			if(GetComponent<EnemyControllerShroom>() != null) {
				Destroy(GetComponent<EnemyControllerShroom>());
			}
			if(GetComponent<NavMeshAgent>() != null) {
				Destroy(GetComponent<NavMeshAgent>());
			}

			if(GetComponent<Rigidbody>() != null) {
				Destroy(GetComponent<Rigidbody>());
			}
			if(GetComponent<SphereCollider>() != null) {
				Destroy(GetComponent<SphereCollider>());
			}
			if(GetComponent<BoxCollider>() != null) {
				Destroy(GetComponent<BoxCollider>());
			}

			if(informSpawner != null) {
				informSpawner.isDead();
			}

			// The list holds this object and its active descendants; parts without a MeshRenderer
			// are destroyed outright.
			Transform[] childs = GetComponentsInChildren<Transform>();
			foreach(Transform t in childs) {
				GameObject o = t.gameObject;
				if(o != this.gameObject) {
					if(o.GetComponent<MeshRenderer>() == null) {
						Destroy(o);
						continue;
					}
					// Renderers and colliders are turned back on, which may have been off before.
					o.GetComponent<MeshRenderer>().enabled = true;
					if(o.GetComponent<BoxCollider>() != null) {
						o.GetComponent<BoxCollider>().enabled = true;
					}
					if(o.GetComponent<SphereCollider>() != null) {
						o.GetComponent<SphereCollider>().enabled = true;
					}

					CuboldBase baseScript = o.GetComponent<CuboldBase>();
					if(baseScript) {
						// instantDeath parts lose their colliders and are hidden instead of flying
						// off.
						if(baseScript.instantDeath) {
							if(o.GetComponent<SphereCollider>() != null) {
								Destroy(o.GetComponent<SphereCollider>());
							}
							if(o.GetComponent<BoxCollider>() != null) {
								Destroy(o.GetComponent<BoxCollider>());
							}

							o.GetComponent<MeshRenderer>().enabled = false;
		
						} else if(baseScript.spawningItem.Length > 0) {
							// spawningProp is a percentage: the roll covers 0 to 100, so 30 gives
							// a 31 in 101 chance that the part becomes a pickup.
							int val = Random.Range(0,101);
							if(val <= baseScript.spawningProp) {
								o.layer = 8;
								Rigidbody rigid = o.AddComponent<Rigidbody>();
								rigid.AddForce(dir*(8.0f*Random.Range(0.3f,1.0f)), ForceMode.Impulse);
								rigid.freezeRotation = true;

								CollectableItem item = o.AddComponent<CollectableItem>();
								item.NeedKey = true;
								// Names not listed here get ItemID 0.
								if(baseScript.spawningItem == "zombieHead") {
									item.ItemID = 1;
								} else if(baseScript.spawningItem == "pumpkin") {
									item.ItemID = 2;
								} else if(baseScript.spawningItem == "club") {
									item.ItemID = 3;
								} else if(baseScript.spawningItem == "head_shroom") {
									item.ItemID = 7;
								} else{
									item.ItemID = 0;
								}
							} else {
								Destroy(baseScript.gameObject);
							}
						} else {
							// Remaining parts are thrown with an impulse of dir times 8 times 0.3
							// to 1. Each torque axis gets an int from 10 to 49, since the int
							// Range leaves out its maximum.
							o.layer = 8;
							Rigidbody rigid = null;
							if(o.GetComponent<Rigidbody>()) {
								rigid =o.GetComponent<Rigidbody>();
							} else {
								rigid = o.AddComponent<Rigidbody>();
							}

							rigid.AddForce(dir*(8.0f*Random.Range(0.3f,1.0f)), ForceMode.Impulse);
							int minTorque = 10;
							int maxTorque = 50;
							rigid.AddTorque(new Vector3(Random.Range(minTorque,maxTorque),Random.Range(minTorque,maxTorque),Random.Range(minTorque,maxTorque)));

							DyingObject dying = o.AddComponent<DyingObject>();
							dying.DeathParticleSpawn = "ParticleEffect1";
						}
						// Removing CuboldBase stops the part from animating as debris.
						GameObject.Destroy(o.GetComponent<CuboldBase>());
					} 

					ObjectGen gen = o.GetComponent<ObjectGen>();
					if(gen) {
						o.layer = 8;
						Rigidbody rigid = o.AddComponent<Rigidbody>();
						
						rigid.AddForce(dir*(8.0f*Random.Range(0.3f,1.0f)), ForceMode.Impulse);

						// Scales the part by 0.901 to 1.1; for example, a roll of 50 gives 0.95.
						float rScale = 1.0f - Random.Range(-100,100)*0.001f;
						Debug.Log("scale by: "+rScale);
						o.transform.localScale *= rScale;

						DyingObject dying = o.AddComponent<DyingObject>();

						if(gen.DeathParticleSpawn.Length>0) {
							dying.DeathParticleSpawn = gen.DeathParticleSpawn;
						}

						float bounceBack = 0.0f;
						bool randomBounce = false;
						// Without a DestructionParameter there is no bounce, the normal torque
						// range is used, and DyingObject keeps its default speed.
						DestructionParameter para = o.GetComponent<DestructionParameter>();
						if(para != null) {
							bounceBack = para.bounce;
							randomBounce = para.randomRotation;
							dying.dyingSpeed = para.dyingSpeed;
						}
						int minTorque = 10;
						int maxTorque = 50;
						if(randomBounce) {
							// randomRotation widens each torque axis to 0 to 359.
							minTorque = 0;
							maxTorque = 360;
						}
						if(bounceBack > 0.0f) {
							// The extra upward impulse is bounce times 1.0 to 1.9.
							rigid.AddForce(Vector2.up*bounceBack*(Random.Range(10,20)*0.1f), ForceMode.Impulse);
						}
						rigid.AddTorque(new Vector3(Random.Range(minTorque,maxTorque),Random.Range(minTorque,maxTorque),Random.Range(minTorque,maxTorque)));

					
					}
				}
			}
		} else {
			// The hit is passed on with the lifted knockback direction to every controller type
			// present, not just the first one found.
			FlashAllChildren();

			EnemyController zombie = GetComponent<EnemyController>();
			if(zombie != null) {
				zombie.TakeDamage(dir, dmg, force);
			}

			EnemyControllerPlant plant = GetComponent<EnemyControllerPlant>();
			if(plant != null) {
				plant.TakeDamage(dir, dmg, force);
			}

			EnemyControllerOrc orc = GetComponent<EnemyControllerOrc>();
			if(orc != null) {
				orc.TakeDamage(dir, dmg, force);
			}

			GargoyleController gargoyle = GetComponent<GargoyleController>();
			if(gargoyle != null) {
				gargoyle.TakeDamage(dir, dmg, force);
			}

			PlayerController player = GetComponent<PlayerController>();
			if(player != null) {
				player.TakeDamage(dir, dmg, force);
			}

			EnemyControllerShroom shroom = GetComponent<EnemyControllerShroom>();
			if(shroom != null) {
				shroom.TakeDamage(dir, dmg, force);
			}
		}
	}
}
