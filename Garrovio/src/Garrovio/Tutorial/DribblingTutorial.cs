/*
 * Runs a one-time tutorial about avoiding red circles and collecting stars, as a state machine
 * that PrepareFsm builds and Update ticks. A DEATH_NODE signal moves Idle into DeathNode.
 * DeathNode pauses the game, shows a warning and two arrows, and arms a timed wait whose event
 * leads to Stars; leaving DeathNode unpauses the game. Stars watches the session's
 * PerformanceCount and sends END once it changes, and a ONE_STAR signal also sends END. End hides
 * the prompts, marks the tutorial key and dispatches ON_TUTORIAL_DONE.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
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
	public class DribblingTutorial : TutorialBase 
	{
		public const string DEATH_NODE_MESSAGE = "DON'T STEP ON <color=red>RED</color> CIRCLES";
		public const string STARS_MESSAGE = "GET THE <color=yellow>STARS</color>";
		public const string TUTORIAL_KEY = "DribblingTutorial";

		public const string TARGET_LEVEL = "level001";
		public const string TARGET_PATTERN = "DribblingTutorial";

		public const int UPDATE_RATE = 25;
		public const int FRAME_DELTA_TIME = 40;
		public const int ONE_SEC_WAIT = 1000;
		public const int IMMEDIATE = 100;

		[SerializeField]
		private Canvas tutorialCanvas;

		[SerializeField]
		private List<RectTransform> dribblingArrows;

		[SerializeField]
		private List<RectTransform> arrows;

		[SerializeField]
		private Text textMessage;

		private const string IDLE = "Idle";
		private const string DEATH_NODE = "DeathNode";
		private const string STARS = "Stars";
		private const string END = "End";

		private Fsm fsm;

		#region MonoBehavior functions

		void Awake()
		{
		  Assertion.AssertNotNull(this.tutorialCanvas);
		  // DeathNode indexes both lists at 0 and 1 and pairs them by index, so each list needs
		  // exactly two entries.
		  Assertion.Assert(this.dribblingArrows.Count == 2);
		  Assertion.AssertNotNull(dribblingArrows[0]);
		  Assertion.AssertNotNull(dribblingArrows[1]);
		  Assertion.Assert(this.arrows.Count == 2);
		  Assertion.AssertNotNull(this.arrows[0]);
		  Assertion.AssertNotNull(this.arrows[1]);
		  Assertion.AssertNotNull(this.textMessage);

		  // The tutorial canvas renders in camera space with the camera that QuerySystem returns
		  // for SystemCamera; this is set in Awake, before any state shows the message or the
		  // arrows.
		  this.tutorialCanvas.renderMode = RenderMode.ScreenSpaceCamera;
		  this.tutorialCanvas.worldCamera = QuerySystem.Query<Camera>("SystemCamera");
		}

		void Start()
		{
		  // Start checks IsFirstRun on this instance directly instead of searching the scene.
		  if (!IsFirstRun(TUTORIAL_KEY))
		  {
			Destroy(this.gameObject);
			return;
		  }

		  this.PrepareFsm();  
		}

		void OnEnable()
		{
		  TutorialSignal.DEATH_NODE.AddListener(OnDeathNode);
		  TutorialSignal.ONE_STAR.AddListener(OnOneStar);
		}

		void OnDisable()
		{
		  TutorialSignal.DEATH_NODE.RemoveListener(OnDeathNode);
		  TutorialSignal.ONE_STAR.RemoveListener(OnOneStar);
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
			var tutorial = GameObject.FindObjectOfType<DribblingTutorial>();
			return tutorial != null && tutorial.IsFirstRun(TUTORIAL_KEY);
		}

		void OnDeathNode (ISignalParameters parameters)
		{
		  // Signals can arrive before Start builds the machine, or after Start destroyed the
		  // object without building one; fsm is null then and the event is not sent.
		  if (this.fsm != null)
		  {
			this.fsm.SendEvent(DEATH_NODE);
		  }
		}

		void OnOneStar (ISignalParameters parameters)
		{
		  if (this.fsm != null)
		  {
			// END has a transition only out of Stars.
			this.fsm.SendEvent(END);
		  }
		}

		void PrepareFsm()
		{
		  this.fsm = new Fsm("DribblingTutorialFsm");

		  FsmState idle = this.fsm.AddState(IDLE);
		  FsmState deathNode = this.fsm.AddState(DEATH_NODE);
		  FsmState stars = this.fsm.AddState(STARS);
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
			// State DeathNode
			// Actions
			TimedWaitActionAnonymous waitAction = new TimedWaitActionAnonymous(deathNode, FRAME_DELTA_TIME);
			// The wait action is created before the delegate so the delegate's enter closure can
			// call Init on it; it is added to the state after the delegate. Init(6000, STARS)
			// gives the wait its length and the event it raises, and the STARS transition turns
			// that event into the move to Stars.
			deathNode.AddAction(new FsmDelegateAction(
			  deathNode,
			  (FsmState state) =>
			  {
				this.textMessage.gameObject.SetActive(true);
				this.textMessage.text = DEATH_NODE_MESSAGE;
				this.arrows[0].gameObject.SetActive(true);
				this.arrows[1].gameObject.SetActive(true);
				// Each arrow is reparented under the dribbling arrow with the same index and
				// placed at (0, -27) in that parent's anchored space.
				this.arrows[0].transform.SetParent(this.dribblingArrows[0].transform);
				this.arrows[0].anchoredPosition = new Vector2(0, -27);
				this.arrows[1].transform.SetParent(this.dribblingArrows[1].transform);
				this.arrows[1].anchoredPosition = new Vector2(0, -27);
				waitAction.Init(6000, STARS);
				// The game pauses on enter and unpauses in the exit callback, so it stays paused
				// as long as DeathNode is current.
				GameSignals.OnTogglePause.ClearParameters();
				GameSignals.OnTogglePause.AddParameter("IsPaused", true);
				GameSignals.OnTogglePause.Dispatch();
			  },
			  (FsmState state) => { },
			  (FsmState state) =>
			  {
				GameSignals.OnTogglePause.ClearParameters();
				GameSignals.OnTogglePause.AddParameter("IsPaused", false);
				GameSignals.OnTogglePause.Dispatch();
			  }
			));
			deathNode.AddAction(waitAction);
		  }
		  {
			// State Stars
			LevelManager levelManager = null;
			// These locals belong to this block and are captured by both the enter and the update
			// closures, which share them across frames.
			SessionData sessionData = null;
			UIManager uiManager = null;
			int currentStars = 0;

			stars.AddAction(new FsmDelegateAction(
			  stars,
			  (FsmState state) =>
			  {
				this.textMessage.text = STARS_MESSAGE;
				this.arrows[0].gameObject.SetActive(false);
				this.arrows[1].gameObject.SetActive(false);

				levelManager = Factory.Get<LevelManager>();
				sessionData = Factory.Get<SessionData>();
				uiManager = Factory.Get<UIManager>();
				// Snapshot taken at entry: if PerformanceCount is 3 here, the update closure sends
				// END on the first frame it reads any other value.
				currentStars = sessionData.PerformanceCount;
			  },
			  (FsmState state) =>
			  {
				if (currentStars != sessionData.PerformanceCount)
				{
				  state.SendEvent(END);
				}
			  },
			  null
			));
		  }
		  {
			// State End
			// Actions
			end.AddAction(new FsmDelegateAction(
			  end,
			  (FsmState state) =>
			  {
				// End hides the message and both arrows, then passes TUTORIAL_KEY to
				// UpdateTutorial, the same key Start checks with IsFirstRun.
				this.textMessage.gameObject.SetActive(false);
				this.arrows[0].gameObject.SetActive(false);
				this.arrows[1].gameObject.SetActive(false);
				this.textMessage.text = STARS_MESSAGE;
				this.arrows[0].gameObject.SetActive(false);
				this.arrows[1].gameObject.SetActive(false);
				this.UpdateTutorial(TUTORIAL_KEY);
				TutorialSignal.ON_TUTORIAL_DONE.Dispatch();
			  },
			  (FsmState state) => { },
			  (FsmState state) => { }
			));
		  }

		  // Only forward transitions exist: Idle to DeathNode on the signal, DeathNode to Stars on
		  // the timed wait, and Stars to End on a changed star count or ONE_STAR.
		  idle.AddTransition(DEATH_NODE, deathNode);
		  deathNode.AddTransition(STARS, stars);
		  stars.AddTransition(END, end);
		  fsm.Start(IDLE);
		}
	}
}
