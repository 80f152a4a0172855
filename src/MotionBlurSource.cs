using UnityEngine;
using UnityEngine.Rendering;

public class MotionBlurSource : MonoBehaviour
{
    public Volume volume;

    public void Play()
    {
        volume.weight = 1f;
    }

    public void Stop()
    {
        volume.weight = 0f;
    }
}
