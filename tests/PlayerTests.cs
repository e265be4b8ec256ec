/*
 * Each test inherits an already started hosted game from InGame and acts on the local player found
 * by name. Walked holds the forward axis for 50 frames after any extra held inputs and measures
 * the straight-line distance, so the expected speeds compare directly: walking gives 5, sprinting
 * 7.5 (1.5×) and aiming 3.75 (0.75×, even with Shift held). Other tests count spawned objects per
 * frame with Play.Appearing, or place tagged colliders in the shot path.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : InGame
{
    /// <summary>
    /// Read fresh on each use, so every call sees the current position.
    /// </summary>
    static Vector3 At => Local.transform.position;

    /// <summary>
    /// Commands passed in, such as "down LeftShift", are sent before the forward axis and stay held
    /// through the 50 frames.
    /// </summary>
    float Walked(params string[] commands)
    {
        var from = At;
        play.Do(commands.Concat(new[] { "axis Vertical 1", "wait 50", "axis Vertical 0" }).ToArray());
        return Vector3.Distance(from, At);
    }

    [Fact]
    public void MoveWalksAtMoveSpeedAndSprintsWithShift()
    {
        // The second call starts where the first ended, because it takes its start point from At
        // again.
        Assert.Equal(5f, Walked(), 1);
        Assert.Equal(7.5f, Walked("down LeftShift"), 1);
    }

    /// <summary>
    /// 3.75 is 0.75 × 5, so aiming overrides the sprint from Shift.
    /// </summary>
    [Fact]
    public void AimingSlowsTheWalkEvenWithShift() => Assert.Equal(3.75f, Walked("down LeftShift", "down Mouse1"), 1);

    [Fact]
    public void JumpLiftsThePlayerAndItLandsAgain()
    {
        // Five frames after Space the player is above 1.5; the 100-frame wait brings it back to 1,
        // and the second jump shows it can jump again.
        play.Do("key Space", "wait 5");
        Assert.True(At.y > 1.5f);
        play.Do("wait 100");
        Assert.Equal(1f, At.y, 2);
        play.Do("key Space", "wait 5");
        Assert.True(At.y > 1.5f);
    }

    [Fact]
    public void LookTurnsAndPitchesWithinTheClampAndLocksTheCursor()
    {
        // Yaw 90 over 45 frames works out to 2 per frame; pitch is 20 after 10 frames.
        play.Do("axis Mouse X 1", "wait 45", "axis Mouse X 0", "axis Mouse Y 1", "wait 10");
        Assert.Equal("field of view 60.0, yaw 90.0, pitch 20.0", play.Show("camera"));
        Assert.Equal("Locked, hidden", play.Show("cursor"));
        // Another 100 frames at the same input would pass 60 by far, so 60 is the upper clamp; 200
        // frames at -1 stop at -60.
        play.Do("wait 100");
        Assert.Equal("field of view 60.0, yaw 90.0, pitch 60.0", play.Show("camera"));
        play.Do("axis Mouse Y -1", "wait 200");
        Assert.EndsWith("pitch -60.0", play.Show("camera"));
    }

    [Fact]
    public void TheOpenPhoneFreesTheCursorAndStopsTheLook()
    {
        // With the phone open, 20 frames of Mouse X leave yaw at 0.
        play.Do("key Escape", "axis Mouse X 1", "wait 20");
        Assert.Equal("field of view 60.0, yaw 0.0, pitch 0.0", play.Show("camera"));
        Assert.Equal("None, visible", play.Show("cursor"));
    }

    [Fact]
    public void AimZoomsToMinFovAtTheAimMarkerAndBack()
    {
        var gun = Local.GetComponentInChildren<gunController>();
        var ui = Local.playerUICamera;
        // Holding Mouse1 halves the field of view from 60 to 30 on both the main and UI cameras,
        // and the gun sits on aimMarker.
        play.Do("down Mouse1", "wait 50");
        Assert.StartsWith("field of view 30.0", play.Show("camera"));
        Assert.Equal(30f, ui.fieldOfView, 1);
        Assert.Equal(0f, Vector3.Distance(gun.transform.position, gun.aimMarker.position), 2);
        play.Do("up Mouse1", "wait 100");
        Assert.Equal(60f, ui.fieldOfView, 1);
        Assert.Equal(0f, Vector3.Distance(gun.transform.position, gun.sideMarker.position), 2);
    }

    [Fact]
    public void ShootFiresFromTheBarrelOneChargeTimeApart()
    {
        play.Do("down Mouse0");
        // Fire stays held: shots about 26 frames apart give three in 60 frames (near 0, 26 and
        // 52).
        var shots = play.Appearing<baseProjectileBehavior>(60);
        Assert.Equal(3, shots.Count);
        Assert.InRange(shots[1].frame - shots[0].frame, 25, 27);
        var first = shots[0].item;
        Assert.Equal(1, first.shootByPlayerID);
        Assert.Equal(20f, first.maxRange);
        Assert.Equal("projectile1(Clone)", first.name);
    }

    [Fact]
    public void ChargeTimeShrinksWithTheSpeedLevelAndRangeGrowsWithItsLevel()
    {
        // Set directly before firing: speed level 3 narrows the gap to about 16 frames, and range
        // level 2 doubles the range from 20 to 40.
        Local.weaponS = 3;
        Local.weaponR = 2;
        play.Do("down Mouse0");
        var shots = play.Appearing<baseProjectileBehavior>(50);
        Assert.InRange(shots[2].frame - shots[1].frame, 15, 17);
        Assert.Equal(40f, shots[0].item.maxRange);
    }

    [Fact]
    public void NoShotLeavesWhileThePhoneIsOpen()
    {
        play.Do("key Escape", "down Mouse0");
        Assert.Empty(play.Appearing<baseProjectileBehavior>(30));
    }

    [Fact]
    public void ProjectileFliesSpinningToItsRangeThenExplodesOnceAndGoes()
    {
        // Fire is held for one frame only, so Single finds exactly one projectile.
        play.Do("down Mouse0", "wait 1", "up Mouse0", "wait 1");
        var shot = Object.FindObjectsOfType<baseProjectileBehavior>().Single();
        var from = shot.transform.position;
        var roll = shot.transform.rotation;
        play.Do("wait 25");
        // 10 units in 25 frames is 0.4 per frame, so the 20-unit range is reached near frame 50,
        // before the 55 frames in all.
        Assert.Equal(10f, Vector3.Distance(from, shot.transform.position), 1);
        Assert.True(roll != shot.transform.rotation);
        play.Do("wait 30");
        Assert.Empty(Object.FindObjectsOfType<baseProjectileBehavior>());
        Assert.Equal(20f, Vector3.Distance(from, GameObject.Find("explosion(Clone)").transform.position), 0);
        // By then only the explosion's effect remains, since the muzzle flare ends within 6
        // frames.
        Assert.Single(Object.FindObjectsOfType<destroyEffectOnEnd>());
    }

    [Fact]
    public void ProjectileStopsOnAWallButPassesPlayersAndAreaDetectors()
    {
        // Boxes at 3, 6 and 10 ahead, each 2 wide to cover the 0.4 side offset; only the untagged
        // one at 10 should stop the shot.
        foreach (var (tag, z) in new[] { ("Player", 3f), ("AIDetector", 6f), ("Untagged", 10f) })
        {
            var box = new GameObject(tag) { tag = tag }.AddComponent<BoxCollider>();
            box.transform.position = At + new Vector3(0.4f, 0, z);
            box.size = new Vector3(2, 4, 0.5f);
        }
        play.Do("down Mouse0", "wait 1", "up Mouse0", "wait 40");
        Assert.Empty(Object.FindObjectsOfType<baseProjectileBehavior>());
        // The wall's front face is at 10 − 0.25 = 9.75, which matches 9.8 at zero decimals.
        Assert.Equal(At.z + 9.8f, GameObject.Find("explosion(Clone)").transform.position.z, 0);
    }

    [Fact]
    public void PhoneShowsTheGameAndLocksUpgradesWithoutPoints()
    {
        Assert.Equal("hidden", play.Show("phone"));
        play.Do("key Escape");
        var screen = play.Do("show");
        // Starting values for a new game: five-minute clock, zero counters, level 01 and no
        // points.
        foreach (var line in new[] { "phone: shown", "clock: 05:00", "score: 0000", "kills: 000", "deaths: 000", "damage level: 01",
            "speed level: 01", "range level: 01", "points: 00", "cursor: None, visible" })
            Assert.Contains(line, screen);
        play.Do("key Escape");
        Assert.Equal("hidden", play.Show("phone"));
        // With 00 points, clicking each upgrade leaves every level at 01.
        play.Do("key Escape", "click damage", "click speed", "click range");
        Assert.Equal(("01", "01", "01"), (play.Show("damage level"), play.Show("speed level"), play.Show("range level")));
    }

    [Fact]
    public void FlareAndExplosionGoWhenTheirParticlesEnd()
    {
        play.Do("down Mouse0", "wait 1", "up Mouse0");
        Assert.NotNull(GameObject.Find("muzzleFlare(Clone)"));
        play.Do("wait 6");
        Assert.Null(GameObject.Find("muzzleFlare(Clone)"));
        // 52 plus the earlier 6 frames put the explosion near the 55-frame flight end; 26 more
        // frames let its particles finish.
        play.Do("wait 52");
        Assert.NotNull(GameObject.Find("explosion(Clone)"));
        play.Do("wait 26");
        Assert.Null(GameObject.Find("explosion(Clone)"));
    }

    [Fact]
    public void AmbientSoundPlaysAClipAndSwellsWithTheMobs()
    {
        var source = GameObject.Find("ambientSound").GetComponent<AudioSource>();
        Assert.True(source.isPlaying && source.clip.name.StartsWith("ambient"));
        Assert.Equal(0.08f, source.volume, 4);
        // Objects with only a tag are created, so the count goes by tag: two "specie" add 0.0045
        // each and one "giant" adds 0.0065, giving 0.0955.
        foreach (var tag in new[] { "specie", "specie", "giant" }) new GameObject(tag) { tag = tag };
        play.Do("wait 200");
        Assert.Equal(0.08f + 2 * 0.0045f + 0.0065f, source.volume, 3);
    }

    [Fact]
    public void SkyRedrawsItsHeightsAndEasesTheVertices()
    {
        var sky = GameObject.Find("sky").GetComponent<generateSky>();
        var mesh = sky.GetComponent<MeshFilter>().mesh;
        var before = mesh.vertices;
        play.Do("wait 10");
        var after = mesh.vertices;
        // Heights change within 10 frames but stay within minHigh and maxHigh, while x and z never
        // move.
        Assert.NotEqual(before.Select(v => v.y), after.Select(v => v.y));
        Assert.All(after, v => Assert.InRange(v.y, sky.minHigh, sky.maxHigh));
        Assert.Equal(before.Select(v => (v.x, v.z)), after.Select(v => (v.x, v.z)));
    }
}
