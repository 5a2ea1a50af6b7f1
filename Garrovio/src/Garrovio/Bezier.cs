/*
 * Wraps the BezierCurve on the same GameObject and exposes it through IBezier, keeping the last
 * normalized time that was asked for. Point() samples the curve at that stored time, and
 * Point(float) stores a new time, clamps it to 0..1, then samples there.
 */
using UnityEngine;

namespace Garrovio
{


    [RequireComponent(typeof(BezierCurve))]
    public class Bezier : MonoBehaviour, IBezier
    {
        [SerializeField, Range(0.0f, 1.0f)]
        protected float time;

        [SerializeField]
        protected BezierCurve bezier;

        public float CurrTime { get { return time; } }
        public int Count { get { return bezier.pointCount; } }

        public BezierCurve BezierCurve { get { return bezier; } }

        //
        // Unity callbacks
        //
        void Awake()
        {
        }

        // Use this for initialization
        void Start()
        {
            Assertion.AssertNotNull(bezier);
        }

        //
        // Interface methods
        //
        public Vector3 Point()
        {
            return bezier.GetPointAt(time);
        }

        public Vector3 Point(float time)
        {
            if (time >= 0 || time <= 1.0f)
                this.time = time;

            // The stored time always ends up inside 0..1, so Point(1.4) stores and samples 1 and
            // Point(-0.2) stores and samples 0.
            this.time = Mathf.Clamp(this.time, 0, 1);
            return bezier.GetPointAt(this.time);
        }

    }


}
