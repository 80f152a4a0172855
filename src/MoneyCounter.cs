using TMPro;
using UnityEngine;

public class MoneyCounter : MonoBehaviour
{
    public TMP_Text moneyText;

    // Update is called once per frame
    void Update()
    {
        moneyText.text = Gamecontroller.Singleton.money.ToString();
    }
}
