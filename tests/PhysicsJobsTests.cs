/*
 * Unity scenes are built in code through the Engine helpers, time is advanced with EngineLoop, and
 * the tests assert on the physical results: ragdoll throw speed, jump pads switched on by a
 * cinematic, pull zone radii, bird perching, item outlines, footsteps and platform placement.
 * Every test begins with Engine.Start, Engine.Fresh or FloatingPlayer, which calls Engine.Fresh,
 * before it creates any objects of its own.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using Object = UnityEngine.Object;

public class PhysicsJobsTests
{
    /// <summary>A body tagged MainPlayer that floats where it is put, as Gamecontroller's player.</summary>
    static Rigidbody FloatingPlayer(Vector3 position)
    {
        // The scene is reset here, so callers use this helper before building anything else, as
        // Job45 and Job47 do.
        Engine.Fresh();
        var game = Engine.Add<Gamecontroller>("Game");
        GameObject player = Engine.Part("Player", active: true);
        player.tag = "MainPlayer";
        Engine.Box(player, position, new Vector3(1f, 2f, 1f));
        var body = player.AddComponent<Rigidbody>();
        body.useGravity = false;
        game.player = player;
        return body;
    }

    [Fact]
    public void Job10_FallingIntoADeathZoneThrowsTheRagdollAtFourTimesTheVelocity()
    {
        MainScene scene = Engine.Start();
        // The player starts at y 5, above a trigger whose top is at y -4, so it falls about 9
        // units before touching it.
        scene.player.transform.position = new Vector3(60f, 5f, 0f);
        GameObject zone = Engine.Part("Death zone", active: true);
        zone.tag = "DeathZone";
        Engine.Box(zone, new Vector3(60f, -5f, 0f), new Vector3(10f, 2f, 10f), trigger: true);

        GameObject ragdoll = null;
        // Polls for up to 200 frames; if no ragdoll clone appears, ragdoll stays null and the
        // velocity read below throws instead of asserting.
        for (int i = 0; i < 200 && ragdoll == null; i++)
        {
            EngineLoop.Frame();
            ragdoll = GameObject.Find("Ragdoll(Clone)");
        }
        // The player's velocity is read after the frame the ragdoll appeared, and the ragdoll must
        // carry exactly four times it, for example (0, -8, 0) giving (0, -32, 0).
        Vector3 fall = scene.player.GetComponent<Rigidbody>().linearVelocity;
        Assert.True(fall.y < -5f);
        Assert.Equal(fall * 4f, ragdoll.GetComponent<Rigidbody>().linearVelocity);
    }

    [Fact]
    public void Job37_CrystalMaterializationActivatesTheJumpPadsThatThrowThePlayerUp()
    {
        MainScene scene = Engine.Start();
        Rigidbody player = scene.player.GetComponent<Rigidbody>();
        GameObject level = Engine.Part("Crystal");
        Engine.Box(level, player.transform.position + new Vector3(20f, 0f, 0f), new Vector3(4f, 4f, 4f), trigger: true);
        var cinematic = level.AddComponent<CrystalMaterializationCinematic>();
        // All four audio fields share one AudioSource, which is enough for the cinematic to run.
        cinematic.audioSourceFirstImpact = cinematic.audioSourceExplode = cinematic.audioSourceScifiRiser = cinematic.audioSourceRumble = level.AddComponent<AudioSource>();
        cinematic.glow = Engine.Add<GlowEffect>("Glow", level);
        cinematic.secondGlow = Engine.Add<GlowEffect>("Second glow", level);
        cinematic.glow.lightGo = cinematic.glow.gameObject.AddComponent<Light>();
        cinematic.secondGlow.lightGo = cinematic.secondGlow.gameObject.AddComponent<Light>();
        cinematic.secondGlowGo = cinematic.secondGlow.gameObject;
        // The second glow starts hidden so the later assertion shows that the cinematic turned it
        // on.
        cinematic.secondGlowGo.SetActive(false);
        JumpPad Pad(string name, float x)
        {
            JumpPad pad = Engine.Add<JumpPad>(name, level);
            Engine.Box(pad.gameObject, new Vector3(x, 1f, 10f), new Vector3(2f, 1f, 2f), trigger: true);
            return pad;
        }
        cinematic.jumpPad = Pad("Pad", 40f);
        cinematic.secondJumpPad = Pad("Second pad", 50f);
        level.SetActive(true);

        // With the cinematic not yet run, standing on the second pad for 0.2 s must give no upward
        // speed.
        player.transform.position = new Vector3(50f, 1f, 10f); // onto the inactive second pad
        EngineLoop.Run(0.2f);
        Assert.True(player.linearVelocity.y <= 0f);

        // Entering the crystal trigger starts the cinematic; after 8.6 s the first pad is on, the
        // second still off and the glow light has reached 0.
        player.transform.position = level.transform.position;
        EngineLoop.Run(8.6f);
        Assert.True(cinematic.isFinished && cinematic.jumpPad.isActive && !cinematic.secondJumpPad.isActive);
        Assert.Equal(0f, cinematic.glow.lightGo.intensity, 3); // the glow fell from 25 in its second
        // After another 15 s the second pad and the second glow are both on.
        EngineLoop.Run(15f);
        Assert.True(cinematic.secondJumpPad.isActive && cinematic.secondGlowGo.activeSelf);

        // Dropped onto the first pad at x 40, the player must gain more than 10 upward within 0.04
        // s.
        player.transform.position = new Vector3(40f, 1.5f, 10f);
        EngineLoop.Run(0.04f);
        Assert.True(player.linearVelocity.y > 10f);

        Program.Run(scene, new[] { "host" }); // a peer that joins once the server has it formed
        level.AddComponent<Unity.Netcode.NetworkObject>().Spawn();
        cinematic.cinematicNetworkSync = level.AddComponent<CinematicNetworkSync>();
        cinematic.cinematicNetworkSync.askActivationServerRpc();
        // Everything is reset after the request, so the assertion after respawning passes only if
        // spawning reapplies the finished state: both pads on and the second glow shown.
        cinematic.isFinished = cinematic.jumpPad.isActive = cinematic.secondJumpPad.isActive = false;
        cinematic.secondGlowGo.SetActive(false);
        level.GetComponent<Unity.Netcode.NetworkObject>().Despawn(false);
        level.GetComponent<Unity.Netcode.NetworkObject>().Spawn();
        Assert.True(cinematic.isFinished && cinematic.jumpPad.isActive && cinematic.secondJumpPad.isActive && cinematic.secondGlowGo.activeSelf);
    }

    /// <summary>
    /// At 3 the player lies between the radii and is pulled; at 1.5 it is too close and at 6 too
    /// far, so no speed is added.
    /// </summary>
    [Theory]
    [InlineData(3f, true)]
    [InlineData(1.5f, false)]
    [InlineData(6f, false)]
    public void Job45_PullZonePullsTowardItsCentreBetweenItsRadii(float distance, bool pulled)
    {
        Rigidbody player = FloatingPlayer(Vector3.zero);
        var zone = Engine.Add<PullZone>("Pull zone");
        zone.transform.position = new Vector3(distance, 0f, 0f);
        EngineLoop.Frame();
        float speed = player.linearVelocity.x;
        // The zone sits on +x from the player, so a pull toward its centre shows as positive x
        // speed.
        Assert.Equal(pulled, speed > 0f);
        if (!pulled) return;

        player.linearVelocity = Vector3.zero;
        // For distance 3 this puts the player at x -1.5, 4.5 from the centre, and the pull must
        // then be stronger than at 3.
        player.transform.position = new Vector3(distance - 4.5f, 0f, 0f); // 4.5 from the centre
        EngineLoop.Frame();
        Assert.True(player.linearVelocity.x > speed);
    }

    [Fact]
    public void Job44_BirdsSpawnInTheirZoneThenPerchOnAFlatBoxAndTakeOffAgain()
    {
        Engine.Fresh();
        GameObject bird = EngineLoop.Prefab("Bird");
        bird.AddComponent<Rigidbody>().useGravity = false;
        var perching = bird.AddComponent<PerchingBehaviour>();
        perching.anim = bird.AddComponent<Animator>();
        perching.flyTime = 1f;
        // Both randomizers are 0 and the seed is fixed below, so flight and take-off timings and
        // spawn positions repeat each run.
        perching.flyTimeRandomizer = 0f;
        perching.autoTakeOff = 2f;
        perching.autoTakeOffRandomizer = 0f;
        perching.perchingSearchDistance = 40f;
        // The rock is 1 thick centred at y -0.5, so its top, the perch height, is y 0.
        Engine.Box(Engine.Part("Rock", active: true), new Vector3(0f, -0.5f, 0f), new Vector3(30f, 1f, 30f));
        Random.InitState(3);

        var zone = new BirdManager.BirdZone { birdPrefabs = new[] { bird }, spawnPoint = new Vector3(0f, 20f, 0f), numberOfBirds = 5, spawnBounds = new Vector3(5f, 1f, 5f) };
        GameObject container = BirdManager.SpawnBirds(zone);
        Assert.Equal(5, container.transform.childCount);
        foreach (Transform b in container.transform)
            Assert.True(System.Math.Abs(b.position.x) <= 5f && System.Math.Abs(b.position.y - 20f) <= 1f && System.Math.Abs(b.position.z) <= 5f);

        Transform first = container.transform.GetChild(0);
        Animator anim = first.GetComponent<Animator>();
        EngineLoop.Run(0.5f);
        Assert.True(anim.GetBool("flying"));
        // Waits up to 500 frames for the bird to settle on the rock; while perched it no longer
        // detects collisions.
        for (int i = 0; i < 500 && first.position.y > 0.01f; i++) EngineLoop.Frame();
        Assert.Equal(0f, first.position.y, 3);
        Assert.False(first.GetComponent<Rigidbody>().detectCollisions);
        Vector3 perch = first.position;
        // autoTakeOff is 2, so the bird stays put at 1.5 s and has flown off by 2.5 s.
        EngineLoop.Run(1.5f);
        Assert.Equal(perch, first.position);
        EngineLoop.Run(1f);
        Assert.True(anim.GetBool("flying"));
        Assert.NotEqual(perch, first.position);

        // Waits until neither flying nor landing is set, meaning the bird has perched again.
        for (int i = 0; i < 500 && (anim.GetBool("flying") || anim.GetBool("landing")); i++) EngineLoop.Frame(); // perched again
        GameObject player = Engine.Part("Player", active: true);
        player.tag = "MainPlayer";
        Engine.Box(player, first.position + new Vector3(3f, 0f, 0f), Vector3.one); // within startledRadius
        EngineLoop.Frame();
        Assert.True(anim.GetBool("flying"));
    }

    [Fact]
    public void Job47_GravgunItemOutlineShowsWhileThePlayerIsNearAndTheItemNotHeld()
    {
        Rigidbody player = FloatingPlayer(new Vector3(20f, 0f, 0f));
        GameObject item = Engine.Part("Item");
        item.layer = 10;
        // Layer 10 marks an item that is not held; the player starts 20 units away, outside the
        // range that shows the outline.
        Engine.Box(item, Vector3.zero, new Vector3(4f, 4f, 4f), trigger: true);
        item.AddComponent<GravgunItemOutline>();
        item.SetActive(true);
        Outline outline = item.GetComponent<Outline>();
        EngineLoop.Run(0.5f);
        Assert.False(outline.enabled);

        player.transform.position = Vector3.zero;
        EngineLoop.Run(0.5f);
        Assert.True(outline.enabled);
        Assert.Equal(3f, outline.OutlineWidth);

        // Switching to layer 11 hides the outline even with the player beside it; going back to 10
        // restores width 3.
        item.layer = 11; // held by the gravity gun
        EngineLoop.Run(0.5f);
        Assert.False(outline.enabled);
        item.layer = 10;
        EngineLoop.Run(0.5f);
        Assert.Equal(3f, outline.OutlineWidth);

        player.transform.position = new Vector3(20f, 0f, 0f);
        EngineLoop.Run(0.5f);
        // Once the player moves away, the width has fallen to 0 and the outline is off after 0.5
        // s.
        Assert.Equal(0f, outline.OutlineWidth);
        Assert.False(outline.enabled);
    }

    [Fact]
    public void Job12_FootstepsPlayWhileTheGroundedBodyMovesOnly()
    {
        MainScene scene = Engine.Start();
        AudioSource steps = scene.player.GetComponent<FootstepSoundPlayer>().audioSource;
        Rigidbody body = scene.player.GetComponent<Rigidbody>();
        // Counts one-shot sounds played during the given time by comparing the source's counter
        // before and after.
        int Count(float seconds) { int before = steps.oneShotCount; EngineLoop.Run(seconds); return steps.oneShotCount - before; }

        Assert.Equal(0, Count(1f));
        EngineLoop.PressKey(KeyCode.S);
        // Holding S while grounded must play at least four steps a second.
        Assert.True(Count(1f) >= 4);
        EngineLoop.ReleaseKey(KeyCode.S);
        // Lifted to y 30 with sideways speed the body still moves but is not grounded, so no steps
        // play.
        scene.player.transform.position = new Vector3(0f, 30f, 0f);
        body.linearVelocity = new Vector3(3f, 0f, 0f);
        Assert.Equal(0, Count(0.5f));
    }

    [Fact]
    public void Job1_PlatformsAvoidBlockingBoxesAndThePlayerStaysOnTheFloor()
    {
        Engine.Fresh();
        MainScene scene = MainScene.Build();
        GameObject wall = MainScene.Child(scene.biomePrefab, "Wall");
        // The wall is placed on the blocking layer inside the biome prefab, so spawned biome
        // copies carry it and platforms must avoid it.
        wall.layer = MainScene.BlockingLayer;
        wall.transform.localPosition = new Vector3(0f, 4f, 18f);
        wall.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
        EngineLoop.Run(3f);

        Bounds blocked = GameObject.Find("Wall").GetComponent<BoxCollider>().bounds;
        // Only BoxColliders named as platform clones are checked, and there must be more than
        // three so the check is not vacuous.
        var platforms = Object.FindObjectsByType<BoxCollider>(FindObjectsSortMode.InstanceID).Where(c => c.name == "Platform(Clone)").ToList();
        Assert.True(platforms.Count > 3);
        Assert.All(platforms, p => Assert.False(p.bounds.Intersects(blocked)));
        // After 3 s the player rests on the floor at y 1 with near-zero speed.
        Assert.Equal(1f, scene.player.transform.position.y, 2);
        Assert.Equal(0f, scene.player.GetComponent<Rigidbody>().linearVelocity.magnitude, 2);
    }
}
