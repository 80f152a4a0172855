/*
 * Once SuperMapController reports the map as generated, writes the puzzle's code digits with no
 * separators, so {3, 1, 4} becomes "314", and then stops checking.
 */
using TMPro;
using UnityEngine;

public class CodePuzzleHint : MonoBehaviour
{
    public string puzzleID;
    public TMP_Text theText;
    private bool isInitalized = false;
    private void Update()
    {
        if (!isInitalized && SuperMapController.Singleton.isMapGenerated)
        {
            int[] code = LocalPuzzleController.Singleton.GetCode(puzzleID);
            theText.text = string.Join("", code);
            isInitalized = true;
        }
    }
}
