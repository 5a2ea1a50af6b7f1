// Stand-in for the free Bezier-curve asset's BezierCurve: only the members the game calls. The curve
// is an open chain of BezierPoints; between two neighbours it is the cubic Bezier from the first
// point through its handle2 and the second point's handle1 to the second point. Lengths are
// approximated by a polyline of `resolution` straight pieces per segment, and positions along the
// curve (GetPointAt, GetPointAtDistance, GetInBetweenAnchors) are measured along that polyline, so
// equal steps of t move equal distances along the curve.
using System.Collections.Generic;
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
    /// <summary>Straight pieces per segment used to measure lengths.</summary>
    public int resolution = 30;

    [SerializeField] private List<BezierPoint> points = new List<BezierPoint>();

    /// <summary>The live points in order; forgets destroyed ones and claims the rest (a cloned curve's points).</summary>
    private List<BezierPoint> Points
    {
        get
        {
            points.RemoveAll(p => p == null);
            foreach (BezierPoint p in points) { p.SetOwner(this); }
            return points;
        }
    }

    internal bool Has(BezierPoint point) { return points.Contains(point); }

    internal void Add(BezierPoint point) { if (!points.Contains(point)) { points.Add(point); } }

    internal void Remove(BezierPoint point) { points.Remove(point); }

    public int pointCount { get { return Points.Count; } }

    public BezierPoint this[int index] { get { return Points[index]; } }

    public BezierPoint[] GetAnchorPoints() { return Points.ToArray(); }

    /// <summary>Removes every point and destroys its GameObject (at the end of the frame, as Destroy does).</summary>
    public void ClearPoints()
    {
        foreach (BezierPoint p in Points.ToArray())
        {
            p.SetOwner(null);
            if (p.gameObject == gameObject) { Destroy(p); } else { Destroy(p.gameObject); }
        }
        points.Clear();
    }

    /// <summary>Length of the whole curve.</summary>
    public float length
    {
        get
        {
            List<BezierPoint> list = Points;
            float total = 0f;
            for (int i = 0; i + 1 < list.Count; i++) { total += ApproximateLength(list[i], list[i + 1], resolution); }
            return total;
        }
    }

    /// <summary>The point a fraction t (0..1, clamped) of the length along the curve.</summary>
    public Vector3 GetPointAt(float t) { return GetPointAtDistance(Mathf.Clamp01(t) * length); }

    /// <summary>
    /// The point `distance` along the curve from its first point; before the start it is the first
    /// point, past the end the last. With no point it is the curve's own position.
    /// </summary>
    public Vector3 GetPointAtDistance(float distance)
    {
        List<BezierPoint> list = Points;
        if (list.Count == 0) { return transform.position; }
        if (list.Count == 1 || distance <= 0f) { return list[0].position; }
        int steps = Steps(resolution);
        float walked = 0f;
        for (int i = 0; i + 1 < list.Count; i++)
        {
            Vector3 previous = list[i].position;
            for (int s = 1; s <= steps; s++)
            {
                float u = (float)s / steps;
                Vector3 next = Evaluate(list[i], list[i + 1], u);
                float piece = Vector3.Distance(previous, next);
                if (walked + piece >= distance && piece > 0f)
                {
                    // Reaches the distance inside this piece: the curve point at the matching parameter.
                    float within = (distance - walked) / piece;
                    return Evaluate(list[i], list[i + 1], u - (1f - within) / steps);
                }
                walked += piece;
                previous = next;
            }
        }
        return list[list.Count - 1].position;
    }

    /// <summary>
    /// The two neighbouring points around the place a fraction t (clamped to 0..1) of the length along
    /// the curve. Always two entries; with fewer than two points the missing ones are null.
    /// </summary>
    public BezierPoint[] GetInBetweenAnchors(float t)
    {
        List<BezierPoint> list = Points;
        if (list.Count < 2) { return new[] { list.Count == 1 ? list[0] : null, null }; }
        float distance = Mathf.Clamp01(t) * length;
        float walked = 0f;
        for (int i = 0; i + 1 < list.Count; i++)
        {
            walked += ApproximateLength(list[i], list[i + 1], resolution);
            if (distance < walked) { return new[] { list[i], list[i + 1] }; }
        }
        return new[] { list[list.Count - 2], list[list.Count - 1] };
    }

    /// <summary>Length of the segment from p1 to p2, measured with `resolution` straight pieces.</summary>
    public static float ApproximateLength(BezierPoint p1, BezierPoint p2, int resolution)
    {
        int steps = Steps(resolution);
        float total = 0f;
        Vector3 previous = p1.position;
        for (int s = 1; s <= steps; s++)
        {
            Vector3 next = Evaluate(p1, p2, (float)s / steps);
            total += Vector3.Distance(previous, next);
            previous = next;
        }
        return total;
    }

    /// <summary>
    /// Length along the curve from its first point to p2, through the segment p1-p2: the segments of
    /// the curve before p1 plus p1-p2. If p1 is not on the curve, only p1-p2.
    /// </summary>
    public static float ApproximateLengthWithPreviousCounted(BezierCurve curve, BezierPoint p1, BezierPoint p2, int resolution)
    {
        float total = 0f;
        List<BezierPoint> list = curve.Points;
        int index = list.IndexOf(p1);
        for (int i = 0; i < index; i++) { total += ApproximateLength(list[i], list[i + 1], resolution); }
        return total + ApproximateLength(p1, p2, resolution);
    }

    private static int Steps(int resolution) { return Mathf.Max(resolution, 1); }

    /// <summary>The cubic Bezier from p1 (control p1's handle2) to p2 (control p2's handle1) at u in 0..1.</summary>
    private static Vector3 Evaluate(BezierPoint p1, BezierPoint p2, float u)
    {
        Vector3 a = p1.position, b = p1.WorldHandle2, c = p2.WorldHandle1, d = p2.position;
        float v = 1f - u;
        return a * (v * v * v) + b * (3f * v * v * u) + c * (3f * v * u * u) + d * (u * u * u);
    }
}
