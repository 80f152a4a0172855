/*
 * Shows timed on-screen notices in two independent slots. A small notice appears for
 * smallDisplayTime and then clears. A big notice also plays a sound, fades its text in over 0.75
 * s, holds for bigDisplayTime and fades out over 2 s, which is 6.75 s in all with the defaults. A
 * new call to either slot stops the one already running there and starts over, so the latest text
 * wins.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotificationManager : MonoBehaviour
{
    public TMP_Text bigNotificationText;
    public Image bigNotificationBackground;
    public TMP_Text smallNotificationText;
    public Image smallNotificationBackground;
    public float bigDisplayTime = 4f;
    public float smallDisplayTime = 4f;
    
    private Coroutine bigNotificationCoroutine;
    /// <summary>
    /// This is tracked apart from the big display coroutine because that coroutine starts its fades
    /// itself. Stopping only the outer coroutine would leave a fade running.
    /// </summary>
    private Coroutine bigFadeCoroutine;
    private Coroutine smallNotificationCoroutine;
    private AudioSource audioSource;
    public AudioClip baseAudioClip;

    public static NotificationManager Singleton { get; private set; }
    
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
        
        audioSource = GetComponent<AudioSource>();
    }
    
    public void ShowSmallNotification(string text)
    {
        if (smallNotificationCoroutine != null)
        {
            StopCoroutine(smallNotificationCoroutine);
        }

        smallNotificationCoroutine = StartCoroutine(ShowSmallNotificationCoroutine(text));
    }
    
    private IEnumerator ShowSmallNotificationCoroutine(string text)
    {
        smallNotificationBackground.gameObject.SetActive(true);
        smallNotificationText.text = text;

        yield return new WaitForSeconds(smallDisplayTime);

        smallNotificationBackground.gameObject.SetActive(false);
        smallNotificationText.text = "";
    }
    
    public void ShowBigNotification(string text, AudioClip audioClip)
    {
        if (bigNotificationCoroutine != null)
        {
            StopCoroutine(bigNotificationCoroutine);
            StopCoroutine(bigFadeCoroutine);
        }

        // A supplied clip always plays. With none supplied, the base clip plays only if the source
        // is silent, so repeated default notices don't stack their sound.
        if (audioClip == null && !audioSource.isPlaying)
        {
            audioSource.PlayOneShot(baseAudioClip);
        }
        else if (audioClip != null)
        {
            audioSource.PlayOneShot(audioClip);
        }
        

        bigNotificationCoroutine = StartCoroutine(ShowBigNotificationCoroutine(text));
    }

    private IEnumerator ShowBigNotificationCoroutine(string text)
    {
        bigNotificationBackground.gameObject.SetActive(true);
        bigNotificationText.text = text;

        // Yielding a Coroutine waits until it finishes, so the hold time starts only after the
        // fade-in completes.
        yield return bigFadeCoroutine = StartCoroutine(FadeCoroutine(true, 0.75f));

        yield return new WaitForSeconds(bigDisplayTime);

        yield return bigFadeCoroutine = StartCoroutine(FadeCoroutine(false, 2f));

        bigNotificationBackground.gameObject.SetActive(false);
        bigNotificationText.text = "";
    }

    private IEnumerator FadeCoroutine(bool fadeIn, float fadeDuration)
    {
        float elapsedTime = 0f;
        Color textColor = bigNotificationText.color;

        textColor.a = fadeIn ? 0f : 1f;
        bigNotificationText.color = textColor;

        while (elapsedTime < fadeDuration)
        {
            elapsedTime += Time.deltaTime;
            // Alpha follows elapsed time linearly. For example, fading out over 2 s, alpha after
            // 0.5 s is 1 − 0.25 = 0.75.
            textColor.a = fadeIn ? Mathf.Clamp01(elapsedTime / fadeDuration) : Mathf.Clamp01(1f - (elapsedTime / fadeDuration));
            bigNotificationText.color = textColor;
            yield return null;
        }

        // This sets the end alpha even when the loop body never runs, as with a duration of 0.
        textColor.a = fadeIn ? 1f : 0f;
        bigNotificationText.color = textColor;
    }
}
