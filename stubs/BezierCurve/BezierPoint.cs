// Stand-in for the free Bezier-curve asset's BezierPoint: only the members the game calls. A point is
// a GameObject (usually a child of its curve's object) with two handles. A handle is an offset from
// the point in the space of the point's parent, like localPosition: handle1 shapes the curve coming
// into the point, handle2 the curve leaving it. The style ties the handles together: Connected keeps
// handle2 = -handle1, Broken leaves them free, None keeps both at zero (a sharp corner).
using UnityEngine;

public class BezierPoint : MonoBehaviour
{
    public enum HandleStyle { Connected, None }

    [SerializeField] private HandleStyle style = HandleStyle.Connected;
    [SerializeField] private Vector3 firstHandle;
    [SerializeField] private Vector3 secondHandle;

    // Not serialized: the curve's own list is, and the curve sets this back when it reads that list.
    private BezierCurve ownerCurve;

    /// <summary>The curve this point belongs to. Setting it moves the point to the end of that curve's points.</summary>
    public BezierCurve curve
    {
        get { return ownerCurve; }
        set
        {
            if (ownerCurve == value && (value == null || value.Has(this))) { return; }
            if (ownerCurve != null) { ownerCurve.Remove(this); }
            ownerCurve = value;
            if (value != null) { value.Add(this); }
        }
    }

    internal void SetOwner(BezierCurve curve) { ownerCurve = curve; }

    public HandleStyle handleStyle
    {
        get { return style; }
        set
        {
            style = value;
            if (style == HandleStyle.Connected) { secondHandle = -firstHandle; }
            else if (style == HandleStyle.None) { firstHandle = secondHandle = Vector3.zero; }
        }
    }

    public Vector3 handle1
    {
        get { return firstHandle; }
        set
        {
            if (style == HandleStyle.None) { return; }
            firstHandle = value;
            if (style == HandleStyle.Connected) { secondHandle = -value; }
        }
    }

    public Vector3 handle2
    {
        get { return secondHandle; }
        set
        {
            if (style == HandleStyle.None) { return; }
            secondHandle = value;
            if (style == HandleStyle.Connected) { firstHandle = -value; }
        }
    }

    /// <summary>World position of the point.</summary>
    public Vector3 position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }

    /// <summary>Position in the point's parent (the curve, when the point is its child).</summary>
    public Vector3 localPosition
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    internal Vector3 WorldHandle1 { get { return WorldOffset(firstHandle); } }
    internal Vector3 WorldHandle2 { get { return WorldOffset(secondHandle); } }

    private Vector3 WorldOffset(Vector3 handle)
    {
        Transform parent = transform.parent;
        return parent == null ? transform.localPosition + handle : parent.TransformPoint(transform.localPosition + handle);
    }

    /// <summary>A point made without naming its curve joins the curve on or above its object.</summary>
    private void Awake()
    {
        BezierCurve target = ownerCurve != null ? ownerCurve : GetComponentInParent<BezierCurve>();
        if (target != null) { curve = target; }
    }
}
