/*
 * Collectable money. Releasing a click on the linked Interactable adds MoneyAmmount through the
 * network sync when one is set, or otherwise adds it to the local total and destroys the object.
 */
using UnityEngine;

public class Money : MonoBehaviour
{
    public Interactable interactable;
    public MoneyNetworkSync moneyNetworkSync;
    public int MoneyAmmount = 1;

    void OnEnable()
    {
        // Subscribing in OnEnable and removing in OnDisable means a disabled coin ignores clicks.
        interactable.ClickedUp += pickUp;
    }

    void OnDisable()
    {
        interactable.ClickedUp -= pickUp;
    }

    private void pickUp()
    {
        if (moneyNetworkSync != null)
        {
            moneyNetworkSync.pickUp(MoneyAmmount);
        }
        else
        {
            Gamecontroller.Singleton.money += MoneyAmmount;
            Destroy(gameObject);
        }
		
    }
}
