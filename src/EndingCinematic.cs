/*
 * Plays the ending sequence once. It starts from Start, and the inherited askActivation is also
 * subscribed to the door button. PlayEffect is a timed script: it sets and speeds up the in-game
 * clock, starts music, then starts glow, a no-gravity zone, shake, blur, particles and a slow move
 * of objects onto their targets. It then freezes the clock multiplier and fades the credit texts
 * in and out around the formatted run time. Finally it stops the effects and asks
 * SuperMapController to start a new game. Fades run as separate coroutines, so several texts can
 * overlap.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using TMPro;

public class EndingCinematic : Cinematic
{
    public AudioSource audioSourceMusic;
    public AudioSource audioSourceEnd;
    public ParticleSystem[] particles;
    public CameraShakeSource cameraShakeSource;
    public MotionBlurSource motionBlurSource;
    public GameObject noGravZone;

    public TMP_Text ThankYouForText;
    public TMP_Text HardclimbText;
    public TMP_Text FinishedInText;
    public TMP_Text TimerText;
    public TMP_Text SeeYouText;


    public List<GlowEffect> glowers;
    public List<GameObject> objectsToMove;
    public List<GameObject> targetPositions;
    public Interactable doorButton;


    private void Start()
    {
        Activate();
    }
    void OnEnable(){
        
        if (doorButton != null)
        {
            // Subscribed here and removed in OnDisable, so a disabled cinematic leaves no handler
            // on the button.
            doorButton.ClickedDown += askActivation;
        }
    }
    void OnDisable()
    {
        if (doorButton != null)
            {
                doorButton.ClickedDown -= askActivation;
            }
    }
    public override void Activate()
    {
        // Start already activates, so a later button press only hits this guard and cannot start a
        // second sequence.
        if (isFinished)
            return;

        isFinished = true;
        StartCoroutine(PlayEffect());
    }

    public override void FinishedState()
    {
        // Objects and targets are paired by index, and the loop stops at the shorter list, so any
        // extra entries on either side are ignored.
        for (int i = 0; i < objectsToMove.Count && i < targetPositions.Count; i++)
        {
            objectsToMove[i].transform.position = targetPositions[i].transform.position;
        }
    }

    private IEnumerator MoveToTargets()
    {
        // The linear move takes 115 s. It starts 22 s into PlayEffect, so it ends at about 137 s,
        // before the reset at 148 s.
        float duration = 115;
        float elapsedTime = 0f;
        List<Vector3> startPositions = new List<Vector3>();

        // Store initial positions
        for (int i = 0; i < objectsToMove.Count; i++)
        {
            // Start positions are captured once so every frame interpolates from the original
            // spot; targets are read each frame, so a moving target is followed.
            startPositions.Add(objectsToMove[i].transform.position);
        }

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / duration;

            for (int i = 0; i < objectsToMove.Count && i < targetPositions.Count; i++)
            {
                Vector3 start = startPositions[i];
                Vector3 target = targetPositions[i].transform.position;
                // On the last frame t can pass 1, but Vector3.Lerp clamps t, so the object stops
                // exactly on the target.
                objectsToMove[i].transform.position = Vector3.Lerp(start, target, t);
            }

            yield return null;
        }
        // The final snap guarantees exact target positions after the loop.
        FinishedState();
        
    }
    public void FadeOut(TMP_Text uiText, float duration)
    {
        StartCoroutine(FadeTextToAlpha(uiText, 0f, duration));
    }

    public void FadeIn(TMP_Text uiText, float duration)
    {
        StartCoroutine(FadeTextToAlpha(uiText, 1f, duration));
    }

    /// <summary>
    /// Only alpha changes; the RGB values are kept. For example, from alpha 0 with duration 5,
    /// alpha is 0.5 after 2.5 s. A duration of 0 skips the loop and goes straight to the final
    /// value.
    /// </summary>
    private IEnumerator FadeTextToAlpha(TMP_Text text, float targetAlpha, float duration)
    {
        Color color = text.color;
        float startAlpha = color.a;
        float time = 0f;

        while (time < duration)
        {
            float t = time / duration;
            color.a = Mathf.Lerp(startAlpha, targetAlpha, t);
            text.color = color;

            time += Time.deltaTime;
            yield return null;
        }

        // Ensure exact final alpha
        color.a = targetAlpha;
        text.color = color;
    }

    private IEnumerator PlayEffect()
    {
        TimeController.Singleton.currentTime = new System.DateTime(2025,5,26,3,20,0);
        TimeController.Singleton.timeMultiplier = 2200f;

        // The timer is formatted before any wait, so the value shown later is the time at which
        // the ending began.
        string TimeString = ProgressionManager.FormatTime(ProgressionManager.Singleton.timer); 
        
        // The cumulative schedule is: music at 2 s, effects at 22 s, clock multiplier zeroed at 37
        // s, first text at 87 s, run time at 108 s, last fade-out at 136 s, and reset at 148 s.
        yield return new WaitForSeconds(2f);
        audioSourceMusic.Play();
        yield return new WaitForSeconds(20);
        foreach (GlowEffect glower in glowers)
        {
            // The minimum intensity is set on every glower before any of them starts glowing.
            glower.minGlowIntensity = 1.5f;    
        }
        foreach (GlowEffect glower in glowers)
        {
            glower.StartGlow();    
        }
        noGravZone.SetActive(true);
        cameraShakeSource.Play();
        motionBlurSource.Play();
        StartCoroutine(MoveToTargets());

        foreach (ParticleSystem particle in particles)
        {
            particle.Play();
        }
        yield return new WaitForSeconds(15f);
        TimeController.Singleton.timeMultiplier = 0f;
        yield return new WaitForSeconds(50f);
        FadeIn(ThankYouForText, 6f);
        yield return new WaitForSeconds(2f);
        FadeIn(HardclimbText, 5f);
        yield return new WaitForSeconds(11f);
        FadeOut(ThankYouForText, 5f);
        FadeOut(HardclimbText, 5f);
        yield return new WaitForSeconds(6f);
        FadeIn(FinishedInText, 5f);
        yield return new WaitForSeconds(2f);
        // The run time captured at the start is written into the text just before it fades in.
        TimerText.text = TimeString;
        FadeIn(TimerText, 4f);
        yield return new WaitForSeconds(11f);
        FadeOut(FinishedInText, 5f);
        FadeOut(TimerText, 5f);
        yield return new WaitForSeconds(6f);
        FadeIn(SeeYouText, 5f);
        yield return new WaitForSeconds(11f);
        FadeOut(SeeYouText, 10f);

        // This 12 s wait outlasts the 10 s fade of SeeYouText, so the text is gone before the game
        // resets.
        yield return new WaitForSeconds(12f);
        foreach (ParticleSystem particle in particles)
        {
            particle.Stop();
        }
        cameraShakeSource.Stop();
        SuperMapController.Singleton.resetAndRegenerateNewGame();
    }
}
