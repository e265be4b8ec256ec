/*
 * Drives one mob through three modes chosen by an index: a meteor mode that picks a landing point
 * near the lowest-HP player, or in the busiest area from OnServerAIController, and flies there in
 * a straight line; a fight mode that paths a NavMeshAgent to the target and attacks when in range
 * with a clear line of sight; and a jump mode that flies back to the spawner. Update dispatches on
 * the index every frame, the meteor mode runs in two phases guarded by _aiCalculationDone, and
 * modes hand off by writing the index. The agent is enabled only in fight mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;


public class MobAiController : MonoBehaviour {

  /*States
   * 0 = Meteor State
   * 1 = Fight
   * 2 = Jump State
   * 
   * */

  [SerializeField]
  private NavMeshAgent _navMeshAgent;


  
  /// <summary>
  /// Values outside 0 to 2 hit the default branch, so the mob idles unless the spawner-distance
  /// check in Update forces jump mode.
  /// </summary>
  private short _mobStateIndex;

  private int _layerMask;

  /// <summary>
  /// False means meteor mode must still pick a landing point; it turns true only once that point is
  /// snapped to the nav mesh, and is cleared on landing and in jump mode so the next meteor pass
  /// picks again.
  /// </summary>
  private bool _aiCalculationDone;

  private GameObject _mobGameObject;

  /// <summary>
  /// Filled once in Start, so players tagged later are never considered; the single-player branches
  /// read index 0.
  /// </summary>
  private GameObject[] _playersInGame;

  private List<GameObject> _visiblePlayers;


  private OnServerAIController _serverAIController;

  private GameObject _mostUsedArea;

  private RaycastHit _raycastHit;

  private NavMeshHit _navMeshHit;

  private GameObject _targetPlayer;

  private NavMeshPath _meshPath;

  /// <summary>
  /// Units per second for both the meteor fall and the flight back to the spawner.
  /// </summary>
  public float _fallVelocity;

  private float _timeToFallTimer;

  public float _timeToFall;

  private bool _mobIsMoving;

  private bool _mobIsSetToAttack;

  private Vector3 _aiTargetPosition;

  private Vector3 _fallDirection;

  private Vector3 _targetDirection;

  void Start ()
  {
    // Bits 9 and 10 are set and then inverted, so every raycast below ignores colliders on those
    // two layers and can hit anything else.
    _layerMask = 1 << 9 | 1 << 10;
    _layerMask = ~_layerMask;

    _mobStateIndex = 0;

    _aiCalculationDone = false;

    // The object that moves is the parent carrying MobController; the agent is also taken from a
    // parent.
    _mobGameObject = GetComponentInParent<MobController> ().gameObject;

    _playersInGame = GameObject.FindGameObjectsWithTag ("Player");

    _visiblePlayers = new List<GameObject> ();

    _serverAIController = 
      GameObject.FindGameObjectWithTag ("AIController").GetComponent<OnServerAIController> ();

    _navMeshAgent = GetComponentInParent<NavMeshAgent> ();

    // Kept off until fight mode, so the meteor and jump modes can set the transform position
    // directly.
    _navMeshAgent.enabled = false;

    _meshPath = new NavMeshPath ();

    _mobIsMoving = false;

    _mobIsSetToAttack = false;
	}


  public void Update ()
  {
    _raycastHit = new RaycastHit ();
    // Being more than 600 units from the spawner overrides any mode; jump mode then keeps running
    // until within 5 units, even after the distance falls below 600.
    if (Vector3.Distance(_mobGameObject.transform.position, 
      _mobGameObject.GetComponent<MobController> ().GetMobSpawnerPosition.position) > 600)
    {
      _mobStateIndex = 2;
    }

    switch (_mobStateIndex)
    {
      case 0:
        MeteorStateUpdate ();
        break;

      case 1:
        FightStateUpdate ();
        break;

      case 2:
        JumpStateUpdate ();
        break;

      default:
        return;
    }
  }

  private void MeteorStateUpdate ()
  {
    if (!_aiCalculationDone)
    {
      // Rerolled on every frame the calculation is still pending; e.g. _timeToFall 2 gives a wait
      // of 2 to 5 seconds before the fall.
      _timeToFallTimer = _timeToFall + Random.Range(0.0f, 3.0f);
      _mobIsMoving = false;

      _mobIsSetToAttack = false;

      _navMeshAgent.enabled = false;

      _visiblePlayers.Clear ();

      _targetPlayer = null;


      // Two or more players; the else branch handles the single-player case through index 0.
      if (_playersInGame.Length > 1)
      {
        foreach (GameObject player in _playersInGame)
        {
          // A player counts as visible when the first non-ignored collider on the segment from mob
          // to player is tagged Player; that collider may belong to another player in between, and
          // the checked player is still added.
          if (Physics.Raycast(_mobGameObject.transform.position, player.transform.position - 
            _mobGameObject.transform.position, 
            out _raycastHit,
            Vector3.Distance(_mobGameObject.transform.position, player.transform.position), _layerMask))
          {
            if (_raycastHit.collider.tag == "Player")
            {
              _visiblePlayers.Add(player);
            }
          }
        }

        // Keeps the visible player with the lowest current HP; on a tie the earlier one stays,
        // since only a strictly lower value replaces it.
        if (_visiblePlayers.Count > 0)
        {
          for (int i = 0; i < _visiblePlayers.Count; i++)
          {
            if (i == 0)
            {
              _targetPlayer = _visiblePlayers [i];
            }
            else
            {
              if (_targetPlayer.GetComponent<PlayerManager>().getCurrentHP >
                _visiblePlayers [i].GetComponent<PlayerManager> ().getCurrentHP)
              {
                _targetPlayer = _visiblePlayers [i];
              }
            }
          }
        }
        else
        {
          // Nobody visible: starts from a random player and replaces it whenever another has
          // strictly lower HP, so the result is a lowest-HP player and the random pick survives
          // only if it already has the lowest HP.
          for (int i = 0; i < _playersInGame.Length; i++)
          {
            if(i == 0)
            {
              _targetPlayer = _playersInGame [Random.Range (0, _playersInGame.Length)];
            }

            if (_targetPlayer.GetComponent<PlayerManager>().getCurrentHP >
                _playersInGame [i].GetComponent<PlayerManager>().getCurrentHP)
            {
              _targetPlayer = _playersInGame [i];
            }
          }
        }

        // With a clear line the landing point is 1 to 2 units behind the target, against its
        // facing; if the ray hits nothing at all, the point from the previous calculation is kept.
        if (Physics.Raycast(_mobGameObject.transform.position, _targetPlayer.transform.position -
          _mobGameObject.transform.position,
          out _raycastHit,
          Vector3.Distance (_mobGameObject.transform.position, _targetPlayer.transform.position), _layerMask))
        {
          Debug.Log (_raycastHit.collider.transform.name);
          if (_raycastHit.collider.tag == "Player")
          {
            _aiTargetPosition = _targetPlayer.transform.position;
            _aiTargetPosition += Random.Range (1.0f, 2.0f) * -_targetPlayer.transform.forward;
          }
          
          else
          { 
            // Something blocks the view, so the point on the busiest area's box nearest the target
            // player is used instead.
            _mostUsedArea = _serverAIController.GetMostUsedArea;
            _aiTargetPosition = _mostUsedArea.transform.GetComponent<BoxCollider> ().
              ClosestPoint (_targetPlayer.transform.position);

            // If any collider also lies between the mob and that point, it falls back to the
            // area's sub-area, at its point nearest the first player in the array, or, with no
            // children, to a random x and z inside the box at its top height.
            if (Physics.Raycast(_mobGameObject.transform.position, _aiTargetPosition - 
              _mobGameObject.transform.position,
              out _raycastHit,
              Vector3.Distance (_mobGameObject.transform.position, _aiTargetPosition), _layerMask))
            {
              if (_mostUsedArea.transform.childCount > 0)
              {
                _aiTargetPosition = _mostUsedArea.GetComponent<AreaUsage> ().GetSubArea.GetComponent<BoxCollider>() 
                  .ClosestPoint (_playersInGame [0].transform.position);
              }
              else
              {
                _aiTargetPosition = new Vector3 (
                  Random.Range (
                    _mostUsedArea.GetComponent<BoxCollider> ().bounds.min.x,
                    _mostUsedArea.GetComponent<BoxCollider> ().bounds.max.x
                  ),
                  _mostUsedArea.GetComponent<BoxCollider> ().bounds.max.y,
                  Random.Range (
                    _mostUsedArea.GetComponent<BoxCollider> ().bounds.min.z,
                    _mostUsedArea.GetComponent<BoxCollider> ().bounds.max.z
                  )
                );
              }

            }


          }
          
        }


      }

      else
      {
        // Single player: the same landing-point rules as above, applied to the only entry.
        _targetPlayer = _playersInGame [0];
        if (Physics.Raycast(_mobGameObject.transform.position, _targetPlayer.transform.position -
          _mobGameObject.transform.position,
          out _raycastHit,
          Vector3.Distance(_mobGameObject.transform.position, _targetPlayer.transform.position), _layerMask))
        {
          if (_raycastHit.collider.tag == "Player")
          {
            _aiTargetPosition = _targetPlayer.transform.position;

            _aiTargetPosition +=  Random.Range (1.0f, 2.0f) * -_targetPlayer.transform.forward;
          }

          else
          {

            _mostUsedArea = _serverAIController.GetMostUsedArea;

            _aiTargetPosition = _mostUsedArea.transform.GetComponent<BoxCollider> ().
              ClosestPoint (_targetPlayer.transform.position);


            if (Physics.Raycast(_mobGameObject.transform.position, _aiTargetPosition - 
              _mobGameObject.transform.position,
              out _raycastHit,
              Vector3.Distance (_mobGameObject.transform.position, _aiTargetPosition), _layerMask))
            {
              if (_mostUsedArea.transform.childCount > 0)
              {
                _aiTargetPosition = _mostUsedArea.GetComponent<AreaUsage> ().GetSubArea.GetComponent<BoxCollider>() 
                  .ClosestPoint (_playersInGame [0].transform.position);
              }
              else
              {
                _aiTargetPosition = new Vector3 (
                  Random.Range (
                    _mostUsedArea.GetComponent<BoxCollider> ().bounds.min.x,
                    _mostUsedArea.GetComponent<BoxCollider> ().bounds.max.x
                  ),
                  _mostUsedArea.GetComponent<BoxCollider> ().bounds.max.y,
                  Random.Range (
                    _mostUsedArea.GetComponent<BoxCollider> ().bounds.min.z,
                    _mostUsedArea.GetComponent<BoxCollider> ().bounds.max.z
                  )
                );
              }

            }
          }
        }
      }

      // The point is accepted only if a nav mesh position lies within 2 units; it is then snapped
      // there and the flight direction fixed. Otherwise the whole calculation, timer roll
      // included, repeats next frame.
      if (NavMesh.SamplePosition (_aiTargetPosition, out _navMeshHit, 2.0f, NavMesh.AllAreas))
      {
        _aiTargetPosition = _navMeshHit.position;

        _fallDirection = _aiTargetPosition - _mobGameObject.transform.position;
        
        _fallDirection = Vector3.Normalize (_fallDirection);
        
                                                                    
        _aiCalculationDone = true;
      }      
    }

    else
    {
      // The direction is not recomputed during the fall, so the mob moves along a straight line
      // toward the snapped point.
      if (_timeToFallTimer <= 0)
      {
        // Within 1 unit the mob is placed on the nearest nav mesh position within 2 units, enters
        // fight mode, clears the flag so a later meteor pass recalculates, and triggers the
        // explosion on MobController.
        if (Vector3.Distance (_mobGameObject.transform.position, _aiTargetPosition) <= 1.0f)
        {
          NavMesh.SamplePosition (_mobGameObject.transform.position, out _navMeshHit, 2.0f, NavMesh.AllAreas);
          _mobGameObject.transform.position = _navMeshHit.position;
          _mobStateIndex = 1;
          _aiCalculationDone = false;

          _mobGameObject.GetComponent<MobController>().MeteorExplosion();
        }
        else
        {          
          // E.g. _fallVelocity 20 at 60 frames per second moves about 0.33 units per frame.
          _mobGameObject.transform.position += _fallDirection * _fallVelocity * Time.deltaTime;
        }


      }

      else
      {
        _timeToFallTimer -= Time.deltaTime;
      }
      
    }
  }

  private void FightStateUpdate ()
  {
    // Turned on every fight frame because the meteor and jump modes leave the agent disabled.
    _navMeshAgent.enabled = true; 
    if (_playersInGame.Length > 1)
    {
      // Switches to any player with strictly lower HP than the current target, which starts as the
      // one chosen in meteor mode; e.g. HPs 50, 20, 20 with the target at 50 end on index 1.
      for (int i = 0; i < _playersInGame.Length; i++)
      {
        if (_playersInGame [i].GetComponent<PlayerManager> ().getCurrentHP <
          _targetPlayer.GetComponent<PlayerManager>().getCurrentHP)
        {
          _targetPlayer = _playersInGame [i];
        }
      }

      // Inside GetMobRange the mob checks line of sight before attacking; outside it only paths
      // toward the target.
      if (Vector3.Distance (_mobGameObject.transform.position, _targetPlayer.transform.position)
        <= _mobGameObject.GetComponent<MobController> ().GetMobRange)
      {
        if (Physics.Raycast(_mobGameObject.transform.position, _targetPlayer.transform.position - 
          _mobGameObject.transform.position, 
          out _raycastHit,
          Vector3.Distance(_mobGameObject.transform.position, _targetPlayer.transform.position), _layerMask))
        {
          // Clear sight: stop the agent, face the target on the horizontal plane, set the attack
          // flag and call MobAttack, which repeats on every frame this holds.
          if (_raycastHit.transform.tag == "Player")
          {
            if (!_navMeshAgent.isStopped)
            {
              _navMeshAgent.isStopped = true;
            }
            _targetDirection = _targetPlayer.transform.position - _mobGameObject.transform.position;

            // The Lerp factor is deltaTime times angularSpeed and is clamped at 1; e.g.
            // angularSpeed 120 at deltaTime 0.0167 gives about 2, so the mob faces the flat
            // direction within one frame.
            _mobGameObject.transform.forward =
              Vector3.Lerp (_mobGameObject.transform.forward,
                new Vector3(_targetDirection.x, 0, _targetDirection.z), Time.deltaTime * _navMeshAgent.angularSpeed);
            
            _mobIsSetToAttack = true;
            _mobIsMoving = false;
            AttackRoutine ();
          }

          else
          {
            _mobIsMoving = true;
            _mobIsSetToAttack = false;

            // Blocked sight inside range: the agent follows a full path to the target when one
            // exists.
            _navMeshAgent.CalculatePath (_targetPlayer.transform.position, _meshPath);

            if (_meshPath.status == NavMeshPathStatus.PathComplete)
            {
              _navMeshAgent.path = _meshPath;
              if (_navMeshAgent.isStopped)
              {
                _navMeshAgent.isStopped = false;
              }
            }
            else
            {
              // Without a full path, being within 1 unit of the agent's current destination hands
              // the mob to jump mode, which returns it to the spawner.
              if (Vector3.Distance (_navMeshAgent.transform.position, _navMeshAgent.destination) < 1.0f)
              {
                _mobStateIndex = 2;
              }
            }           
          }
        }
      }
      else
      {
        // Out of range: a full path is followed; when CalculatePath returns false nothing changes
        // this frame.
        if (_navMeshAgent.CalculatePath (_targetPlayer.transform.position, _meshPath))
        {
          if (_meshPath.status == NavMeshPathStatus.PathComplete)
          {
            _mobIsSetToAttack = false;
            _mobIsMoving = true;

            _navMeshAgent.path = _meshPath;
            if (_navMeshAgent.isStopped)
            {
              _navMeshAgent.isStopped = false;
            }
          }
          else
          {
            // Partial path: it is still assigned and the agent resumes, and once within 2.5 units
            // of that destination the mob switches to jump mode.
            _navMeshAgent.CalculatePath (_targetPlayer.transform.position, _meshPath);

            _navMeshAgent.path = _meshPath;
            if (_navMeshAgent.isStopped)
            {
              _navMeshAgent.isStopped = false;
            }

            if (Vector3.Distance( _navMeshAgent.transform.position, _navMeshAgent.destination) < 2.5f)
            {
              _mobStateIndex = 2;
            }
          }
        }
      }
    }
    else
    {
      // Single player: the same range, sight and path rules, always aimed at index 0.
      _targetPlayer = _playersInGame [0];

      if (Vector3.Distance (_mobGameObject.transform.position, _targetPlayer.transform.position)
        <= _mobGameObject.GetComponent<MobController> ().GetMobRange)
      {
        if (Physics.Raycast(_mobGameObject.transform.position, _targetPlayer.transform.position - 
          _mobGameObject.transform.position, 
          out _raycastHit,
          Vector3.Distance(_mobGameObject.transform.position, _targetPlayer.transform.position), _layerMask))
        {
          if (_raycastHit.transform.tag == "Player")
          {
            if (!_navMeshAgent.isStopped)
            {
              _navMeshAgent.isStopped = true;
            }
            _targetDirection = _targetPlayer.transform.position - _mobGameObject.transform.position;

            _mobGameObject.transform.forward =

              Vector3.Lerp (_mobGameObject.transform.forward,
                new Vector3(_targetDirection.x, 0, _targetDirection.z), Time.deltaTime * _navMeshAgent.angularSpeed);
            

            _mobIsSetToAttack = true;
            _mobIsMoving = false;

            AttackRoutine ();
          }
          else
          {
            _mobIsMoving = true;
            _mobIsSetToAttack = false;

            _navMeshAgent.CalculatePath (_targetPlayer.transform.position, _meshPath);
            
            if (_meshPath.status == NavMeshPathStatus.PathComplete)
            {
              _navMeshAgent.path = _meshPath;
              if (_navMeshAgent.isStopped)
              {
                _navMeshAgent.isStopped = false;
              }
            }

            else
            {

              if (Vector3.Distance (_navMeshAgent.transform.position, _navMeshAgent.destination) < 1.0f)
              {
                _mobStateIndex = 2;
              }
            }
          }
        }
      }
      else
      {
        

        if (_navMeshAgent.CalculatePath (_targetPlayer.transform.position, _meshPath))
        {
          if (_meshPath.status == NavMeshPathStatus.PathComplete)
          {
            _mobIsSetToAttack = false;
            _mobIsMoving = true;

            _navMeshAgent.path = _meshPath;
            if (_navMeshAgent.isStopped)
            {
              _navMeshAgent.isStopped = false;
            }
          }
          else
          {
            _navMeshAgent.CalculatePath (_targetPlayer.transform.position, _meshPath);

            _navMeshAgent.path = _meshPath;
            if (_navMeshAgent.isStopped)
            {
              _navMeshAgent.isStopped = false;
            }

            if (Vector3.Distance( _navMeshAgent.transform.position, _navMeshAgent.destination) < 2.5f)
            {
              _mobStateIndex = 2;
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Clears the flags and the meteor flag so the next meteor pass starts fresh, and keeps the agent
  /// off because this mode moves the transform directly.
  /// </summary>
  private void JumpStateUpdate ()
  {
    _mobIsMoving = false;
    _mobIsSetToAttack = false;

    _aiCalculationDone = false;

    _navMeshAgent.enabled = false;

    _aiTargetPosition = _mobGameObject.GetComponent<MobController> ().GetMobSpawnerPosition.position;

    // Within 5 units of the spawner the mob returns to meteor mode; otherwise it moves straight
    // toward the spawner at _fallVelocity, recomputing the direction each frame.
    if (Vector3.Distance(_mobGameObject.transform.position, _aiTargetPosition) < 5.0f)
    {
      _mobStateIndex = 0;
    }

    else
    {     
      _fallDirection = _aiTargetPosition - _mobGameObject.transform.position;
      _fallDirection = Vector3.Normalize (_fallDirection);


      _mobGameObject.transform.position += _fallDirection * _fallVelocity * Time.deltaTime;
    }
  }






  public short GetMobAIState
  {
    get{ return _mobStateIndex; }
  }

  public bool IsInAttackPosition
  {
    get{ return _mobIsSetToAttack; }
  }

  public bool IsMobMoving
  {
    get { return _mobIsMoving; }
  }

  public Vector3 GetTargetPosition
  {
    get{ return _aiTargetPosition; }
  }

  /// <summary>
  /// Write-only mode switch for other code; setting 0 resumes meteor mode in whatever phase
  /// _aiCalculationDone holds, and values outside 0 to 2 leave the mob idle.
  /// </summary>
  public short ForceMobState
  {
    set
    {
      _mobStateIndex = value;
    }
  }

  public float ForceFallVelocity
  {
    get { return _fallVelocity; }

    set { _fallVelocity = value; }  
  }

  /// <summary>
  /// Hands the current target to MobController.MobAttack; called on every frame the attack
  /// conditions hold.
  /// </summary>
  void AttackRoutine ()
  {
    _mobGameObject.GetComponent<MobController> ().MobAttack (_targetPlayer);
  }

}
