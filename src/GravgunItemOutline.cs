/*
 * Adds an Outline component to the object and fades its width in while an object tagged MainPlayer
 * is inside the trigger, and out when it leaves. Update watches the object's layer. Leaving layer
 * 10 hides the outline and sets isHeld, and returning to layer 10 clears the flag and shows the
 * outline again if the player is still nearby. Each fade stops the previous one, so only one fade
 * coroutine runs at a time.
 */
using System.Collections;
using UnityEngine;

public class GravgunItemOutline : MonoBehaviour
{
    public Color outlineColor = new Vector4(1.4008719f, 0.83920157f, 1.3109698f, 0.01f); // Public to modify in inspector
    private float outlineWidth = 3f; // Desired width of the outline
    private float outlineFadeDuration = 0.25f; // Duration for fade in/out

    protected Outline outline;
    protected bool playerInZone = false;
    Coroutine fadeCoroutine;
    bool isHeld = false;

    public virtual void Awake()
    {
        outline = gameObject.AddComponent<Outline>();
        outline.OutlineMode = Outline.Mode.OutlineVisible;
        outline.OutlineColor = outlineColor;
        outline.OutlineWidth = outlineWidth;
        // Starts a fade-out from full width, which ends with the component disabled.
        disableOutline();
    }

    protected void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("MainPlayer"))
            return;
        playerInZone = true;

        if (!isHeld)
            enableOutline();
    }

    protected void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("MainPlayer"))
            return;
        playerInZone = false;
        disableOutline();
    }

    protected void Update()
    {
        // The flag makes each branch run once per layer change instead of restarting a fade every
        // frame.
        if (!isHeld && this.gameObject.layer != 10)
        {
            disableOutline();
            isHeld = true;
        }
        if (isHeld && this.gameObject.layer == 10)
        {
            if (playerInZone)
                enableOutline();

            isHeld = false;
        }
    }

    protected void enableOutline()
    {

        // A call while no player is in the zone leaves the outline as it is.
        if (playerInZone)
        {

            if (fadeCoroutine != null)
                StopCoroutine(fadeCoroutine);
            fadeCoroutine = StartCoroutine(FadeOutline(true));
        }
    }
    protected void disableOutline()
    {
        if (fadeCoroutine != null)
            StopCoroutine(fadeCoroutine);

        fadeCoroutine = StartCoroutine(FadeOutline(false));
    }

    IEnumerator FadeOutline(bool enabling)
    {
        float targetWidth = enabling ? outlineWidth : 0f;
        // Starting from the current width lets a fade that interrupts another continue from where
        // it stopped.
        float currentWidth = outline.OutlineWidth;
        float elapsedTime = 0f;

        if (enabling)
            outline.enabled = true;

        while (elapsedTime < outlineFadeDuration)
        {
            elapsedTime += Time.deltaTime;
            outline.OutlineWidth = Mathf.Lerp(currentWidth, targetWidth, elapsedTime / outlineFadeDuration);
            yield return null;
        }

        outline.OutlineWidth = targetWidth;
        if (!enabling)
            outline.enabled = false; // Disable outline after fade-out
    }
}
