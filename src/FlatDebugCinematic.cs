/*
 * Plays a timed sequence once from Start. It sets and speeds up the in-game clock and starts
 * music. After 23 s it starts glow, shake, blur and a 22 s local-space move of one object toward a
 * target. At 38 s it raises the light, zeroes the clock multiplier and plays a riser. At 44 s it
 * plays the glow and explosion and stops the shake. 0.6 s later, FinishedState sets the clock
 * again, zeroes the player's velocity and reloads the level.
 */
using UnityEngine;
using System.Collections;

public class FlatDebugCinematic : Cinematic
{
    public AudioSource audioSourceScifiRiser;
    public AudioSource audioSourceExplode;
    public AudioSource audioSourceMusic;
    public CameraShakeSource cameraShakeSource;
    public MotionBlurSource motionBlurSource;
    public GlowEffect glower;
    public GameObject objectToMove;
    public GameObject targetPosition;


    public SuperLevelReloader superLevelReloader;

    private void Start()
    {
        Activate();
    }
    public override void Activate()
    {
        if (isFinished)
            return;

        isFinished = true;
        StartCoroutine(PlayEffect());
    }

    public override void FinishedState(){
        // These clock values are assigned right before the level reload, after the sequence has
        // frozen the multiplier at zero.
        TimeController.Singleton.currentTime = new System.DateTime(2025,5,26,6,0,0);
        TimeController.Singleton.timeMultiplier = 100f;
        Gamecontroller.Singleton.player.GetComponent<Rigidbody>().linearVelocity = Vector3.zero;
        superLevelReloader.LevelReload();
    }

    /// <summary>
    /// Both sides use localPosition, so the move is relative to each object's parent. The target is
    /// re-read every frame, and Vector3.Lerp clamps the final overshoot of t.
    /// </summary>
    private IEnumerator MoveToTarget()
    {
        float duration = 22;
        float elapsedTime = 0f;
        Vector3 startPosition = objectToMove.transform.localPosition;

        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / duration;
            objectToMove.transform.localPosition = Vector3.Lerp(startPosition, targetPosition.transform.localPosition, t);
            yield return null;
        }
    }
    
    private IEnumerator PlayEffect()
    {
        TimeController.Singleton.currentTime = new System.DateTime(2025,5,26,2,45,0);
        TimeController.Singleton.timeMultiplier = 1865;
        audioSourceMusic.Play();
        yield return new WaitForSeconds(23);
        glower.minGlowIntensity = 1.5f;
        glower.StartGlow();
        cameraShakeSource.Play();
        motionBlurSource.Play();
        StartCoroutine(MoveToTarget());
        yield return new WaitForSeconds(15f);
        // The light intensity jumps straight to 3000 with no ramp, 15 s after the move began.
        glower.lightGo.intensity = 3000;
        TimeController.Singleton.timeMultiplier = 0;
        audioSourceScifiRiser.Play();
        yield return new WaitForSeconds(6f);
        glower.StartGlow();
        audioSourceExplode.Play();
        // The magnitude is set, and the shake is then stopped in the same frame as the explosion
        // sound.
        cameraShakeSource.magnitude = 1;
        cameraShakeSource.Stop();
        yield return new WaitForSeconds(0.6f);
        FinishedState();
    }
}
