/*
 * Drives one networked enemy. On the server, each frame steps a MobAiController, reads its numeric
 * state and target point, and pushes both to clients through ClientRpc calls. Every peer then uses
 * that state to either hide the body behind a "meteor" phase with particle effects or show the
 * mesh. Health is lowered on the server by TakeDamage and mirrored to clients, and LateUpdate
 * removes the object once it reaches zero. MobAttack picks one of four patterns by mob type,
 * spawns attack objects through NetworkServer, and hands control back by forcing the AI into state
 * 2.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.AI;

public class MobController : NetworkBehaviour
{
    public string mobName;
    public int mobKillPoints;
    gameStateManager stateManager;

    //baics stats
    [Header("Vida maxima")]
    public float maxHP;
    /// <summary>
    /// Written on the server; clients receive it only through RpcUpdateMobHp.
    /// </summary>
    float currentHP;
    public float mobRange;

    //basics fx
    public ParticleSystem targetPositionIdicator;
    public ParticleSystem meteorSParticleSystem;
    [SerializeField]
    GameObject explosionPrefab;
    //basic attack fx
    [SerializeField]
    GameObject mobAttackObject;

    GameObject objToSpawn;
    Vector3 targetPosition;

    //coisas de AI
    //objeto do gameController
    public GameObject AIController;
    /// <summary>
    /// Assigned only on the server; clients never set it and destroy the AIController object in
    /// Start.
    /// </summary>
    MobAiController mobAiController;
    //state da AI
    short currentMobState;
    bool mobIsMoving;
    //render do boneco
    MeshRenderer mobMeshrender;
    //o tranform de spawn
    Transform mobSpawn;
    //nav ma mesh
    NavMeshAgent mobAgent;
    //attack components
    public enum mobType
    {
        giant02,
        species001,
        species003,
        species005
    };
    /// <summary>
    /// Selects which branch of MobAttack runs.
    /// </summary>
    public mobType mob;

    /// <summary>
    /// Grows by Time.deltaTime inside MobAttack until it reaches timeToAttaque; every mob type
    /// shares it.
    /// </summary>
    float attackTimer;
    public float timeToAttaque;
    public float attackInterval;
    /// <summary>
    /// Gap between shots inside one species001 burst.
    /// </summary>
    float attackIntervalTimer;
    bool attacked;
    /// <summary>
    /// Size of the next species001 burst. It starts at 1 and grows by one after each burst, so
    /// bursts fire 1, 2, 3... shots.
    /// </summary>
    int attackCounter = 1;
    int attacksDone;

    //calls
    void Start()
    {
        mobMeshrender = GetComponent<MeshRenderer>();
        mobAgent = GetComponent<NavMeshAgent>();
        //starts only after the map 
        mobAgent.enabled = false;
        //efect do particulas
        targetPositionIdicator.Play();
        meteorSParticleSystem.Play();

        if (isServer)
        {
            stateManager = GameObject.Find("gameStateManager").GetComponent<gameStateManager>();
            attackTimer *= UnityEngine.Random.Range(0.5f, 1.5f);
            // Starting this timer full lets the first shot of a species001 burst fire as soon as
            // attackTimer has run out.
            attackIntervalTimer = attackInterval;
            currentHP = maxHP;
            RpcUpdateMobHp(currentHP);
            //buscar controle de mob no abject do game controler
            mobAiController = AIController.GetComponent<MobAiController>();
            // The initial state, HP and moving flag are broadcast once here, so clients start in
            // step with the server.
            RpcUpdateMobState(mobAiController.GetMobAIState);
            mobSpawn = GameObject.Find("mobSpawner").transform;
            mobIsMoving = mobAiController.IsMobMoving;
            RpcUpdateMobIsMoving(mobIsMoving);
        }
        else
        {
            // The AI runs only on the server, so clients remove its controller object.
            Destroy(AIController);
        }
    }

    void Update()
    {
        if (isServer)
        {
            // Stepped manually, before its state is read, so the state sent this frame is current.
            mobAiController.Update();
            currentMobState = mobAiController.GetMobAIState;
            RpcUpdateMobState(currentMobState);
            // The target is sampled only in state 0. In any other state, the last target keeps
            // being resent.
            if(currentMobState == 0)
            {
                targetPosition = mobAiController.GetTargetPosition;
            }
            RpcSetTargetIndicator(targetPosition);
        }

        // States 0 and 2 hide the mesh and play the meteor effect. Only state 0 also places and
        // plays the ground indicator at the target. Any other state shows the body and stops both
        // effects.
        if (currentMobState == 0 || currentMobState == 2)
        {
            mobMeshrender.enabled = false;
            //ortar o do solo no local de traget
            if (currentMobState == 0)
            {
                targetPositionIdicator.transform.position = targetPosition;
                
                if (!targetPositionIdicator.isPlaying)
                {
                    targetPositionIdicator.Play();
                }
            }
            else if (targetPositionIdicator.isPlaying)
            {
                targetPositionIdicator.Stop();
            }

            //efect do meteoro
            if (!meteorSParticleSystem.isPlaying)
            {
                meteorSParticleSystem.Play();
            }
        }
        else
        {
            if (targetPositionIdicator.isPlaying)
            {
                targetPositionIdicator.Stop();
            }

            if (meteorSParticleSystem.isPlaying)
            {
                meteorSParticleSystem.Stop();
            }

            mobMeshrender.enabled = true;
        }
    }

    void LateUpdate()
    {
        // Any path that drops HP to zero or below ends here: TakeDamage, KillMob, or an RPC value.
        if (currentHP <= 0.0f)
        {
            Destroy(gameObject);
        }
    }

    [ClientRpc]
    void RpcUpdateMobHp(float cHp)
    {
        // On a host the server copy is already authoritative, so the RPC must not overwrite it.
        if(!isServer)
            currentHP = cHp;
    }

    [ClientRpc]
    void RpcUpdateMobState(short mobState)
    {
        if (!isServer)
            currentMobState = mobState;
    }

    [ClientRpc]
    void RpcUpdateMobIsMoving(bool serverIsMobMoving)
    {
        if (!isServer)
            mobIsMoving = serverIsMobMoving;
    }

    [ClientRpc]
    void RpcSetTargetIndicator(Vector3 targetPosition)
    {
        // Unguarded: on a host it just reassigns the same value.
        this.targetPosition = targetPosition;
    }

    //getters e setters
    public float getMobHp
    {
        get { return currentHP; }
    }

    public float getMobMaxHp
    {
        get { return maxHP; }
    }

    public string GetMobName
    {
        get { return mobName; }
    }

    public float GetMobRange
    {
        get { return mobRange; }
    }

    public Transform GetMobSpawnerPosition
    {
        // Set only in the server's Start; on clients this stays null.
        get { return mobSpawn; }
    }

    public void KillMob()
    {
        // LateUpdate then destroys the object in the same frame.
        currentHP = 0f;
    }

    //metodos
    public void TakeDamage(float dmgAmount, int playerID)
    {
        Debug.Log("damage taked: " + dmgAmount);
        currentHP -= dmgAmount;
        // On the killing hit, confirms the kill for the Player whose ID matches and adds
        // mobKillPoints to the game state.
        if (currentHP <= 0)
        {
            foreach (GameObject g in GameObject.FindGameObjectsWithTag("Player"))
            {
                if (g.GetComponent<PlayerManager>().getPlayerID == playerID)
                {
                    g.GetComponent<PlayerManager>().playerKillConfirm();
                }
            }

            stateManager.addPoints(mobKillPoints);
        }
        // Sent on every hit, lethal or not, so clients track HP.
        RpcUpdateMobHp(currentHP);
    }

    public void MeteorExplosion()
    {
        // The position is set on the prefab before Instantiate, so the clone starts at the
        // meteor's target.
        objToSpawn = explosionPrefab;
        objToSpawn.transform.position = targetPosition;
        objToSpawn = Instantiate(objToSpawn);
        NetworkServer.Spawn(objToSpawn);
    }

    public void MobAttack(GameObject target)
    {
        // giant02 fires one aimed projectile each time the timer fills, then forces state 2. Each
        // attack speeds up the next cycle. With timeToAttaque 5 the delays run 4.25, 3.61, 3.07,
        // 2.61, then stop shrinking. A fall velocity of 30 becomes 36, then 43.2, then stops
        // growing.
        if(mob == mobType.giant02)
        {
            //jogar projetil
            if (attackTimer >= timeToAttaque)
            {
                attackTimer = 0f;
                //jogar projetil
                objToSpawn = mobAttackObject;
                objToSpawn.transform.position = transform.position;
                objToSpawn.transform.forward = target.transform.position - transform.position;
                objToSpawn = Instantiate(objToSpawn);
                NetworkServer.Spawn(objToSpawn);
                mobAiController.ForceMobState = 2;
                if (mobAiController.ForceFallVelocity < 40f)
                {
                    mobAiController.ForceFallVelocity *= 1.2f;
                }
                if (timeToAttaque > 3f)
                {
                    timeToAttaque *= 0.85f;
                }
            }
            else
            {
                attackTimer += Time.deltaTime;
            }
        }
        else if (mob == mobType.species001)
        {
            // species001 fires a burst of attackCounter shots spaced by attackInterval after the
            // initial delay. The call after the last shot resets the timers, enlarges the next
            // burst and forces state 2.
            if(attacksDone != attackCounter)
            {
                if (attackTimer >= timeToAttaque)
                {
                    if (attackIntervalTimer >= attackInterval)
                    {
                        //jogar projetil
                        objToSpawn = mobAttackObject;
                        objToSpawn.transform.position = transform.position;
                        objToSpawn.transform.forward = target.transform.position - transform.position;
                        objToSpawn = Instantiate(objToSpawn);
                        NetworkServer.Spawn(objToSpawn);
                        attacksDone += 1;
                        attackIntervalTimer = 0f;
                    }
                    else
                    {
                        attackIntervalTimer += Time.deltaTime;
                    }
                }
                else
                {
                    attackTimer += Time.deltaTime;
                }
            }
            else
            {
                attackCounter += 1;
                attacksDone = 0;
                attackTimer = 0f;
                attackIntervalTimer = attackInterval;
                //va pra proximo estado
                mobAiController.ForceMobState = 2;
            }    
        }
        else if (mob == mobType.species003)
        {
            //morre e gera o objeto de ataque
            objToSpawn = mobAttackObject;
            // species003 leaves its attack object where it stands and destroys itself, so this
            // branch runs once per mob.
            objToSpawn.transform.position = transform.position;

            objToSpawn = Instantiate(objToSpawn);

            NetworkServer.Spawn(objToSpawn);

            Destroy(this.gameObject);
        }
        else if (mob == mobType.species005)
        {
            if (attackTimer >= timeToAttaque)
            {
                // species005 alternates between two phases. When the timer first fills, it fires
                // eight copies turned 45*i degrees (0 to 315). When the timer fills again, it
                // forces state 2 and clears the flag.
                if (!attacked)
                {
                    attacked = true;
                    attackTimer = 0f;

                    for (int i = 0; i < 8; i++)
                    {
                        objToSpawn = mobAttackObject;
                        objToSpawn.transform.position = transform.position + transform.up;
                        objToSpawn.transform.forward = transform.forward;
                        // forward is reset before each turn, so the rotations do not add up across
                        // the loop.
                        objToSpawn.transform.Rotate(objToSpawn.transform.up, 45 * i);

                        objToSpawn = Instantiate(objToSpawn);

                        NetworkServer.Spawn(objToSpawn);
                    }
                }
                else
                {
                    mobAiController.ForceMobState = 2;
                    attacked = false;
                    attackTimer = 0f;
                }
            }
            else
            {
                attackTimer += Time.deltaTime;
            }
        }
    }

}
