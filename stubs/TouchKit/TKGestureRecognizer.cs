// Stand-in for the TouchKit gesture asset: the common base of its recognizers, which the game only
// names through TouchKit.addGestureRecognizer. Distances are in screen pixels (1920x1080, y up),
// times in unscaled seconds.
using UnityEngine;

public abstract class TKGestureRecognizer
{
    protected bool tracking;
    protected Vector2 downAt;
    protected float downTime;

    /// <summary>Forgets any gesture in progress.</summary>
    internal virtual void Reset() { tracking = false; }

    /// <summary>
    /// Takes one frame's touches; now is Time.unscaledTime. A single finger's gesture: going down starts it,
    /// holding goes to Held while it is tracked, lifting goes to Lifted; a second finger or a cancel ends it.
    /// </summary>
    internal virtual void Process(Touch[] touches, float now)
    {
        if (touches.Length != 1)
        {
            // A second finger turns the gesture into something else.
            if (touches.Length > 1) { Reset(); }
            return;
        }
        Touch touch = touches[0];
        switch (touch.phase)
        {
            case TouchPhase.Began:
                tracking = true;
                downAt = touch.position;
                downTime = now;
                Down(touch);
                break;
            case TouchPhase.Moved:
            case TouchPhase.Stationary:
                if (tracking) { Held(touch, now); }
                break;
            case TouchPhase.Ended:
                Lifted(touch, now);
                break;
            default:
                Reset();
                break;
        }
    }

    protected virtual void Down(Touch touch) { }

    protected virtual void Held(Touch touch, float now) { }

    protected virtual void Lifted(Touch touch, float now) { }
}
