// Stand-in for the SplineTrailRenderer asset (a trail drawn behind a moving object): only the members
// the game calls. Nothing is drawn. While emit is on, it keeps the path its object travelled, cut to
// the last maxLength world units; Clear forgets that path.
using System.Collections.Generic;
using UnityEngine;

public class SplineTrailRenderer : MonoBehaviour
{
    /// <summary>Longest trail kept, in world units.</summary>
    public float maxLength = 500f;

    /// <summary>Whether the moving object currently adds to the trail.</summary>
    public bool emit = true;

    // Newest point last.
    private readonly List<Vector3> points = new List<Vector3>();

    public void Clear() { points.Clear(); }

    private void LateUpdate()
    {
        if (emit)
        {
            Vector3 here = transform.position;
            if (points.Count == 0 || points[points.Count - 1] != here) { points.Add(here); }
        }
        Trim();
    }

    /// <summary>Drops the oldest points, and shortens the oldest segment, until the trail is at most maxLength long.</summary>
    private void Trim()
    {
        float budget = Mathf.Max(maxLength, 0f);
        for (int i = points.Count - 1; i > 0; i--)
        {
            float segment = Vector3.Distance(points[i], points[i - 1]);
            if (segment <= budget) { budget -= segment; continue; }
            points[i - 1] = points[i] + (points[i - 1] - points[i]) * (budget / segment);
            points.RemoveRange(0, i - 1);
            return;
        }
    }
}
