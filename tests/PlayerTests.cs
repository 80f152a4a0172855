/*
 * Player control is driven through simulated input, either EngineLoop key and mouse calls or
 * Program.Run with a command array such as "press", "tab", and the tests check the resulting
 * motion, camera angles, pause state, post-processing and click events. Movement, pause and camera
 * tests act on the player from Engine.Start, while the SourceController test builds its own floor
 * and player.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void Job7_PlayerWalksAlongItsFacingSprintsCrouchesJumpsAndLooks()
    {
        MainScene scene = Engine.Start();
        var movement = scene.player.GetComponent<PlayerMovement>();
        Rigidbody body = scene.player.GetComponent<Rigidbody>();
        // After the turn the facing is +x, so walking must move along x with no z drift.
        EngineLoop.MoveMouse(9000f, 0f); // 90 degrees of yaw at sensitivity 1
        EngineLoop.Frame();
        Assert.Equal(Vector3.right, movement.orientation.forward);

        // Each run starts from x -4 at rest and holds the keys for 0.4 s; the return value is the
        // distance covered along x.
        float Speed(string keys)
        {
            body.transform.position = new Vector3(-4f, 1f, 0f);
            body.linearVelocity = Vector3.zero;
            Program.Run(scene, new[] { "hold", keys, "0.4" }); // typed, as at the start
            Assert.Equal(0f, body.linearVelocity.z, 3);
            return body.transform.position.x + 4f;
        }
        float walk = Speed("w"), sprint = Speed("w+shift");
        // Holding control for one frame halves the player's height before the crouched run is
        // measured.
        EngineLoop.PressKey(KeyCode.LeftControl);
        EngineLoop.Frame();
        Assert.Equal(0.5f, scene.player.transform.localScale.y);
        float crouch = Speed("w+ctrl");
        Assert.True(sprint > walk && walk > crouch && crouch > 0f);
        // With no keys held, one more frame stands the player back up to full height.
        EngineLoop.Frame();
        Assert.Equal(1f, scene.player.transform.localScale.y);

        body.linearVelocity = Vector3.zero;
        // One second of settling lets the body land so the jump starts from the ground.
        EngineLoop.Run(1f);
        EngineLoop.PressKey(KeyCode.Space);
        EngineLoop.Run(0.1f);
        EngineLoop.ReleaseKey(KeyCode.Space);
        Assert.True(body.linearVelocity.y > 3f);
        EngineLoop.Run(0.2f);
        float rising = body.linearVelocity.y;
        // Pressing again in mid-air must not add speed, so upward speed keeps dropping under
        // gravity.
        EngineLoop.PressKey(KeyCode.Space); // in the air: no second jump
        EngineLoop.Run(0.1f);
        Assert.True(body.linearVelocity.y < rising);

        // A large downward mouse move must stop the pitch at 90 degrees instead of turning past
        // it.
        EngineLoop.MoveMouse(0f, -20000f);
        EngineLoop.Frame();
        Assert.Equal(90f, movement.playerCam.transform.localEulerAngles.x, 1);

        // Climbing turns gravity off and walking turns it back on.
        movement.StartClimbing();
        Assert.False(body.useGravity);
        Assert.Equal(PlayerMovement.State.climbing, movement.state);
        movement.StopClimbing();
        Assert.True(body.useGravity);
        Assert.Equal(PlayerMovement.State.walking, movement.state);
    }

    [Fact]
    public void Job8_SourceControllerMovesByTheKeysAndJumpsWhenGrounded()
    {
        Engine.Fresh();
        Engine.Box(Engine.Part("Floor", active: true), new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f));
        GameObject player = Engine.Part("Player");
        // The floor top is at y 0, so after 0.5 s the player drops onto it and is grounded.
        player.transform.position = new Vector3(0f, 1.2f, 0f);
        var source = player.AddComponent<SourceController>();
        source.orientation = Engine.Part("Orientation", player).transform;
        source.playerCam = Engine.Part("Camera", player).transform;
        player.SetActive(true);
        var controller = player.GetComponent<CharacterController>();
        EngineLoop.Run(0.5f);
        Assert.True(controller.isGrounded);

        EngineLoop.PressKey(KeyCode.W);
        EngineLoop.Run(1f);
        EngineLoop.ReleaseKey(KeyCode.W);
        Assert.True(player.transform.position.z > 2f);
        // The orientation is unrotated, so W moves along +z only.
        Assert.Equal(0f, player.transform.position.x, 3);

        float ground = player.transform.position.y;
        EngineLoop.PressKey(KeyCode.Space);
        EngineLoop.Run(0.2f);
        // Within 0.2 s of pressing space the player rises more than 0.5 and leaves the ground.
        Assert.True(player.transform.position.y > ground + 0.5f);
        Assert.False(controller.isGrounded);
    }

    [Fact]
    public void Job9_TabPausesAndThePauseManagerHidesTheCameraAndHud()
    {
        MainScene scene = Engine.Start();
        GameObject menu = scene.player.GetComponent<PlayerController>().pauseMenu;
        // The first tab opens the menu with a free, visible cursor; the second closes it and locks
        // the cursor again.
        Program.Run(scene, new[] { "press", "tab" });
        Assert.True(menu.activeSelf && Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Program.Run(scene, new[] { "press", "tab" });
        Assert.False(menu.activeSelf || Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        var pause = scene.player.GetComponent<PlayerPauseManager>();
        pause.PausePlayer(true);
        Assert.False(pause.playerMovement.playerCam.activeSelf || scene.hud.activeSelf);
        Assert.True(pause.playerMovement.Paused);
        pause.PausePlayer(false);
        Assert.True(pause.playerMovement.playerCam.activeSelf && scene.hud.activeSelf);
        // After unpausing, the mesh renderer is left casting shadows only.
        Assert.Equal(ShadowCastingMode.ShadowsOnly, pause.meshRenderer.shadowCastingMode);

        // After hosting, the Gamecontroller's player is the network player, and tab must open its
        // own menu.
        Program.Run(scene, new[] { "host" }); // the network player pauses too
        Program.Run(scene, new[] { "press", "tab" });
        Assert.True(Gamecontroller.Singleton.player.GetComponent<PlayerController>().pauseMenu.activeSelf);
    }

    [Fact]
    public void Job40_TimeWarpIntroPlaysAtStartAndOnT()
    {
        MainScene scene = Engine.Start(0.02f);
        var volume = Engine.Part("Time warp").AddComponent<Volume>();
        volume.profile = ScriptableObject.CreateInstance<VolumeProfile>();
        LensDistortion lens = volume.profile.Add<LensDistortion>();
        ColorAdjustments colour = volume.profile.Add<ColorAdjustments>();
        volume.gameObject.AddComponent<TimeWarpIntro>().volume = volume;
        volume.gameObject.SetActive(true);
        // Round 0 checks the intro at scene start, round 1 after pressing t; both follow the same
        // timing: lens below -0.7 at 1.5 s, exposure above 1 at 2.7 s, both back to 0 by 3.1 s.
        for (int round = 0; round < 2; round++)
        {
            if (round == 1) Program.Run(scene, new[] { "press", "t" });
            EngineLoop.Run(1.5f);
            Assert.True(lens.intensity.value < -0.7f);
            EngineLoop.Run(1.2f);
            Assert.True(colour.postExposure.value > 1f);
            EngineLoop.Run(0.4f);
            Assert.Equal(0f, lens.intensity.value);
            Assert.Equal(0f, colour.postExposure.value);
        }
    }

    [Fact]
    public void Job11_CameraLeansWithTheVelocityFollowersFollowAndRotatorsTurn()
    {
        MainScene scene = Engine.Start();
        var movement = scene.player.GetComponent<PlayerMovement>();
        Transform cam = movement.playerCam.GetComponentInChildren<CameraLean>().transform;
        scene.player.GetComponent<Rigidbody>().isKinematic = true;
        scene.player.GetComponent<Rigidbody>().linearVelocity = new Vector3(1f, 0f, 0f);
        EngineLoop.Run(1f);
        Assert.Equal(10f, cam.localEulerAngles.z, 0); // leanAmount per unit of sideways speed

        // While paused the lean eases back to nearly zero.
        movement.Paused = true;
        EngineLoop.Run(5f);
        Assert.True(cam.localEulerAngles.z < 0.5f);

        var follower = Engine.Add<FollowingLocalPlayer>("Weapon camera");
        var rotator = Engine.Add<CameraRotator>("Menu camera");
        rotator.speed = 45f;
        movement.Paused = false;
        EngineLoop.MoveMouse(3000f, 0f);
        EngineLoop.Run(1f);
        Assert.Equal(movement.playerCam.transform.position, follower.transform.position);
        Assert.Equal(movement.playerCam.transform.localRotation, follower.transform.localRotation);
        // The rotator turns 45 degrees a second, so one second gives a yaw of 45.
        Assert.Equal(45f, rotator.transform.eulerAngles.y, 0);
    }

    [Fact]
    public void Clicks_RaiseAnInteractablesEventsOnlyWhileItIsUsable()
    {
        MainScene scene = Engine.Start();
        var button = Engine.Add<Interactable>("Big red button");
        int down = 0, up = 0;
        button.ClickedDown += () => down++;
        button.ClickedUp += () => up++;
        // The name words are passed separately and the click finds the button named by them,
        // raising one down and one up event.
        Program.Run(scene, new[] { "click", "Big", "red", "button" });
        Assert.Equal((1, 1), (down, up));
        // Once deactivated, further clicks raise neither event, so both counts stay at 1.
        button.Desactivate();
        Program.Run(scene, new[] { "click", "Big", "red", "button" });
        Assert.Equal((1, 1), (down, up));
    }
}
