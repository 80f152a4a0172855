/*
 * An energy-allocation puzzle. The budget totalEnergy is split at random into a hidden requirement
 * for each consumer system, and players move units between systems with up and down buttons. When
 * a system's allocation crosses its requirement in either direction, its cinematic's askActivation
 * is called. Requirements are rerolled and allocations reset to zero on every enable. Button
 * lambdas are kept in buttonHandlers so OnDisable can unsubscribe the same delegate instances.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PuzzleEnergyManager : Cinematic
{
    private Dictionary<Cinematic, int> requiredEnergy = new();
    private Dictionary<Cinematic, int> allocatedEnergy = new();
    /// <summary>
    /// Each lambda is a new delegate object, so unsubscribing needs the stored instance rather than
    /// a fresh lambda.
    /// </summary>
    private Dictionary<Interactable, System.Action> buttonHandlers = new();
    public int totalEnergy = 5;
    public TMP_Text totalEnergyText;

    [System.Serializable]
    public struct EnergyConsumerSystem
    {
        public Cinematic cinematic;
        public Interactable energyUpButton;
        public Interactable energyDownButton;
        public TMP_Text currentEnergyText;
    }
    public EnergyConsumerSystem[] systems;

    void OnEnable()
    {        
        GenerateRandomRequirements();

        foreach (var sys in systems)
        {
            // All allocations restart at zero on every enable, matching the requirements rerolled
            // just above.
            allocatedEnergy[sys.cinematic] = 0;
            sys.currentEnergyText.text = "Energy:"+allocatedEnergy[sys.cinematic];

            if (sys.energyUpButton != null)
            {
                // sys is a foreach variable, which C# captures per iteration, so each lambda
                // targets its own system.
                System.Action onUp = () => AddEnergy(sys.cinematic);
                buttonHandlers[sys.energyUpButton] = onUp;
                sys.energyUpButton.ClickedUp += onUp;
            }

            if (sys.energyDownButton != null)
            {
                System.Action onDown = () => RemoveEnergy(sys.cinematic);
                buttonHandlers[sys.energyDownButton] = onDown;
                sys.energyDownButton.ClickedUp += onDown;
            }
        }

        totalEnergyText.text = $"Total Used: {GetTotalAllocated()}/{totalEnergy}";
    }

    void OnDisable()
    {
        foreach (var sys in systems)
        {
            if (sys.energyUpButton != null && buttonHandlers.TryGetValue(sys.energyUpButton, out var onUp))
                sys.energyUpButton.ClickedUp -= onUp;

            if (sys.energyDownButton != null && buttonHandlers.TryGetValue(sys.energyDownButton, out var onDown))
                sys.energyDownButton.ClickedUp -= onDown;
        }
        buttonHandlers.Clear();
    }

    void GenerateRandomRequirements()
    {
        int numberOfSystems = systems.Length;
        List<int> randomPoints = new List<int>();

        // Generate numberOfSystems - 1 random points in [1, totalEnergy)
        for (int i = 0; i < numberOfSystems - 1; i++)
        {
            // The integer Random.Range excludes totalEnergy, so the cut points fall between 1 and
            // totalEnergy-1. Repeats are allowed, so a requirement can be 0.
            randomPoints.Add(Random.Range(1, totalEnergy));
        }
        randomPoints.Sort();

        // Add fixed points 0 and totalEnergy
        randomPoints.Insert(0, 0);
        randomPoints.Add(totalEnergy);

        // Now compute each system's requirement
        for (int i = 0; i < numberOfSystems; i++)
        {
            // Consecutive gaps sum to totalEnergy. With totalEnergy 5, three systems and cuts 2
            // and 4, the points are [0,2,4,5] and the requirements are 2, 2 and 1.
            int requirement = randomPoints[i + 1] - randomPoints[i];
            requiredEnergy[systems[i].cinematic] = requirement;
        }
    }

    int GetTotalAllocated()
    {
        int total = 0;
        foreach (var value in allocatedEnergy.Values)
        {
            total += value;
        }
        return total;
    }

    void AddEnergy(Cinematic cinematic)
    {
        if (!allocatedEnergy.ContainsKey(cinematic)) return;
        // The cap applies across all systems, and the requirements sum to totalEnergy, so every
        // system can be satisfied only when every unit sits where it is needed.
        if (GetTotalAllocated() >= totalEnergy) return;

        allocatedEnergy[cinematic]++;
        EvaluateSystem(cinematic);
        UpdateUI(cinematic);
    }

    void RemoveEnergy(Cinematic cinematic)
    {
        if (!allocatedEnergy.ContainsKey(cinematic)) return;
        if (allocatedEnergy[cinematic] <= 0) return;

        allocatedEnergy[cinematic]--;
        EvaluateSystem(cinematic);
        UpdateUI(cinematic);
    }

    void EvaluateSystem(Cinematic cinematic)
    {
        int allocated = allocatedEnergy[cinematic];
        int required = requiredEnergy[cinematic];

        bool shouldBeFinished = allocated >= required;

        // Both crossings, up past the requirement and back below it, call askActivation; nothing
        // is called while the state already matches.
        if (shouldBeFinished && !cinematic.isFinished)
        {
            cinematic.askActivation();
        }
        else if (!shouldBeFinished && cinematic.isFinished)
        {
            cinematic.askActivation();
        }
    }

    void UpdateUI(Cinematic cinematic)
    {
        foreach (var sys in systems)
        {
            if (sys.cinematic == cinematic)
            {
                sys.currentEnergyText.text = "Energy:" + allocatedEnergy[sys.cinematic];
                break;
            }
        }

        totalEnergyText.text = $"Total Used: {GetTotalAllocated()}/{totalEnergy}";
    }

    public override void Activate()
    {
        isFinished = true;
        FinishedState();
    }

    public override void Desactivate()
    {
        isFinished = false;
    }

    public override void FinishedState()
    {
        
    }
}
