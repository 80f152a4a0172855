/*
 * On each enable, shows or hides the speed and FPS counters from their PlayerPrefs flags; a
 * missing key reads 0 and hides that counter.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;

public class UIController : MonoBehaviour
{
    public GameObject speedCounter;
    public GameObject fpsCounter;

    public void OnEnable()
    {
        speedCounter.SetActive(PlayerPrefs.GetInt("SpeedCounter") != 0);
        fpsCounter.SetActive(PlayerPrefs.GetInt("FpsCounter") != 0);

    }
}
