// Stand-in for the TouchKit gesture asset: the pinch recognizer, only the members the game calls.
// Two fingers down whose spread changes by at least MinSpreadChange are recognized once per pinch.
// The engine stand-in's input has a single pointer, so there it never fires.
using System;
using UnityEngine;

public class TKPinchRecognizer : TKGestureRecognizer
{
    private const float MinSpreadChange = 20f;

    private bool recognized;
    private float startSpread;
    private Vector2 location;

    /// <summary>Raised when the two fingers' spread has changed enough.</summary>
    public event Action<TKPinchRecognizer> gestureRecognizedEvent;

    /// <summary>The midpoint between the two fingers of the current or last pinch.</summary>
    public Vector2 touchLocation() { return location; }

    internal override void Reset()
    {
        base.Reset();
        recognized = false;
    }

    internal override void Process(Touch[] touches, float now)
    {
        if (touches.Length < 2 || touches[0].phase == TouchPhase.Ended || touches[1].phase == TouchPhase.Ended
            || touches[0].phase == TouchPhase.Canceled || touches[1].phase == TouchPhase.Canceled)
        {
            Reset();
            return;
        }
        Vector2 a = touches[0].position, b = touches[1].position;
        float spread = (a - b).magnitude;
        location = (a + b) * 0.5f;
        if (!tracking)
        {
            tracking = true;
            startSpread = spread;
            return;
        }
        if (!recognized && Mathf.Abs(spread - startSpread) >= MinSpreadChange)
        {
            recognized = true;
            gestureRecognizedEvent?.Invoke(this);
        }
    }
}
