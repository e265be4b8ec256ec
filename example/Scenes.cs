// The game's scenes and prefabs as the Unity editor would hold them, built from the project's classes:
// blank art, plain playable inspector values. Prefabs lie under an inactive "assets" object, so that they
// never run and Instantiate makes active copies of them.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

static class Scenes
{
    public static void Menu()
    {
        var manager = Obj("NetworkManager").AddComponent<NetworkManager_custom>();
        manager.onlineScene = "online";
        manager.offlineScene = "menu";
        var assets = Obj("assets", manager.transform);
        assets.SetActive(false);
        manager.playerPrefab = Player(assets.transform);
        manager.ipText = Obj("ip").AddComponent<Text>();
        Obj("optionsInterface");
        var menu = Obj("menu").AddComponent<menuButtonsActions>();
        Button("play", menu.onPlayClick);
        Button("connect", menu.onConnectClick);
        Button("options", menu.onOptionsClick);
        Button("server", menu.onStartServerClick);
        Button("quit", menu.onQuitClick);
    }

    public static void Online()
    {
        Obj("spectateCamera").AddComponent<Camera>();
        Obj("ground", null, 0, -0.5f, 0, "Terrain").AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
        Obj("startPosition", null, -4, 1, 0).AddComponent<NetworkStartPosition>();
        Obj("startPosition", null, 4, 1, 0).AddComponent<NetworkStartPosition>();
        var toyBox = Obj("toyBox", null, 0, 0, 15).AddComponent<toyBoxController>();
        toyBox._toyBoxAnimator = toyBox.gameObject.AddComponent<Animator>();
        var assets = Obj("assets");
        assets.SetActive(false);
        var spawner = Obj("mobSpawner", null, 0, 30, 20).AddComponent<mobSpawner>();
        spawner._object = new GameObject[0];
        var state = Obj("gameStateManager").AddComponent<gameStateManager>();
        state.spawner = spawner;
        state.toyBoxController = toyBox;
        var info = Obj("publicServerInfo").AddComponent<publicServerInfo>();
        Set(info, "gameState", state);
        info.gameTime = 5;

        var sound = Obj("ambientSound");
        sound.AddComponent<AudioSource>();
        sound.AddComponent<audioEffect>().audios = Enumerable.Range(1, 3).Select(i => new AudioClip { name = "ambient" + i }).ToArray();
        var grid = new Vector3[21 * 21];
        for (int i = 0; i < grid.Length; i++) grid[i] = new Vector3(i % 21 * 10 - 100, 0, i / 21 * 10 - 100);
        var sky = Obj("sky", null, 0, 80, 0);
        sky.AddComponent<MeshFilter>().mesh = new Mesh { vertices = grid };
        var generator = sky.AddComponent<generateSky>();
        generator.gridSize = 21;
        generator.secToGenerate = 3;
    }

    static GameObject Projectile(Transform assets, int level, GameObject explosion)
    {
        var shot = Obj("projectile" + level, assets);
        shot.AddComponent<Rigidbody>();
        var flight = shot.AddComponent<baseProjectileBehavior>();
        flight.baseSpeed = 20;
        flight.projectileDamage = 10 * level;
        flight.angularVelocity = 360;
        flight.maxRange = 20;
        Set(flight, "explosionEffect", explosion);
        var hit = Obj("hit", shot.transform, tag: "playerProjectile");
        hit.AddComponent<onServerProjectile>();
        flight.collider = hit.AddComponent<SphereCollider>();
        flight.collider.isTrigger = true;
        flight.collider.radius = 0.2f;
        return shot;
    }

    static GameObject Effect(string name, Transform assets, float duration)
    {
        var effect = Obj(name, assets);
        effect.AddComponent<ParticleSystem>().duration = duration;
        return effect;
    }

    static GameObject Player(Transform assets)
    {
        var player = Obj("player", assets, tag: "Player");
        var manager = player.AddComponent<PlayerManager>();
        player.AddComponent<CharacterController>();
        var move = player.AddComponent<playerMove>();
        Set(move, "playerM", manager);
        move.moveSpeed = 5;
        move.horizontalInputName = "Horizontal";
        move.verticalInputName = "Vertical";
        move.jumpFallOff = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, 0));
        move.jumpMultiplier = 10;
        move.jumpKey = KeyCode.Space;
        manager.playerBody = player.AddComponent<MeshRenderer>();
        manager.listener = player.AddComponent<AudioListener>();

        var head = Obj("camera", player.transform, 0, 0.6f, 0);
        manager.playerCamera = head.AddComponent<Camera>();
        var look = head.AddComponent<playerLook>();
        look.mouseXInputName = "Mouse X";
        look.mouseYInputName = "Mouse Y";
        look.mouseSensitivity = 100;
        look.minXAxisAngle = -60;
        look.maxXAxisAngle = 60;
        look.playerBody = player.transform;
        var fov = head.AddComponent<simpleFOVonUICam>();
        fov.mainCam = manager.playerCamera;
        fov.uiCam = manager.playerUICamera = Obj("uiCamera", head.transform).AddComponent<Camera>();

        var gun = Obj("gun", head.transform, 0.4f, -0.3f, 0.5f).AddComponent<gunController>();
        gun.sideMarker = Obj("sideMarker", head.transform, 0.4f, -0.3f, 0.5f).transform;
        gun.aimMarker = Obj("aimMarker", head.transform, 0, -0.2f, 0.5f).transform;
        gun.baseChargeTime = 0.5f;
        gun.gunMoveSpeed = 10;
        gun.camZoomSpeed = 10;
        manager.gunBarrelsTransform = new[] { Obj("gunBarrel", gun.transform, 0, 0, 0.8f).transform };
        var explosion = Effect("explosion", assets, 0.5f);
        explosion.AddComponent<destroyEffectOnEnd>();
        manager.projectilesPrefabs = Enumerable.Range(1, 5).Select(level => Projectile(assets, level, explosion)).ToArray();
        var flare = Effect("muzzleFlare", assets, 0.1f);
        flare.AddComponent<flareBehavior>();
        manager.gunFireEffects = new[] { flare };

        var cellPhone = Obj("cellPhone", head.transform);
        var phone = cellPhone.AddComponent<cellPhoneSystem>();
        Set(gun, "phone", phone);
        manager.cellPhone = cellPhone;
        Set(phone, "phoneAnimator", cellPhone.AddComponent<Animator>());
        var screen = Obj("phone", cellPhone.transform);
        Set(phone, "phoneGO", screen);
        foreach (var (field, name) in new[] { ("gameTimerText", "clock"), ("gameScore", "score"), ("playerKill", "kills"), ("playerDeaths", "deaths"),
            ("weaponDamageLvl", "damage level"), ("weaponASpeedLvl", "speed level"), ("weaponRangeLvl", "range level"), ("upgradepoints", "points") })
            Set(phone, field, Obj(name, screen.transform).AddComponent<Text>());
        Set(phone, "addWeaponDmg", Button("damage", phone.UpgradeWeaponD, screen.transform));
        Set(phone, "addWeaponAS", Button("speed", phone.UpgradeWeaponAS, screen.transform));
        Set(phone, "addWeaponR", Button("range", phone.UpgradeWeaponR, screen.transform));
        Button("disconnect", phone.DisconnectFromGame, screen.transform);

        manager.clientGUI = Obj("clientGUI", player.transform);
        var hud = manager.clientGUI.AddComponent<GUISystem>();
        hud.playerManager = manager;
        hud.playerHpText = Obj("hp", manager.clientGUI.transform).AddComponent<Text>();
        hud.targetNameText = Obj("target", manager.clientGUI.transform).AddComponent<Text>();
        hud.targetCurrentHp = Obj("target hp", manager.clientGUI.transform).AddComponent<Text>();
        hud.targetMaxHp = Obj("target max hp", manager.clientGUI.transform).AddComponent<Text>();
        manager.onWeaponGUI = Obj("weaponGUI", player.transform);
        return player;
    }

    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged", int layer = 0)
    {
        var g = new GameObject(name) { tag = tag, layer = layer };
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static Button Button(string name, UnityAction handler, Transform parent = null)
    {
        var button = Obj(name, parent).AddComponent<Button>();
        button.onClick.AddListener(handler);
        return button;
    }

    // What the inspector sets on a private [SerializeField].
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
