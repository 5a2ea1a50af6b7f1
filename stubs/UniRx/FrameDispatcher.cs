// Stand-in for the UniRx asset: the hidden object that drives the frame-counted streams (IntervalFrame,
// ObserveEveryValueChanged, Throttle's timer). It is a MonoBehaviour on its own GameObject, kept across scene
// loads; the engine sends it Update once a frame and it runs the registered work in registration order.
// It is made on first use and made again when it has been destroyed (a fresh start of the engine destroys
// it, and the work registered with it ends with it).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    internal sealed class FrameDispatcher : MonoBehaviour
    {
        private sealed class Work
        {
            internal Action tick;
            internal bool alive = true;
        }

        private static FrameDispatcher instance;

        [NonSerialized]
        private List<Work> work = new List<Work>();

        private static FrameDispatcher Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject host = new GameObject("UniRx FrameDispatcher") { hidden = true };
                    instance = host.AddComponent<FrameDispatcher>();
                }
                return instance;
            }
        }

        /// <summary>Runs tick once a frame, from the next Update of the dispatcher on, until the result is disposed.</summary>
        internal static IDisposable EveryFrame(Action tick)
        {
            FrameDispatcher dispatcher = Instance;
            Work entry = new Work { tick = tick };
            dispatcher.work.Add(entry);
            return new ActionDisposable(() =>
            {
                entry.alive = false;
                dispatcher.work.Remove(entry);
            });
        }

        private void Awake()
        {
            // Here rather than at creation: made while a scene is being built, the object is woken with that
            // scene's roots, and only then leaves it.
            DontDestroyOnLoad(gameObject);
        }

        private void Update()
        {
            foreach (Work entry in work.ToArray())
            {
                if (!entry.alive) { continue; }
                try
                {
                    entry.tick();
                }
                catch (Exception e)
                {
                    // One failing stream is logged, as the engine logs a failing Update, and the others still run.
                    Debug.LogException(e);
                }
            }
        }

        private void OnDestroy()
        {
            foreach (Work entry in work) { entry.alive = false; }
            work.Clear();
            if (ReferenceEquals(instance, this)) { instance = null; }
        }
    }
}
