/*
 * Runs a one-time dunking tutorial that shows a hand and loads a gesture shape into a bezier and
 * its follower. SHOW_DUNKING_GESTURE stores the shape and, while the machine is in Idle, enters
 * Gesture. Gesture loads the shape, restarts and clears the follower, and pauses the game.
 * DUNKING_GESTURE_DRAWN, received in Gesture, moves to End, which hides the hand, marks the
 * tutorial key, unpauses and dispatches ON_TUTORIAL_DONE. HIDE_DUNKING_GESTURE hides the hand in
 * any state.
 */
using UnityEngine;
using UnityEngine.UI;
using Garrovio.Data;
using Common.Effects;
using Common.Effects.Actions;
using Common.Query;
using Common.Utils;
using Common.Fsm;
using Common.Fsm.Action;
using Common.Signal;

namespace Garrovio.Tutorial
{
	public class DunkingTutorial : TutorialBase 
	{
		public const string TUTORIAL_KEY = "DunkingTutorial";

		public const string TARGET_LEVEL = "level004";

		public const int UPDATE_RATE = 25;
		public const int FRAME_DELTA_TIME = 40;
		public const int ONE_SEC_WAIT = 1000;
		public const int IMMEDIATE = 100;

		[SerializeField]
		private RectTransform hand;

		[SerializeField]
		private BezierExporter bezier;

		[SerializeField]
		private BezierFollowNonTrail follow;

		private const string IDLE = "Idle";
		private const string START = "Start";
		private const string GESTURE = "Gesture";
		private const string END = "End";

		private Fsm fsm;
		/// <summary>
		/// Holds the last GestureShape received; Gesture's enter action reads it when loading the
		/// bezier.
		/// </summary>
		private string gesture = string.Empty;

		#region MonoBehavior functions

		void Awake()
		{
		  Assertion.AssertNotNull(this.hand);
		}

		void Start()
		{
		  if (!HasActiveTutorial())
		  {
			Destroy(this.gameObject);
			return;
		  }

		  this.PrepareFsm();  
		}

		void OnEnable()
		{
		  TutorialSignal.SHOW_DUNKING_GESTURE.AddListener(OnShowGesture);
		  TutorialSignal.HIDE_DUNKING_GESTURE.AddListener(OnHideGesture);
		  TutorialSignal.DUNKING_GESTURE_DRAWN.AddListener(OnDunkingGestureDrawn);
		}

		void OnDisable()
		{
		  TutorialSignal.SHOW_DUNKING_GESTURE.RemoveListener(OnShowGesture);
		  TutorialSignal.HIDE_DUNKING_GESTURE.RemoveListener(OnHideGesture);
		  TutorialSignal.DUNKING_GESTURE_DRAWN.RemoveListener(OnDunkingGestureDrawn);
		}

		void Update()
		{
		  if (this.fsm != null)
		  {
			this.fsm.Update();
		  }
		}

		#endregion

		public static bool IsTargetLevel() 
		{
		  var manager = Factory.Get<LevelManager>();
		  LevelData data = manager.Level;

		  return data.Name.Equals(TARGET_LEVEL);
		}

		public static bool HasActiveTutorial()
		{
			var tutorial = GameObject.FindObjectOfType<DunkingTutorial>();
			return tutorial != null && tutorial.IsFirstRun(TUTORIAL_KEY);
		}

		void OnShowGesture (ISignalParameters parameters)
		{
		  // The shape is stored on every show signal, but only a signal received in Idle starts
		  // the prompt; Gesture is entered right after the store, so it loads that same shape.
		  this.gesture = (string)parameters.GetParameter("GestureShape");

		  if (this.fsm != null && this.fsm.GetCurrentState().GetName().Equals(IDLE))
		  {
			this.fsm.SendEvent(START);
		  }
		}

		void OnHideGesture (ISignalParameters parameters)
		{
			// Hides the hand without changing state or unpausing.
			this.hand.gameObject.SetActive(false);
		}

		void OnDunkingGestureDrawn (ISignalParameters parameters)
		{
		  // The event name matches the state name; Gesture's only transition is on GESTURE and
		  // leads to End.
		  if (this.fsm != null && this.fsm.GetCurrentState().GetName().Equals(GESTURE))
		  {
			this.fsm.SendEvent(GESTURE);
		  }
		}

		void PrepareFsm()
		{
		  this.fsm = new Fsm("BlockingTutorial");

		  FsmState idle = this.fsm.AddState(IDLE);
		  // This local FsmState shadows the gesture string field, which is why the enter action
		  // below writes this.gesture to reach the shape.
		  FsmState gesture = this.fsm.AddState(GESTURE);
		  FsmState end = this.fsm.AddState(END);

		  {
			// State Idle
			// Actions
			idle.AddAction(new FsmDelegateAction(
			  idle,
			  (FsmState state) => { },
			  (FsmState state) => { },
			  (FsmState state) => { }
			));
		  }
		  {
			// State Gesture
			// Actions
			gesture.AddAction(new FsmDelegateAction(
			  gesture,
			  (FsmState state) =>
			  {
				this.hand.gameObject.SetActive(true);
				this.bezier.Load(this.gesture);
				this.follow.StartFsm();
				this.follow.Clear();
				GameSignals.OnTogglePause.ClearParameters();
				GameSignals.OnTogglePause.AddParameter("IsPaused", true);
				// The game is paused on entry to Gesture and stays paused until End's enter action
				// unpauses it.
				GameSignals.OnTogglePause.Dispatch();
			  },
			  (FsmState state) => { },
			  (FsmState state) => { }
			));
		  }
		  {
			// State End
			// Actions
			end.AddAction(new FsmDelegateAction(
			  end,
			  (FsmState state) =>
			  {
				this.hand.gameObject.SetActive(false);
				this.UpdateTutorial(TUTORIAL_KEY);
				// End unpauses before dispatching ON_TUTORIAL_DONE.
				GameSignals.OnTogglePause.ClearParameters();
				GameSignals.OnTogglePause.AddParameter("IsPaused", false);
				GameSignals.OnTogglePause.Dispatch();
				TutorialSignal.ON_TUTORIAL_DONE.Dispatch();
			  },
			  (FsmState state) => { },
			  (FsmState state) => { }
			));
		  }

		  // There are only two transitions: Idle to Gesture on START, and Gesture to End on
		  // GESTURE.
		  idle.AddTransition(START, gesture);
		  gesture.AddTransition(GESTURE, end);

		  fsm.Start(IDLE);
		}

	}
}
