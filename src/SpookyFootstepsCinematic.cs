/*
 * Plays a moving footstep effect the first time an object tagged MainPlayer enters the trigger,
 * either directly or through the inherited network sync's activation RPC. Activation starts two
 * coroutines that share timeToMove. One slides and turns the audio source's object toward
 * targetPosition, and the other plays a random footstep clip every footstepInterval seconds.
 * FinishedState only places the source at the target.
 */
using Unity.VisualScripting;
using UnityEngine;

public class SpookyFootstepsCinematic : Cinematic
{
    public GameObject targetPosition;
    public AudioSource audioSource;
    public AudioClip[] footstepSounds;
    public float footstepInterval = 0.4f;
    public float timeToMove = 1;

    public float minPitch = 0.9f;
    public float maxPitch = 1.1f;
    public float minVolume = 0.5f;
    public float maxVolume = 1.0f;

    void OnTriggerEnter(Collider other)
    {
        // isFinished is set in Activate, so later entries are ignored.
        if (other.CompareTag("MainPlayer") && !isFinished)
        {
            if (cinematicNetworkSync != null)
            {
                cinematicNetworkSync.askActivationServerRpc();
            }
            else
            {
                Activate();
            }
        }
    }

    public override void Activate()
    {
        isFinished = true;
        audioSource.Play(); // Start the sound
        StartCoroutine(MoveToTarget());
        StartCoroutine(PlayFootstepsWhileMoving());
    }

    public override void FinishedState()
    {
        audioSource.gameObject.transform.position = targetPosition.transform.position;
    }

    private System.Collections.IEnumerator PlayFootstepsWhileMoving()
    {
        float elapsedTime = 0f;
        while (elapsedTime < timeToMove)
        {
            PlayRandomFootstep();
            yield return new WaitForSeconds(footstepInterval);
            // Time is counted in interval steps, not real time. With timeToMove 1 and interval
            // 0.4, steps play at 0, 0.4 and 0.8, three in all.
            elapsedTime += footstepInterval;
        }
    }

    private void PlayRandomFootstep()
    {
        // The integer Random.Range excludes the upper bound, so every index is valid when the
        // array is not empty.
        int randomIndex = Random.Range(0, footstepSounds.Length); // Random footstep
        audioSource.clip = footstepSounds[randomIndex];

        // Randomize pitch and volume
        audioSource.pitch = Random.Range(minPitch, maxPitch);
        audioSource.volume = Random.Range(minVolume, maxVolume);

        // Play the randomized sound
        audioSource.PlayOneShot(audioSource.clip);
    }

    private System.Collections.IEnumerator MoveToTarget()
    {
        Vector3 startPosition = audioSource.gameObject.transform.position;
        Quaternion startRotation = audioSource.gameObject.transform.rotation;
        float elapsedTime = 0f;

        while (elapsedTime < timeToMove)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / timeToMove;
            // The target's position is read every frame, so a moving target is followed.
            audioSource.gameObject.transform.position = Vector3.Lerp(startPosition, targetPosition.transform.position, t);
            audioSource.gameObject.transform.rotation = Quaternion.Lerp(startRotation, targetPosition.transform.rotation, t);
            yield return null;
        }
    }
}
