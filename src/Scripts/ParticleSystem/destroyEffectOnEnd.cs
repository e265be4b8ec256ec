using UnityEngine;

public class destroyEffectOnEnd : MonoBehaviour {

	ParticleSystem[] systems;
	// Use this for initialization
	void Start () {
	
		systems = GetComponentsInChildren<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {

		for(int i = 0;  i < systems.Length; i ++)
		{
			if (systems[i].particleCount > 0)
				break;
			
			if(i == systems.Length - 1)
				Destroy(this.gameObject);
		}
	}
}
