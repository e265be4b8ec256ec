/*
 * Destroys itself once all of its particle systems are empty, and on the server damages a
 * Player-tagged collider staying in its trigger sphere.
 */
using UnityEngine;
using UnityEngine.Networking;

public class meteorExplosionBehavior : NetworkBehaviour {

  public float explosionDamage = 15.0f;
	ParticleSystem[] particleSystems;
  SphereCollider collider;
	// Use this for initialization
	void Start () {

    collider = GetComponent<SphereCollider>();
		particleSystems = GetComponentsInChildren<ParticleSystem>();
	}
	
	void LateUpdate () {

		for(int i = 0; i < particleSystems.Length; i ++)
		{
			if(particleSystems[i].particleCount > 0)
				break;

			if(i == particleSystems.Length - 1)
				Destroy(this.gameObject);
		}
	}

  void OnTriggerStay(Collider other)
  {
    if (isServer)
    {
      if(other.tag == "Player")
      {
        other.GetComponent<PlayerManager>().TakeDmg(explosionDamage);
        // Switching the sphere off after the first hit keeps later stays from repeating the
        // damage.
        collider.enabled = false;
      }
    }
  }
}
