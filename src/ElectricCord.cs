/*
 * Redraws a LineRenderer each frame as a cord between two transforms, dropping each point by a
 * sine curve that is zero at both ends and deepest midway.
 */
using UnityEngine;

public class ElectricCord : MonoBehaviour
{
    public Transform startPoint;
    public Transform endPoint;
    public int segments = 10;
    public float sagAmount = 0.5f;

    private LineRenderer lineRenderer;

    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.positionCount = segments;
    }

    void Update()
    {
        for (int i = 0; i < segments; i++)
        {
            float t = (float)i / (segments - 1);
            Vector3 position = Vector3.Lerp(startPoint.position, endPoint.position, t);
            // With 10 segments, point 4 has t = 4/9 ≈ 0.44 and drops sin(0.44π) × 0.5 ≈ 0.49.
            position.y -= Mathf.Sin(t * Mathf.PI) * sagAmount;
            lineRenderer.SetPosition(i, position);
        }
    }
}
