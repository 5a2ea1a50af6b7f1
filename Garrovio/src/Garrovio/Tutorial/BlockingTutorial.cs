/*
 * Runs a one-time blocking tutorial as a state machine that PrepareFsm builds and Update ticks
 * every frame. Gameplay signals drive it. SHOW_BLOCKING moves it from Idle into a left or right
 * swipe prompt, then into the red-arrow prompt, then into the block prompt. Each prompt state
 * pauses the game and shows the hand animation and a message. A recognized swipe in the matching
 * direction unpauses the game and hides the prompt. The up swipe in SwipeU also finishes the
 * tutorial: it marks the tutorial key and dispatches ON_TUTORIAL_DONE.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Garrovio.Data;
using Garrovio.Gameplay;
using Common.Effects;
using Common.Effects.Actions;
using Common.Utils;
using Common.Query;
using Common.Fsm;
using Common.Fsm.Action;
using Common.Signal;

namespace Garrovio.Tutorial
{
	public class BlockingTutorial : TutorialBase 
	{
		public const string SWIPE_MESSAGE = "<color=yellow>SWIPE</color> TO MOVE";
		public const string BLOCK_MESSAGE = "SWIPE <color=yellow>UP</color> TO <color=green>block</color>";
		public const string BLOCK_RED_MESSAGE = "Red <color=red>arrows</color> mean \n <color=yellow>swipe</color> the other <color=green>way</color>";
		public const string TUTORIAL_KEY = "BlockingTutorial";

		public const string TARGET_LEVEL = "level003";
		public const string TARGET_PATTERN = "BlockingTutorial";

		public const int UPDATE_RATE = 25;
		public const int FRAME_DELTA_TIME = 40;
		public const int ONE_SEC_WAIT = 1000;
		public const int IMMEDIATE = 100;

		[SerializeField]
		private RectTransform hand;

		[SerializeField]
		private Animator animator;

		[SerializeField]
		private Text textMessage;

		private const string IDLE = "Idle";
		private const string START = "Start";
		private const string SWIPE_LEFT = "SwipeLeft";
		private const string SWIPE_RIGHT = "SwipeRight";
		private const string BLOCK = "Block";
		private const string RED = "Red";
		private const string END = "End";

		private Fsm fsm;

		#region Monobehavior functions

		void Awake()
		{
			Assertion.AssertNotNull(this.hand);
			Assertion.AssertNotNull(this.animator);
		}

		void Start()
		{
			// HasActiveTutorial searches the scene for a BlockingTutorial rather than using this
			// instance, then checks whether the tutorial key is still on its first run; if not,
			// the object removes itself before any state machine exists.
			if (!HasActiveTutorial())
			{
				Destroy(this.gameObject);
				return;
			}

			this.PrepareFsm();  
		}

		void OnEnable()
		{
		  // Unity runs OnEnable before Start, so these listeners can receive signals while fsm is
		  // still null.
		  GameSignals.OnSwipeRecognized.AddListener(OnSwipeRecognized);
		  TutorialSignal.SHOW_BLOCKING.AddListener(OnShowBlocking);
		}

		void OnDisable()
		{
		  GameSignals.OnSwipeRecognized.RemoveListener(OnSwipeRecognized);
		  TutorialSignal.SHOW_BLOCKING.RemoveListener(OnShowBlocking);
		}

		void Update()
		{
		  // fsm stays null when Start destroyed the object or has not run yet, so the tick is
		  // skipped.
		  if (this.fsm != null)
		  {
			this.fsm.Update();
		  }
		}

		#endregion

		/// <summary>
		/// Compares the current level's name, read from the LevelManager that Factory returns, with
		/// TARGET_LEVEL as an exact, case-sensitive string match.
		/// </summary>
		public static bool IsTargetLevel() 
		{
			var manager = Factory.Get<LevelManager>();
			LevelData data = manager.Level;

			return data.Name.Equals(TARGET_LEVEL);
		}

		public static bool HasActiveTutorial()
		{
			// FindObjectOfType returns null when no active BlockingTutorial is in the scene, and
			// the check then short-circuits to false.
			var tutorial = GameObject.FindObjectOfType<BlockingTutorial>();
			return tutorial != null && tutorial.IsFirstRun(TUTORIAL_KEY);
		}

		void OnSwipeRecognized (ISignalParameters parameters)
		{
		  // The direction travels as a boxed int in the signal parameters, so it is unboxed to int
		  // before the enum cast.
		  TKSwipeDirection swipeDirection = (TKSwipeDirection)(int)parameters.GetParameter("SwipeDirection");

		  if (this.fsm == null) return;

		  // Each direction is accepted only in the state whose prompt asks for it; a swipe in any
		  // other state leaves the pause and the prompt as they are.
		  string currentState = this.fsm.GetCurrentState().GetName();
		  switch (swipeDirection)
		  {
			case TKSwipeDirection.Right:
			  // SwipeL and Red both play the Blocking_Swipe_Right animation, so both wait for a
			  // right swipe here.
			  if (currentState.Equals("SwipeL") || currentState.Equals(RED))
			  {
				// OnTogglePause is a shared static signal, so its parameters are cleared before
				// IsPaused is set for this dispatch.
				GameSignals.OnTogglePause.ClearParameters();
				GameSignals.OnTogglePause.AddParameter("IsPaused", false);
				GameSignals.OnTogglePause.Dispatch();
				this.hand.gameObject.SetActive(false);
				this.textMessage.gameObject.SetActive(false);
			  }
			  break;
			case TKSwipeDirection.Left:
			  // SwipeR plays the left-swipe animation, so only a left swipe releases it.
			  if (currentState.Equals("SwipeR"))
			  {
				GameSignals.OnTogglePause.ClearParameters();
				GameSignals.OnTogglePause.AddParameter("IsPaused", false);
				GameSignals.OnTogglePause.Dispatch();
				this.hand.gameObject.SetActive(false);
				this.textMessage.gameObject.SetActive(false);
			  }
			  break;
			case TKSwipeDirection.Up:
			  if (currentState.Equals("SwipeU"))
			  {
				GameSignals.OnTogglePause.ClearParameters();
				GameSignals.OnTogglePause.AddParameter("IsPaused", false);
				GameSignals.OnTogglePause.Dispatch();
				this.hand.gameObject.SetActive(false);
				this.textMessage.gameObject.SetActive(false);

				// Only the up swipe advances the machine; SwipeU's transition on END leads to the
				// End state.
				this.fsm.SendEvent(END);
			  }
			  break;
		  }
		}

		void OnShowBlocking (ISignalParameters parameters)
		{
		  // SwipeDirection here carries a GameCommandType as a boxed int, not a swipe direction,
		  // and IsFake is unboxed as a bool.
		  bool isFake = (bool)parameters.GetParameter("IsFake");
		  GameCommandType key = (GameCommandType)(int)parameters.GetParameter("SwipeDirection");
		  Dictionary<GameCommandType, string> blockStateToSwipe = new Dictionary<GameCommandType, string> {
			{ GameCommandType.BLOCK, BLOCK },
			{ GameCommandType.LEFT, SWIPE_LEFT },
			{ GameCommandType.RIGHT, SWIPE_RIGHT },
		  };

		  // A real command other than SHOOT is mapped to an event name. For example, LEFT becomes
		  // "SwipeLeft", which enters SwipeL from Idle, and a real BLOCK in Red takes the same
		  // Block transition to SwipeU. Any key outside BLOCK, LEFT and RIGHT fails the assertion.
		  if (!isFake && key != GameCommandType.SHOOT)
		  {
			Assertion.Assert(blockStateToSwipe.ContainsKey(key), string.Format("BlockingTutorial::OnShowBlocking ERROR! Invalid key! Key:{0}\n", key));
			this.fsm.SendEvent(blockStateToSwipe[key]);
		  }
		  else
		  {
			// A fake command, or any SHOOT, moves SwipeL or SwipeR into Red; from Red, only a
			// SHOOT key, real or fake, sends BLOCK and moves on to SwipeU.
			string currentState = this.fsm.GetCurrentState().GetName();
			if (currentState.Equals("SwipeL") || currentState.Equals("SwipeR"))
			{
			  this.fsm.SendEvent(RED);
			}
			else if (currentState.Equals(RED) && key == GameCommandType.SHOOT)
			{
			  this.fsm.SendEvent(BLOCK);
			}
		  }
		}

		void PrepareFsm()
		{
		  // The states and transitions are built once here, and the machine starts in Idle at the
		  // end; events are plain strings matched against the transition names below.
		  this.fsm = new Fsm("BlockingTutorial");

		  FsmState idle = this.fsm.AddState(IDLE);
		  FsmState swipeL = this.fsm.AddState("SwipeL");
		  FsmState swipeR = this.fsm.AddState("SwipeR");
		  FsmState swipeU = this.fsm.AddState("SwipeU");
		  FsmState red = this.fsm.AddState(RED);
		  FsmState end = this.fsm.AddState(END);

		  {
			// State Idle
			// Actions
			idle.AddAction(new FsmDelegateAction(
			  idle,
			  (FsmState state) =>
			  {
				// Idle is left only through its SwipeLeft and SwipeRight transitions, which
				// OnShowBlocking triggers.
				state.SendEvent(START);
			  },
			  (FsmState state) => { },
			  (FsmState state) => { }
			));
		  }
		  {
			// State SwipeL
			// Actions
			swipeL.AddAction(new FsmDelegateAction(
			  swipeL,
			  (FsmState state) =>
			  {
				// Each prompt state enters the same way: it shows the hand and the message, plays
				// its animation, pauses the game through OnTogglePause and activates the
				// GestureHandler object; the swipe handler is what later unpauses.
				this.hand.gameObject.SetActive(true);
				this.textMessage.gameObject.SetActive(true);
				this.textMessage.text = SWIPE_MESSAGE;
				this.animator.Play(BlockingAnimation.Blocking_Swipe_Right.ToString());
				GameSignals.OnTogglePause.ClearParameters();
				GameSignals.OnTogglePause.AddParameter("IsPaused", true);
				GameSignals.OnTogglePause.Dispatch();
				Factory.Get<GestureHandler>().gameObject.SetActive(true);
			  },
			  (FsmState state) => { },
			  (FsmState state) => { }
			));
		  }
		  {
			// State SwipeR
			// Actions
			swipeR.AddAction(new FsmDelegateAction(
			  swipeR,
			  (FsmState state) =>
			  {
				this.hand.gameObject.SetActive(true);  
				this.textMessage.gameObject.SetActive(true);
				this.textMessage.text = SWIPE_MESSAGE;
				this.animator.Play(BlockingAnimation.Blocking_Swipe_Left.ToString());
				GameSignals.OnTogglePause.ClearParameters();
				GameSignals.OnTogglePause.AddParameter("IsPaused", true);
				GameSignals.OnTogglePause.Dispatch();
				Factory.Get<GestureHandler>().gameObject.SetActive(true);
			  },
			  (FsmState state) => { },
			  (FsmState state) => { }
			));
		  }
		  {
			// State SwipeU
			// Actions
			swipeU.AddAction(new FsmDelegateAction(
			  swipeU,
			  (FsmState state) =>
			  {
				this.hand.gameObject.SetActive(true);
				this.textMessage.gameObject.SetActive(true);
				// SwipeU swaps in the block message and the up-swipe animation.
				this.textMessage.text = BLOCK_MESSAGE;
				this.animator.Play(BlockingAnimation.Blocking_Swipe_Up.ToString());
				GameSignals.OnTogglePause.ClearParameters();
				GameSignals.OnTogglePause.AddParameter("IsPaused", true);
				GameSignals.OnTogglePause.Dispatch();
				Factory.Get<GestureHandler>().gameObject.SetActive(true);
			  },
			  (FsmState state) => { },
			  (FsmState state) => { }
			));
		  }
		  {
			// State Red
			// Actions
			red.AddAction(new FsmDelegateAction(
			  red,
			  (FsmState state) =>
			  {
				this.hand.gameObject.SetActive(true);
				this.textMessage.gameObject.SetActive(true);
				// Red reuses SwipeL's right-swipe animation but shows the red-arrow message.
				this.textMessage.text = BLOCK_RED_MESSAGE;
				this.animator.Play(BlockingAnimation.Blocking_Swipe_Right.ToString());
				GameSignals.OnTogglePause.ClearParameters();
				GameSignals.OnTogglePause.AddParameter("IsPaused", true);
				GameSignals.OnTogglePause.Dispatch();
				Factory.Get<GestureHandler>().gameObject.SetActive(true);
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
				this.textMessage.gameObject.SetActive(false);
				// UpdateTutorial receives the same key that IsFirstRun checks in
				// HasActiveTutorial.
				this.UpdateTutorial(TUTORIAL_KEY);
				TutorialSignal.ON_TUTORIAL_DONE.Dispatch();
			  },
			  (FsmState state) => { },
			  (FsmState state) => { }
			));
		  }

		  // The path runs from Idle to SwipeL or SwipeR, then to Red, then SwipeU, then End; no
		  // transition leads back, and End has no outgoing transition.
		  idle.AddTransition(SWIPE_LEFT, swipeL);
		  idle.AddTransition(SWIPE_RIGHT, swipeR);
		  swipeL.AddTransition(RED, red);
		  swipeR.AddTransition(RED, red);
		  red.AddTransition(BLOCK, swipeU);
		  swipeU.AddTransition(END, end);

		  fsm.Start(IDLE);
		}

	}
}
