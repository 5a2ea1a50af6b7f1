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

    private bool tracking, recognized;
    private Vector2 downAt, location;
    private float downTime;

    /// <summary>Raised once the finger has been held still for long enough.</summary>
    public event Action<TKLongPressRecognizer> gestureRecognizedEvent;

    /// <summary>Raised when the finger of a recognized long press is lifted.</summary>
    public event Action<TKLongPressRecognizer> gestureCompleteEvent;

    /// <summary>Where the finger of the current or last long press is (or was lifted).</summary>
    public Vector2 touchLocation() { return location; }

    internal override void Reset() { tracking = recognized = false; }

    internal override void Process(Touch[] touches, float now)
    {
        if (touches.Length != 1)
        {
            if (touches.Length > 1) { Reset(); }
            return;
        }
        Touch touch = touches[0];
        switch (touch.phase)
        {
            case TouchPhase.Began:
                tracking = true;
                recognized = false;
                downAt = location = touch.position;
                downTime = now;
                break;
            case TouchPhase.Moved:
            case TouchPhase.Stationary:
                if (!tracking) { break; }
                if (recognized) { location = touch.position; break; }
                if ((touch.position - downAt).magnitude > MaxMovement) { tracking = false; break; }
                if (now - downTime >= MinDuration)
                {
                    recognized = true;
                    location = touch.position;
                    gestureRecognizedEvent?.Invoke(this);
                }
                break;
            case TouchPhase.Ended:
                bool complete = tracking && recognized;
                Reset();
                if (complete)
                {
                    location = touch.position;
                    gestureCompleteEvent?.Invoke(this);
                }
                break;
            default:
                Reset();
                break;
        }
    }
}
