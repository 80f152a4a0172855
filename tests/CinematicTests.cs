/*
 * Scene tests for the plug sockets, doors, lamps, hatch, crane, airlock, UFO and footstep
 * cinematics. Each test builds its objects with the Engine helpers and fills the cinematic's
 * fields by hand. It activates the object and drives it with Engine.Click, with trigger entry or
 * with EngineLoop.Run, then checks the state at set moments. Some tests call Engine.Start for a
 * MainScene with a player, and the others call Engine.Fresh. The durations passed to
 * EngineLoop.Run add up, so each check reads the state at the sum of the runs since the triggering
 * click or entry.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;

public class CinematicTests
{
    static Interactable Button(string name, GameObject parent) => Engine.Add<Interactable>(name, parent);
    /// <summary>
    /// Sets the world position rather than the local one, so a marker lands at the given
    /// coordinates whatever its parent's place.
    /// </summary>
    static GameObject At(string name, GameObject parent, Vector3 position)
    {
        GameObject go = Engine.Part(name, parent);
        go.transform.position = position;
        return go;
    }

    static GameObject Plug(string name, string type, Vector3 at)
    {
        GameObject plug = Engine.Part(name);
        plug.tag = "Plug";
        // Layer 10 is checked again in Job27 after unplugging, so the plug has to end up back on
        // this layer.
        plug.layer = 10;
        Engine.Box(plug, at, Vector3.one);
        // With gravity off, the plug stays where it is placed unless a socket moves it.
        plug.AddComponent<Rigidbody>().useGravity = false;
        plug.AddComponent<PlugType>().PlugTypeName = type;
        plug.SetActive(true);
        return plug;
    }

    /// <summary>A trigger the player walks into: the player is put inside it.</summary>
    static GameObject Trigger(string name, MainScene scene)
    {
        // The 4x4x4 trigger box sits at (-40, 5, 0). The part is made without active: true, and
        // callers switch it on after adding their components.
        GameObject part = Engine.Part(name);
        Engine.Box(part, new Vector3(-40f, 5f, 0f), new Vector3(4f, 4f, 4f), trigger: true);
        return part;
    }

    static void Enter(MainScene scene, GameObject trigger)
    {
        // Physics.Step skips kinematic bodies, so gravity and push-out cannot carry the player out
        // of the box before the frame in which the trigger pass sees the overlap.
        scene.player.GetComponent<Rigidbody>().isKinematic = true;
        scene.player.transform.position = trigger.transform.position;
        EngineLoop.Frame();
    }

    [Fact]
    public void Job26_APlugOfTheRightTypeSlidesInAndTheUnplugButtonGivesItBack()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Socket");
        Engine.Box(part, new Vector3(20f, 0f, 0f), new Vector3(2f, 2f, 2f), trigger: true);
        var socket = part.AddComponent<Pluggable>();
        socket.PlugTypeName = "Power";
        socket.unPlugButton = Button("Unplug", part);
        socket.plugPosition = At("Plug position", part, new Vector3(21f, 0f, 0f));
        socket.slidePosition = At("Slide position", part, new Vector3(22f, 0f, 0f));
        socket.unplugPosition = At("Unplug position", part, new Vector3(20f, 3f, 0f));
        socket.indicatorLight = part.AddComponent<Light>();
        socket.singlePlug = EngineLoop.Prefab("Spare plug");
        var later = Engine.Add<AnimationCinematic>("Powered hatch");
        later.theInteractable = Button("Hatch button", later.gameObject);
        socket.activatedCinematics = new Cinematic[] { later };
        part.SetActive(true);
        // The hatch is chained behind the socket, so neither it nor the unplug button may be
        // usable before a plug arrives.
        Assert.False(socket.unPlugButton.isUsable || later.isActivable);

        GameObject water = Plug("Water plug", "Water", new Vector3(20f, 0f, 0f));
        // The water plug is placed right on a Power socket and must not have moved 1.5 s later. It
        // is destroyed at once so it no longer overlaps the socket when the right plug is tried.
        EngineLoop.Run(1.5f);
        Assert.Equal(new Vector3(20f, 0f, 0f), water.transform.position);
        Object.DestroyImmediate(water);

        GameObject power = Plug("Power plug", "Power", new Vector3(20f, 0f, 0f));
        // The right plug should reach plugPosition (21, 0, 0) within 0.34 s. After 1.1 s more
        // (1.44 s in all) it is gone from the scene and the socket is finished.
        EngineLoop.Run(0.34f);
        Assert.True(Vector3.Distance(power.transform.position, socket.plugPosition.transform.position) < 0.1f);
        EngineLoop.Run(1.1f);
        Assert.Null(GameObject.Find("Power plug"));
        Assert.True(socket.isFinished && socket.unPlugButton.isUsable && later.isActivable);
        Assert.Equal(Color.green, socket.indicatorLight.color);

        // Unplugging undoes everything: the light turns red, and a clone of the spare plug prefab
        // appears at unplugPosition (20, 3, 0) under its "(Clone)" name.
        Engine.Click(socket.unPlugButton);
        Assert.False(socket.isFinished || socket.unPlugButton.isUsable || later.isActivable);
        Assert.Equal(Color.red, socket.indicatorLight.color);
        Assert.Equal(new Vector3(20f, 3f, 0f), GameObject.Find("Spare plug(Clone)").transform.position);
    }

    [Fact]
    public void Job27_APlugPowersTheGarageAndUnpluggingCutsIt()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Garage socket");
        Engine.Box(part, new Vector3(20f, 0f, 0f), new Vector3(2f, 2f, 2f), trigger: true);
        var socket = part.AddComponent<plugSocketCinematic>();
        // A single AudioSource serves both fields, so the isPlaying check later covers both.
        socket.audioSource = socket.audioSourceElectricalLoop = part.AddComponent<AudioSource>();
        socket.unPlugButton = Button("Unplug", part);
        socket.plugPosition = At("Plug position", part, new Vector3(21f, 1f, 0f));
        socket.electricityLight = part.AddComponent<Light>();
        socket.particle = part.AddComponent<ParticleSystem>();
        var door = Engine.Add<togglableDoorCinematic>("Garage door");
        door.doorGO = door.gameObject;
        door.doorButtons = new Interactable[0];
        var lamps = Engine.Add<togglableLightCinematic>("Garage lamps");
        GameObject lamp = Engine.Part("Lamp", lamps.gameObject), shade = Engine.Part("Shade", lamps.gameObject, true);
        // Lamp starts off, so plugging is expected to switch it on and Shade off, through the
        // lamps cinematic.
        lamp.SetActive(false);
        lamps.lights = new[] { lamp };
        lamps.blockerGOs = new[] { shade };
        lamps.lightButtons = new Interactable[0];
        lamps.isFinished = true;
        socket.garageDoors = new[] { door };
        socket.lightCinematics = new[] { lamps };
        socket.lights = new[] { Engine.Part("Neon", part) };
        socket.lightBlockers = new[] { Engine.Part("Neon shade", part) };
        socket.lights[0].SetActive(false);
        part.SetActive(true);
        Assert.False(door.isActivable || lamps.isActivable);

        GameObject plug = Plug("Plug", "Any", new Vector3(20f, 0f, 0f));
        // One frame must be enough: the plug is expected exactly on plugPosition (21, 1, 0) and
        // kinematic, with door, lamps, neon and loop sound all powered.
        EngineLoop.Frame();
        Assert.True(socket.isFinished && door.isActivable && lamps.isActivable && lamp.activeSelf && !shade.activeSelf);
        Assert.True(socket.lights[0].activeSelf && !socket.lightBlockers[0].activeSelf && socket.audioSourceElectricalLoop.isPlaying);
        Assert.Equal(socket.plugPosition.transform.position, plug.transform.position);
        Assert.True(plug.GetComponent<Rigidbody>().isKinematic);

        // Unplugging hands the plug back to physics by making it non-kinematic. After 1 s the
        // socket must have dropped its reference, and the plug must sit on layer 10.
        Engine.Click(socket.unPlugButton);
        Assert.False(socket.isFinished || door.isActivable || lamps.isActivable || lamp.activeSelf || socket.lights[0].activeSelf);
        Assert.False(plug.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(Color.red, socket.electricityLight.color);
        EngineLoop.Run(1f);
        Assert.Null(socket.plug);
        Assert.Equal(10, plug.layer);
    }

    [Fact]
    public void Job28_ElectricCordSagsBetweenItsEnds()
    {
        Engine.Fresh();
        var cord = Engine.Add<ElectricCord>("Cord");
        cord.gameObject.AddComponent<LineRenderer>();
        cord.startPoint = Engine.Add<Transform>("A").transform;
        cord.endPoint = Engine.Part("B", active: true).transform;
        cord.endPoint.position = new Vector3(10f, 2f, 0f);
        // A is at the origin and B at (10, 2, 0). With 11 points there are 10 equal steps of (1,
        // 0.2, 0), so point 5 is the midpoint (5, 1, 0). The full sag of 1.5 puts it at y = -0.5,
        // while the two ends carry no sag.
        cord.segments = 11;
        cord.sagAmount = 1.5f;
        EngineLoop.Frame();
        LineRenderer line = cord.GetComponent<LineRenderer>();
        Assert.Equal(11, line.positionCount);
        Assert.Equal(Vector3.zero, line.GetPosition(0));
        Assert.Equal(new Vector3(10f, 2f, 0f), line.GetPosition(10));
        Assert.Equal(new Vector3(5f, 1f - 1.5f, 0f), line.GetPosition(5));
    }

    [Fact]
    public void Job29_DoorCinematicTurnsToItsTargetAndBack()
    {
        Engine.Fresh();
        GameObject part = Engine.Part("Door");
        var door = part.AddComponent<DoorCinematic>();
        door.doorButton = Button("Door button", part);
        door.audioSourceClose = part.AddComponent<AudioSource>();
        door.targetRotation = Engine.Part("Open", active: true);
        door.targetRotation.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        part.SetActive(true);
        Engine.Click(door.doorButton);
        // Half a second in, the door should be roughly halfway, between 40 and 55 degrees of the
        // 90-degree target. At 1.1 s it should equal 90 to two decimals.
        EngineLoop.Run(0.5f);
        Assert.InRange(part.transform.eulerAngles.y, 40f, 55f);
        EngineLoop.Run(0.6f);
        Assert.Equal(90f, part.transform.eulerAngles.y, 2);
        // The second click turns it back exactly to identity within 1.1 s, and the close sound is
        // expected to be playing.
        Engine.Click(door.doorButton);
        EngineLoop.Run(1.1f);
        Assert.Equal(Quaternion.identity, part.transform.rotation);
        Assert.True(door.audioSourceClose.isPlaying);
    }

    [Fact]
    public void Job30_AnimationCinematicPlaysOpenThenClose()
    {
        Engine.Fresh();
        var hatch = Engine.Add<AnimationCinematic>("Hatch");
        // The object is switched off while its fields are filled and on again afterwards, so it
        // becomes active with the button and animator already set.
        hatch.gameObject.SetActive(false);
        hatch.theInteractable = Button("Hatch button", hatch.gameObject);
        hatch.animator = hatch.gameObject.AddComponent<Animator>();
        hatch.gameObject.SetActive(true);
        Engine.Click(hatch.theInteractable);
        // The stub animator records a state as soon as Play is called, so no frame is needed
        // between a click and its check. Open and Close alternate with each click.
        Assert.True(hatch.animator.GetCurrentAnimatorStateInfo(0).IsName("Open"));
        Engine.Click(hatch.theInteractable);
        Assert.True(hatch.animator.GetCurrentAnimatorStateInfo(0).IsName("Close"));
    }

    [Fact]
    public void Job31_CraneTrapDoorRunsItsTimedSequenceWithShakeAndBlur()
    {
        MainScene scene = Engine.Start();
        Transform cam = scene.player.GetComponent<PlayerMovement>().playerCam.transform;
        // The camera's resting local position, kept to check that the shake moves the camera and
        // that it returns exactly.
        Vector3 rest = cam.localPosition;
        GameObject part = Engine.Part("Crane trap door");
        var crane = part.AddComponent<CraneTrapDoorCinematic>();
        crane.theInteractable = Button("Crane button", part);
        crane.animator = part.AddComponent<Animator>();
        crane.cameraShakeSource = part.AddComponent<CameraShakeSource>();
        crane.motionBlurSource = part.AddComponent<MotionBlurSource>();
        crane.motionBlurSource.volume = part.AddComponent<Volume>();
        crane.motionBlurSource.volume.weight = 0f;
        // Each sound gets its own AudioSource part, so the checks on different sounds stay
        // independent.
        AudioSource Sound(string name) => Engine.Add<AudioSource>(name, part);
        (crane.audioSourceSteam, crane.audioSourceRocksRumble, crane.audioSourcePistons) = (Sound("Steam"), Sound("Rumble"), Sound("Pistons"));
        (crane.audioSourceClonkEnd, crane.audioSourceSteamEnd) = (Sound("Clonk"), Sound("Steam end"));
        part.SetActive(true);

        Engine.Click(crane.theInteractable);
        // The runs add up to 0.5 s, 8.6 s, 15.5 s, 18.7 s and 18.9 s after the click. At 0.5 s
        // only the steam should be playing.
        EngineLoop.Run(0.5f);
        Assert.True(crane.audioSourceSteam.isPlaying && !crane.audioSourcePistons.isPlaying);
        EngineLoop.Run(8.1f);
        Assert.True(crane.animator.GetCurrentAnimatorStateInfo(0).IsName("Open") && crane.audioSourcePistons.isPlaying);
        // At 8.6 s the blur volume is fully up and the shake has moved the camera.
        Assert.Equal(1f, crane.motionBlurSource.volume.weight);
        Assert.NotEqual(rest, cam.localPosition);
        EngineLoop.Run(6.9f);
        Assert.True(crane.audioSourceClonkEnd.isPlaying && !crane.audioSourceSteamEnd.isPlaying);
        EngineLoop.Run(3.2f);
        Assert.True(crane.audioSourceSteamEnd.isPlaying && !crane.audioSourcePistons.isPlaying);
        EngineLoop.Run(0.2f);
        // By 18.9 s the blur and the shake are expected fully reset.
        Assert.Equal(0f, crane.motionBlurSource.volume.weight);
        Assert.Equal(rest, cam.localPosition);
    }

    [Fact]
    public void Job32_TogglableDoorSlidesOverTwelveSecondsWithItsButtonsLocked()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Sliding door");
        var door = part.AddComponent<togglableDoorCinematic>();
        // One AudioSource stands for the start, loop and stop sounds.
        door.audioSourceStart = door.audioSource = door.audioSourceStop = part.AddComponent<AudioSource>();
        door.cameraShakeSource = part.AddComponent<CameraShakeSource>();
        door.doorGO = Engine.Part("Panel", part);
        door.targetPosition = At("Open", part, new Vector3(0f, 12f, 0f));
        door.doorButtons = new[] { Button("Inside", part), Button("Outside", part) };
        part.SetActive(true);

        Engine.Click(door.doorButtons[0]);
        // While the door moves, its other button is expected to be locked.
        Assert.False(door.doorButtons[1].isUsable);
        EngineLoop.Run(8f);
        // Precision 0 rounds to whole units, so 8 s after the click y must round to 6, halfway to
        // the target's 12. At 14 s the panel is exactly at 12 and the buttons work again.
        Assert.Equal(6f, door.doorGO.transform.position.y, 0);
        EngineLoop.Run(6f);
        Assert.Equal(12f, door.doorGO.transform.position.y);
        Assert.True(door.doorButtons[1].isUsable);
        Engine.Click(door.doorButtons[1]);
        EngineLoop.Run(14f);
        // After the closing click, 14 s brings the panel back to y = 0 to three decimals.
        Assert.Equal(0f, door.doorGO.transform.position.y, 3);
    }

    [Fact]
    public void Job33_TogglableLightSwitchesLightsAndBlockersAndTurnsOff()
    {
        Engine.Fresh();
        GameObject part = Engine.Part("Lamps");
        var lamps = part.AddComponent<togglableLightCinematic>();
        lamps.audioSource = part.AddComponent<AudioSource>();
        GameObject lamp = Engine.Part("Lamp", part), shade = Engine.Part("Shade", part);
        lamp.SetActive(false);
        (lamps.lights, lamps.blockerGOs, lamps.lightButtons) = (new[] { lamp }, new[] { shade }, new[] { Button("Switch", part) });
        part.SetActive(true);
        // Each click toggles the lamps, and 0.1 s is run before each check.
        Engine.Click(lamps.lightButtons[0]);
        EngineLoop.Run(0.1f);
        Assert.True(lamp.activeSelf && !shade.activeSelf);
        Engine.Click(lamps.lightButtons[0]);
        EngineLoop.Run(0.1f);
        Assert.True(!lamp.activeSelf && shade.activeSelf);
        // Calling FinishedState and then TurnOff directly must leave the lamps off and the shades
        // on, as after the second click.
        lamps.FinishedState();
        lamps.TurnOff();
        Assert.True(!lamp.activeSelf && shade.activeSelf);
    }

    [Fact]
    public void Job34_TimedLightButtonsSwitchItsLightsAndBlockers()
    {
        Engine.Fresh();
        GameObject part = Engine.Part("Timed lamps");
        var timed = part.AddComponent<TimedLightCinematic>();
        timed.audioSource = part.AddComponent<AudioSource>();
        GameObject lamp = Engine.Part("Lamp", part), shade = Engine.Part("Shade", part);
        lamp.SetActive(false);
        (timed.lights, timed.blockerGOs, timed.lightButtons) = (new[] { lamp }, new[] { shade }, new[] { Button("Switch", part) });
        part.SetActive(true);
        Engine.Click(timed.lightButtons[0]);
        EngineLoop.Run(0.1f);
        // Unlike the togglable lamps, the timed lamps are also expected to play their sound when
        // switched on.
        Assert.True(lamp.activeSelf && !shade.activeSelf && timed.audioSource.isPlaying);
        Engine.Click(timed.lightButtons[0]);
        EngineLoop.Run(0.1f);
        Assert.True(!lamp.activeSelf && shade.activeSelf);
    }

    [Fact]
    public void Job35_AirlockMovesBothDoorsAndClosingLightsTheCrystalLightsOneByOne()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Airlock");
        var airlock = part.AddComponent<airlockCinematic>();
        airlock.cameraShakeSource = part.AddComponent<CameraShakeSource>();
        airlock.doorGO1 = Engine.Part("Door 1", part);
        // Door 2 and its open marker lie 5 units along z from door 1, so each door must reach its
        // own target.
        airlock.doorGO2 = At("Door 2", part, new Vector3(0f, 0f, 5f));
        airlock.targetPosition1 = At("Open 1", part, new Vector3(0f, 4f, 0f));
        airlock.targetPosition2 = At("Open 2", part, new Vector3(0f, 4f, 5f));
        airlock.doorButtons = new[] { Button("Airlock button", part) };
        var crystal = Engine.Add<crystalLightsCinematic>("Crystal lights", part);
        crystal.lights = new[] { Engine.Part("Light 1", crystal.gameObject), Engine.Part("Light 2", crystal.gameObject) };
        crystal.blockerGOs = new[] { Engine.Part("Shade 1", crystal.gameObject), Engine.Part("Shade 2", crystal.gameObject) };
        crystal.audioSources = new[] { crystal.gameObject.AddComponent<AudioSource>(), crystal.gameObject.AddComponent<AudioSource>() };
        // The crystal lights start off, and closing the airlock should light them in order.
        foreach (GameObject light in crystal.lights) light.SetActive(false);
        airlock.crystalLights = crystal;
        part.SetActive(true);

        Engine.Click(airlock.doorButtons[0]);
        // Each door cycle is given 3.5 + 10.6 = 14.1 s. After opening, both doors are on their
        // targets and the crystal lights are not yet finished.
        EngineLoop.Run(3.5f + 10.6f);
        Assert.Equal(new Vector3(0f, 4f, 5f), airlock.doorGO2.transform.position);
        Assert.Equal(new Vector3(0f, 4f, 0f), airlock.doorGO1.transform.position);
        Assert.False(crystal.isFinished);
        Engine.Click(airlock.doorButtons[0]);
        EngineLoop.Run(3.5f + 10.6f);
        // After closing, door 1 is back at the origin.
        Assert.Equal(Vector3.zero, airlock.doorGO1.transform.position);
        EngineLoop.Run(0.2f);
        // At 0.2 s past the closing run, light 1 is on and the crystal is marked finished while
        // light 2 still waits. At 0.5 s later, light 2 is on and its shade is off.
        Assert.True(crystal.lights[0].activeSelf && !crystal.lights[1].activeSelf && crystal.isFinished);
        EngineLoop.Run(0.5f);
        Assert.True(crystal.lights[1].activeSelf && !crystal.blockerGOs[1].activeSelf);
    }

    [Fact]
    public void Job36_UfosFlyToTheirTargetsAndTheLastBringsTheCrystalDown()
    {
        MainScene scene = Engine.Start();
        T Ufo<T>(string name) where T : Cinematic
        {
            GameObject part = Trigger(name, scene);
            T ufo = part.AddComponent<T>();
            GameObject craft = At(name + " craft", part, new Vector3(-40f, 30f, 0f));
            // Each public field of the cinematic is filled by its type or name. Each Light field
            // gets a new Light on the craft, UfoGO gets the craft itself, and each Transform field
            // gets a marker at (-40, 20 + name length, 10). For example, endTargetPosition (17
            // letters) sits at y = 37 and firstTargetPosition (19 letters) at y = 39, so fields
            // whose names have the same length would share a spot.
            foreach (var field in typeof(T).GetFields())
            {
                // Every AudioSource field shares one source on the part: the first such field adds
                // it and the later ones find it.
                if (field.FieldType == typeof(AudioSource)) field.SetValue(ufo, part.GetComponent<AudioSource>() ?? part.AddComponent<AudioSource>());
                if (field.FieldType == typeof(Light)) field.SetValue(ufo, Engine.Add<Light>(field.Name, craft));
                if (field.Name == "UfoGO") field.SetValue(ufo, craft);
                if (field.FieldType == typeof(Transform)) field.SetValue(ufo, At(field.Name, part, new Vector3(-40f, 20f + field.Name.Length, 10f)).transform);
            }
            return ufo;
        }
        var first = Ufo<UfoCinematic>("Ufo");
        first.gameObject.SetActive(true);
        Enter(scene, first.gameObject);
        // The runs add up to 4.7 s, 5.7 s and 9.7 s after entering.
        EngineLoop.Run(4.7f); // on its first target, hovering
        Assert.True(Vector3.Distance(first.firstTargetPosition.position, first.UfoGO.transform.position) < 0.5f);
        EngineLoop.Run(1f); // scanning
        Assert.True(first.ufoLight.intensity > 1000f);
        EngineLoop.Run(4f);
        Assert.True(Vector3.Distance(first.endTargetPosition.position, first.UfoGO.transform.position) < 0.1f);

        var second = Ufo<Ufo2Cinematic>("Ufo 2");
        second.gameObject.SetActive(true);
        Enter(scene, second.gameObject);
        // Fifteen seconds after entering, the second UFO should rest on its end target. The
        // spotlight object is expected gone, and the light is left at 5000.
        EngineLoop.Run(15f);
        Assert.True(Vector3.Distance(second.endTargetPosition.position, second.UfoGO.transform.position) < 0.1f);
        Assert.Null(GameObject.Find("ufoSpotlight")); // gone with the scan
        Assert.Equal(5000f, second.ufoLight.intensity);

        var last = Ufo<UfoEndCinematic>("Ufo end");
        // The crystal starts hidden at the craft's height.
        last.crystalGO = At("Crystal", last.gameObject, new Vector3(-40f, 30f, 0f));
        last.crystalGO.SetActive(false);
        var explosion = last.crystalExplosionCinematic = Engine.Add<CrystalExplosionCinematic>("Explosion", last.gameObject);
        // The three explosion sounds share one source, so the hum check holds if that source is
        // playing at all.
        explosion.audioSourceHum = explosion.audioSourceExplode = explosion.audioSourceScifiRiser = explosion.gameObject.AddComponent<AudioSource>();
        explosion.gameObject.AddComponent<GlowEffect>().lightGo = explosion.gameObject.AddComponent<Light>();
        explosion.cameraShakeSource = explosion.gameObject.AddComponent<CameraShakeSource>();
        last.gameObject.SetActive(true);
        Enter(scene, last.gameObject);
        // Twelve seconds after entering, the crystal is expected to be shown exactly at
        // endCrystalPosition, the craft on its end target, and the explosion finished.
        EngineLoop.Run(12f);
        Assert.True(last.crystalGO.activeSelf);
        Assert.Equal(last.endCrystalPosition.position, last.crystalGO.transform.position);
        Assert.True(Vector3.Distance(last.endTargetPosition.position, last.UfoGO.transform.position) < 0.1f);
        Assert.True(explosion.isFinished && explosion.audioSourceHum.isPlaying);
    }

    [Fact]
    public void Job38_SpookyFootstepsMoveTheirSoundToTheTarget()
    {
        MainScene scene = Engine.Start();
        GameObject part = Trigger("Spooky corridor", scene);
        var spooky = part.AddComponent<SpookyFootstepsCinematic>();
        spooky.audioSource = Engine.Add<AudioSource>("Steps", part);
        // The clip lasts 4410 / 44100 = 0.1 s.
        spooky.footstepSounds = new[] { AudioClip.Create("Creak", 4410, 1, 44100, false) };
        spooky.targetPosition = At("End of corridor", part, new Vector3(-40f, 5f, 20f));
        spooky.timeToMove = 2f;
        part.SetActive(true);
        Enter(scene, part);
        EngineLoop.Run(1f);
        // With timeToMove at 2 s and a target at z = 20, the source should be at z = 10, rounded,
        // halfway through.
        Assert.Equal(10f, spooky.audioSource.transform.position.z, 0);
        EngineLoop.Run(1.1f);
        // By 2.1 s the source should sit on the target, having fired five one-shots, with its
        // pitch varied only within 0.9 to 1.1.
        Assert.Equal(spooky.targetPosition.transform.position, spooky.audioSource.transform.position);
        Assert.Equal(5, spooky.audioSource.oneShotCount);
        Assert.InRange(spooky.audioSource.pitch, 0.9f, 1.1f);
    }
}
