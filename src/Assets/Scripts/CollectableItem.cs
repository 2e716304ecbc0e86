/*
 * Pickup behaviour with two kinds chosen by CollType. Type 0 spins, carries a particle effect and,
 * when NeedKey is set, registers with the shared prompt UI on player contact. Type 1 hops around,
 * sparks when it hits anything other than the player, and on player contact raises the life bar by
 * one and destroys itself.
 */
using UnityEngine;

public class CollectableItem : MonoBehaviour
{
    public int CollType; // 0 for stroable 1 for life
    public bool NeedKey;
    private float counter;
    private float cooldown;
    public int ItemID;

    // Start is called before the first frame update
    void Start()
    {
        if(this.CollType == 0)
        {
            GameObject eP = (GameObject)Instantiate(Resources.Load("particles/ParticleEffect2"), Vector3.zero, Quaternion.identity, this.gameObject.transform);
            eP.transform.localPosition = new Vector3(0,0,0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnCollisionEnter(Collision collision)
    {
        if(collision.other.gameObject.tag == "Player")
        {
            if(this.CollType == 1)
            {
                GameSystem.Instance.lifeBar.Increase(1);
                Destroy(this.gameObject);
            }
            else
            if(this.NeedKey)
            {
                GameSystem.Instance.collectItemUI.AddRangeObject(this.gameObject);
            }
        }
        else
        {
            if(this.CollType == 1)
            {
                // cooldown limits the spark effect to once every 2 seconds. It counts down in
                // FixedUpdate.
                if(this.cooldown <= 0f)
                {
                    this.cooldown = 2f;
                    // Because of the break below, only the first contact point is used. The effect
                    // is placed 0.5 units out along the contact normal and destroyed after 1.1
                    // times its start lifetime.
                    foreach(ContactPoint contact in collision.contacts)
                    {
                        GameObject eP = (GameObject)Instantiate(Resources.Load("particles/ParticleEffect3"), contact.point + contact.normal * 0.5f, Quaternion.LookRotation(contact.normal));
                        Destroy(eP, eP.GetComponent<ParticleSystem>().startLifetime*1.1f);
                        break;
                    }
                }
            }
        }
    }

    void FixedUpdate()
    {
        if(this.CollType == 0)
        {
            this.transform.Rotate(new Vector3(0, 70, 0) * Time.deltaTime);
        }
        else
        if(this.CollType == 1)
        {
            this.cooldown -= Time.deltaTime;
            this.counter += Time.deltaTime;
            if(this.counter > 2f)
            {
                this.counter = 0f;
                this.GetComponent<Rigidbody>().AddForce(new Vector3(0f, 500f, 0f));
                // Integer Random.Range excludes the upper bound, so each torque axis gets an
                // impulse of -20 to 19. This torque comes together with a 500-unit upward force
                // every 2 seconds.
                this.GetComponent<Rigidbody>().AddTorque(Random.Range(-20, 20), 0f, Random.Range(-20,20), ForceMode.Impulse);
            }
        }
    }
}
