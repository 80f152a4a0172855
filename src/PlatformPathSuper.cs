/*
 * Data-only component holding start and end GameObject references.
 */
using UnityEngine;

public class PlatformPathSuper : MonoBehaviour
{
    public GameObject start;
    public GameObject end;
}
