/*
 * Switches the player between active and paused. Paused stops movement input, turns off the player
 * camera and UI, renders the body mesh normally and frees the cursor; unpaused reverses each step
 * and leaves only the mesh's shadows.
 */
using UnityEngine;

public class PlayerPauseManager : MonoBehaviour
{
    public bool paused;

    public PlayerMovement playerMovement;
    public SkinnedMeshRenderer meshRenderer;
    public GameObject playerUI;

    private void Start()
    {
        // Applying the inspector value at Start puts all these objects in a matching state from
        // the first frame.
        PausePlayer(paused);
    }

    public void PausePlayer(bool pauseBool)
    {
        paused = pauseBool;

        if (pauseBool)
        {
            playerMovement.Paused = true;
            playerMovement.playerCam.SetActive(false);
            playerUI.SetActive(false);
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            playerMovement.Paused = false;
            playerMovement.playerCam.SetActive(true);
            playerUI.SetActive(true);
            meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }
}
