/*
 * Keeps a two-point curve stretched from a tail transform to a head transform. Every frame it
 * moves this object and both curve points again, and it registers itself with Factory while
 * enabled.
 */
using UnityEngine;

using Common.Utils;


namespace Garrovio
{


[RequireComponent (typeof (BezierCurve))]
public class BezierHoop : Bezier 
{
    [SerializeField]
    private Transform head;
    
    [SerializeField]
    private Transform tail;

    
    void Start () 
    {
        Assertion.AssertNotNull (head);
        Assertion.AssertNotNull (tail);
        Assertion.AssertNotNull (bezier);
        // FixPosition writes to indices 0 and 1, so the curve must have exactly two points.
        Assertion.Assert(bezier.pointCount == 2);

        FixPosition();
    }

    void OnEnable()
    {
        Factory.Register<BezierHoop>(this);
    }

    void OnDisable()
    {
        Factory.Clean<BezierHoop>();
    }

    void Update()
    {
        FixPosition();
    }

    private void FixPosition()
    {
        // The object follows the tail, and the first curve point is the tail while the second is
        // the head.
        this.transform.position = tail.position;
        bezier[0].position = tail.position;
        bezier[1].position = head.position;
    }

}
}
