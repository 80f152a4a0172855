/*
 * Data-only component holding one GameObject reference, point.
 */
using UnityEngine;

public class PlatformPathLinker : MonoBehaviour
{
    public GameObject point;
}
