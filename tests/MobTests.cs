using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MobTests : InGame
{
    static gameStateManager State => GameObject.Find("gameStateManager").GetComponent<gameStateManager>();
    static MobController[] Mobs => Object.FindObjectsOfType<MobController>();
    static MobAiController Brain(MobController mob) => mob.AIController.GetComponent<MobAiController>();

    // One of the spawner's prefabs (giant02, species001, species003, species005), and one placed by hand.
    static MobController Prefab(int prefab) => GameObject.Find("mobSpawner").GetComponent<mobSpawner>()._object[prefab].GetComponent<MobController>();

    static MobController Spawn(int prefab, Vector3 at) =>
        Object.Instantiate(Prefab(prefab).gameObject, at, Quaternion.identity).GetComponent<MobController>();

    /// <summary>
    /// Reads a non-public instance field by name; a misspelt or renamed field makes GetField give
    /// null, and GetValue then throws.
    /// </summary>
    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    [Fact]
    public void ShotsTakeTheMobsHpAndTheKillScores()
    {
        Local.weaponD = 3;
        var mob = Spawn(1, Local.transform.position + new Vector3(0.4f, -1, 8));
        // A shot covers about 10 units in 25 frames, so 25 frames let it reach the mob 8 units
        // ahead.
        play.Do("down Mouse0", "wait 1", "up Mouse0", "wait 25");
        Assert.Equal(10f, mob.getMobHp);
        // Escape opens the phone, which lists the kills and score.
        play.Do("down Mouse0", "wait 1", "up Mouse0", "wait 25", "key Escape");
        Assert.DoesNotContain(mob, Mobs);
        Assert.Equal(("001", "0010"), (play.Show("kills"), play.Show("score")));
    }

    [Fact]
    public void HudNamesTheMobInTheSights()
    {
        var mob = Spawn(0, Local.transform.position + new Vector3(0.4f, -1, 8));
        play.Do("wait 2");
        Assert.Equal(("giant02", "100", "100"), (play.Show("target"), play.Show("target hp"), play.Show("target max hp")));
        // At 2 degrees of yaw a frame, 20 frames turn the view 40 degrees, enough to take the mob
        // out of the sights.
        play.Do("axis Mouse X 1", "wait 20");
        Assert.Equal(("-----", "-----"), (play.Show("target"), play.Show("target hp")));
    }

    [Fact]
    public void RoundsSpawnEachPrefabTimesTheRoundAndEndWhenNoMobIsLeft()
    {
        var seen = new List<MobController>();
        var spawner = GameObject.Find("mobSpawner").transform.position;
        // Only mobs seen standing on the spawner count, so the order is the one the spawner makes
        // them in: one of each prefab in round 1.
        play.Frames(500, i => seen.AddRange(Mobs.Except(seen).Where(m => m.transform.position == spawner)));
        Assert.Equal(new[] { "giant02", "species001", "species003", "species005" }, seen.Select(m => m.mobName));
        Assert.Equal(0, Local.GetUpgradePoints);
        // Killing every mob ends round 1; round 2 starts and the player earns one upgrade point.
        foreach (var mob in Mobs) mob.KillMob();
        play.Do("wait 2");
        Assert.Equal((2, 1), (State.GetRoundNumber, Local.GetUpgradePoints));
        seen.Clear();
        play.Frames(600, i => seen.AddRange(Mobs.Except(seen)));
        // Round 2 makes each of the 4 prefabs twice: 4 × 2 = 8.
        Assert.Equal(8, seen.Count);
    }

    [Fact]
    public void ClockRunsOnlyWhileMobsLiveAndItsEndKillsThem()
    {
        var info = GameObject.Find("publicServerInfo").GetComponent<publicServerInfo>();
        play.Do("wait 200", "key Escape");
        Assert.Equal("05:00", play.Show("clock"));
        play.Do("wait 150");
        Assert.True(info.GetGameCountDown < 300);
        // Setting the remaining time to 0.1 s makes the clock run out within the 10 frames below
        // instead of after five minutes.
        info.GetType().GetField("gameTimeInSeconds", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(info, 0.1f);
        play.Do("wait 10");
        Assert.True(State.HasGameEnded);
        Assert.Empty(Mobs);
        Assert.Equal("00:00", play.Show("clock"));
    }

    static Vector3 Spawner => GameObject.Find("mobSpawner").transform.position;

    [Fact]
    public void MeteorsShowParticlesAndTheTargetMarkerFightersTheirBody()
    {
        var mob = Spawn(0, Spawner);
        var body = mob.GetComponent<MeshRenderer>();
        play.Do("wait 2");
        Assert.False(body.enabled);
        Assert.True(mob.meteorSParticleSystem.isPlaying && mob.targetPositionIdicator.isPlaying);
        Assert.True(Brain(mob).GetTargetPosition == mob.targetPositionIdicator.transform.position);
        // State 1 is the fight state: on landing the body shows and both particle systems stop.
        play.Until(() => Brain(mob).GetMobAIState == 1);
        play.Do("wait 1");
        Assert.True(body.enabled);
        Assert.False(mob.meteorSParticleSystem.isPlaying || mob.targetPositionIdicator.isPlaying);
        // State 2, the jump, hides the body and plays the meteor particles but not the target
        // marker.
        Brain(mob).ForceMobState = 2;
        play.Do("wait 1");
        Assert.False(body.enabled || mob.targetPositionIdicator.isPlaying);
        Assert.True(mob.meteorSParticleSystem.isPlaying);
    }

    [Fact]
    public void MeteorFallsBehindThePlayerAndItsExplosionHurtsOnce()
    {
        var player = Local.transform.position;
        var mob = Spawn(0, Spawner);
        play.Do("wait 2");
        var target = Brain(mob).GetTargetPosition;
        // The target is on the ground (y 0) at the player's x and 1 to 2 units lower in z.
        Assert.Equal((player.x, 0f), (target.x, target.y));
        Assert.InRange(player.z - target.z, 1f, 2f);
        // For the first 45 frames the meteor still waits at the spawner.
        play.Do("wait 45");
        Assert.Equal(Spawner, mob.transform.position);
        play.Until(() => Brain(mob).GetMobAIState == 1);
        Assert.True(Vector3.Distance(target, mob.transform.position) <= 1f);
        play.Do("wait 10");
        // 85 = 100 − 15, the giant's explosion damage listed below.
        Assert.Equal(85f, Local.getCurrentHP);
        Assert.NotNull(GameObject.Find("meteorExplosion(Clone)"));
        play.Do("wait 50");
        Assert.Null(GameObject.Find("meteorExplosion(Clone)"));
    }

    [Fact]
    public void BlastsThatAShotTouchesFirstStillHurtThePlayerWhoWalksIn()
    {
        // Each prefab's blast object and the hp it takes: 15 for the giant's explosion, 30 for
        // species003's attack.
        foreach (var (prefab, blast, damage) in new[] { (0, "explosionPrefab", 15f), (2, "mobAttackObject", 30f) })
        {
            float hp = Local.getCurrentHP;
            Object.Instantiate(Field<GameObject>(Prefab(prefab), blast), Local.transform.position + new Vector3(0, -1, 4.5f), Quaternion.identity);
            // The shot fired first reaches the blast before the player walks into it; the damage
            // must still land.
            play.Do("down Mouse0", "wait 1", "up Mouse0", "wait 5", "axis Vertical 1", "wait 20", "axis Vertical 0");
            Assert.Equal(hp - damage, Local.getCurrentHP);
        }
    }

    [Fact]
    public void MeteorGoesForTheVisiblePlayerWithLeastHp()
    {
        // A copy of the local player at x = −4; with 50 hp against 100 it is the weaker target.
        var other = Object.Instantiate(Local.gameObject, new Vector3(-4, 1, 0), Quaternion.identity).GetComponent<PlayerManager>();
        play.Do("wait 1");
        other.playerHp = 50;
        var mob = Spawn(0, Spawner);
        play.Do("wait 2");
        Assert.Equal(-4f, Brain(mob).GetTargetPosition.x, 2);
    }

    [Fact]
    public void MeteorGoesForTheMostUsedAreaWhenItsTargetIsHidden()
    {
        Local.transform.position = new Vector3(4, 1, 0);
        // The roof above the player hides it from the meteor, so the meteor falls on the most used
        // area instead.
        var roof = new GameObject("roof").AddComponent<BoxCollider>();
        roof.transform.position = new Vector3(4, 3, 0);
        roof.size = new Vector3(6, 0.5f, 6);
        // These 5 frames in eastArea make it the most used area.
        play.Do("wait 5");
        var mob = Spawn(0, Spawner);
        play.Do("wait 2");
        Assert.Equal("eastArea", GameObject.FindGameObjectWithTag("AIController").GetComponent<OnServerAIController>().GetMostUsedArea.name);
        Assert.Equal(new Vector3(15, 0, 0), Brain(mob).GetTargetPosition);
    }

    // A mob of the prefab on the ground, in the fight state.
    MobController Fighter(int prefab, Vector3 at)
    {
        var mob = Spawn(prefab, at);
        play.Do("wait 1");
        Brain(mob).ForceMobState = 1;
        return mob;
    }

    [Fact]
    public void FightChasesThePlayerThenStopsInRangeFacingItAndAttacks()
    {
        var player = Local.transform.position;
        var mob = Fighter(3, new Vector3(player.x, 0, player.z + 20));
        play.Do("wait 50");
        // In 50 frames the mob covers 3 to 5 of the 20 units toward the player.
        Assert.InRange(player.z + 20 - mob.transform.position.z, 3, 5);
        play.Until(() => Brain(mob).IsInAttackPosition, 300);
        var stop = mob.transform.position;
        play.Do("wait 10");
        Assert.Equal(stop, mob.transform.position);
        // It stops 5 to 6 units away and faces −z, toward the player.
        Assert.InRange(Vector3.Distance(stop, player), 5, 6);
        Assert.True(mob.transform.forward == new Vector3(0, 0, -1));
        play.Until(() => Object.FindObjectsOfType<species005AttackBehavior>().Length > 0, 100);
        // Its attack is 8 shots together.
        Assert.Equal(8, Object.FindObjectsOfType<species005AttackBehavior>().Length);
    }

    [Fact]
    public void FightJumpsWhenThereIsNoWayToThePlayer()
    {
        // With playerMove off the player stays 10 units up, where the mob 11 units below can't
        // walk to it.
        Local.GetComponent<playerMove>().enabled = false;
        Local.transform.position += new Vector3(0, 10, 0);
        var mob = Fighter(1, Local.transform.position + new Vector3(0, -11, 15));
        // Until gives 300 only when it hit the cap, so fewer means the mob jumped.
        Assert.True(play.Until(() => Brain(mob).GetMobAIState == 2, 300) < 300);
    }

    [Fact]
    public void JumpFliesBackToTheSpawnerAndFallsAgain()
    {
        var mob = Fighter(1, new Vector3(0, 0, -20));
        Brain(mob).ForceMobState = 2;
        play.Do("wait 1");
        float before = Vector3.Distance(mob.transform.position, Spawner);
        play.Do("wait 10");
        // A jump heads for the spawner: more than 5 units closer within 10 frames.
        Assert.True(Vector3.Distance(mob.transform.position, Spawner) < before - 5);
        // State 0 is the meteor fall again; it ends within 5 units of the spawner.
        play.Until(() => Brain(mob).GetMobAIState == 0, 300);
        Assert.True(Vector3.Distance(mob.transform.position, Spawner) < 5);
    }

    [Fact]
    public void MobFarFromTheSpawnerAlwaysJumpsBack()
    {
        // At 700 units from the spawner the mob jumps back right away.
        var mob = Fighter(1, new Vector3(0, 0, 700));
        play.Do("wait 1");
        Assert.Equal(2, Brain(mob).GetMobAIState);
    }

    [Fact]
    public void AreasCountThePlayersTimeAndResetOnTheInterval()
    {
        // A second game, hosted but not readied, so its area detection stays off until R.
        var game = new Play();
        game.Do("click play", "wait 1");
        var ai = GameObject.FindGameObjectWithTag("AIController").GetComponent<OnServerAIController>();
        Assert.False(ai._aiAreaDetection.activeSelf);
        Local.transform.position = new Vector3(4, 1, 0);
        game.Do("key R", "wait 2");
        Assert.True(ai._aiAreaDetection.activeSelf);
        // A reset interval of 1 second; at about 0.02 s a frame the 40 frames below read as 0.8 s.
        ai._resetInterval = 1;
        var east = GameObject.Find("eastArea").GetComponent<AreaUsage>();
        game.Do("wait 40");
        Assert.Equal(0.8f, east.GetAreaUsedTime, 1);
        Assert.Equal(0f, GameObject.Find("westArea").GetComponent<AreaUsage>().GetAreaUsedTime);
        Assert.Same(east.gameObject, ai.GetMostUsedArea);
        game.Do("wait 20");
        // The 20 more frames pass the interval, so the count has started again below 0.5.
        Assert.InRange(east.GetAreaUsedTime, 0f, 0.5f);
    }

    [Fact]
    public void GiantThrowsAtThePlayerThenJumpsFallingFasterAndWaitingLess()
    {
        var mob = Fighter(0, Local.transform.position + new Vector3(0, -1, 8));
        play.Until(() => Object.FindObjectsOfType<giant002AttackBehavior>().Length > 0, 150);
        Assert.Equal((2, 18f, 3.4f), (Brain(mob).GetMobAIState, Brain(mob).ForceFallVelocity, mob.timeToAttaque));
        play.Until(() => Object.FindObjectsOfType<giant002AttackBehavior>().Length == 0, 100);
        // 80 = 100 − 20 from the giant's throw.
        Assert.Equal(80f, Local.getCurrentHP);
    }

    [Fact]
    public void Species001FiresBurstsThatGrowByOneThenJumps()
    {
        var at = Local.transform.position + new Vector3(0, -1, 8);
        var mob = Fighter(1, at);
        var first = play.Appearing<species001AttackBehavior>(60).Select(a => a.item).ToList();
        // The first burst is 1 shot, after which the mob jumps (state 2).
        Assert.Equal((1, 2), (first.Count, (int)Brain(mob).GetMobAIState));
        // Putting it back and forcing state 1 starts a second fight, whose burst is one shot
        // larger.
        mob.transform.position = at;
        Brain(mob).ForceMobState = 1;
        Assert.Equal(2, play.Appearing<species001AttackBehavior>(60).Select(a => a.item).Except(first).Count());
        Assert.Equal(2, Brain(mob).GetMobAIState);
    }

    [Fact]
    public void Species003BlowsUpAndDiesAndItsBlastHurtsOnce()
    {
        var mob = Fighter(2, Local.transform.position + new Vector3(0, -1, 2));
        // Each blast takes 30, so hp follows their count; the same hp 60 frames later shows each
        // hurts once.
        int blasts = play.Appearing<species003AttackEffect>(20).Count;
        Assert.DoesNotContain(mob, Mobs);
        Assert.Equal(100f - 30 * blasts, Local.getCurrentHP);
        play.Do("wait 60");
        Assert.Equal(100f - 30 * blasts, Local.getCurrentHP);
        Assert.Empty(Object.FindObjectsOfType<species003AttackEffect>());
    }

    [Fact]
    public void Species005FiresEightShotsAroundThenJumpsAndAShotHurtsThePlayerItTouches()
    {
        var mob = Fighter(3, Local.transform.position + new Vector3(0, -1, 5));
        var shots = play.Appearing<species005AttackBehavior>(60);
        // Rounded yaws, 8 of them distinct, show the shots spread in 8 directions.
        Assert.Equal(8, shots.Select(s => System.MathF.Round(s.item.transform.rotation.eulerAngles.y)).Distinct().Count());
        play.Until(() => Brain(mob).GetMobAIState == 2, 100);
        // One shot hits, 95 = 100 − 5, and is gone, leaving 7 of the 8.
        Assert.Equal(95f, Local.getCurrentHP);
        Assert.Equal(7, Object.FindObjectsOfType<species005AttackBehavior>().Length);
    }

    [Fact]
    public void ShotsGoOnTheTerrainWithoutHurtingAndWhenTheirParticlesEnd()
    {
        var rock = Field<GameObject>(Prefab(1), "mobAttackObject");
        // Pitch 90 points the shot down into the terrain, −90 points it up and away.
        var down = Object.Instantiate(rock, new Vector3(10, 2, 10), Quaternion.Euler(90, 0, 0));
        var up = Object.Instantiate(rock, new Vector3(10, 2, 10), Quaternion.Euler(-90, 0, 0));
        play.Do("wait 10");
        // The downward shot is gone after 10 frames; the upward one lasts until its particles end.
        Assert.Equal(new[] { up.GetComponent<species001AttackBehavior>() }, Object.FindObjectsOfType<species001AttackBehavior>());
        play.Do("wait 100");
        Assert.Empty(Object.FindObjectsOfType<species001AttackBehavior>());
        Assert.Equal(100f, Local.getCurrentHP);
    }

    [Fact]
    public void DeathCountsAndRespawnsAtAStartPositionWithFullHp()
    {
        // At z 30 the player is off the start positions, so the respawn shows in the position.
        Local.transform.position = new Vector3(0, 1, 30);
        Local.TakeDmg(30);
        play.Do("wait 1");
        Assert.Equal(70f, Local.getCurrentHP);
        // 80 more than the 70 left kills the player.
        Local.TakeDmg(80);
        play.Do("wait 2", "key Escape");
        Assert.Equal((100f, "001"), (Local.getCurrentHP, play.Show("deaths")));
        Assert.Contains(Local.transform.position, Object.FindObjectsOfType<UnityEngine.Networking.NetworkStartPosition>().Select(s => s.transform.position));
    }

    [Fact]
    public void UpgradesSpendPointsAndTheNextShotFollowsTheLevels()
    {
        for (int i = 0; i < 3; i++) Local.AddUpgradepoint();
        // Each of the 3 points buys one level above the starting 1.
        play.Do("key Escape", "click damage", "click speed", "click range");
        Assert.Equal(("02", "02", "02", "00"), (play.Show("damage level"), play.Show("speed level"), play.Show("range level"), play.Show("points")));
        // A fourth click with no points left changes nothing; the shot then takes the level 2
        // prefab and 40 units of range, twice the 20 of level 1.
        play.Do("click damage", "key Escape", "down Mouse0", "wait 2");
        var shot = Object.FindObjectsOfType<baseProjectileBehavior>().Single();
        Assert.Equal(("projectile2(Clone)", 40f), (shot.name, shot.maxRange));
    }

    [Fact]
    public void NoLevelGoesPastFive()
    {
        Local.weaponD = 5;
        Local.AddUpgradepoint();
        play.Do("key Escape", "click damage");
        // At level 5 the click spends no point.
        Assert.Equal(("05", "01"), (play.Show("damage level"), play.Show("points")));
    }
}
