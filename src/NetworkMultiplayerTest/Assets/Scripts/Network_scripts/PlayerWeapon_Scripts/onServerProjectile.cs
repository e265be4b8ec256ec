/*
 * Trigger child that only acts on the server: on other instances it destroys itself in Start,
 * using the parent's GetServerConfirmation. Any hit not tagged Player or AIDetector disables the
 * projectile. Hits tagged "specie" or "giant" also pass its damage and shooter ID to
 * MobController.TakeDamage.
 */
using UnityEngine;

public class onServerProjectile : MonoBehaviour {

	public bool isServer;
	private baseProjectileBehavior mainProjectileBehavior;
	private bool hasCollided;
	private GameObject objCollided;

	void Start () {
		mainProjectileBehavior = GetComponentInParent<baseProjectileBehavior>();
		isServer = mainProjectileBehavior.GetServerConfirmation;
		if(!isServer){
			Destroy(gameObject);
		}
		hasCollided = false;
	}
	// Deteta apenas quando os objetos colidem sem fisica associada
	void OnTriggerEnter(Collider other){
		if(other.tag != "Player"){
			if(other.tag != "AIDetector"){
				hasCollided = true;
				mainProjectileBehavior.collisionDetected();

				if(other.tag != "playerProjectile"){
					if(other.tag == "specie" || other.tag == "giant"){
						objCollided = other.GetComponent<Transform>().gameObject;
						objCollided.GetComponent<MobController>().TakeDamage(mainProjectileBehavior.GetProjectileDmg, mainProjectileBehavior.shootByPlayerID);
						// Turns off this trigger after a mob hit.
						GetComponent<SphereCollider>().enabled = false;
					}
				}
			}
		}
	}

}
