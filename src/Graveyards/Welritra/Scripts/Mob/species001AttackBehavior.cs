/*
 * Moves a spawned projectile along its forward axis every frame and removes it once its particle
 * system has died out. It is also removed on touching a Player or Terrain collider. Only the
 * server applies damage, so a hit is counted once rather than on every peer.
 */
using UnityEngine;
using UnityEngine.Networking;

public class species001AttackBehavior : NetworkBehaviour
{
    SphereCollider collider;
    ParticleSystem particle;
    // Start is called before the first frame update
    public float attackSpeed;
    public float attackDamge;
    void Start()
    {
        collider = GetComponent<SphereCollider>();
        particle = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        // attackSpeed is in units per second, independent of frame rate.
        transform.position += transform.forward * attackSpeed * Time.deltaTime;

        if(!particle.IsAlive())
        {
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" || other.tag == "Terrain")
        {
            if(isServer && other.tag == "Player")
            {
                other.transform.GetComponent<PlayerManager>().TakeDmg(attackDamge);
            }

            Destroy(gameObject);
        }
    }    
}
