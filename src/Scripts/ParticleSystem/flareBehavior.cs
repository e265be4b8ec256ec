using UnityEngine;

public class flareBehavior : MonoBehaviour {

	ParticleSystem system;
	// Use this for initialization
	void Start () {
	
		system = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
		if(!system.IsAlive())
			Destroy(this.gameObject);
	}
}
