// Stand-in for the TouchKit gesture asset: the long-press recognizer, only the members the game
// calls. One finger held down for MinDuration without moving more than MaxMovement is recognized
// (gestureRecognizedEvent, while still held); lifting it then completes the press
// (gestureCompleteEvent). After recognition the finger may move; the location follows it.
using System;
using UnityEngine;

public class TKLongPressRecognizer : TKGestureRecognizer
{
    private const float MaxMovement = 20f;
    private const float MinDuration = 0.5f;

    private bool recognized;
    private Vector2 location;

    /// <summary>Raised once the finger has been held still for long enough.</summary>
    public event Action<TKLongPressRecognizer> gestureRecognizedEvent;

    /// <summary>Raised when the finger of a recognized long press is lifted.</summary>
    public event Action<TKLongPressRecognizer> gestureCompleteEvent;

    /// <summary>Where the finger of the current or last long press is (or was lifted).</summary>
    public Vector2 touchLocation() { return location; }

    internal override void Reset()
    {
        base.Reset();
        recognized = false;
    }

    protected override void Down(Touch touch)
    {
        recognized = false;
        location = touch.position;
    }

    protected override void Held(Touch touch, float now)
    {
        if (recognized) { location = touch.position; return; }
        if ((touch.position - downAt).magnitude > MaxMovement) { tracking = false; return; }
        if (now - downTime >= MinDuration)
        {
            recognized = true;
            location = touch.position;
            gestureRecognizedEvent?.Invoke(this);
        }
    }

    protected override void Lifted(Touch touch, float now)
    {
        bool complete = tracking && recognized;
        Reset();
        if (complete)
        {
            location = touch.position;
            gestureCompleteEvent?.Invoke(this);
        }
    }
}
