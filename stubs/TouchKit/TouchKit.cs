// Stand-in for the TouchKit gesture asset: the TouchKit entry point, only the members the game calls.
// It holds the added recognizers and feeds them the engine's pointer input once a frame, from the
// Update of a MonoBehaviour on a GameObject of its own that outlives scene loads.
using System.Collections.Generic;
using UnityEngine;

public static class TouchKit
{
    private static readonly List<TKGestureRecognizer> recognizers = new List<TKGestureRecognizer>();
    private static Updater updater;
    private static Vector2 lastMouse;

    /// <summary>
    /// Starts feeding r the pointer input from the next frame on. Adding a recognizer that is
    /// already there does nothing. The first call (and the first after the updater object was
    /// destroyed) creates that object.
    /// </summary>
    public static void addGestureRecognizer(TKGestureRecognizer r)
    {
        if (r == null) { return; }
        if (updater == null)
        {
            GameObject go = new GameObject("TouchKit") { hidden = true };
            Object.DontDestroyOnLoad(go);
            updater = go.AddComponent<Updater>();
        }
        if (!recognizers.Contains(r))
        {
            r.Reset();
            recognizers.Add(r);
        }
    }

    /// <summary>Stops feeding every recognizer; their event subscribers are left as they are.</summary>
    public static void removeAllGestureRecognizers()
    {
        foreach (TKGestureRecognizer r in recognizers) { r.Reset(); }
        recognizers.Clear();
    }

    /// <summary>This frame's pointers: the touches, or else mouse button 0 as one touch.</summary>
    private static Touch[] ReadTouches()
    {
        if (Input.touchCount > 0)
        {
            Touch[] touches = new Touch[Input.touchCount];
            for (int i = 0; i < touches.Length; i++) { touches[i] = Input.GetTouch(i); }
            return touches;
        }
        Vector2 at = Input.mousePosition;
        TouchPhase phase;
        if (Input.GetMouseButtonDown(0)) { phase = TouchPhase.Began; }
        else if (Input.GetMouseButtonUp(0)) { phase = TouchPhase.Ended; }
        else if (Input.GetMouseButton(0)) { phase = (at - lastMouse).magnitude == 0f ? TouchPhase.Stationary : TouchPhase.Moved; }
        else { return new Touch[0]; }
        Touch mouse = new Touch { fingerId = 0, position = at, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : at - lastMouse, phase = phase, tapCount = 1 };
        lastMouse = at;
        return new[] { mouse };
    }

    private static void Step()
    {
        Touch[] touches = ReadTouches();
        float now = Time.unscaledTime;
        foreach (TKGestureRecognizer r in recognizers.ToArray())
        {
            // A handler may have removed the recognizers during this loop.
            if (recognizers.Contains(r)) { r.Process(touches, now); }
        }
    }

    private sealed class Updater : MonoBehaviour
    {
        private void Update() { Step(); }
    }
}
