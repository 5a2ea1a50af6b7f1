/*
 * Teaches an upward swipe: on SHOW_SWIPE_TUTORIAL the game pauses, an arrow appears and the
 * gesture handler is switched on; an upward swipe then unpauses, hides the arrow and saves
 * completion, and after a timed wait ON_TUTORIAL_DONE is dispatched. A state machine Idle to Swipe
 * to Shoot to End holds this order, and only Swipe has a transition on SWIPE. It is built only
 * when HasActiveTutorial finds an instance whose key is not yet complete.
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
    public class ShootingTutorial : TutorialBase
    {
        public const string TUTORIAL_KEY = "ShootingTutorial";
        public const string TARGET_LEVEL = "level002";
        public const int UPDATE_RATE = 25;
        /// <summary>
        /// 1 / 25 * 1000 + 0.5 = 40.5, truncated to 40 and passed to the timed wait.
        /// </summary>
        public const int FRAME_DELTA_TIME = (int) ((1.0f / UPDATE_RATE * 1000) + 0.5f);
        public const int ONE_SEC_WAIT = 1000;
        public const int IMMEDIATE = 100;

        private const string IDLE = "Idle";
        private const string START = "START";
        private const string SWIPE = "SWIPE";
        private const string END = "END";

        [SerializeField]
        private RectTransform arrow = null;

        private Fsm fsm = null;

        void Awake()
        {
            Assertion.AssertNotNull(arrow);
        }

        void Start()
        {
            if (!HasActiveTutorial())
            {
                Destroy(gameObject);
                return;
            }

            PrepareFsm();
        }

        void OnEnable()
        {
            GameSignals.OnSwipeRecognized.AddListener(OnSwipeRecognized);
            TutorialSignal.SHOW_SWIPE_TUTORIAL.AddListener(OnShowSwipeTutorial);
        }

        void OnDisable()
        {
            GameSignals.OnSwipeRecognized.RemoveListener(OnSwipeRecognized);
            TutorialSignal.SHOW_SWIPE_TUTORIAL.RemoveListener(OnShowSwipeTutorial);
        }

        void Update()
        {
            if (fsm != null)
            {
                fsm.Update();
            }
        }

        public static bool IsTargetLevel()
        {
            var levelManager = Factory.Get<LevelManager>();
            var data = levelManager.Level;
            return data.Name.Equals(TARGET_LEVEL);
        }

        public static bool HasActiveTutorial()
        {
            // Looks at the first ShootingTutorial the scene returns; with none present the result
            // is false.
            var tutorial = FindObjectOfType<ShootingTutorial>();
            return tutorial != null && tutorial.IsFirstRun(TUTORIAL_KEY);
        }

        void OnSwipeRecognized(ISignalParameters parameters)
        {
            // The parameter is cast directly, so the swipe signal must carry a TKSwipeDirection
            // under "SwipeDirection".
            var direction = (TKSwipeDirection)parameters.GetParameter("SwipeDirection");
            // Only Up swipes send SWIPE; every other direction is ignored.
            if (direction == TKSwipeDirection.Up && fsm != null)
            {
                fsm.SendEvent(SWIPE);
            }
        }

        void OnShowSwipeTutorial(ISignalParameters parameters)
        {
            if (fsm != null)
            {
                fsm.SendEvent(START);
            }
        }

        void PrepareFsm()
        {
            fsm = new Fsm("ShootingTutorialFsm");

            var idleState = fsm.AddState(IDLE);
            var swipeState = fsm.AddState("Swipe");
            var shootState = fsm.AddState("Shoot");
            var endState = fsm.AddState("End");

            // Idle
            idleState.AddAction(new FsmDelegateAction(idleState, (FsmState _) => { }, (FsmState _) => { }, (FsmState _) => { }));

            // Swipe
            swipeState.AddAction(new FsmDelegateAction(swipeState, (FsmState _) =>
            {
                arrow.gameObject.SetActive(true);
                GameSignals.OnTogglePause.ClearParameters();
                GameSignals.OnTogglePause.AddParameter("IsPaused", true);
                GameSignals.OnTogglePause.Dispatch();
                // Activates the GestureHandler object fetched from Factory, after the pause has
                // been dispatched.
                Factory.Get<GestureHandler>().gameObject.SetActive(true);
            }, (FsmState _) => { }, (FsmState _) => { }));

            // Shoot
            {
                // Shared with the Shoot setup action, which calls Init with 2 * ONE_SEC_WAIT =
                // 2000; when the wait ends it sends END.
                var waitAction = new TimedWaitActionDelegate(shootState, FRAME_DELTA_TIME, (FsmState owner) => owner.SendEvent(END));
                shootState.AddAction(new FsmDelegateAction(shootState, (FsmState _) =>
                {
                    waitAction.Init(2 * ONE_SEC_WAIT);
                    arrow.gameObject.SetActive(false);
                    GameSignals.OnTogglePause.ClearParameters();
                    GameSignals.OnTogglePause.AddParameter("IsPaused", false);
                    GameSignals.OnTogglePause.Dispatch();
                    // Completion is saved on entering Shoot, before the timed wait ends and End
                    // dispatches ON_TUTORIAL_DONE.
                    UpdateTutorial(TUTORIAL_KEY);
                }, (FsmState _) => { }, (FsmState _) => { }));
                shootState.AddAction(waitAction);
            }

            // End
            endState.AddAction(new FsmDelegateAction(endState, (FsmState _) =>
            {
                TutorialSignal.ON_TUTORIAL_DONE.Dispatch();
            }, (FsmState _) => { }, (FsmState _) => { }));

            idleState.AddTransition(START, swipeState);
            swipeState.AddTransition(SWIPE, shootState);
            shootState.AddTransition(END, endState);

            fsm.Start(IDLE);
        }
    }
}
