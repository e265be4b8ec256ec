/*
 * Spawns the prefab list in rotation on the server, one per spawInterval. It reports a wave as
 * done after _object.Length × roundNumber spawns, e.g. 3 prefabs in round 2 give 6 mobs.
 */
using UnityEngine;
using UnityEngine.Networking;

public class mobSpawner : NetworkBehaviour
{

	public GameObject[] _object;
	public float spawInterval = 1f;

	private GameObject objToSpawn;

	private int mobCount;
	private bool didSpawnMob;
	private float timeForNextMob;
	private int currentMobIndex;

	public bool SpawnMobs(int roundNumber)
    {
		
		// mobCount resets for the next wave, but currentMobIndex carries over.
		if(mobCount < _object.Length*roundNumber){
			if(!didSpawnMob){
				didSpawnMob = true;
				objToSpawn = Instantiate(_object[currentMobIndex], gameObject.transform.position, Quaternion.identity);
				NetworkServer.Spawn(objToSpawn);	
				currentMobIndex++;
				if(currentMobIndex == _object.Length){
					currentMobIndex = 0;
				}
			}else if(timeForNextMob >= spawInterval){
				mobCount++;
				timeForNextMob = 0;
				didSpawnMob = false;
			}else{
				timeForNextMob += Time.deltaTime;
			}
			return false;
		}else{
			mobCount = 0;
			return true;
		}
	}
}
