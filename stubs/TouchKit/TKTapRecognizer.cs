// Stand-in for the TouchKit gesture asset: the tap recognizer, only the members the game calls.
// One finger goes down and is lifted within MaxDuration, never having moved more than MaxMovement.
using System;
using UnityEngine;

public class TKTapRecognizer : TKGestureRecognizer
{
    private const float MaxMovement = 20f;
    private const float MaxDuration = 0.5f;

    private bool tracking;
    private Vector2 downAt, location;
    private float downTime;

    /// <summary>Raised when the finger of a tap is lifted.</summary>
    public event Action<TKTapRecognizer> gestureRecognizedEvent;

    /// <summary>Where the last recognized tap was lifted.</summary>
    public Vector2 touchLocation() { return location; }

    internal override void Reset() { tracking = false; }

    internal override void Process(Touch[] touches, float now)
    {
        if (touches.Length != 1)
        {
            if (touches.Length > 1) { tracking = false; }
            return;
        }
        Touch touch = touches[0];
        switch (touch.phase)
        {
            case TouchPhase.Began:
                tracking = true;
                downAt = touch.position;
                downTime = now;
                break;
            case TouchPhase.Moved:
            case TouchPhase.Stationary:
                if (tracking && ((touch.position - downAt).magnitude > MaxMovement || now - downTime > MaxDuration)) { tracking = false; }
                break;
            case TouchPhase.Ended:
                if (!tracking) { break; }
                tracking = false;
                if ((touch.position - downAt).magnitude > MaxMovement || now - downTime > MaxDuration) { break; }
                location = touch.position;
                gestureRecognizedEvent?.Invoke(this);
                break;
            default:
                tracking = false;
                break;
        }
    }
}
