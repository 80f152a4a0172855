/*
 * A pay terminal. A click asks to buy, and if the local money total covers the price, the
 * cinematic finishes, unlocks its linked cinematics and activates the direct ones. Otherwise an
 * error shows for 0.75 s. isFinished sets isActivable on each linked cinematic. Desactivate
 * restores the price screen and locks them again.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class PaidCinematic : Cinematic
{
    public Interactable payingInteractable;
    public TMP_Text screenPriceText;

    public GameObject screenCheckMark;

    public GameObject screenError;

    public int MoneyAmmount;

    [Header("Activated")]
    public Cinematic[] activatedCinematics;
    public Cinematic[] DirectActivatedCinematics;

    void OnEnable()
    {
        screenPriceText.text = MoneyAmmount.ToString()+"$";

        foreach (var cinematic in activatedCinematics)
        {
            // At enable, linked cinematics are activable only if this terminal is already
            // finished.
            cinematic.isActivable = isFinished;
        }

        payingInteractable.ClickedUp += askPayment;
    }

    void OnDisable()
    {
        payingInteractable.ClickedUp -= askPayment;
    }

    private void askPayment()
    {
        if (!isFinished)
        {
            if (cinematicNetworkSync != null)
            {
                cinematicNetworkSync.askActivationServerRpc();
            }
            else
            {
                Activate();
            }
        }
    }

    public override void Activate()
    {
        // The check reads the local Gamecontroller total even in networked mode, and a price equal
        // to the balance passes: with 5 money and a price of 5, 0 >= 0.
        if (Gamecontroller.Singleton.money - MoneyAmmount >= 0)
        {
            isFinished = true;
            // isFinished is set before FinishedState so that its loop hands true to each linked
            // cinematic.
            FinishedState();
            if (cinematicNetworkSync != null)
            {
                // In networked mode the subtraction is requested from the server instead of being
                // applied locally.
                NetworkGameController.Singleton.askSubtractMoneyServerRpc(MoneyAmmount);
            }
            else
            {
                Gamecontroller.Singleton.money -= MoneyAmmount;
            }
        }
        else
        {
            // The coroutine swaps the price text for the error screen for 0.75 s and then swaps it
            // back.
            StartCoroutine(DisplayError());
        }
 
    }

    public override void Desactivate()
    {
        isFinished = false;
        screenCheckMark.SetActive(false);
        screenPriceText.gameObject.SetActive(true);

        foreach (var cinematic in activatedCinematics)
        {
            cinematic.isActivable = isFinished;
        }
    }

    public override void FinishedState()
    {
        screenCheckMark.SetActive(true);
        screenPriceText.gameObject.SetActive(false);

        foreach (var cinematic in activatedCinematics)
        {
            cinematic.isActivable = isFinished;
        }

        foreach (var cinematic in DirectActivatedCinematics)
        {
            cinematic.Activate();
        }
    }

    private IEnumerator DisplayError()
    {
        screenError.SetActive(true);
        screenPriceText.gameObject.SetActive(false);

        yield return new WaitForSeconds(.75f);

        screenError.SetActive(false);
        screenPriceText.gameObject.SetActive(true);

    }
}
