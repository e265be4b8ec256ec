/*
 * A projectile that flies forward every frame and removes itself on hitting a player or terrain,
 * or once all its particles finish. Damage is applied only on the server.
 */
using UnityEngine;
using UnityEngine.Networking;

public class species005AttackBehavior : NetworkBehaviour
{
    SphereCollider collider;
    ParticleSystem[] particles;
    // Start is called before the first frame update
    public float attackSpeed;
    public float attackDamge;

    void Start()
    {
        collider = GetComponent<SphereCollider>();
        particles = GetComponentsInChildren<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        transform.position += transform.forward * attackSpeed * Time.deltaTime;

        // The loop breaks at the first live system, and reaching the last index means none are
        // alive. With no particle systems, this loop never destroys the object.
        for (int i = 0; i < particles.Length; i++)
        {
            if (particles[i].IsAlive())
            {
                break;
            }

            if (i == particles.Length - 1)
            {
                Destroy(gameObject);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" || other.tag == "Terrain")
        {
            if (isServer && other.tag == "Player")
            {
                other.transform.GetComponent<PlayerManager>().TakeDmg(attackDamge);
            }

            Destroy(gameObject);
        }
    }
}
