/*
 * Tracks how long a Player-tagged collider stays inside this object's trigger, exposes the total
 * and a reset, and holds a linked sub-area object.
 */
using UnityEngine;

using UnityEngine.AI;

public class AreaUsage : MonoBehaviour{
    private BoxCollider _areaTrigger;

    [SerializeField]
    private float _timeOnArea;

    public GameObject _subArea;


    private void Start(){
        _areaTrigger = GetComponent<BoxCollider>();
        _timeOnArea = 0;
    }

    public float GetAreaUsedTime{
        get { return _timeOnArea; }
    }

    private void OnTriggerStay(Collider other){
        if (other.tag == "Player"){
            // Every Player collider that stays inside adds its own frame time, so two overlapping
            // players add twice per step.
            _timeOnArea += Time.deltaTime;
        }
    }


    public void ResetTimer(){
        _timeOnArea = 0;
    }

    public GameObject GetSubArea{
        get { return _subArea; }
    }
}
