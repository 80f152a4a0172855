/*
 * Lets the player pay into an altar 10 money at a time by clicking an Interactable. Each payment
 * spawns a local copy of a random money prefab on a random free slot and records it in
 * positionToMoney. When the recorded total reaches MoneyAmmount, Activate marks the altar
 * finished. FinishedState then triggers the crystal explosion, sets isActivable on
 * activatedCinematics and directly activates DirectActivatedCinematics. Desactivate resets
 * isActivable to false.
 */
using UnityEngine;
using System.Collections.Generic;
using Unity.Netcode;
using Unity.Netcode.Components;

public class MoneyAltarCinematic : Cinematic
{
    public Interactable payingInteractable;
    public int MoneyAmmount;

    public GameObject[] moneyPositions;
    public GameObject[] moneyPrefabs;
    [Header("Activated")]
    public CrystalExplosionCinematic crystalExplosionCinematic;
    public Cinematic[] activatedCinematics;
    public Cinematic[] DirectActivatedCinematics;

    /// <summary>
    /// Maps each slot to the money object placed on it, with null meaning empty; nothing here ever
    /// clears a filled slot.
    /// </summary>
    private Dictionary<GameObject, GameObject> positionToMoney = new Dictionary<GameObject, GameObject>();
    void OnEnable(){
        // Every slot is seeded with null. The ContainsKey check keeps money already placed across
        // a disable and enable cycle.
        foreach (var position in moneyPositions)
        {
            if (!positionToMoney.ContainsKey(position))
            {
                positionToMoney[position] = null;
            }
        }
        foreach (Cinematic activate in activatedCinematics)
        {
            // Mirrors the altar's finished state into the dependent cinematics, so they stay
            // non-activable until the altar is paid.
            activate.isActivable = isFinished;
        }
        payingInteractable.ClickedUp += placeMoney;
    }
    void OnDisable(){
        payingInteractable.ClickedUp -= placeMoney;
    }
    void placeMoney()
    {
        
        // At least 10 money is needed. With 9, the method returns before choosing a slot or
        // spending anything.
        if (Gamecontroller.Singleton.money-10 < 0)
            return;
        // Find a position that hasn't been used
        List<GameObject> availablePositions = new List<GameObject>();

        foreach (var position in moneyPositions)
        {
            // If no money is placed here, it's an available position
            if (!positionToMoney.ContainsKey(position) || positionToMoney[position] == null)
            {
                availablePositions.Add(position);
            }
        }
        
        // When every slot is filled, nothing is charged and nothing is spawned.
        if (availablePositions.Count == 0)
        {
            Debug.LogWarning("No available positions to place money.");
            return;
        }
        // With a network sync, the subtraction is requested from the server. Otherwise the local
        // money count drops directly.
        if (cinematicNetworkSync!=null)
        {
                NetworkGameController.Singleton.askSubtractMoneyServerRpc(10);
        }else
        {
                Gamecontroller.Singleton.money -= 10;
        }

        // Pick a random position from available ones
        GameObject selectedPosition = availablePositions[Random.Range(0, availablePositions.Count)];

        // Pick a random money prefab
        GameObject selectedMoneyPrefab = moneyPrefabs[Random.Range(0, moneyPrefabs.Length)];

        // Instantiate the money prefab at the chosen position and rotation
        GameObject placedMoney = Instantiate(selectedMoneyPrefab, selectedPosition.transform.position, Quaternion.identity, this.transform);

        // Remove NetworkObject components if they exist
        Destroy(placedMoney.GetComponent<NetworkObject>());

        // Get all NetworkRigidbody components in children of placedMoney and remove them
        NetworkRigidbody[] networkRigidbodies = placedMoney.GetComponentsInChildren<NetworkRigidbody>();
        // The copy is created with plain Instantiate and not spawned through the network, so its
        // network components are removed from it and all its children.
        foreach (NetworkRigidbody networkRigidbody in networkRigidbodies)
        {
            Destroy(networkRigidbody);
        }

        // Remove all NetworkBehaviours in children
        NetworkBehaviour[] networkBehaviors = placedMoney.GetComponentsInChildren<NetworkBehaviour>();
        foreach (NetworkBehaviour networkBehavior in networkBehaviors)
        {
            Destroy(networkBehavior);
        }

        // Store the placed money object in the dictionary
        positionToMoney[selectedPosition] = placedMoney;

        // check victory
        int ammount = 0;
        // The total counts 10 per filled slot, not the money actually paid. For example, a
        // MoneyAmmount of 30 needs three placed objects.
        foreach (var positionKVP in positionToMoney)
        {
            if (positionKVP.Value != null)
            {
                ammount += 10;
            }
        }
        if (ammount >= MoneyAmmount)
        {
            Activate();
        }

    }
    public override void Activate()
    {
        // isFinished is set before FinishedState, so the dependent cinematics receive isActivable
        // = true.
        isFinished = true;
        FinishedState();
    }
    public override void Desactivate()
    {
        // Sets the dependents back to non-activable; the placed money objects and their slot
        // entries stay as they are.
        isFinished = false;
        foreach (Cinematic activate in activatedCinematics)
        {
            activate.isActivable = isFinished;
        }
    }
    public override void FinishedState(){
        if (crystalExplosionCinematic != null)
        {
            crystalExplosionCinematic.Activate();
        }
        foreach (Cinematic activate in activatedCinematics)
        {
            activate.isActivable = isFinished;
        }
        foreach (Cinematic activate in DirectActivatedCinematics)
        {
            activate.Activate();
        }
    }
}
