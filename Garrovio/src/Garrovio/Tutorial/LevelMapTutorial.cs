/*
 * Runs a first-time hint on the level map: an arrow is placed over a map node, then moved onto the
 * play control once the MAP_PLAY signal arrives. A small state machine, Idle to Start to Play to
 * End, drives this. It is built in Start only when the tutorial key is not yet complete, ticked
 * each Update, and fed events by the signal handler. Entering Play marks the key complete in
 * PlayerPrefs, so later runs destroy the object instead.
 */
using UnityEngine;
using Garrovio;
using Garrovio.UI;
using Garrovio.Audio;
using Common.Utils;
using Common.Fsm;
using Common.Fsm.Action;
using Common.Signal;

namespace Garrovio.Tutorial
{
    public class LevelMapTutorial : TutorialBase
    {
        public const string TUTORIAL_KEY = "LevelMapTutorial";
        public const int UPDATE_RATE = 25;
        /// <summary>
        /// (1 / 25 * 1000) + 0.5 = 40.5, which the int cast truncates to 40.
        /// </summary>
        public const int FRAME_DELTA_TIME = (int) ((1.0f / UPDATE_RATE * 1000) + 0.5f);
        public const int ONE_SEC_WAIT = 1000;
        public const int IMMEDIATE = 100;

        private const string IDLE = "Idle";
        private const string START = "Start";
        private const string PLAY = "Play";
        private const string END = "End";

        [SerializeField]
        private RectTransform node = null;

        [SerializeField]
        private RectTransform play = null;

        [SerializeField]
        private RectTransform arrow = null;

        private Fsm fsm = null;

        void Awake()
        {
            Assertion.AssertNotNull(node);
            Assertion.AssertNotNull(play);
            Assertion.AssertNotNull(arrow);
        }

        // Use this for initialization
        void Start()
        {
            // Destroying here leaves fsm null, so the null checks in Update and OnMapPlay skip it
            // until the object is gone.
            if (!IsFirstRun(TUTORIAL_KEY))
            {
                Destroy(gameObject);
                return;
            }

            PrepareFsm();
        }

        void OnEnable()
        {
            TutorialSignal.MAP_PLAY.AddListener(OnMapPlay);
        }

        void OnDisable()
        {
            TutorialSignal.MAP_PLAY.RemoveListener(OnMapPlay);
        }

        void Update()
        {
            if (fsm != null)
            {
                fsm.Update();
            }
        }

        void OnMapPlay(ISignalParameters @params)
        {
            if (fsm != null)
            {
                fsm.SendEvent(PLAY);
            }
        }

        void PrepareFsm()
        {
            fsm = new Fsm("LevelMapTutorialFsm");

            var idleState = fsm.AddState(IDLE);
            var startState = fsm.AddState(START);
            var playState = fsm.AddState(PLAY);
            var endState = fsm.AddState(END);

            // Idle's action sends START itself, so the machine leaves Idle on its own rather than
            // waiting for a signal.
            idleState.AddAction(new FsmDelegateAction(idleState, (FsmState owner) => owner.SendEvent(START), (FsmState _) => { }, (FsmState _) => { }));
            startState.AddAction(new FsmDelegateAction(startState, (FsmState _) =>
            {
                arrow.transform.SetParent(node.transform);
                // The anchored offset is taken relative to the new parent, so it depends on where
                // node sits in the layout.
                arrow.anchoredPosition = new Vector2(-105, 325);
                arrow.transform.localScale = Vector3.one * 2;
            }, (FsmState _) => { }, (FsmState _) => { }));
            playState.AddAction(new FsmDelegateAction(playState, (FsmState _) =>
            {
                arrow.transform.SetParent(play.transform);
                arrow.anchoredPosition = new Vector2(-225, 260);
                arrow.transform.localScale = Vector3.one * 2;
                // Completion is saved as soon as Play is reached; nothing in this class sends END,
                // so End is not reached from here.
                UpdateTutorial(TUTORIAL_KEY);
            }, (FsmState _) => { }));
            endState.AddAction(new FsmDelegateAction(endState, (FsmState _) => { }, (FsmState _) => { }, (FsmState _) => { }));

            idleState.AddTransition(START, startState);
            startState.AddTransition(PLAY, playState);
            playState.AddTransition(END, endState);

            fsm.Start(IDLE);
        }
    }
}
