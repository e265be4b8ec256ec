/*
 * Removes an explosion once none of its child particle systems has live particles left. While it
 * lasts, the server damages a Player inside its trigger.
 */
using UnityEngine;
using UnityEngine.Networking;

public class species003AttackEffect : NetworkBehaviour
{
    ParticleSystem[] particleSystems;
    public float explosionDamage = 15f;
    SphereCollider collider;

    // Start is called before the first frame update
    void Start()
    {
        collider = GetComponent<SphereCollider>();
        particleSystems = GetComponentsInChildren<ParticleSystem>();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        for (int i = 0; i < particleSystems.Length; i++)
        {
            if (particleSystems[i].particleCount > 0)
            {
                break;
            }

            // This is reached only if every earlier system was empty. With no particle systems at
            // all, the loop never runs and the object stays.
            if(i == particleSystems.Length - 1)
            {
                Destroy(gameObject);
            }
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (isServer)
        {
            if (other.tag == "Player")
            {
                other.GetComponent<PlayerManager>().TakeDmg(explosionDamage);
                // Disabling the trigger after a hit stops further OnTriggerStay calls on the
                // server, so a player is not damaged again each frame.
                collider.enabled = false;
            }
        }
    }

}
