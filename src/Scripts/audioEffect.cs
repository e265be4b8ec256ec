/*
 * Plays one random clip from audios, then each frame eases the volume toward baseVolume plus a
 * bonus for each specie-tagged and giant-tagged object in the scene.
 */
using UnityEngine;

public class audioEffect : MonoBehaviour {

	public AudioClip[] audios;

	AudioSource source;
	public float baseVolume = 0.08f;
	float currentCalculatedVolume;
	// Use this for initialization
	void Start () {
		source = GetComponent<AudioSource>();
		source.volume = baseVolume;
		source.clip = audios[Random.Range(0, audios.Length)];

		if(!source.isPlaying)
			source.Play();
	}
	
	// Update is called once per frame
	void Update () {

		currentCalculatedVolume = 0;
		foreach(GameObject g in GameObject.FindGameObjectsWithTag("specie")) currentCalculatedVolume  +=0.0045f;
		foreach(GameObject g in GameObject.FindGameObjectsWithTag("giant")) currentCalculatedVolume+=0.0065f;
		// For example, with two giants and baseVolume 0.08 the target is 0.093, and Lerp by
		// deltaTime closes only part of that gap each frame.
		source.volume = Mathf.Lerp(source.volume, baseVolume + currentCalculatedVolume, Time.deltaTime);
	}
}
