/*
 * On the server, collects the child area detectors of _aiAreaDetection and, after the game starts,
 * picks each frame the one whose AreaUsage reports the longest used time, exposed through
 * GetMostUsedArea; every detector's timer is reset each _resetInterval seconds.
 */
using UnityEngine;
using UnityEngine.Networking;

public class OnServerAIController : NetworkBehaviour {

  private GameObject [] _aiAreaDetectors;

  public GameObject _aiAreaDetection;

  public gameStateManager gameState;

  [SerializeField]
  private GameObject _mostUsedArea;

  [SerializeField]
  private float _topTimeOnArea;
  

  public float _resetInterval;


  private float _timeToNextReset;



  void Start ()
  {
    // Clients remove both the detector hierarchy and this object, so area tracking exists only on
    // the server.
    if (!isServer)
    {
      Destroy (_aiAreaDetection);

      Destroy (gameObject);
    }
    else
    {
      _aiAreaDetectors = new GameObject[_aiAreaDetection.transform.childCount];

      for (int i = 0; i < _aiAreaDetection.transform.childCount; i++)
      {
        _aiAreaDetectors [i] = _aiAreaDetection.transform.GetChild (i).gameObject;
      }
      // Kept inactive until Update sees the game start and switches it on.
      _aiAreaDetection.SetActive (false);
    }
	}
	
	// Update is called once per frame
	void Update ()
  {
    if (gameState.HasGameStarted)
    {
      if (!_aiAreaDetection.activeInHierarchy)
      {
        _aiAreaDetection.SetActive (true);
      }
      CalculateMostUsedArea ();

      if (_timeToNextReset >= _resetInterval)
      {
        ResetAllTimers ();
      }
      else
      {
        _timeToNextReset += Time.deltaTime;
      }

    }
	}

  void CalculateMostUsedArea ()
  {
    // Ties go to the later child because of >=, so with all times at zero the last detector wins.
    _topTimeOnArea = 0.0f;
    foreach (GameObject aiArea in _aiAreaDetectors)
    {
      if (aiArea.GetComponent<AreaUsage> ().GetAreaUsedTime >= _topTimeOnArea)
      {
        _topTimeOnArea = aiArea.GetComponent<AreaUsage> ().GetAreaUsedTime;
        _mostUsedArea = aiArea;
      }
    }
  }

  void ResetAllTimers()
  {
    _timeToNextReset = 0.0f;

    foreach (GameObject aiArea in _aiAreaDetectors)
    {
      aiArea.GetComponent<AreaUsage> ().ResetTimer ();
    }
  }

  public GameObject GetMostUsedArea
  {
    get{ return _mostUsedArea; }
  }
}
