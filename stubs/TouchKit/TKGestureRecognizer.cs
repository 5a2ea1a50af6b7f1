// Stand-in for the TouchKit gesture asset: the common base of its recognizers, which the game only
// names through TouchKit.addGestureRecognizer. Distances are in screen pixels (1920x1080, y up),
// times in unscaled seconds.
using UnityEngine;

public abstract class TKGestureRecognizer
{
    /// <summary>Forgets any gesture in progress.</summary>
    internal abstract void Reset();

    /// <summary>Takes one frame's touches; now is Time.unscaledTime.</summary>
    internal abstract void Process(Touch[] touches, float now);
}
