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

/// <summary>
/// Builds each scene's objects in code. Game registers Menu and Online under the names that
/// LoadScene and the network manager's scene strings use.
/// </summary>
static class Scenes
{
    /// <summary>
    /// Builds the network manager with its player prefab, the ip text field and five buttons wired
    /// to menuButtonsActions. Object names here are what the click and type commands and Show look
    /// up.
    /// </summary>
    public static void Menu()
    {
        var manager = Obj("NetworkManager").AddComponent<NetworkManager_custom>();
        manager.onlineScene = "online";
        manager.offlineScene = "menu";
        var assets = Obj("assets", manager.transform);
        // Deactivated before anything is built beneath it, so no prefab component is ever added
        // while its tree is active.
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
        // A 200 by 1 by 200 box centred half a unit down, so its top lies at y 0. Tagged Terrain
        // and not a trigger, it is the ground that NavMesh.SamplePosition projects onto.
        Obj("ground", null, 0, -0.5f, 0, "Terrain").AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
        // Two start positions at x -4 and 4, one unit above the ground; NetworkManager.StartHost
        // spawns the player at one of them, picked at random.
        Obj("startPosition", null, -4, 1, 0).AddComponent<NetworkStartPosition>();
        Obj("startPosition", null, 4, 1, 0).AddComponent<NetworkStartPosition>();
        var toyBox = Obj("toyBox", null, 0, 0, 15).AddComponent<toyBoxController>();
        toyBox._toyBoxAnimator = toyBox.gameObject.AddComponent<Animator>();
        var assets = Obj("assets");
        assets.SetActive(false);
        var spawner = Obj("mobSpawner", null, 0, 30, 20).AddComponent<mobSpawner>();
        spawner._object = Mobs(assets.transform);
        var state = Obj("gameStateManager").AddComponent<gameStateManager>();
        state.spawner = spawner;
        state.toyBoxController = toyBox;
        var info = Obj("publicServerInfo").AddComponent<publicServerInfo>();
        // Set finds only non-public instance fields visible on the target's own type. A misspelled
        // name, or a private field declared on a base class, makes GetField return null, and
        // SetValue then throws.
        Set(info, "gameState", state);
        info.gameTime = 5;
        var ai = Obj("AIController", tag: "AIController").AddComponent<OnServerAIController>();
        ai.gameState = state;
        ai._resetInterval = 30;
        // The detection root stands 0.75 up, and each 1.5-high area box sits at its local y 0, so
        // it spans world y 0 to 1.5. West covers x -40 to 0 and z -40 to 40, east covers x 0 to 40
        // and north covers x -40 to 40 and z 40 to 80.
        ai._aiAreaDetection = Obj("areaDetection", null, 0, 0.75f, 0);
        Area("westArea", ai._aiAreaDetection.transform, -20, 0, 40, 80).AddComponent<AreaUsage>();
        var east = Area("eastArea", ai._aiAreaDetection.transform, 20, 0, 40, 80);
        // The sub-area is a 10 by 10 box at the east area's centre, covering x 15 to 25 and z -5
        // to 5.
        east.AddComponent<AreaUsage>()._subArea = Area("eastSubArea", east.transform, 0, 0, 10, 10);
        Area("northArea", ai._aiAreaDetection.transform, 0, 60, 80, 40).AddComponent<AreaUsage>();

        var sound = Obj("ambientSound");
        sound.AddComponent<AudioSource>();
        sound.AddComponent<audioEffect>().audios = Enumerable.Range(1, 3).Select(i => new AudioClip { name = "ambient" + i }).ToArray();
        var grid = new Vector3[21 * 21];
        // A 21 by 21 vertex grid with points 10 units apart, spanning -100 to 100 on x and z like
        // the ground: i = 0 gives (-100,0,-100), i = 22 gives (-90,0,-90) and i = 440 gives
        // (100,0,100). gridSize below must equal this row length of 21.
        for (int i = 0; i < grid.Length; i++) grid[i] = new Vector3(i % 21 * 10 - 100, 0, i / 21 * 10 - 100);
        var sky = Obj("sky", null, 0, 80, 0);
        sky.AddComponent<MeshFilter>().mesh = new Mesh { vertices = grid };
        var generator = sky.AddComponent<generateSky>();
        generator.gridSize = 21;
        generator.secToGenerate = 3;
    }

    // A trigger box on layer 9, tagged AIDetector, from the ground up.
    static GameObject Area(string name, Transform parent, float x, float z, float width, float depth)
    {
        var area = Obj(name, parent, x, 0, z, "AIDetector", 9);
        var box = area.AddComponent<BoxCollider>();
        box.size = new Vector3(width, 1.5f, depth);
        box.isTrigger = true;
        return area;
    }

    /// <summary>
    /// Builds the shared meteor explosion and one attack prefab per mob, then the four mob prefabs;
    /// mobSpawner receives them in the order of this array. The giant, species001 and species005
    /// attacks fly and carry a Rigidbody, while species003's is a three-unit blast that does not
    /// fly and lasts one second.
    /// </summary>
    static GameObject[] Mobs(Transform assets)
    {
        var explosion = Trigger("meteorExplosion", assets, 3, 1, false);
        explosion.AddComponent<meteorExplosionBehavior>();
        var rock = Trigger("giantAttack", assets, 0.5f, 3, true);
        var giant = rock.AddComponent<giant002AttackBehavior>();
        (giant.attackSpeed, giant.attackDamge) = (10, 20);
        var spit = Trigger("species001Attack", assets, 0.3f, 2, true);
        var burst = spit.AddComponent<species001AttackBehavior>();
        (burst.attackSpeed, burst.attackDamge) = (12, 5);
        var blast = Trigger("species003Attack", assets, 3, 1, false);
        blast.AddComponent<species003AttackEffect>().explosionDamage = 30;
        var spike = Trigger("species005Attack", assets, 0.3f, 2, true);
        var ring = spike.AddComponent<species005AttackBehavior>();
        (ring.attackSpeed, ring.attackDamge) = (8, 5);
        return new[]
        {
            Mob(assets, "giant02", MobController.mobType.giant02, "giant", 100, 50, 12, 4, 0, explosion, rock),
            Mob(assets, "species001", MobController.mobType.species001, "specie", 40, 10, 10, 1.5f, 0.25f, explosion, spit),
            Mob(assets, "species003", MobController.mobType.species003, "specie", 30, 15, 2.5f, 0, 0, explosion, blast),
            Mob(assets, "species005", MobController.mobType.species005, "specie", 50, 20, 6, 2, 0, explosion, spike),
        };
    }

    /// <summary>
    /// The parameters map in order onto MobController: hp to maxHP, points to mobKillPoints, range
    /// to mobRange and timeToAttack to timeToAttaque. For example, giant02 gets 100 HP, 50 points
    /// and range 12.
    /// </summary>
    static GameObject Mob(Transform assets, string name, MobController.mobType type, string tag, float hp, int points, float range,
        float timeToAttack, float attackInterval, GameObject explosion, GameObject attack)
    {
        var mob = Obj(name, assets, tag: tag, layer: 10);
        var controller = mob.AddComponent<MobController>();
        mob.AddComponent<MeshRenderer>();
        mob.AddComponent<NavMeshAgent>().speed = 4;
        // A 1 by 2 by 1 body centred one unit up, so it spans y 0 to 2 from the mob's origin.
        var body = mob.AddComponent<BoxCollider>();
        body.center = new Vector3(0, 1, 0);
        body.size = new Vector3(1, 2, 1);
        (controller.mobName, controller.mob, controller.maxHP, controller.mobKillPoints, controller.mobRange) = (name, type, hp, points, range);
        (controller.timeToAttaque, controller.attackInterval) = (timeToAttack, attackInterval);
        controller.targetPositionIdicator = Effect("targetIndicator", mob.transform, 1).GetComponent<ParticleSystem>();
        controller.meteorSParticleSystem = Effect("meteor", mob.transform, 1).GetComponent<ParticleSystem>();
        // Both particle systems loop, so they keep playing; systems that do not loop stop once
        // their duration has passed.
        controller.targetPositionIdicator.loop = controller.meteorSParticleSystem.loop = true;
        Set(controller, "explosionPrefab", explosion);
        Set(controller, "mobAttackObject", attack);
        // The MobAiController lives on a child named AIController. This child is separate from the
        // scene's own AIController object, which holds OnServerAIController.
        controller.AIController = Obj("AIController", mob.transform);
        var brain = controller.AIController.AddComponent<MobAiController>();
        (brain._fallVelocity, brain._timeToFall) = (15, 2);
        return mob;
    }

    // An attack or explosion: a trigger sphere lifted off its origin, particles, and a Rigidbody where it flies.
    static GameObject Trigger(string name, Transform assets, float radius, float duration, bool flies)
    {
        // The duration is the particle system's: the effect stops playing that many seconds after
        // it starts, unless it is set to loop.
        var effect = Effect(name, assets, duration);
        var sphere = effect.AddComponent<SphereCollider>();
        (sphere.radius, sphere.isTrigger, sphere.center) = (radius, true, new Vector3(0, 0.6f, 0));
        if (flies) effect.AddComponent<Rigidbody>();
        return effect;
    }

    /// <summary>
    /// Player passes levels 1 to 5. The level sets only the damage, 10 per level, so level 1 deals
    /// 10 and level 5 deals 50; speed 20 and range 20 are the same for every level.
    /// </summary>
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
        // The hit child, tagged playerProjectile, carries onServerProjectile and the 0.2-radius
        // trigger sphere that baseProjectileBehavior keeps in its collider field.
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

    /// <summary>
    /// Builds the player prefab. Movement and HP sit on the root, and a head child 0.6 up holds the
    /// view camera, look, gun and phone; two GUI children are added last. Private fields are filled
    /// through Set, as the inspector would fill them.
    /// </summary>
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
        // The jump fall-off goes linearly from 1 at time 0 to 0 at time 0.5 and stays 0 after
        // that: Evaluate(0.25) gives 0.5.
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
        // Five projectile prefabs, levels 1 to 5 at indices 0 to 4, all sharing one explosion
        // effect.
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
        // Each pair maps a private cellPhoneSystem field to the name of its Text object. Show
        // prints enabled Texts under these names, such as "kills" or "damage level".
        foreach (var (field, name) in new[] { ("gameTimerText", "clock"), ("gameScore", "score"), ("playerKill", "kills"), ("playerDeaths", "deaths"),
            ("weaponDamageLvl", "damage level"), ("weaponASpeedLvl", "speed level"), ("weaponRangeLvl", "range level"), ("upgradepoints", "points") })
            Set(phone, field, Obj(name, screen.transform).AddComponent<Text>());
        // The upgrade buttons are stored in private fields as well as wired to their handlers.
        // They can be clicked by name: damage, speed, range and disconnect.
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
        // With worldPositionStays false, localPosition is left alone and then set, so x, y and z
        // are always relative to the parent, or world coordinates when there is none.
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
