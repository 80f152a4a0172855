/*
 * Shows the named mystery's code as digits joined with no separator, for example {4,0,7} becomes
 * "407".
 */
using TMPro;
using UnityEngine;

public class BigMysteryClue : MonoBehaviour
{
    public string MysteryName;

    public TMP_Text theText;
    
    private void Start()
    {
        int[] mysteryCode = BigMysteriesCodeController.Singleton.GetMysteryCode(MysteryName);
        
        theText.text = string.Join("", mysteryCode);
    }
}
