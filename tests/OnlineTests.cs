/*
 * Drives multiplayer through Program.Run commands and simulated remote clients. It checks sign-in,
 * hosting, joining, leaving, and the network syncs of puzzles, cinematics, money, plugs and timed
 * lights. Host starts the scene and hosts it. Networked builds a level part, lets the caller fill
 * its fields while the part is still inactive, then wakes it and spawns it. Several facts despawn
 * and respawn a NetworkObject to act as a peer joining late, checking which state a fresh spawn
 * restores.
 */
using System.Linq;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class OnlineTests
{
    /// <summary>
    /// Returns the current small notification text, where join, leave and client messages appear.
    /// </summary>
    static string Small() => NotificationManager.Singleton.smallNotificationText.text;

    static MainScene Host()
    {
        MainScene scene = Engine.Start();
        Program.Run(scene, new[] { "host" });
        return scene;
    }

    /// <summary>A networked level part: NetworkObject and CinematicNetworkSync beside a cinematic, spawned on the running host.</summary>
    static T Networked<T>(GameObject part, System.Action<T> wire) where T : Cinematic
    {
        // The wire callback runs while the part is inactive, so every reference is set before the
        // components wake. Spawn is called only after activation.
        part.AddComponent<NetworkObject>();
        T cinematic = part.AddComponent<T>();
        cinematic.cinematicNetworkSync = part.AddComponent<CinematicNetworkSync>();
        wire(cinematic);
        part.SetActive(true);
        part.GetComponent<NetworkObject>().Spawn();
        return cinematic;
    }

    [Fact]
    public void Job49_TheGameSignsInOnceAtStart()
    {
        MainScene scene = Engine.Start();
        // Counts sign-in marker objects. A second RelayManager must not add another one or change
        // the PlayerId.
        int Signed() => Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).Count(t => t.name == "AuthenticatedGameObject");
        string player = Unity.Services.Authentication.AuthenticationService.Instance.PlayerId;
        Assert.Equal(1, Signed());
        Assert.False(string.IsNullOrEmpty(player));
        Engine.Add<RelayManager>("Second relay manager");
        EngineLoop.Run(0.1f);
        Assert.Equal(1, Signed());
        Assert.Equal(player, Unity.Services.Authentication.AuthenticationService.Instance.PlayerId);
    }

    [Fact]
    public void Job50_HostingShowsTheJoinCodeSwitchesToTheNetworkPlayerAndRemakesTheMap()
    {
        Engine.Fresh();
        MainScene scene = MainScene.Build();
        // The crate is wired before time runs, so the single-player map holds it. Hosting should
        // then register it as the only networked object.
        var initializer = MainScene.Child(scene.biomePrefab, "Shared crate").AddComponent<NetworkInitializer>();
        initializer.multiPrefab = EngineLoop.Prefab("Crate");
        initializer.multiPrefab.AddComponent<NetworkObject>();
        EngineLoop.Run(0.5f);
        int seed = SuperMapController.Singleton.gameSeed;
        Program.Run(scene, new[] { "host" });

        string code = PlayerPrefs.GetString("JoinCode");
        // Hosting stores a six-character join code and shows it on the network player.
        Assert.Equal(6, code.Length);
        GameObject player = Gamecontroller.Singleton.player;
        Assert.Equal("Network Player(Clone)", player.name);
        Assert.Equal("MainPlayer", player.tag);
        Assert.Equal(code, player.GetComponent<PlayerNetworkController>().joinCodeText.text);
        Assert.True(Gamecontroller.Singleton.multiplayerMode);
        Assert.False(scene.player.activeSelf);
        Assert.True(NetworkGameController.Singleton.GetComponent<NetworkObject>().IsSpawned);
        // Hosting remakes the map, raising the seed by one.
        Assert.Equal(seed + 1, SuperMapController.Singleton.gameSeed);
        NetworkObject crate = Assert.Single(NetworkInitializerController.Singleton.networkObjects);
        Assert.True(crate.IsSpawned);
        // The networked crate comes from the same prefab as the initializer's, as its matching
        // PrefabIdHash shows.
        Assert.Equal(initializer.multiPrefab.GetComponent<NetworkObject>().PrefabIdHash, crate.PrefabIdHash);
    }

    [Fact]
    public void Job51_JoiningWithTheHostsCodeMakesAClientAndAWrongCodeStaysSinglePlayer()
    {
        MainScene scene = Host();
        string code = PlayerPrefs.GetString("JoinCode");
        // Leaving first frees the host, so this scene can then join the code it just made.
        Program.Run(scene, new[] { "leave" });

        Program.Run(scene, new[] { "join", "WRONG1" });
        // A wrong code leaves the game in single player, not listening, with a notice.
        Assert.Equal("Can't connect to multiplayer", Small());
        Assert.False(Gamecontroller.Singleton.multiplayerMode || NetworkManager.Singleton.IsListening);

        Program.Run(scene, new[] { "join", code });
        Assert.True(NetworkManager.Singleton.IsClient && !NetworkManager.Singleton.IsServer);
        Assert.True(Gamecontroller.Singleton.multiplayerMode);
        // On a client the join code text stays unset and the loading screen is hidden.
        Assert.True(Gamecontroller.Singleton.player.GetComponent<PlayerNetworkController>().joinCodeText == null);
        Assert.False(scene.game.GetComponent<Gamecontroller>().loadingScreen.activeSelf);
    }

    [Fact]
    public void Job52_LeavingGoesBackToSinglePlayerWithANotification()
    {
        MainScene scene = Host();
        int seed = SuperMapController.Singleton.gameSeed;
        // Leaving announces the disconnect, gives control back to the scene's own player and
        // removes the network player.
        Program.Run(scene, new[] { "leave" });
        Assert.Equal("You have been disconnected from Multiplayer", Small());
        Assert.False(Gamecontroller.Singleton.multiplayerMode);
        Assert.Same(scene.player, Gamecontroller.Singleton.player);
        Assert.True(scene.player.activeSelf);
        Assert.Null(GameObject.Find("Network Player(Clone)"));
        EngineLoop.Run(0.5f);
        // Half a second later, the map has been remade with the seed raised by one.
        Assert.Equal(seed + 1, SuperMapController.Singleton.gameSeed);
        Assert.True(SuperMapController.Singleton.isMapGenerated);
    }

    [Fact]
    public void Job53_AnotherClientJoiningOrLeavingIsAnnouncedAndGetsTheMapAlone()
    {
        MainScene scene = Host();
        int seed = SuperMapController.Singleton.gameSeed;
        // Client 5 is simulated joining and then leaving. Each event is announced, and the host
        // keeps its own map.
        NetworkManager.Singleton.SimulateRemoteClient(5, true);
        Assert.Equal("Client 5 joined", Small());
        EngineLoop.Run(0.5f);
        Assert.Equal(seed, SuperMapController.Singleton.gameSeed); // the host does not remake its own map
        NetworkManager.Singleton.SimulateRemoteClient(5, false);
        Assert.Equal("Client 5 leaved", Small());

        Vector3[] Platforms() => Object.FindObjectsByType<Transform>(FindObjectsSortMode.InstanceID).Where(t => t.name == "Platform(Clone)").Select(t => t.position).ToArray();
        Vector3[] hostPlatforms = Platforms();
        Program.Run(scene, new[] { "leave" });
        // Rejoining as a client builds a map that differs from the host's until the map info RPC
        // arrives.
        Program.Run(scene, new[] { "join", PlayerPrefs.GetString("JoinCode") });
        EngineLoop.Run(0.5f);
        Assert.NotEqual(hostPlatforms, Platforms());
        // The private client RPC is invoked through reflection with the host's seed, as the host
        // would send it; the last two arguments are zero.
        typeof(PlayerNetworkController).GetMethod("mapInfosSharingClientRpc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(Gamecontroller.Singleton.player.GetComponent<PlayerNetworkController>(), new object[] { NetworkManager.Singleton.LocalClientId, seed, 0, 0 });
        EngineLoop.Run(0.5f);
        Assert.Equal(hostPlatforms, Platforms()); // the newcomer builds the host's map
    }

    [Fact]
    public void Job54_CodePuzzleNetworkSyncSyncsDigitsAndValidates()
    {
        Host();
        GameObject part = Engine.Part("Code puzzle");
        var puzzle = Networked<CodePuzzle>(part, p =>
        {
            p.puzzleID = "online";
            p.networkSync = part.AddComponent<CodePuzzleNetworkSync>();
            p.validateButton = Engine.Add<Interactable>("Validate", part);
            p.indicatorLight = part.AddComponent<Light>();
            p.activatedCinematics = new Cinematic[0];
            p.numberSelectors = Enumerable.Range(0, 4).Select(i => new CodePuzzle.NumberSelector
            {
                valueChangeInteractable = Engine.Add<Interactable>("Digit " + i, part),
                valueDisplay = Engine.Add<TextMeshProUGUI>("Display " + i, part),
            }).ToArray();
        });
        EngineLoop.Frame();
        // The code comes from LocalPuzzleController under the puzzle's ID. After code[i] clicks on
        // digit i, the displays should read the code.
        int[] code = LocalPuzzleController.Singleton.GetCode("online");
        for (int i = 0; i < 4; i++)
            for (int n = 0; n < code[i]; n++) Engine.Click(puzzle.numberSelectors[i].valueChangeInteractable);
        Assert.Equal(string.Join("", code), string.Join("", puzzle.numberSelectors.Select(s => s.valueDisplay.text)));
        // Validating the right code finishes the puzzle and turns its light green.
        Engine.Click(puzzle.validateButton);
        Assert.True(puzzle.isFinished);
        Assert.Equal(Color.green, puzzle.indicatorLight.color);

        GameObject crystalPart = Engine.Part("Crystal code");
        var crystal = Networked<CrystalBigMysteryCodePuzzle>(crystalPart, p =>
        {
            p.networkSync = crystalPart.AddComponent<CodePuzzleNetworkSync>();
            p.mysteries = new[] { new CrystalBigMysteryCodePuzzle.Mysteries { MysteryName = "Crystal", newStoryId = 3 } };
            p.superLevelReloader = crystalPart.AddComponent<SuperLevelReloader>();
            p.validateButton = Engine.Add<Interactable>("Crystal validate", crystalPart);
            p.indicatorLight = crystalPart.AddComponent<Light>();
            p.numberSelectors = Enumerable.Range(0, 4).Select(i => new CrystalBigMysteryCodePuzzle.NumberSelector
            {
                valueChangeInteractable = Engine.Add<Interactable>("Crystal digit " + i, crystalPart),
                valueDisplay = Engine.Add<TextMeshProUGUI>("Crystal display " + i, crystalPart),
            }).ToArray();
        });
        EngineLoop.Frame();
        // The crystal code is looked up by mystery name. Digits set through the server RPC must
        // show in the displays.
        int[] mystery = BigMysteriesCodeController.Singleton.GetMysteryCode("Crystal");
        for (int i = 0; i < 4; i++)
            crystal.networkSync.UpdateDigitServerRpc(i, mystery[i]); // as another peer's clicks
        Assert.Equal(string.Join("", mystery), string.Join("", crystal.numberSelectors.Select(s => s.valueDisplay.text)));
        Engine.Click(crystal.validateButton);
        // Validating passes the mystery's story 3 to the level reloader.
        Assert.Equal(3, crystal.superLevelReloader.newStoryId);
    }

    [Fact]
    public void Job54_CinematicNetworkSyncTogglesEveryPeerAndShowsTheStateToLateSpawns()
    {
        Host();
        GameObject part = Engine.Part("Hatch");
        var hatch = Networked<AnimationCinematic>(part, c =>
        {
            c.theInteractable = Engine.Add<Interactable>("Hatch button", part);
            c.animator = part.AddComponent<Animator>();
        });
        // Each click toggles the hatch: first open and finished, then closed and not finished.
        Engine.Click(hatch.theInteractable);
        Assert.True(hatch.isFinished && hatch.animator.GetCurrentAnimatorStateInfo(0).IsName("Open"));
        Engine.Click(hatch.theInteractable);
        Assert.True(!hatch.isFinished && hatch.animator.GetCurrentAnimatorStateInfo(0).IsName("Close"));

        // askActivation marks the hatch active through the sync. The local animator and flag are
        // then reset, so only the respawn can restore them.
        hatch.askActivation();
        hatch.animator.Play("Close", 0, 0f);
        hatch.isFinished = false;
        NetworkObject networkObject = part.GetComponent<NetworkObject>();
        networkObject.Despawn(false);
        networkObject.Spawn(); // as a peer that joins late
        Assert.True(hatch.isFinished);
        // A late spawn should jump the animation to its end, at normalized time 1.
        Assert.Equal(1f, hatch.animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
    }

    [Fact]
    public void Job54_MoneyFollowsTheServerAndPaymentsGoThroughIt()
    {
        MainScene scene = Engine.Start();
        Gamecontroller.Singleton.money = 5;
        Program.Run(scene, new[] { "host" });
        // Money held before hosting carries over to the host.
        Assert.Equal(5, Gamecontroller.Singleton.money);
        GameObject bill = Engine.Part("Bill");
        bill.AddComponent<NetworkObject>();
        var money = bill.AddComponent<Money>();
        money.interactable = bill.AddComponent<Interactable>();
        money.moneyNetworkSync = bill.AddComponent<MoneyNetworkSync>();
        money.MoneyAmmount = 30;
        bill.SetActive(true);
        bill.GetComponent<NetworkObject>().Spawn();
        // Picking up the 30 bill destroys it and raises money from 5 to 35.
        Engine.Click(money);
        Assert.Null(GameObject.Find("Bill"));
        Assert.Equal(35, Gamecontroller.Singleton.money);

        GameObject shop = Engine.Part("Shop");
        var paid = Networked<PaidCinematic>(shop, p =>
        {
            p.payingInteractable = Engine.Add<Interactable>("Pay", shop);
            p.screenPriceText = Engine.Add<TextMeshProUGUI>("Price", shop);
            p.screenCheckMark = Engine.Part("Check", shop);
            p.screenError = Engine.Part("Error", shop);
            p.MoneyAmmount = 40;
            p.activatedCinematics = p.DirectActivatedCinematics = new Cinematic[0];
        });
        // Paying 40 with 35 is refused. The respawn checks that a late peer also sees the purchase
        // unfinished.
        Engine.Click(paid.payingInteractable);
        NetworkObject shopObject = shop.GetComponent<NetworkObject>();
        shopObject.Despawn(false);
        shopObject.Spawn(); // as a peer that joins late
        Assert.False(paid.isFinished); // refused: 35 is short of 40
        paid.MoneyAmmount = 20;
        // At a price of 20 the payment goes through, leaving 35 - 20 = 15.
        Engine.Click(paid.payingInteractable);
        Assert.True(paid.isFinished);
        Assert.Equal(15, Gamecontroller.Singleton.money);
    }

    [Fact]
    public void Job54_PlugsSpawnedOnTheHostArePluggedThroughTheSyncs()
    {
        MainScene scene = Host();
        // Builds a networked plug whose child item has the Plug tag, layer 10, a collider, no
        // gravity and the Power plug type.
        GameObject Plug(string name, Vector3 at)
        {
            GameObject plug = Engine.Part(name);
            plug.AddComponent<NetworkObject>();
            GameObject item = Engine.Part(name + " item", plug);
            item.tag = "Plug";
            item.layer = 10;
            Engine.Box(item, at, Vector3.one);
            item.AddComponent<Rigidbody>().useGravity = false;
            item.AddComponent<PlugType>().PlugTypeName = "Power";
            item.AddComponent<ItemNetwork>(); // beside the Rigidbody that plugSocketCinematic makes kinematic
            plug.SetActive(true);
            plug.GetComponent<NetworkObject>().Spawn();
            return plug;
        }
        GameObject part = Engine.Part("Socket");
        Engine.Box(part, new Vector3(30f, 0f, 0f), new Vector3(2f, 2f, 2f), trigger: true);
        var pluggable = Networked<Pluggable>(part, p =>
        {
            p.pluggableNetworkSync = part.AddComponent<PluggableNetworkSync>();
            p.PlugTypeName = "Power";
            p.unPlugButton = Engine.Add<Interactable>("Unplug", part);
            p.plugPosition = p.slidePosition = p.unplugPosition = Engine.Part("Plug position", part);
            p.multiPlug = EngineLoop.Prefab("Multi plug");
            p.multiPlug.AddComponent<NetworkObject>();
            p.activatedCinematics = new Cinematic[0];
        });
        // The plug is placed inside the Pluggable's box. After 0.7 s it should be consumed, the
        // socket finished and its unplug button usable.
        Plug("Plug", new Vector3(30f, 0f, 0f));
        EngineLoop.Run(0.7f);
        Assert.Null(GameObject.Find("Plug"));
        Assert.True(pluggable.isFinished && pluggable.unPlugButton.isUsable);
        // Unplugging clears finished and spawns a networked multi plug on the host.
        Engine.Click(pluggable.unPlugButton);
        Assert.False(pluggable.isFinished);
        Assert.True(GameObject.Find("Multi plug(Clone)").GetComponent<NetworkObject>().IsSpawned);

        GameObject socketPart = Engine.Part("Garage socket");
        Engine.Box(socketPart, new Vector3(-30f, 0f, 0f), new Vector3(2f, 2f, 2f), trigger: true);
        var socket = Networked<plugSocketCinematic>(socketPart, s =>
        {
            s.plugSocketNetworkSync = socketPart.AddComponent<PlugSocketNetworkSync>();
            s.audioSource = s.audioSourceElectricalLoop = socketPart.AddComponent<AudioSource>();
            s.unPlugButton = Engine.Add<Interactable>("Socket unplug", socketPart);
            s.plugPosition = Engine.Part("Socket plug position", socketPart);
            s.electricityLight = socketPart.AddComponent<Light>();
            s.particle = socketPart.AddComponent<ParticleSystem>();
            s.garageDoors = new togglableDoorCinematic[0];
            s.lightCinematics = new togglableLightCinematic[0];
            s.lights = s.lightBlockers = new GameObject[0];
        });
        // Within one frame the garage plug becomes socket.plug, the light turns green and the
        // item's Rigidbody becomes kinematic.
        GameObject garagePlug = Plug("Garage plug", new Vector3(-30f, 0f, 0f));
        EngineLoop.Frame();
        Assert.True(socket.isFinished);
        GameObject garageItem = garagePlug.GetComponentInChildren<ItemNetwork>().gameObject;
        Assert.Same(garageItem, socket.plug);
        Assert.Equal(Color.green, socket.electricityLight.color);
        Assert.True(garageItem.GetComponent<Rigidbody>().isKinematic);
        // A late respawn must still report the same plug.
        NetworkObject socketObject = socketPart.GetComponent<NetworkObject>();
        socketObject.Despawn(false);
        socketObject.Spawn(); // as a peer that joins late
        Assert.Same(garageItem, socket.plug);
    }

    [Fact]
    public void Job54_TimedLightNetworkSyncTurnsTheLightOffAfterItsDelay()
    {
        Host();
        GameObject part = Engine.Part("Timed light");
        GameObject lamp = Engine.Part("Lamp", part);
        // The lamp starts off, so only the click can turn it on.
        lamp.SetActive(false);
        var timed = Networked<TimedLightCinematic>(part, t =>
        {
            t.timedLightNetworkSync = part.AddComponent<TimedLightNetworkSync>();
            t.audioSource = part.AddComponent<AudioSource>();
            t.lights = new[] { lamp };
            t.blockerGOs = new GameObject[0];
            t.lightButtons = new[] { Engine.Add<Interactable>("Switch", part) };
            t.turnOffDelay = 2f;
        });
        Engine.Click(timed.lightButtons[0]);
        EngineLoop.Run(0.2f);
        Assert.True(lamp.activeSelf);
        // After the 2 s delay the lamp goes off again, and the cinematic is not finished.
        EngineLoop.Run(2f);
        Assert.False(lamp.activeSelf || timed.isFinished);
    }
}
