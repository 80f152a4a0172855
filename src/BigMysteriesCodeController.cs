/*
 * Generates random digit codes for each configured mystery and a random sound sequence, then hands
 * a mystery's code out by name to scripts such as clue displays. One instance registers as
 * Singleton and runs GenerateCodes in Awake, so readers that look codes up from Start find them
 * filled.
 */
using UnityEngine;

public class BigMysteriesCodeController : MonoBehaviour
{
    [System.Serializable]
    public struct Mystery
    {
        public string name;
        /// <summary>
        /// Filled by GenerateCodes with codeLength digits and rebuilt every run, so it is not
        /// edited in the inspector.
        /// </summary>
        [HideInInspector] public int[] code;
        public int codeLength;
    }

    public Mystery[] Mysteries;

    [Header("Sound Sequence Mystery")]
    public int SoundMysterySequenceLength = 4;
    public float[] SoundMysteryPitches;
    public int[] SoundMysterySequence;

    public static BigMysteriesCodeController Singleton { get; private set; }
    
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
        
        GenerateCodes();
    }

    public void GenerateCodes()
    {
        for (int i = 0; i < Mysteries.Length; i++)
        {
            this.Mysteries[i].code = new int[Mysteries[i].codeLength];
            for (int j = 0; j < Mysteries[i].codeLength; j++)
            {
                // Integer Random.Range excludes its upper bound, so each entry is a single digit
                // from 0 to 9.
                this.Mysteries[i].code[j] = Random.Range(0, 10);
            }
        }
        
        SoundMysterySequence = new int[SoundMysterySequenceLength];
        for (int i = 0; i < SoundMysterySequenceLength; i++)
        {
            // Each step is an integer from 0 to 3, because the upper bound is exclusive.
            SoundMysterySequence[i] = Random.Range(0, 4);
        }
    }
    
    public int[] GetMysteryCode(string mysteryName)
    {
        foreach (Mystery m in Mysteries)
        {
            if (m.name == mysteryName)
            {
                // Returns the first mystery whose name matches, and returns the array itself, so
                // the caller shares it with the controller.
                return m.code;
            }
        }

        Debug.LogError("No mystery found with name: " + mysteryName);
        return null;
    }
}
