/*
 * Guides the player through a one-on-one sequence: first an arrow with the game paused, then a
 * timed message about dunking, then completion. Signals drive a state machine Idle to Shoot to
 * Dunk to End: SHOW_ONEVONE_TUTORIAL sends START, SHOW_ONEVONE_DUNKING_TUTORIAL sends SHOOT, and a
 * timed wait sends DUNK. The separate SHOOT signal hides the arrow and message and unpauses the
 * game without sending an event. End saves completion and dispatches ON_TUTORIAL_DONE.
 */
using UnityEngine;
using Garrovio;
using Garrovio.UI;
using Garrovio.Audio;
using UnityEngine.UI;
using Common.Utils;
using Common.Fsm;
using Common.Fsm.Action;
using Common.Signal;

namespace Garrovio.Tutorial
{
    public class OneVOneTutorial : TutorialBase
    {
        public const string DUNK_MESSAGE = "GET CLOSER TO THE <color=yellow>RING</color> TO <color=green>DUNK</color>";
        public const string TUTORIAL_KEY = "OneVOneTutorial";
        public const string TARGET_LEVEL = "level005";
        public const int UPDATE_RATE = 25;
        /// <summary>
        /// 1 / 25 * 1000 + 0.5 = 40.5, cast down to 40 and passed to the timed wait below.
        /// </summary>
        public const int FRAME_DELTA_TIME = (int) ((1.0f / UPDATE_RATE * 1000) + 0.5f);
        public const int ONE_SEC_WAIT = 1000;
        public const int IMMEDIATE = 100;

        private const string IDLE = "Idle";
        /// <summary>
        /// Event names are upper case while the states are named "Shoot", "Dunk" and "End", so an
        /// event name and a state name are not interchangeable.
        /// </summary>
        private const string START = "START";
        private const string SHOOT = "SHOOT";
        private const string DUNK = "DUNK";
        private const string END = "END";

        [SerializeField]
        private Transform arrowParent = null;

        [SerializeField]
        private RectTransform arrow = null;

        [SerializeField]
        private Text message = null;

        private Fsm fsm = null;

        void Awake()
        {
            Assertion.AssertNotNull(arrowParent);
            Assertion.AssertNotNull(arrow);
            Assertion.AssertNotNull(message);
        }

        // Use this for initialization
        void Start()
        {
            // HasActiveTutorial uses FindObjectOfType, so it checks whichever OneVOneTutorial the
            // scene returns, not necessarily this one.
            if (!HasActiveTutorial())
            {
                Destroy(gameObject);
                return;
            }

            PrepareFsm();
        }

        void OnEnable()
        {
            TutorialSignal.SHOW_ONEVONE_TUTORIAL.AddListener(OnShowTutorial);
            TutorialSignal.SHOW_ONEVONE_DUNKING_TUTORIAL.AddListener(OnShowOnevOneDunkingTutorial);
            TutorialSignal.SHOOT.AddListener(OnShoot);
        }

        void OnDisable()
        {
            TutorialSignal.SHOW_ONEVONE_TUTORIAL.RemoveListener(OnShowTutorial);
            TutorialSignal.SHOW_ONEVONE_DUNKING_TUTORIAL.RemoveListener(OnShowOnevOneDunkingTutorial);
            TutorialSignal.SHOOT.RemoveListener(OnShoot);
        }

        void Update()
        {
            if (fsm != null)
            {
                fsm.Update();
            }
        }

        /// <summary>
        /// Compares the current level's name with TARGET_LEVEL; as a new static it hides
        /// TutorialBase.IsTargetLevel, so which one runs depends on the type named at the call.
        /// </summary>
        public static bool IsTargetLevel()
        {
            var levelManager = Factory.Get<LevelManager>();
            var data = levelManager.Level;
            return data.Name.Equals(TARGET_LEVEL);
        }

        public static bool HasActiveTutorial()
        {
            var tutorial = FindObjectOfType<OneVOneTutorial>();
            return tutorial != null && tutorial.IsFirstRun(TUTORIAL_KEY);
        }

        void OnShowTutorial(ISignalParameters parameters)
        {
            if (fsm != null)
            {
                fsm.SendEvent(START);
            }
        }

        void OnShowOnevOneDunkingTutorial(ISignalParameters parameters)
        {
            if (fsm != null)
            {
                fsm.SendEvent(SHOOT);
            }
        }

        /// <summary>
        /// Runs on every SHOOT signal whatever the current state, as long as the machine exists; it
        /// sends no event, so the state stays as it was.
        /// </summary>
        void OnShoot(ISignalParameters parameters)
        {
            if (fsm != null)
            {
                message.gameObject.SetActive(false);
                arrow.gameObject.SetActive(false);

                GameSignals.OnTogglePause.ClearParameters();
                GameSignals.OnTogglePause.AddParameter("IsPaused", false);
                GameSignals.OnTogglePause.Dispatch();
            }
        }

        void PrepareFsm()
        {
            fsm = new Fsm("OnevOneTutorial");

            var idleState = fsm.AddState(IDLE);
            var shootState = fsm.AddState("Shoot");
            var dunkState = fsm.AddState("Dunk");
            var endState = fsm.AddState("End");

            // Idle
            idleState.AddAction(new FsmDelegateAction(idleState, (FsmState _) =>
            {
                message.gameObject.SetActive(false);
                arrow.gameObject.SetActive(false);
            }, (FsmState _) => { }, (FsmState _) => { }));

            // Shoot
            shootState.AddAction(new FsmDelegateAction(shootState, (FsmState _) =>
            {
                message.gameObject.SetActive(false);
                arrow.gameObject.SetActive(true);
                arrow.transform.SetParent(arrowParent);
                arrow.anchoredPosition = Vector3.zero;
                // The pause set on entering Shoot is lifted by OnShoot, which dispatches IsPaused
                // as false.
                GameSignals.OnTogglePause.ClearParameters();
                GameSignals.OnTogglePause.AddParameter("IsPaused", true);
                GameSignals.OnTogglePause.Dispatch();
            }, (FsmState _) => { }, (FsmState _) => { }));

            // Dunk
            {
                // The wait is created once and shared with the Dunk setup action, which calls Init
                // with 5 * ONE_SEC_WAIT = 5000; when the wait finishes it sends DUNK, moving on to
                // End.
                var waitAction = new TimedWaitActionDelegate(dunkState, FRAME_DELTA_TIME, (FsmState owner) => owner.SendEvent(DUNK));
                dunkState.AddAction(new FsmDelegateAction(dunkState, (FsmState _) =>
                {
                    waitAction.Init(5 * ONE_SEC_WAIT);
                    arrow.gameObject.SetActive(false);
                    message.gameObject.SetActive(true);
                    message.text = DUNK_MESSAGE;
                }, (FsmState _) => { }, (FsmState _) => { }));
                dunkState.AddAction(waitAction);
            }

            // End
            endState.AddAction(new FsmDelegateAction(endState, (FsmState _) =>
            {
                arrow.gameObject.SetActive(false);
                message.gameObject.SetActive(false);
                UpdateTutorial(TUTORIAL_KEY);
                // ON_TUTORIAL_DONE goes out after the key is saved, so listeners already see the
                // tutorial as complete.
                TutorialSignal.ON_TUTORIAL_DONE.Dispatch();
            }, (FsmState _) => { }, (FsmState _) => { }));

            idleState.AddTransition(START, shootState);
            shootState.AddTransition(SHOOT, dunkState);
            dunkState.AddTransition(DUNK, endState);

            fsm.Start(IDLE);
        }
    }
}
