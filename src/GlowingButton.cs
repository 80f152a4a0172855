using UnityEngine;

public class GlowingButton : Interactable
{
    public GlowEffect glow;
    public AudioSource audioSource;

    void OnEnable()
    {
        ClickedUp += Press;
    }

    void OnDisable()
    {
        ClickedUp -= Press;
    }

    // The puzzles set the pitch of audioSource.
    private void Press()
    {
        glow.StartGlow();
        audioSource.Play();
    }
}
