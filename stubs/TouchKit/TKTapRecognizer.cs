// Stand-in for the TouchKit gesture asset: the tap recognizer, only the members the game calls.
// One finger goes down and is lifted within MaxDuration, never having moved more than MaxMovement.
using System;
using UnityEngine;

public class TKTapRecognizer : TKGestureRecognizer
{
    private const float MaxMovement = 20f;
    private const float MaxDuration = 0.5f;

    private Vector2 location;

    /// <summary>Raised when the finger of a tap is lifted.</summary>
    public event Action<TKTapRecognizer> gestureRecognizedEvent;

    /// <summary>Where the last recognized tap was lifted.</summary>
    public Vector2 touchLocation() { return location; }

    private bool Moved(Touch touch, float now)
    {
        return (touch.position - downAt).magnitude > MaxMovement || now - downTime > MaxDuration;
    }

    protected override void Held(Touch touch, float now)
    {
        if (Moved(touch, now)) { tracking = false; }
    }

    protected override void Lifted(Touch touch, float now)
    {
        if (!tracking) { return; }
        tracking = false;
        if (Moved(touch, now)) { return; }
        location = touch.position;
        gestureRecognizedEvent?.Invoke(this);
    }
}
