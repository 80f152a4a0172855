/*
 * Keeps a set of biome fade triggers in step: once any listed trigger turns initialized, the rest
 * are initialized in the same frame, so each records the biome current at that moment as its
 * previous biome. Start records each trigger's flag, Update compares the live flag with the
 * record, and InitializeAll initializes the others and refreshes the records.
 */
using System.Collections.Generic;
using UnityEngine;

public class BiomeColorChangerGroup : MonoBehaviour
{
    [Header("Biome Triggers to Manage")] [SerializeField]
    private List<BiomeColorFadeTrigger> biomeTriggers = new List<BiomeColorFadeTrigger>();

    /// <summary>
    /// Last seen initialized flag per trigger; a trigger that was null at Start or was added to the
    /// list later has no entry, so Update never checks it.
    /// </summary>
    private Dictionary<BiomeColorFadeTrigger, bool> triggerStates = new Dictionary<BiomeColorFadeTrigger, bool>();

    void Start()
    {
        // Initialize all triggers into the dictionary
        foreach (var trigger in biomeTriggers)
        {
            if (trigger != null)
            {
                triggerStates[trigger] = trigger.initialized;
            }
        }
    }

    void Update()
    {
        foreach (var trigger in biomeTriggers)
        {
            // Only a false-to-true change counts, so a trigger already initialized at Start never
            // sets this off.
            if (trigger != null && triggerStates.TryGetValue(trigger, out var previouslyInitialized) &&
                !previouslyInitialized && trigger.initialized)
            {
                // If one trigger is initialized, initialize all others
                InitializeAll();
                // One InitializeAll covers the whole list, so the remaining triggers need no check
                // this frame.
                break;
            }
        }
    }

    private void InitializeAll()
    {
        foreach (var trigger in biomeTriggers)
        {
            if (trigger != null && !trigger.initialized)
            {
                trigger.initialize();
            }
        }

        // Update dictionary with new states
        foreach (var trigger in biomeTriggers)
        {
            if (trigger != null)
            {
                // Refreshing the records stops Update from seeing the same change again on the
                // next frame.
                triggerStates[trigger] = trigger.initialized;
            }
        }
    }
}
