// Stand-in for the TouchKit gesture asset: the swipe recognizer, only the members the game calls.
// One finger goes down, moves at least MinDistance and is lifted within MaxDuration; the direction is
// that of the larger of the horizontal and vertical movement (screen y grows upward).
using System;
using UnityEngine;

public class TKSwipeRecognizer : TKGestureRecognizer
{
    private const float MinDistance = 50f;
    private const float MaxDuration = 0.5f;

    /// <summary>Raised when a swipe ends; startPoint, endPoint and completedSwipeDirection describe it.</summary>
    public event Action<TKSwipeRecognizer> gestureRecognizedEvent;

    /// <summary>Where the last recognized swipe began.</summary>
    public Vector2 startPoint { get; private set; }

    /// <summary>Where the last recognized swipe was lifted.</summary>
    public Vector2 endPoint { get; private set; }

    public TKSwipeDirection completedSwipeDirection { get; private set; }

    protected override void Held(Touch touch, float now)
    {
        if (now - downTime > MaxDuration) { tracking = false; }
    }

    protected override void Lifted(Touch touch, float now)
    {
        if (!tracking) { return; }
        tracking = false;
        Vector2 move = touch.position - downAt;
        if (move.magnitude < MinDistance || now - downTime > MaxDuration) { return; }
        startPoint = downAt;
        endPoint = touch.position;
        completedSwipeDirection = Mathf.Abs(move.x) > Mathf.Abs(move.y)
            ? (move.x > 0f ? TKSwipeDirection.Right : TKSwipeDirection.Left)
            : (move.y > 0f ? TKSwipeDirection.Up : TKSwipeDirection.Down);
        gestureRecognizedEvent?.Invoke(this);
    }
}
