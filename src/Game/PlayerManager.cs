using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;

public class PlayerManager : NetworkBehaviour
{

    #region Atributos

    // Referência aos gameObject, componentes e scripts do player
    public MeshRenderer playerBody;
    public Camera playerCamera;
    public Camera playerUICamera;
    public GameObject cellPhone;
    private Camera spectateCamera;
    public AudioListener listener;
    private playerLook playerLookScript;
    private gunController gunControllerScript;


    private bool localPlayer; //Guarda se a instancia desse script é do player local
                              //player id usando SyncVar

    [SyncVar]
    public int playerID;

    //Posicao, rotacao e rotacao da camera do player sincronizadas pelo servidor
    [SyncVar(hook = "OnPlayerPositionChange")]
    private Vector3 playerPosition;
    [SyncVar(hook = "OnPlayerRotationChange")]
    private Quaternion playerRotation;
    [SyncVar(hook = "OnPlayerCameraRotationChange")]
    private Quaternion playerCameraRotation;

    // Referência as statudas das armas usando SyncVar
    [SyncVar(hook = "OnChangeWeaponD")]
    [Header("Valores dos status da arma")]
    public int weaponD;
    [SyncVar(hook = "OnChangeWeaponR")]
    public int weaponR;
    [SyncVar(hook = "OnChangeWeaponS")]
    public int weaponS;
    private int upgradepoints;


    //sistema de vida do player
    [SyncVar(hook = "OnChangePlayerHP")]
    public float playerHp;

    //Sistema de placar de jogo
    [SyncVar(hook= "OnPlayerKillChange")]
    [Header("Kills e mortes do jogador")]
    public int playerKills;
    [SyncVar(hook = "OnPlayerDeathsChange")]
    public int playerDeaths;

    //Informações se o player esta pronto para começar o jogo e
    //Estado do jogo
    [SerializeField]
    bool playerReady;
    [SerializeField]
    bool gameStarted;

    [Header("GUI do cliente")]
    public GameObject clientGUI; //Gui generica do cliente
    public GameObject onWeaponGUI; //Gui das upgrades nas armas

    //Transform dos canos da arma para spawn dos tiros
    //o array se refere aos canos da unidade em posse.
    //para facilitar a lista ordenada, armas com mais canos comecam com 1, 2 8 ...
    [Header("Saida da bala")]
    public Transform[] gunBarrelsTransform;

    //Array com os possiveis prefabs de projéteis que serão simulados
    [Header("Prefabs de projecteis")]
    public GameObject[] projectilesPrefabs;

    //Efeitos ligados ao disparo realizado pelo player
    [Header("Efeito ao disparar")]
    public GameObject[] gunFireEffects;

    //Startposition usado para definir onde o player ira realizar o spawn
    private NetworkStartPosition[] startPositions;

    #endregion

    void Start() {
        //Define a start position 
        startPositions = FindObjectsOfType<NetworkStartPosition>();

        // Cached here and used by the hooks and Update.
        localPlayer = isLocalPlayer; 
        
        //Caso a instancia seja no servidor, inicializa valores do player
        if (isServer)
        {
            // The id is the player count when this object starts on the server, so it depends on
            // join order.
            playerID = NetworkManager.singleton.numPlayers;
            playerHp = 100;
            weaponD = 1;
            weaponR = 1;
            weaponS = 1;
            upgradepoints = 0;
            // upgradepoints isn't a SyncVar, so the server pushes it by Rpc; the server skips its
            // own copy inside the Rpc.
            RpcOnchangeUpgradePoints(upgradepoints);
        }

        //Muda o nome do gameObject para o id do player
        transform.name = "playerID " + playerID;

        //Busca referencia para cãmera spectador
        spectateCamera = GameObject.Find("spectateCamera").GetComponent<Camera>();

        //Busca referencia para os scripts do player
        playerLookScript = GetComponentInChildren<playerLook>();
        gunControllerScript = GetComponentInChildren<gunController>();

        //Oculta e ativa componentes se a instância for do player local
        if (localPlayer)
        {
            // The local player's own body is hidden so the first-person camera doesn't render it.
            playerBody.enabled = false;
        }
        else
        {
            playerBody.enabled = true;
        }
                
        //Ativar ou desativa componentes comuns a todos os jogadores
        //Script responsáveis por input so seriam ativados pro player local
        listener.enabled = localPlayer;
        playerCamera.enabled = localPlayer;
        playerUICamera.enabled = localPlayer;
        playerLookScript.enabled = localPlayer;
        gunControllerScript.enabled = localPlayer;

        //gui de controles do player ativado apenas no cliente local
        cellPhone.SetActive(localPlayer);
        clientGUI.SetActive(localPlayer);
        onWeaponGUI.SetActive(localPlayer);

        // Both flags start false on every instance.
        playerReady = false;
        gameStarted = false;
    }

    void Update()
    {
        //O player local envia sua posicao e rotacoes ao servidor
        if (localPlayer)
        {
            // Sent every frame; the server holds the pose in SyncVars and fans it out to the other
            // clients.
            CmdUpdatePlayerPosition(transform.position, transform.rotation);
            CmdUpdateCameraRotation(playerCamera.transform.rotation);
        }
        else if (!isServer && !isLocalPlayer)
        {
            //Interpola a representacao dos players remotos nos clientes
            if (playerPosition != transform.position || playerCameraRotation != playerCamera.transform.rotation)
            {
                // The factor deltaTime * 10 closes a share of the gap each frame; at 60 fps that
                // is about 0.17 of the remaining distance.
                transform.position = Vector3.Lerp(transform.position, playerPosition, Time.deltaTime * 10);
                transform.rotation = Quaternion.Lerp(transform.rotation, playerRotation, Time.deltaTime * 10);
                // Keeps only yaw so the body stays upright; pitch lives on the camera.
                transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
                playerCamera.transform.rotation = Quaternion.Lerp(playerCamera.transform.rotation, playerCameraRotation, Time.deltaTime * 10);
            }
        }

        //No servidor, registra a morte do player e restaura sua vida
        if (isServer && playerHp <= 0)
        {
            playerDeaths += 1;
            playerHp = 100;
        }
    }

    public bool getLocalConfirmation
    {
        get { return localPlayer; }
    }

    // Retorna a referência para a camera do player
    public Camera GetPlayerUICamera
    {
        get
        {
            return playerUICamera;
        }
    }

    //Chamadas que retornam os valores dos status das armas
    public void getWeaponStatus(ref int d, ref int r, ref int s)
    {
        d = weaponD;
        r = weaponR;
        s = weaponS;
    }

    //Retorna o dano atual da arma
    public int GetWeaponDamage
    {
        get
        {
            return weaponD;
        }
    }

    //Retorna a ataque por segundo da arma em posse do player
    public int GetWeaponAS
    {
        get
        {
            return weaponS;
        }
    }

    //Retorna o range da arma em posse do player
    public int GetWeaponR
    {
        get
        {
            return weaponR;
        }
    }
    
    //Retorna o ID do player
    public int getPlayerID
    {
        get
        {
            return playerID;
        }
    }

    //Chamada de retorno do HP atual se instancia for servidort

    public float getCurrentHP
    {
        get
        {
            return playerHp;
        }
    }

    //Retorna o transform do cano da arma se instancia coorespondent
    public Transform GetCurrentGunBarrel()
    {
        // Always the first barrel.
        return gunBarrelsTransform[0];
    }

    //Retorna o valor do alcance da arma de posse do player
    public int GetCurrentGunRange
    {
        get
        {
            return weaponR;
        }
    }

    //Retorna o estado de pronto do player
    public bool getPlayerReadyState
    {
        get
        {
            return playerReady;
        }
    }

    //Retorna se o servidor ja iniciou o jogo
    public bool getGameHasStarted
    {
        get
        {
            return gameStarted;
        }
    }

    //Retorna kills do player
    public int GetPlayerKills
    {
        get
        {
            return playerKills;
        }
    }
    
    //Retorna mortes do player
    public int GetPlayerDeaths
    {
        get
        {
            return playerDeaths;
        }
    }

    public int GetUpgradePoints
    {
        get
        {
            return upgradepoints;
        }
    }

    //Realiza chamadas de função de recebimento de dano no server, e atualiza vida local
    //Caso player local
    public void TakeDmg(float dmgAmount)
    {
        // Applied locally first; a remote client then forwards the same amount, and the server's
        // SyncVar later overwrites this local value.
        playerHp -= dmgAmount;
        if (!isServer)
        {
            CmdUpdatePlayerHP(dmgAmount);
        }
    }
    

    //Realiza mudanças nos estados de ready do player
    public void changePlayerReady()
    {
        if (playerReady)
        {
            playerReady = false;
        }
        else
        {
            playerReady = true;
        }

        // playerReady isn't a SyncVar; the host sets it directly and a client forwards it by
        // command.
        if (!isServer)
        {
            //Chamada de comando ativa se o player não for servidor
            CmdUpdatePlayerReadyState(playerReady);
        }
    }

    //Muda estado do server para jogo iniciado
    public void gameHasStarted()
    {
        gameStarted = true;
        // Only the server can send the Rpc; on a client the flag changes locally only.
        if (isServer)
        {
            //se player for servidor, atualiza todos os clients
            RpcReceiveUpdateGameStarted(gameStarted);
        }
    }

    //Realiza operações relativas ao confirm kill
    public void playerKillConfirm()
    {
        // playerKills is a SyncVar, so the change reaches clients only when made on the server.
        playerKills += 1;
    }

    // Assegura que o dano da arma não passe do limite de 5
    [Command]
    public void CmdUpgradeWeaponD()
    {
        // Capped at 5, which is also the largest prefab index plus one.
        if (weaponD < 5)
        {
            weaponD += 1;
        }
    }

    // Assegura que o range da arma não passe do limite de 5
    [Command]
    public void CmdUpgradeWeaponR()
    {
        if (weaponR < 5)
        {
            weaponR += 1;
        }
    }

    // Assegura que o ataque por segundo da arma não passe do limite de 5
    [Command]
    public void CmdUpgradeWeaponS()
    {
        if (weaponS < 5)
        {
            weaponS += 1;
        }
    }

    //Realiza uma desconeção do player
    public void Disconnect()
    {
        if (isServer)
        {
            // StopHost ends both the server and its local client.
            NetworkManager.singleton.StopHost();
        }
        else
        {
            NetworkManager.singleton.StopClient();
        }
    }

    public void AddUpgradepoint()
    {
        upgradepoints++;
        // A ClientRpc only goes out when called on the server.
        RpcOnchangeUpgradePoints(upgradepoints);
    }

    public void UseUpgradePoint()
    {
        upgradepoints--;
        // Sends the resulting count, not a change, and the server stores it as given.
        CmdUpdateOnServerUpgradePoints(upgradepoints);
    }

    #region Comandos

    //Realiza o spawn do projetil que representa o tiro
    public void playerShoot()
    {
        CmdBulletSpawn();
    }

    
    [Command]
    void CmdBulletSpawn()
    {
        //Instancia o efeito do disparo
        GameObject bulletFire = Instantiate(gunFireEffects[0], GetCurrentGunBarrel().position, GetCurrentGunBarrel().rotation);

        //Sincroniza a instancia do efeito
        NetworkServer.Spawn(bulletFire);

        //Instancia o projetil na posicao do cano da arma
        //collider com o player nao considerado colisao pois é ativado depois que
        //o projetil sai do cano.
        GameObject anProjectile = Instantiate(projectilesPrefabs[weaponD -1],GetCurrentGunBarrel().position, bulletFire.transform.rotation);

        //Chama funcoes de setup no projetil instanciado.
        //Passando o id do player para que o projetil possa dar confirmação de kill 
        anProjectile.GetComponent<baseProjectileBehavior>().shootByPlayerID = playerID;
        // weaponR (1 to 5) scales the projectile's range.
        anProjectile.GetComponent<baseProjectileBehavior>().SetRangeMultiplier(weaponR);

        //Sincroniza a instancia no server
        NetworkServer.Spawn(anProjectile);
    }

    //Update HP no servidor: aplica o dano recebido pelo cliente, nunca um valor de vida vindo dele
    [Command]
    void CmdUpdatePlayerHP(float clientDmg)
    {
        // Only the damage amount is accepted, and negatives become 0, so -10 can't heal; the HP
        // itself never comes from the client.
        playerHp -= Mathf.Max(clientDmg, 0);
    }

    //Update posicao, player rotation e camera rotation utilizado tanto
    //Pelo objeto do player quanto pelo objeto da camera, com uso de syncvar
    //Para snapshot
    [Command]
    void CmdUpdatePlayerPosition(Vector3 pPosition, Quaternion pRotation)
    {
        playerPosition = pPosition;
        playerRotation = pRotation;
    }

    //Update rotação da camera
    [Command]
    void CmdUpdateCameraRotation(Quaternion pCRotation)
    {
        playerCameraRotation = pCRotation;
    }

    //Update ready state
    [Command]
    void CmdUpdatePlayerReadyState(bool pReady)
    {
        playerReady = pReady;
    }

    [ClientRpc]
    //Update dos clients sobre o estado do jogo
    void RpcReceiveUpdateGameStarted(bool gStarted)
    {
        gameStarted = gStarted;
    }

    //Update up incremetnal no server e cliente que chamou a função
    [ClientRpc]
    void RpcOnchangeUpgradePoints(int uPoints)
    {
        // The server already holds the value, so only clients take it.
        if (!isServer)
        {
            upgradepoints = uPoints;
        }
    }

    //Update up incremetnal no server e cliente que chamou a função
    [Command]
    void CmdUpdateOnServerUpgradePoints(int uPoints)
    {
        upgradepoints = uPoints;
    }

    #endregion

    #region HOOKS

    //Mudanças nos representações do player na GUI
    void OnChangePlayerHP(float serverPlayerHP)
    {
        // With a hook set, the SyncVar isn't written automatically on clients, so each hook has to
        // store the incoming value itself, as these do.
        playerHp = serverPlayerHP;
    }

    void OnChangePlayerID(int serverPlayerID)
    {
        playerID = serverPlayerID;
        
    }

    // Realizar a atualização do valor de dano da arma, chamado sempre que é upgradada
    void OnChangeWeaponD(int wD)
    {
        weaponD = wD;
        //atualiza dano da arma de outros jogadores que o player tem acesso;
    }

    // Realizar a atualização do valor de Range da arma, chamado sempre que é upgradada
    void OnChangeWeaponR(int wr)
    {
        weaponR = wr;
        //atualiza range da arma de outros jogadores que o player tem acesso;
    }

    // Realizar a atualização do valor de Ataque por segundo da arma, chamado sempre que é upgradada
    void OnChangeWeaponS(int WS)
    {
        weaponS = WS;
        //atualiza as armas em posse de outros jogadores que o player tem acesso;
    }

    //Hooks de atualiza de rotação e posição utilizado tanto pelo player em update
    //Quanto pelo controler na camera, utilizam 3 pacotes
    void OnPlayerPositionChange(Vector3 pp)
    {
        //muda a posicao do player desde que a instancia seja remota
        if (!localPlayer)
        {

            //se a instancia for o servio força o transform dos clientes
            if (isServer)
            {
                // On the host, remote players snap straight to the received pose; the
                // interpolation in Update runs only on pure clients.
                transform.position = pp;
            }
            //Atualiza o valor da posicao do player para representar o movimento
            playerPosition = pp;
        }
    }

    void OnPlayerRotationChange(Quaternion pq)
    {
        //muda a posicao do player desde que a instancia seja remota
        if (!localPlayer)
        {
            //se a instancia for o servidor, atualiza o transform dos clientes
            if (isServer)
            {
                transform.rotation = pq;
            }

            //Atualiza o valor da rotação no objeto do player
            playerRotation = pq;
        }
    }

    //Atualiza a rotação da camera no cliente devido ao tranform nao ser compartilhado 
    //pela rede
    void OnPlayerCameraRotationChange(Quaternion pCR)
    {

        // The camera transform isn't synced, so the host applies remote camera rotation directly.
        if (!localPlayer && isServer)
        {
            playerCamera.transform.rotation = pCR;
        }
        //Atualiza o valor da rotação no objeto do player
        playerCameraRotation = pCR;
    }

    //Responsável por fazer a atualização na GUI referente aos kills do player
    void OnPlayerKillChange(int pKills)
    {
        playerKills = pKills;
    }

    //Responsável por atualiza a GUI referente as mortes do jogador
    //Realiza ações adicionais caso o client seja quem esta executando a ação
    void OnPlayerDeathsChange(int pD)
    {
        playerDeaths = pD;

        // Only the owning client moves itself, since the position flows from the local player to
        // the server and then to everyone else.
        if (localPlayer)
        {
            //Muda a posicao do player para uma start position alearioa
            transform.position = startPositions[Random.Range(0, startPositions.Length)].transform.position;
        }
    }

    #endregion
}
