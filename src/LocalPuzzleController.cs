using System.Collections.Generic;
using UnityEngine;

public class LocalPuzzleController : MonoBehaviour
{
    public static LocalPuzzleController Singleton { get; private set; }

    public int codeLength = 4;

    private Dictionary<string, int[]> codes = new Dictionary<string, int[]>();

    private void Awake()
    {
        if (Singleton != null && Singleton != this)
        {
            Destroy(this);
        }
        else
        {
            Singleton = this;
        }
    }

    /// <summary>Draws a new code of digits 0 to 9 for this puzzle.</summary>
    public void RegisterNewPuzzle(string puzzleID)
    {
        int[] code = new int[codeLength];
        for (int i = 0; i < codeLength; i++)
        {
            code[i] = Random.Range(0, 10);
        }

        codes[puzzleID] = code;
    }

    public int[] GetCode(string puzzleID)
    {
        if (!codes.ContainsKey(puzzleID))
        {
            RegisterNewPuzzle(puzzleID);
        }

        return codes[puzzleID];
    }
}
