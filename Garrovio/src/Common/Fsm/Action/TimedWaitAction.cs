// Shared part of the studio framework's timed waits (TimedWaitActionDelegate,
// TimedWaitActionAnonymous), written from their callers. A wait is armed by its Init() (callers call
// it from an action added before it in the same state, on enter), counts milliseconds on each
// Fsm.Update() and fires once when the duration is reached. Leaving the state disarms it.
//
// Time is the real frame time (Time.unscaledDeltaTime): the callers' durations are milliseconds of
// real time ("wait 2s"), and the tutorials keep a wait running while they pause the game with
// Time.timeScale = 0 (DribblingTutorial's 6 s message, the BezierFollow demo loop of DunkingTutorial).
// The frame delta the constructors take (1000 / the caller's UPDATE_RATE) is the frame time those
// durations were tuned for; measuring the real time keeps them at any frame rate.
using UnityEngine;

namespace Common.Fsm.Action
{
    public abstract class TimedWaitAction : FsmAction
    {
        private float duration;
        private float elapsed;
        private bool isWaiting;

        protected TimedWaitAction(FsmState owner, int frameDelta) : base(owner)
        {
        }

        /// <summary>
        /// How much of the duration has passed, from 0 to 1.
        /// </summary>
        public float GetRatio()
        {
            if (duration <= 0)
            {
                return 1f;
            }

            return System.Math.Min(elapsed / duration, 1f);
        }

        public override void OnEnter()
        {
        }

        public override void OnUpdate()
        {
            if (!isWaiting)
            {
                return;
            }

            elapsed += Time.unscaledDeltaTime * 1000f;
            if (elapsed >= duration)
            {
                isWaiting = false;
                OnTimeout();
            }
        }

        public override void OnExit()
        {
            isWaiting = false;
        }

        protected void StartWait(int durationMs)
        {
            duration = durationMs;
            elapsed = 0;
            isWaiting = true;
        }

        protected abstract void OnTimeout();
    }
}
