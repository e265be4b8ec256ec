/*
 * Moves a networked projectile forward every frame, spins it about its local z axis, and adds up
 * the distance it has flown. Once that distance reaches maxRange, or collisionDetected is called,
 * isEnable turns false and the projectile stops moving. After that the server spawns one explosion
 * effect over the network. The object is destroyed once no TrailRenderer is left among its
 * children. Start caches isServer so that child components can read it through
 * GetServerConfirmation.
 */
using UnityEngine;
using UnityEngine.Networking;

public class baseProjectileBehavior : NetworkBehaviour {
	/// <summary>
	/// A SyncVar, so the value set on the server is replicated to clients.
	/// </summary>
	[SyncVar]private bool isEnable;

	private bool onServerBool;    
	private Transform projectileTransform;

	[Header("velocidade do Projectil")]
    public float baseSpeed = 10f;

	[Header("Dano")]
    public float projectileDamage;

	[Header("Velocidade de rotaçao")]
	public float angularVelocity = 3f;

	[Header("Distancia maxima")]
	public float maxRange;
	private float traveledDistance;
	private int shooterID;
	private Vector3 oldPosition;

	public SphereCollider collider;

	[SerializeField]private GameObject explosionEffect;
	private GameObject objToSpawn;
	/// <summary>
	/// Keeps the explosion to a single spawn, even though the disabled branch runs on every frame
	/// until the object is destroyed.
	/// </summary>
	private bool didSpawnEffect;

	void Start () {
		onServerBool = isServer;
		isEnable = true;
		projectileTransform = transform;
		oldPosition = projectileTransform.position;
		traveledDistance = 0;
	}
	
	void Update () {
		if(!isEnable){
			// NetworkServer.Spawn is a server call, so clients skip this step and receive the
			// spawned effect instead.
			if(isServer && !didSpawnEffect){
				objToSpawn = explosionEffect;
				objToSpawn.transform.position = transform.position;
				objToSpawn =  Instantiate(objToSpawn);
				NetworkServer.Spawn(objToSpawn);
				didSpawnEffect = true;
			}
			// Destruir o objeto quando seus filhos terminarem
			if(GetComponentInChildren<TrailRenderer>() == null)
				Destroy(gameObject);
			else
				return;
			Destroy(collider);
		}

		// With baseSpeed 10 and a 0.02 s frame, the projectile advances 0.2 units along its
		// forward axis.
		projectileTransform.position += projectileTransform.forward * baseSpeed * Time.deltaTime;
		projectileTransform.Rotate(0,0,angularVelocity*Time.deltaTime, Space.Self);
		CalculateTraveledDistance();
	}

	public void SetRangeMultiplier(float rangeMult){
		// Multiplies the current value, so repeated calls compound: a range of 20 scaled by 1.5
		// twice becomes 45.
		maxRange *= rangeMult;
	}

	void CalculateTraveledDistance(){
		// Sums the movement since the last frame, so the total grows by about baseSpeed times
		// deltaTime each frame.
		traveledDistance += Vector3.Distance(oldPosition, projectileTransform.position);
		oldPosition = projectileTransform.position;
		if(traveledDistance >= maxRange){
			isEnable = false;
		}
	}

	public bool GetServerConfirmation{
		get{
			return onServerBool;
		}
	}
	public bool GetProjectileEnable{
		get{
			return isEnable;
		}
	}

	public Vector3 GetCurrentPosition{
		get{
			return projectileTransform.position;
		}
	}
	public Vector3 GetOldPosition{
		get{
			return oldPosition;
		}
	}

	public float GetProjectileDmg{
		get{
			return projectileDamage;
		}
	}

	public void collisionDetected(){
		isEnable = false;
	}

	public int shootByPlayerID{
		get{
			return shooterID;
		}
		set{
			shooterID = value;
		}
	}
	
}
