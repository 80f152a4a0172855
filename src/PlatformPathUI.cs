/*
 * Data-only component holding entry and exit points, start/end pairs for platform paths, and a
 * level object.
 */
using UnityEngine;

public class PlatformPathUI : MonoBehaviour
{
    public Vector3 entryPoint;
    public Vector3 exitPoint;
    
    [System.Serializable]
    public struct PlatformPath
    {
        public Vector3 start;
        public Vector3 end;
    }

    public PlatformPath[] platformPaths;
    
    public GameObject level;
}
