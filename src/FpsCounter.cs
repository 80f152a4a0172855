/*
 * Shows the frame rate in this object's TMP_Text from a coroutine that starts on each enable and
 * refreshes about every 0.1 s.
 */
using TMPro;
using System.Collections;
using UnityEngine;

public class FpsCounter : MonoBehaviour
{
    private float count;
    private TMP_Text text;

    public void OnEnable()
    {
        StartCoroutine(startCounter());
    }

    IEnumerator startCounter()
    {
        text = GetComponent<TMP_Text>();
        while (true)
        {
            // One frame's unscaled delta time inverted, so 0.02 s gives 50; timeScale does not
            // affect it.
            count = (1 / Time.unscaledDeltaTime);
            text.text = Mathf.Round(count).ToString();
            yield return new WaitForSeconds(.1f);
        }
    }
}
