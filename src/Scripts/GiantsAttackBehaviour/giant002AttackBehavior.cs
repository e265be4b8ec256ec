/*
 * Moves a projectile forward each frame and destroys it once all child particle systems are dead,
 * or when it touches a Player or Terrain; only the server applies damage to a Player it hits.
 */
using UnityEngine;
using UnityEngine.Networking;
public class giant002AttackBehavior : NetworkBehaviour {

	SphereCollider collider;
	ParticleSystem[] particles;
	public float attackSpeed;
	public float attackDamge;
	// Use this for initialization
	void Start () 
	{
		collider = GetComponent<SphereCollider>();	
		particles = GetComponentsInChildren<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.position = transform.position + transform.forward * attackSpeed * Time.deltaTime;

		
		// The object is destroyed only when the last system is reached without finding a live one;
		// with no child systems the loop never runs and nothing is destroyed.
		for(int i = 0; i < particles.Length; i ++)
		{
			if(particles[i].IsAlive())
				break;

			if(i == particles.Length - 1)
				Destroy(this.gameObject);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player" || other.tag == "Terrain")
		{
			if(isServer)
		  	if(other.tag == "Player")
				other.transform.GetComponent<PlayerManager>().TakeDmg(attackDamge);
			
			Destroy(this.gameObject);
		}
	}
}
