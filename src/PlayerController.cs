/*
 * Keeps the cursor and pause menu in step with a paused flag toggled by Tab, and spawns a ragdoll
 * when the player enters a DeathZone trigger. Pause sets the flag directly while PauseToggle flips
 * it; both then lock or free the cursor and show the cursor and menu only while paused.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public Transform orientation;
    public GameObject ragdollPrefab;
    public GameObject playerModel;
    public GameObject pauseMenu;
    public AudioSource hitAudioSource;

    Rigidbody rb;
    /// <summary>
    /// This is separate from the flag on the movement script; only Pause and PauseToggle change it.
    /// </summary>
    bool Paused;

    public void Pause(bool theBool)
    {
        if (theBool)
        {
            Paused = true;
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            Paused = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        Cursor.visible = Paused;
        pauseMenu.SetActive(Paused);
    }

    public void PauseToggle()
    {
        if (!Paused)
        {
            Paused = true;
            Cursor.lockState = CursorLockMode.None;
        }
        else
        {
            Paused = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        Cursor.visible = Paused;
        pauseMenu.SetActive(Paused);
    }

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private void Update()
    {
        if (Input.GetKeyDown("tab"))
        {
            PauseToggle();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "DeathZone")
        {
            Die();
        }
    }

    public void Die()
    {
        GameObject ragdoll = Instantiate(ragdollPrefab, transform.position, Quaternion.identity);
        // The ragdoll is thrown at four times the player's current velocity; e.g. 3 units per
        // second forward becomes 12.
        ragdoll.GetComponentInChildren<Rigidbody>().linearVelocity = rb.linearVelocity * 4f;
    }
}
