/*
 * Plays a random footstep clip with random pitch and volume whenever a short downward ray hits
 * ground, spacing the steps with a timer whose interval shortens as the rigidbody speeds up.
 */
using UnityEngine;

public class FootstepSoundPlayer : MonoBehaviour
{
    public AudioClip[] footstepSounds;
    public AudioSource audioSource;
    public float baseStepInterval = 0.5f;
    public float speedThreshold = 5f;
    public float maxFootstepInterval = 0.1f;
    public float minFootstepInterval = 0.5f;
    public float minPitch = 0.9f;
    public float maxPitch = 1.1f;
    public float minVolume = 0.5f;
    public float maxVolume = 1f;
    public float groundCheckDistance = 0.1f;

    private Rigidbody rb;
    private float nextStepTime;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        if (IsGrounded())
        {
            PlayFootsteps();
        }
    }

    private void PlayFootsteps()
    {
        float speed = rb.linearVelocity.magnitude;
        // The interval drops by speed / speedThreshold and is clamped with maxFootstepInterval as
        // the lower bound; e.g. speed 2 with the defaults gives 0.5 - 0.4 = 0.1, and speed 0 gives
        // 0.5.
        float dynamicStepInterval = Mathf.Clamp(baseStepInterval - (speed / speedThreshold), maxFootstepInterval, minFootstepInterval);

        // At speeds of 0.1 or less nothing plays, so standing on the ground stays silent.
        if (Time.time >= nextStepTime && speed > 0.1f)
        {
            nextStepTime = Time.time + dynamicStepInterval;
            PlayRandomFootstep();
        }
    }

    private void PlayRandomFootstep()
    {
        int index = Random.Range(0, footstepSounds.Length);
        audioSource.clip = footstepSounds[index];
        audioSource.pitch = Random.Range(minPitch, maxPitch);
        audioSource.volume = Random.Range(minVolume, maxVolume);
        audioSource.PlayOneShot(audioSource.clip);
    }

    private bool IsGrounded()
    {
        return Physics.Raycast(transform.position, Vector3.down, groundCheckDistance);
    }
}
