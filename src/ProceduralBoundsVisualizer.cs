/*
 * Draws an editor gizmo of a box or sphere as a wire outline plus a translucent fill in
 * gizmoColor.
 */
using UnityEngine;

public class ProceduralBoundsVisualizer : MonoBehaviour
{
    public enum ShapeType { Box, Sphere }

    [Header("Gizmo Settings")]
    public Color gizmoColor = new Color(0f, 1f, 1f, 0.25f);
    public ShapeType shape = ShapeType.Box;
    public Vector3 offset = Vector3.zero;

    [Header("Box Settings")]
    public Vector3 boxSize = Vector3.one;

    [Header("Sphere Settings")]
    public float sphereRadius = 1f;

    private void OnDrawGizmos()
    {
        if (!enabled) return;

        Gizmos.color = gizmoColor;

        // Using the object's transform as the gizmo matrix puts offset, boxSize and sphereRadius
        // in local space, so the shape moves, turns and scales with the object.
        Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);

        switch (shape)
        {
            case ShapeType.Box:
                Gizmos.DrawWireCube(offset, boxSize);
                Gizmos.DrawCube(offset, boxSize);
                break;
            case ShapeType.Sphere:
                Gizmos.DrawWireSphere(offset, sphereRadius);
                Gizmos.DrawSphere(offset, sphereRadius);
                break;
        }
    }
}
