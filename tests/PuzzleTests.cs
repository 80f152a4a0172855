/*
 * Exercises the puzzle, clue and money components by building each one in code on a started scene
 * and driving it with simulated clicks and frames. Each test wires buttons, texts and a light onto
 * a part, activates it, then asserts on indicator colours, displayed text, money totals and the
 * state of the cinematics the puzzle triggers. Static helpers create buttons and texts under a
 * parent, build a minimal door cinematic, enter a code by clicking each digit button that many
 * times, and record which button lights up frame by frame.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class PuzzleTests
{
    /// <summary>
    /// Both helpers add the component on a new object under the given parent; Text adds the UGUI
    /// TextMeshPro type and returns it as its TMP_Text base.
    /// </summary>
    static Interactable Button(string name, GameObject parent) => Engine.Add<Interactable>(name, parent);
    static TMP_Text Text(string name, GameObject parent) => Engine.Add<TextMeshProUGUI>(name, parent);

    /// <summary>A cinematic that toggles and needs nothing else.</summary>
    static crystalLightsCinematic Door(string name)
    {
        var door = Engine.Add<crystalLightsCinematic>(name);
        // Empty arrays give the door its collections with no sounds, lights or blockers to drive,
        // so only its activation state matters to the tests.
        door.audioSources = new AudioSource[0];
        // Chained assignment: blockerGOs and lights refer to the same empty array.
        door.blockerGOs = door.lights = new GameObject[0];
        return door;
    }

    /// <summary>
    /// Relies on every digit starting at 0 and each click adding one, so code {3, 0, 7, 1} clicks
    /// the first button three times, the second never, the third seven times and the fourth once.
    /// </summary>
    static void Enter(IEnumerable<int> code, IEnumerable<Interactable> digits)
    {
        // Zip stops at the shorter sequence, so a one-digit code touches only the first button.
        foreach (var (digit, button) in code.Zip(digits))
            for (int n = 0; n < digit; n++) Engine.Click(button);
    }

    /// <summary>Runs frames and lists each button as it starts to show itself.</summary>
    static List<int> Shown<T>(T[] buttons, System.Func<T, bool> showing, float seconds)
    {
        // Holds the indices of lit buttons in the order they lit; the loop runs seconds /
        // FrameTime frames, rounded up by the strict comparison.
        var shown = new List<int>();
        int lit = -1;
        for (int f = 0; f < seconds / EngineLoop.FrameTime; f++)
        {
            EngineLoop.Frame();
            // FindIndex returns the first button that is showing, or -1 when none is.
            int now = System.Array.FindIndex(buttons, b => showing(b));
            // A button counts once per lit stretch, not once per frame; the same button twice in a
            // row is only listed twice if a frame with nothing lit, or another button lit, comes
            // between.
            if (now >= 0 && now != lit) shown.Add(now);
            lit = now;
        }
        return shown;
    }

    [Fact]
    public void Job15_CodePuzzleStepsDigitsShowsItsHintAndValidatesItsCode()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Code puzzle");
        var puzzle = part.AddComponent<CodePuzzle>();
        puzzle.puzzleID = "vault";
        puzzle.validateButton = Button("Validate", part);
        puzzle.indicatorLight = part.AddComponent<Light>();
        var door = Door("Vault door");
        puzzle.activatedCinematics = new Cinematic[] { door };
        puzzle.numberSelectors = Enumerable.Range(0, 4).Select(i => new CodePuzzle.NumberSelector
            { valueChangeInteractable = Button("Digit " + i, part), valueDisplay = Text("Display " + i, part) }).ToArray();
        var hint = Engine.Add<CodePuzzleHint>("Hint", part);
        hint.puzzleID = "vault";
        hint.theText = Text("Hint text", part);
        part.SetActive(true);
        SuperMapController.Singleton.RegenerateMap();
        EngineLoop.Run(0.5f);

        // Puzzle and hint share the puzzleID "vault", which is the key used here to fetch the code
        // both must agree on.
        int[] code = LocalPuzzleController.Singleton.GetCode("vault");
        // The hint shows the digits joined with no separator, for example {4, 0, 7, 1} as "4071".
        Assert.Equal(string.Join("", code), hint.theText.text);
        Engine.Click(puzzle.numberSelectors[0].valueChangeInteractable);
        Assert.Equal("1", puzzle.numberSelectors[0].valueDisplay.text);
        // One click plus these nine makes ten, so the display wrapping from 9 back to "0" also
        // returns the first digit to 0 before the code is entered.
        Enter(new[] { 9 }, new[] { puzzle.numberSelectors[0].valueChangeInteractable });
        Assert.Equal("0", puzzle.numberSelectors[0].valueDisplay.text);

        Enter(code, puzzle.numberSelectors.Select(s => s.valueChangeInteractable));
        Engine.Click(puzzle.validateButton);
        Assert.Equal(Color.green, puzzle.indicatorLight.color);
        Assert.True(door.isActivable && puzzle.isFinished);
        // Adding one to the last digit makes the entered code wrong; validating again is expected
        // to turn the light red and take back both the door's activable state and the puzzle's
        // finished flag.
        Engine.Click(puzzle.numberSelectors[3].valueChangeInteractable);
        Engine.Click(puzzle.validateButton);
        Assert.Equal(Color.red, puzzle.indicatorLight.color);
        Assert.False(door.isActivable || puzzle.isFinished);
    }

    [Fact]
    public void Job16_BigMysteryCodePuzzleOpensWithTheCodeItsClueShows()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Mystery");
        // Clue and puzzle are linked only by the shared MysteryName "Crystal".
        var clue = Engine.Add<BigMysteryClue>("Clue", part);
        clue.MysteryName = "Crystal";
        clue.theText = Text("Clue text", part);
        var puzzle = part.AddComponent<BigMysteryCodePuzzle>();
        puzzle.MysteryName = "Crystal";
        puzzle.validateButton = Button("Validate", part);
        puzzle.indicatorLight = part.AddComponent<Light>();
        var door = Door("Mystery door");
        puzzle.activatedCinematics = new Cinematic[] { door };
        puzzle.numberSelectors = Enumerable.Range(0, 4).Select(i => new BigMysteryCodePuzzle.NumberSelector
            { valueChangeInteractable = Button("Digit " + i, part), valueDisplay = Text("Display " + i, part) }).ToArray();
        part.SetActive(true);
        EngineLoop.Frame();

        // Validating before any digit is entered is expected to fail.
        Engine.Click(puzzle.validateButton);
        Assert.Equal(Color.red, puzzle.indicatorLight.color);
        // Each character of the clue text becomes a digit by subtracting '0', so "4071" gives 4,
        // 0, 7, 1.
        Enter(clue.theText.text.Select(c => c - '0'), puzzle.numberSelectors.Select(s => s.valueChangeInteractable));
        Engine.Click(puzzle.validateButton);
        Assert.Equal(Color.green, puzzle.indicatorLight.color);
        // Unlike the code puzzle, which only makes its door activable, this one is expected to
        // finish its door on a correct code.
        Assert.True(door.isFinished);
    }

    [Fact]
    public void Job17_CrystalBigMysteryCodeChoosesTheNextStory()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Crystal code");
        var puzzle = part.AddComponent<CrystalBigMysteryCodePuzzle>();
        // Maps the mystery name to story id 3, which a correct code is expected to pass to the
        // reloader.
        puzzle.mysteries = new[] { new CrystalBigMysteryCodePuzzle.Mysteries { MysteryName = "Crystal", newStoryId = 3 } };
        puzzle.superLevelReloader = part.AddComponent<SuperLevelReloader>();
        puzzle.validateButton = Button("Validate", part);
        puzzle.indicatorLight = part.AddComponent<Light>();
        puzzle.numberSelectors = Enumerable.Range(0, 4).Select(i => new CrystalBigMysteryCodePuzzle.NumberSelector
            { valueChangeInteractable = Button("Digit " + i, part), valueDisplay = Text("Display " + i, part) }).ToArray();
        part.SetActive(true);
        EngineLoop.Frame();

        int[] code = BigMysteriesCodeController.Singleton.GetMysteryCode("Crystal");
        Enter(code, puzzle.numberSelectors.Select(s => s.valueChangeInteractable));
        Engine.Click(puzzle.validateButton);
        Assert.Equal(3, puzzle.superLevelReloader.newStoryId);
        Assert.Equal(Color.green, puzzle.indicatorLight.color);
        // After one extra click the code is wrong, and the reloader's story id is then expected to
        // be 1.
        Engine.Click(puzzle.numberSelectors[0].valueChangeInteractable);
        Engine.Click(puzzle.validateButton);
        Assert.Equal(1, puzzle.superLevelReloader.newStoryId);
        Assert.Equal(Color.red, puzzle.indicatorLight.color);
    }

    [Fact]
    public void Job18_SimonPuzzleShowsOneMoreStepEachRoundUntilTheWholeSequence()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Simon");
        var simon = part.AddComponent<SimonPuzzle>();
        simon.sequenceLength = 3;
        simon.indicatorLight = part.AddComponent<Light>();
        simon.colorButtons = Enumerable.Range(0, 4).Select(i => Button("Colour " + i, part)).ToArray();
        foreach (Interactable b in simon.colorButtons) b.gameObject.AddComponent<MeshRenderer>();
        part.SetActive(true);
        // A button counts as lit while its material colour differs from its entry in simonColors
        // at the same index.
        bool Lit(Interactable b) => b.GetComponent<Renderer>().material.color != simon.simonColors[System.Array.IndexOf(simon.colorButtons, b)];

        // Two seconds is long enough for the first round, which shows a single step.
        List<int> sequence = Shown(simon.colorButtons, Lit, 2f);
        Assert.Single(sequence);
        // Adding one modulo 4 always picks a different button from the one shown, for example 3
        // becomes 0, so this press is always wrong.
        Engine.Click(simon.colorButtons[(sequence[0] + 1) % 4]);
        Assert.Equal(Color.red, simon.indicatorLight.color);
        EngineLoop.Run(0.3f);

        for (int round = 1; round <= 3; round++)
        {
            // The watch window grows by 0.8 seconds a round, 1.9, 2.7 and 3.5 seconds for rounds 1
            // to 3, and each round is expected to show exactly as many steps as its number.
            sequence = Shown(simon.colorButtons, Lit, 1.1f + 0.8f * round);
            Assert.Equal(round, sequence.Count);
            foreach (int index in sequence) Engine.Click(simon.colorButtons[index]);
            // Pauses after each answered round before the next showing is watched.
            EngineLoop.Run(0.3f);
        }
        Assert.True(simon.isFinished);
        Assert.Equal(Color.green, simon.indicatorLight.color);
    }

    [Fact]
    public void Job19_SimonPuzzleSimpleShowsFourStepsThenTakesThemBack()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Simple simon");
        var simon = part.AddComponent<SimonPuzzleSimple>();
        simon.indicatorLight = part.AddComponent<Light>();
        simon.sequenceButtons = Enumerable.Range(0, 4).Select(i => Button("Key " + i, part)).ToArray();
        foreach (Interactable b in simon.sequenceButtons) b.gameObject.AddComponent<MeshRenderer>();
        part.SetActive(true);
        // Here a button counts as lit only while its material is yellow.
        bool Lit(Interactable b) => b.GetComponent<Renderer>().material.color == Color.yellow;

        List<int> sequence = Shown(simon.sequenceButtons, Lit, 4f);
        Assert.Equal(4, sequence.Count);
        // A wrong first press turns the light red; the next showing is then read again.
        Engine.Click(simon.sequenceButtons[(sequence[0] + 1) % 4]);
        Assert.Equal(Color.red, simon.indicatorLight.color);
        sequence = Shown(simon.sequenceButtons, Lit, 4f);
        Assert.Equal(4, sequence.Count);
        // Repeating all four shown steps turns the light green at once, with no frames run.
        foreach (int index in sequence) Engine.Click(simon.sequenceButtons[index]);
        Assert.Equal(Color.green, simon.indicatorLight.color);
    }

    [Fact]
    public void Job20_SimonPuzzleGlowingLocksItsButtonsWhileShowingAndOpensWhenSolved()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Glowing simon");
        var simon = part.AddComponent<SimonPuzzleGlowing>();
        simon.sequenceLength = 2;
        var door = Door("Glowing door");
        simon.activatedCinematics = new Cinematic[] { door };
        simon.colorButtons = Enumerable.Range(0, 4).Select(i =>
        {
            var button = Engine.Add<GlowingButton>("Glow " + i, part);
            button.glow = button.gameObject.AddComponent<GlowEffect>();
            button.glow.glowRenderer = button.gameObject.AddComponent<MeshRenderer>();
            button.glow.lightGo = button.gameObject.AddComponent<Light>();
            button.audioSource = button.gameObject.AddComponent<AudioSource>();
            // 4410 samples at 44100 Hz make a tenth-of-a-second tone, so isPlaying marks when a
            // button is sounded.
            button.audioSource.clip = AudioClip.Create("Tone", 4410, 1, 44100, false);
            return button;
        }).ToArray();
        part.SetActive(true);

        // At 1.9 seconds the first showing is under way and every button is expected to be locked.
        EngineLoop.Run(1.9f);
        Assert.All(simon.colorButtons, b => Assert.False(b.isUsable));
        // Buttons are detected by their sound rather than their colour; the first round shows one
        // step.
        List<int> sequence = Shown(simon.colorButtons, b => b.audioSource.isPlaying, 0.6f);
        // An emission red channel above 1 means the shown button glows beyond plain white.
        Assert.True(simon.colorButtons[sequence[0]].glow.glowRenderer.material.GetColor("_EmissionColor").r > 1f);
        EngineLoop.Run(0.6f);
        foreach (int index in sequence) Engine.Click(simon.colorButtons[index]);
        EngineLoop.Run(0.2f);
        // With sequenceLength 2, the second round shows both steps within 3.2 seconds.
        sequence = Shown(simon.colorButtons, b => b.audioSource.isPlaying, 3.2f);
        Assert.Equal(2, sequence.Count);
        EngineLoop.Run(0.5f);
        // Once the showing ends, every button is expected to be usable again.
        Assert.All(simon.colorButtons, b => Assert.True(b.isUsable));
        foreach (int index in sequence) Engine.Click(simon.colorButtons[index]);
        Assert.True(simon.isFinished && door.isFinished);
        Assert.True(simon.colorButtons[sequence[1]].audioSource.isPlaying);
        Assert.True(simon.colorButtons[sequence[1]].glow.lightGo.intensity > 0.9f); // lit again on a later glow
    }

    [Fact]
    public void Job21_SoundMysteryCluePlaysTheSequenceThatSolvesThePuzzle()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Sound mystery");
        var clue = Engine.Add<SoundMysteryClue>("Clue", part);
        clue.soundClues = Enumerable.Range(0, 4).Select(i => new SoundMysteryClue.SoundClue
            { audioSource = Engine.Add<AudioSource>("Speaker " + i, part), glowers = new[] { Engine.Add<GlowEffect>("Glower " + i, part) } }).ToArray();
        var puzzle = part.AddComponent<SoundMysteryPuzzleCinematic>();
        var door = Door("Sound door");
        puzzle.activatedCinematics = new Cinematic[] { door };
        puzzle.colorButtons = Enumerable.Range(0, 4).Select(i =>
        {
            var button = Engine.Add<GlowingButton>("Pad " + i, part);
            button.glow = button.gameObject.AddComponent<GlowEffect>();
            button.audioSource = button.gameObject.AddComponent<AudioSource>();
            return button;
        }).ToArray();
        part.SetActive(true);

        var heard = new List<int>();
        for (int f = 0; f < 100; f++)
        {
            // Snapshots each speaker's one-shot count so any increase over the next frame marks a
            // sound played in that frame.
            int[] before = clue.soundClues.Select(c => c.audioSource.oneShotCount).ToArray();
            EngineLoop.Frame();
            // Speakers that sound in the same frame are listed in index order.
            heard.AddRange(Enumerable.Range(0, 4).Where(i => clue.soundClues[i].audioSource.oneShotCount > before[i]));
        }
        int[] sequence = BigMysteriesCodeController.Singleton.SoundMysterySequence;
        // The first four sounds heard are expected to match the controller's SoundMysterySequence.
        Assert.Equal(sequence, heard.Take(4));
        // The fourth speaker and the fourth pad are both expected at pitch 1.6, so each pad sounds
        // like its clue.
        Assert.Equal(1.6f, clue.soundClues[3].audioSource.pitch);
        Assert.Equal(1.6f, puzzle.colorButtons[3].audioSource.pitch);

        Engine.Click(puzzle.colorButtons[sequence[0]]);
        // A wrong press after one correct step restarts the sequence, so the three correct presses
        // that follow leave the puzzle unfinished.
        Engine.Click(puzzle.colorButtons[(sequence[1] + 1) % 4]); // wrong: start over
        foreach (int index in sequence.Take(3)) Engine.Click(puzzle.colorButtons[index]);
        Assert.False(puzzle.isFinished);
        Engine.Click(puzzle.colorButtons[sequence[3]]);
        Assert.True(puzzle.isFinished && door.isFinished);
    }

    [Fact]
    public void Job22_PuzzleEnergyManagerPowersEachSystemAtItsRequirement()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Energy");
        var energy = part.AddComponent<PuzzleEnergyManager>();
        energy.totalEnergyText = Text("Total", part);
        energy.systems = Enumerable.Range(0, 2).Select(i => new PuzzleEnergyManager.EnergyConsumerSystem
        {
            cinematic = Door("System " + i), energyUpButton = Button("Up " + i, part),
            energyDownButton = Button("Down " + i, part), currentEnergyText = Text("Energy " + i, part),
        }).ToArray();
        part.SetActive(true);
        var (first, second) = (energy.systems[0], energy.systems[1]);
        // The total starts at 0 of a capacity of 5.
        Assert.Equal("Total Used: 0/5", energy.totalEnergyText.text);

        int clicks = 0;
        // Counts up-clicks until the first system runs, so clicks ends up equal to its
        // requirement.
        while (!first.cinematic.isFinished) { Engine.Click(first.energyUpButton); clicks++; }
        Assert.Equal("Energy:" + clicks, first.currentEnergyText.text);
        // One step down drops it below its requirement and stops it.
        Engine.Click(first.energyDownButton);
        Assert.False(first.cinematic.isFinished);
        Engine.Click(first.energyUpButton);
        // Nine clicks ask for more than is left; the total stays at 5, so if the first system
        // needs 2 the second is expected to hold 3.
        for (int i = 0; i < 9; i++) Engine.Click(second.energyUpButton);
        Assert.Equal("Total Used: 5/5", energy.totalEnergyText.text);
        Assert.Equal("Energy:" + (5 - clicks), second.currentEnergyText.text);
        // Both running shows the second system's requirement fits in the energy that is left.
        Assert.True(first.cinematic.isFinished && second.cinematic.isFinished);
    }

    [Fact]
    public void Job23_MoneyIsPickedUpByAClick()
    {
        MainScene scene = Engine.Start();
        var bill = Engine.Add<Money>("Bill");
        // The object stays inactive while its interactable and amount are set and is activated
        // only once they are in place.
        bill.gameObject.SetActive(false);
        bill.interactable = bill.gameObject.AddComponent<Interactable>();
        bill.MoneyAmmount = 5;
        bill.gameObject.SetActive(true);
        Engine.Click(bill);
        Assert.Equal(5, Gamecontroller.Singleton.money);
        // GameObject.Find returns null here, so the bill is no longer an active object in the
        // scene.
        Assert.Null(GameObject.Find("Bill"));
        // The HUD object named "Money" is expected to show the new total.
        Assert.Equal("5", GameObject.Find("Money").GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void Job24_PaidCinematicUnlocksWhenPaidAndShowsAnErrorWhenShort()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Terminal");
        var paid = part.AddComponent<PaidCinematic>();
        paid.payingInteractable = Button("Pay", part);
        paid.screenPriceText = Text("Price", part);
        paid.screenCheckMark = Engine.Part("Check mark", part);
        paid.screenError = Engine.Part("Error", part);
        // Check mark and error start hidden so the asserts below show which one a payment turned
        // on.
        paid.screenCheckMark.SetActive(false);
        paid.screenError.SetActive(false);
        paid.MoneyAmmount = 20;
        var (later, direct) = (Door("Later door"), Door("Direct door"));
        paid.activatedCinematics = new Cinematic[] { later };
        paid.DirectActivatedCinematics = new Cinematic[] { direct };
        part.SetActive(true);
        Assert.Equal("20$", paid.screenPriceText.text);
        Assert.False(later.isActivable);

        Gamecontroller.Singleton.money = 15;
        // With 15 against a price of 20, the error replaces the price text and nothing is taken.
        Engine.Click(paid.payingInteractable);
        Assert.True(paid.screenError.activeSelf && !paid.screenPriceText.gameObject.activeSelf);
        // About three quarters of a second later the error is expected to be hidden again.
        EngineLoop.Run(0.76f);
        Assert.False(paid.screenError.activeSelf || paid.isFinished);
        Assert.Equal(15, Gamecontroller.Singleton.money);

        Gamecontroller.Singleton.money = 25;
        Engine.Click(paid.payingInteractable);
        Assert.Equal(5, Gamecontroller.Singleton.money);
        // Paying deducts 20 from 25, makes the later cinematic activable and finishes the direct
        // one at once.
        Assert.True(paid.screenCheckMark.activeSelf && later.isActivable && direct.isFinished);
    }

    [Fact]
    public void Job25_MoneyAltarLaysBillsUntilItsAmountAndThenActivates()
    {
        MainScene scene = Engine.Start();
        GameObject part = Engine.Part("Altar");
        var altar = part.AddComponent<MoneyAltarCinematic>();
        altar.payingInteractable = Button("Offer", part);
        altar.MoneyAmmount = 20;
        altar.moneyPositions = new[] { Engine.Part("Spot A", part), Engine.Part("Spot B", part), Engine.Part("Spot C", part) };
        // Spots are 2 units apart on z so the bills laid on them have distinct positions.
        for (int i = 0; i < 3; i++) altar.moneyPositions[i].transform.position = new Vector3(0f, 0f, 2f * i);
        altar.moneyPrefabs = new[] { EngineLoop.Prefab("Bill") };
        var (later, direct) = (Door("Later door"), Door("Direct door"));
        altar.activatedCinematics = new Cinematic[] { later };
        altar.DirectActivatedCinematics = new Cinematic[] { direct };
        part.SetActive(true);

        Gamecontroller.Singleton.money = 15;
        // From 15 this click is expected to take 10 and leave 5; the next click, with only 5,
        // takes nothing.
        Engine.Click(altar.payingInteractable);
        Assert.Equal(5, Gamecontroller.Singleton.money);
        Engine.Click(altar.payingInteractable);
        Assert.Equal(5, Gamecontroller.Singleton.money);
        Assert.False(altar.isFinished);

        Gamecontroller.Singleton.money = 10;
        Engine.Click(altar.payingInteractable);
        var bills = part.GetComponentsInChildren<Transform>().Where(t => t.name == "Bill(Clone)").ToList();
        // Two bills at two distinct spots reach the altar's amount of 20.
        Assert.Equal(2, bills.Select(b => b.position).Distinct().Count());
        Assert.True(altar.isFinished && later.isActivable && direct.isFinished);
        Gamecontroller.Singleton.money = 20;
        Engine.Click(altar.payingInteractable);
        Engine.Click(altar.payingInteractable); // every spot is taken: nothing is paid
        // From 20 only one more 10 is taken: the first extra click fills the third spot and the
        // second finds none free.
        Assert.Equal(10, Gamecontroller.Singleton.money);
    }
}
