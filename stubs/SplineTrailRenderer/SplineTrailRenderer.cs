// Stand-in for the SplineTrailRenderer asset (a trail drawn behind a moving object): only the members
// the game calls. Nothing is drawn, so no path is kept.
using UnityEngine;

public class SplineTrailRenderer : MonoBehaviour
{
    /// <summary>Longest trail kept, in world units.</summary>
    public float maxLength = 500f;

    /// <summary>Whether the moving object currently adds to the trail.</summary>
    public bool emit = true;

    public void Clear() { }
}
