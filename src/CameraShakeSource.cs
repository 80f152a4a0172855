using UnityEngine;

public class CameraShakeSource : MonoBehaviour
{
    public float magnitude = 0.1f;

    private Transform shakenCamera;
    private Vector3 restPosition;
    private bool playing;

    /// <summary>Shakes the local player's camera around its rest position until Stop.</summary>
    public void Play()
    {
        if (playing)
            return;

        shakenCamera = Gamecontroller.Singleton.player.GetComponent<PlayerMovement>().playerCam.transform;
        restPosition = shakenCamera.localPosition;
        playing = true;
    }

    public void Stop()
    {
        if (!playing)
            return;

        playing = false;
        shakenCamera.localPosition = restPosition;
    }

    void OnDisable() => Stop();

    void Update()
    {
        if (playing)
            shakenCamera.localPosition = restPosition + Random.insideUnitSphere * magnitude;
    }
}
