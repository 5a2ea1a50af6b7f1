/*
 * Moves a GameObject along a Bezier path over a fixed duration, using a small state machine that
 * both classes build in PrepareFsm and tick from Update. Callers steer it with StartFsm, End and
 * Clear, which only send events and do nothing until Start has built the machine. Progress is kept
 * as a timer in unscaled seconds and as a normalized time equal to timer / duration clamped to
 * 0..1, and that time picks the point on the curve. BezierFollow also empties and restores a
 * SplineTrailRenderer around each run, while BezierFollowNonTrail runs the same states with no
 * trail and holds at the end.
 */
using UnityEngine;

using Common.Utils;
using Common.Fsm;
using Common.Fsm.Action;


namespace Garrovio
{

    public class BezierFollow : MonoBehaviour
    {

        public const int UPDATE_RATE = 25;
        /// <summary>
        /// Passed as the second constructor argument of each TimedWaitActionAnonymous; IMMEDIATE
        /// and ONE_SEC_WAIT go to that action's Init.
        /// </summary>
        public const int FRAME_DELTA_TIME = 40;
        public const int ONE_SEC_WAIT = 1000;
        public const int IMMEDIATE = 100;

        /// <summary>
        /// These strings are state names and event names. START, CLEAR and END each name both a
        /// state and an event, and the state named CLEAR is endState (the trail shrink), not the
        /// Wait state that CLEAR events lead to.
        /// </summary>
        private const string IDLE = "Idle";
        private const string START = "Start";
        private const string FINISH = "Finish";
        private const string CLEAR = "Clear";
        private const string END = "End";

        [SerializeField]
        private Bezier bezier;

        [SerializeField]
        private SplineTrailRenderer trail;

        /// <summary>
        /// Normalized progress along the curve. A value set in the editor seeds timer in OnEnable,
        /// but entering Idle or Start resets it to 0.
        /// </summary>
        [SerializeField, Range(0.0f, 1.0f)]
        private float time;

        /// <summary>
        /// Trail length that the third delegate of Idle and Start applies, after their first
        /// delegate has cleared the trail and set its length to 2 with emission off.
        /// </summary>
        [SerializeField, Range(2.0f, 10.0f)]
        private float maxLength = 2f;

        /// <summary>
        /// Seconds a full run takes in unscaled time. It must be above zero because time = timer /
        /// duration, and it also sets how fast the trail shrinks after a run.
        /// </summary>
        [SerializeField]
        private float duration = 5.0f;

        /// <summary>
        /// Elapsed unscaled seconds in the current run.
        /// </summary>
        private float timer;

        private Fsm fsm;


        public float NormalizedTime { get { return time; } }
        public float Duration { get { return duration; } }


        //
        // Unity callbacks
        //
        void Awake()
        {
            Assertion.AssertNotNull(bezier);
            Assertion.AssertNotNull(trail);
        }

        // Use this for initialization
        void Start()
        {
            Assertion.AssertNotNull(bezier.BezierCurve);
            Assertion.Assert(bezier.Count > 0);

            // The machine exists only after this call. Before it, StartFsm, End, Clear and Update
            // do nothing.
            PrepareFsm();
        }

        void OnEnable()
        {
            // Turns the normalized time back into elapsed seconds; for example, time 0.5 with
            // duration 5 gives timer 2.5.
            timer = duration * time;
        }

        void OnDisable()
        {
            // Only Start, Follow and the state named Clear have a CLEAR transition, and all three
            // lead to Wait.
            Clear();
        }

        // Update is called once per frame
        void Update()
        {
            if (fsm != null)
                fsm.Update();
        }

        //
        // Actions
        //
        public void StartFsm()
        {
            // Only Idle and End have a START transition, so a new run begins from those two
            // states.
            if (fsm != null)
                fsm.SendEvent(START);
        }

        public void End()
        {
            // END is registered as a global transition, so it leads to the End state from any
            // state.
            if (fsm != null)
                fsm.SendEvent(END);
        }

        public void Clear()
        {
            if (fsm != null)
                fsm.SendEvent(CLEAR);
        }

        //
        // Private Methods
        //
        private void PrepareFsm()
        {
            // The graph is Idle -START-> Start -FINISH-> Follow -FINISH-> Clear -FINISH-> Wait
            // -FINISH-> Start, so runs keep looping until END sends the machine to End, whose
            // START transition begins a new run. A CLEAR event from Start, Follow or Clear jumps
            // straight to Wait.
            fsm = new Fsm("BezierFollowFsm");

            var idleState = fsm.AddState(IDLE);
            var startState = fsm.AddState(START);
            var followState = fsm.AddState("Follow");
            var endState = fsm.AddState(CLEAR);
            var completeState = fsm.AddState("Wait");
            var endClearState = fsm.AddState(END);

            // The first delegate puts the object at the curve start, zeroes progress, and empties
            // the trail with emission off and length 2. The third delegate turns emission back on
            // at maxLength.
            idleState.AddAction(new FsmDelegateAction(idleState
                , (FsmState state) =>
                {
                    this.transform.position = bezier.Point(0);
                    time = 0;
                    timer = 0;
                    trail.Clear();
                    trail.emit = false;
                    trail.maxLength = 2f;
                }
                , (FsmState state) =>
                {
                }
                , (FsmState state) =>
                {
                    trail.maxLength = maxLength;
                    trail.emit = true;
                }
            ));

            // Start repeats Idle's reset, and its second delegate sends FINISH at once, so Start
            // only passes through into Follow.
            startState.AddAction(new FsmDelegateAction(startState
                , (FsmState state) =>
                {
                    this.transform.position = bezier.Point(0);
                    time = 0;
                    timer = 0;
                    trail.Clear();
                    trail.emit = false;
                    trail.maxLength = 2f;
                }
                , (FsmState state) =>
                {
                    state.SendEvent(FINISH);
                }
                , (FsmState state) =>
                {
                    trail.maxLength = maxLength;
                    trail.emit = true;
                }
            ));

            followState.AddAction(new FsmDelegateAction(followState
                  , (FsmState state) =>
                  {
                      // Adds one frame's unscaled delta. For example, with duration 5 and 0.02 s
                      // per frame, time grows by 0.004 on each step.
                      timer += GetDelta();
                      time = timer / duration;
                      time = Mathf.Clamp01(time);
                      this.transform.position = bezier.Point(time);
                  }
                  , (FsmState state) =>
                  {
                      // This tests the clamped time from the previous step, so the object rests on
                      // the final point for one step before FINISH moves the machine to the Clear
                      // state.
                      if (time >= 1)
                      {
                          state.SendEvent(FINISH);
                          return;
                      }

                      timer += GetDelta();
                      time = timer / duration;
                      time = Mathf.Clamp01(time);
                      this.transform.position = bezier.Point(time);
                  }
                  , null // do nothing
              ));

            // endState (named Clear) shrinks the trail after the object has reached the end of the
            // curve.
            endState.AddAction(new FsmDelegateAction(endState
                    , (FsmState state) =>
                    {
                        // The first step subtracts a whole unscaled delta from the length, without
                        // the duration factor that later steps use.
                        trail.maxLength = Mathf.Max(trail.maxLength - (GetDelta() / 1.0f), 0.0f);
                    }
                    , (FsmState state) =>
                    {
                        if (trail.maxLength <= 0) {
                            state.SendEvent(FINISH);
                            return;
                        }
                        // Shrinks the length by delta / (0.25 * duration) per step, regardless of
                        // maxLength. With duration 5 that is 0.8 per second, so a length of 2
                        // empties in about 2.5 s, after which FINISH moves the machine on to Wait.
                        trail.maxLength = Mathf.Max(trail.maxLength - (GetDelta() / (this.duration * 0.25f)), 0.0f);
                    }
                    , (FsmState state) =>
                    {
                        // When the state is left, the object jumps back to the curve start.
                        this.transform.position = bezier.Point(0);
                    }
                ));
            // The wait action is created once and reused. The delegate action is added ahead of it
            // and re-initializes it with IMMEDIATE and FINISH, and FINISH from Wait begins the
            // next run in Start.
            var waitAction = new TimedWaitActionAnonymous(completeState, FRAME_DELTA_TIME);
            completeState.AddAction(new FsmDelegateAction(completeState
                  , (FsmState state) =>
                  {
                      // Sets the trail length to 0 at once, which also covers the CLEAR paths that
                      // skip the gradual shrink.
                      trail.maxLength = 0;
                      waitAction.Init(IMMEDIATE, FINISH);
                  }));
            completeState.AddAction(waitAction);
            // The End state shrinks the trail the same way as the Clear state but never sends
            // FINISH, so the machine stays here until a START arrives.
            endClearState.AddAction(new FsmDelegateAction(endClearState
                , (FsmState state) =>
                    {
                        trail.maxLength = Mathf.Max(trail.maxLength - (GetDelta() / 1.0f), 0.0f);
                    }
                , (FsmState state) =>
                    {
                        // Once the length reaches 0, this state only waits.
                        if (trail.maxLength <= 0)
                            return;

                        trail.maxLength = Mathf.Max(trail.maxLength - (GetDelta() / (this.duration * 0.25f)), 0.0f);
                    }
                , (FsmState state) =>
                    {
                        this.transform.position = bezier.Point(0);
                    }
            ));

            idleState.AddTransition(START, startState);
            endClearState.AddTransition(START, startState);

            startState.AddTransition(FINISH, followState);
            startState.AddTransition(CLEAR, completeState);
            followState.AddTransition(FINISH, endState);
            followState.AddTransition(CLEAR, completeState);
            endState.AddTransition(FINISH, completeState);
            endState.AddTransition(CLEAR, completeState);
            completeState.AddTransition(FINISH, startState);

            fsm.AddGlobalTransition(END, endClearState);

            // The machine begins in Idle, whose reset places the object at the curve start.
            fsm.Start(IDLE);
        }

        /// <summary>
        /// Uses unscaled time, so following and trail shrinking go on even when Time.timeScale is 0
        /// or lowered.
        /// </summary>
        public float GetDelta() { return Time.unscaledDeltaTime; }

    }

    /// <summary>
    /// Has the same states, events and transitions as BezierFollow but no trail. Its Clear state
    /// instead holds for a wait set up with ONE_SEC_WAIT before moving to Wait, and its End state
    /// only returns the object to the curve start when left.
    /// </summary>
    public class BezierFollowNonTrail : MonoBehaviour
    {
        public const int UPDATE_RATE = 25;
        public const int FRAME_DELTA_TIME = 40;
        public const int ONE_SEC_WAIT = 1000;
        public const int IMMEDIATE = 100;

        private const string IDLE = "Idle";
        private const string START = "Start";
        private const string FINISH = "Finish";
        private const string CLEAR = "Clear";
        private const string END = "End";

        [SerializeField]
        private Bezier bezier;

        [SerializeField, Range(0.0f, 1.0f)]
        private float time;

        [Range(2.0f, 10.0f), SerializeField]
        private float maxLength = 2f;

        [SerializeField]
        private float duration = 5.0f;

        private float timer;

        private Fsm fsm;

        public float NormalizedTime { get { return time; } }

        public float Duration { get { return duration; } }

        //
        // Unity callbacks
        //
        // Use this for initialization
        void Start()
        {
            // This class has no Awake checks, so both bezier checks happen here.
            Assertion.AssertNotNull(bezier);
            Assertion.Assert(bezier.Count > 0);

            PrepareFsm();
        }

        void OnEnable()
        {
            timer = duration * time;
        }

        void OnDisable()
        {
            Clear();
        }

        // Update is called once per frame
        void Update()
        {
            if (fsm != null)
                fsm.Update();
        }

        //
        // Actions
        //
        public void StartFsm()
        {
            if (fsm != null)
                fsm.SendEvent(START);
        }

        public void End()
        {
            if (fsm != null)
                fsm.SendEvent(END);
        }

        public void Clear()
        {
            if (fsm != null)
                fsm.SendEvent(CLEAR);
        }

        //
        // Private Methods
        //
        private void PrepareFsm()
        {
            // Builds the same graph as BezierFollow.PrepareFsm, using the same machine name.
            fsm = new Fsm("BezierFollowFsm");

            var idleState = fsm.AddState(IDLE);
            var startState = fsm.AddState(START);
            var followState = fsm.AddState("Follow");
            var endState = fsm.AddState(CLEAR);
            var completeState = fsm.AddState("Wait");
            var endClearState = fsm.AddState(END);

            idleState.AddAction(new FsmDelegateAction(idleState
                , (FsmState state) =>
                {
                    this.transform.position = bezier.Point(0);
                    time = 0;
                    timer = 0;
                }
                , (FsmState state) =>
                {
                }
                , (FsmState state) =>
                {
                }
            ));

            startState.AddAction(new FsmDelegateAction(startState
                , (FsmState state) =>
                {
                    this.transform.position = bezier.Point(0);
                    time = 0;
                    timer = 0;
                }
                , (FsmState state) =>
                {
                    state.SendEvent(FINISH);
                }
                , (FsmState state) =>
                {
                }
            ));

            followState.AddAction(new FsmDelegateAction(followState
                  , (FsmState state) =>
                  {
                      // The same step as BezierFollow: with duration 5, a 0.02 s frame adds 0.004
                      // to time.
                      timer += Time.unscaledDeltaTime;
                      time = timer / duration;
                      time = Mathf.Clamp01(time);
                      this.transform.position = bezier.Point(time);
                  }
                  , (FsmState state) =>
                  {
                      if (time >= 1)
                      {
                          state.SendEvent(FINISH);
                          return;
                      }

                      timer += Time.unscaledDeltaTime;
                      time = timer / duration;
                      time = Mathf.Clamp01(time);
                      this.transform.position = bezier.Point(time);
                  }
                  , null // do nothing
              ));

            // endState gets its own reused wait action, which the delegate added ahead of it
            // re-initializes with ONE_SEC_WAIT and FINISH.
            var endWaitAction = new TimedWaitActionAnonymous(endState, FRAME_DELTA_TIME);
            endState.AddAction(new FsmDelegateAction(endState
                , (FsmState state) =>
                {
                    endWaitAction.Init(ONE_SEC_WAIT, FINISH);
                }
                , (FsmState state) =>
                {
                }
                , (FsmState state) =>
                {
                    this.transform.position = bezier.Point(0);
                }
            ));
            endState.AddAction(endWaitAction);

            var waitAction = new TimedWaitActionAnonymous(completeState, FRAME_DELTA_TIME);
            completeState.AddAction(new FsmDelegateAction(completeState
                  , (FsmState state) =>
                  {
                      waitAction.Init(IMMEDIATE, FINISH);
                  }));
            completeState.AddAction(waitAction);

            // The End state does nothing until it is left, then resets the position; it waits for
            // START.
            endClearState.AddAction(new FsmDelegateAction(endClearState
                , (FsmState state) =>
                {
                }
                , (FsmState state) =>
                {
                }
                , (FsmState state) =>
                {
                    this.transform.position = bezier.Point(0);
                }
            ));


            idleState.AddTransition(START, startState);
            endClearState.AddTransition(START, startState);
            startState.AddTransition(FINISH, followState);
            startState.AddTransition(CLEAR, completeState);
            followState.AddTransition(FINISH, endState);
            followState.AddTransition(CLEAR, completeState);
            endState.AddTransition(FINISH, completeState);
            endState.AddTransition(CLEAR, completeState);
            completeState.AddTransition(FINISH, startState);

            fsm.AddGlobalTransition(END, endClearState);

            fsm.Start(IDLE);
        }

    }

}
