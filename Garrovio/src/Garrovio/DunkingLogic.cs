/*
 * Runs one dunking attempt as a small state machine. EnableLogic picks a gesture pattern and a
 * time window, then DelayedDispatch sends the forward command and, three seconds later, raises the
 * air-time signal. OnDunkAirTimeStarted handles that signal by showing the first gesture and
 * starting the countdown. Each accurate, expected gesture in OnUserInput advances the pattern
 * until it is empty, which moves the state to WAITING_FOR_WIN. Update drains currentTimeLeft in
 * both active states, and OnTimeEnd turns expiry into a loss while counting down or into the win
 * payoff while waiting, after which DelayedEnd picks the next phase or a cut scene.
 */
using System;
using Garrovio.Gameplay;
using Garrovio.Tutorial;
using Garrovio.Utilities;
using Common.Extensions;
using Common.Query;
using Common.Signal;
using Common.Utils;
using Garneto;
using UnityEngine;

namespace Garrovio
{
	public class DunkingLogic : GameplayLogic, IGameplayLogic
	{
		/// <summary>
		/// Minimum accuracy for a drawn gesture to count; a value of exactly 0.7 passes.
		/// </summary>
		public const float GESTURE_PRECISION = 0.7f;
		
		/// <summary>
		/// Gesture names from the "GestureShapes" query, used as a set and filled lazily by
		/// ResolveGestures.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, bool> knownGestures;
		
		/// <summary>
		/// Set per attempt in EnableLogic, which replaces the 7.5 assigned in Initialize.
		/// </summary>
		private float totalTimeLimit; // seconds
		/// <summary>
		/// Counts down only in COUNTING_DOWN and WAITING_FOR_WIN, so the lead-in before air time
		/// costs nothing.
		/// </summary>
		[SerializeField] private float currentTimeLeft; // seconds

		/// <summary>
		/// DEFAULT ignores input and time; COUNTING_DOWN accepts gestures against the clock;
		/// WAITING_FOR_WIN lets the rest of the clock run out before the win is paid.
		/// </summary>
		private enum State
		{
			DEFAULT,
			COUNTING_DOWN,
			WAITING_FOR_WIN
		};

		private GameCommand dunkSuccessCommand;
		private GameCommand dunkFailCommand;
		private GameCommand dunkInitialize;
		private GameCommand dunkPreSuccessCommand;

		[SerializeField] private State dunkLogicState;

		/// <summary>
		/// Serialized pattern that GenerateGestureQueue overwrites only when the dunking level has
		/// a pool.
		/// </summary>
		[SerializeField] private DunkingGestureDataSF gesturePattern;
		
		public DunkingLogic() { }
		
		protected override void Awake()
		{
			base.Awake();
		}

		/// <summary>
		/// The listener added here is removed in OnDisable, so a disabled instance does not react
		/// to the air-time signal.
		/// </summary>
		private void OnEnable()
		{
			GameSignals.OnDunkAirTimeStarted.AddListener( OnDunkAirTimeStarted );
			
			if ( Factory.Has<Kernel.TrailDrawer>() )
				Factory.Get<Kernel.TrailDrawer>().Hide();
		}

		private void OnDisable()
		{
			GameSignals.OnDunkAirTimeStarted.RemoveListener( OnDunkAirTimeStarted );
			
			if ( Factory.Has<Kernel.TrailDrawer>() )
				Factory.Get<Kernel.TrailDrawer>().Hide();
		}

		protected override void Update()
		{
			// No update happens when the pause resolver is missing or reports paused.
			if(QuerySystem.HasResolver("GameIsPaused") && !QuerySystem.Query<bool>("GameIsPaused"))
			{
				base.Update();

				if ( dunkLogicState == State.COUNTING_DOWN || dunkLogicState == State.WAITING_FOR_WIN )
				{
					currentTimeLeft -= Time.deltaTime;

					// OnTimeEnd resets the state to DEFAULT, so it runs once even though the time
					// stays at or below zero.
					if ( currentTimeLeft <= 0f )
						OnTimeEnd();
				}
			}
		}

		/// <summary>
		/// Scores one drawn gesture; a wrong or imprecise one gives damaged feedback and counts a
		/// fail, but leaves the state and the pattern as they are.
		/// </summary>
		public void OnUserInput( string gestureShape, float accuracy )
		{
			// Input before air time starts, after the pattern is finished or after time ends is
			// dropped.
			if ( dunkLogicState != State.COUNTING_DOWN )
				return;
			
			// Fills knownGestures only if it is still empty; a no-op afterwards.
			ResolveGestures();
			
			var isAccurate = accuracy >= GESTURE_PRECISION;
			var isValid = knownGestures.ContainsKey( gestureShape );

			// An empty pattern returns with no buzzer and no fail count.
			if ( !gesturePattern.HasGestures )
				return;
	
			// All three checks must pass; a known shape that is not the current one still goes to
			// the failure branch.
			if ( isAccurate && isValid && gesturePattern.IsCurrentGesture( gestureShape ) )
			{
				// The sound is chosen from GestureCount before the pop, so the pitch of the
				// sequence runs from DunkPattern1 for 8 or more remaining to DunkPattern8 for the
				// last one; with 3 left it plays DunkPattern6.
				switch( gesturePattern.GestureCount )
				{
					//First Sounds
					case 1:
						Factory.Get<AudioPlayer>().PlaySFX( SFX.DunkPattern8, 1.0f ); break;
					case 2:
						Factory.Get<AudioPlayer>().PlaySFX( SFX.DunkPattern7, 1.0f ); break;
					case 3:
						Factory.Get<AudioPlayer>().PlaySFX( SFX.DunkPattern6, 1.0f ); break;
					case 4:
						Factory.Get<AudioPlayer>().PlaySFX( SFX.DunkPattern5, 1.0f ); break;
					case 5:
						Factory.Get<AudioPlayer>().PlaySFX( SFX.DunkPattern4, 1.0f ); break;
					case 6:
						Factory.Get<AudioPlayer>().PlaySFX( SFX.DunkPattern3, 1.0f ); break;
					case 7:
						Factory.Get<AudioPlayer>().PlaySFX( SFX.DunkPattern2, 1.0f ); break;
					case 8: 
					default:
						Factory.Get<AudioPlayer>().PlaySFX( SFX.DunkPattern1, 1.0f ); break;
				}
				//End First Sounds
				
				// Ok good!
				gesturePattern.Pop( 0 );

				// The pattern has already been popped, so the trail count and the HasGestures test
				// in CheckOnWin see what remains.
				GameSignals.OnShowExplossion.Dispatch();
				Factory.Get<Kernel.TrailDrawer>().UpdateCount( gesturePattern.GestureCount );
				
				Factory.Get<Data.SessionData>().DunkingSuccessfulGesture.Value += 1;

				// Either finishes the pattern through OnWin or draws the next gesture.
				CheckOnWin();

				// Clearing first keeps an IsDamaged value from an earlier dispatch from carrying
				// over.
				GameSignals.OnShowFeedBack.ClearParameters();
				GameSignals.OnShowFeedBack.AddParameter( "IsDamaged", false );
				GameSignals.OnShowFeedBack.Dispatch();

				TutorialSignal.DUNKING_GESTURE_DRAWN.Dispatch();
			}
			else
			{
				Factory.Get<AudioPlayer>().PlaySFX( SFX.Buzzer2, 1.0f );
				
				Debug.LogFormat( "{0} Invalid Gesture. Triggered:{1} Current:{2} Accuracy:{3} KnownGesture:{4}\n",  ColorExtension.LogHeader( ColorNames.red, "DunkingLogic::OnUserInput ERROR" ), gestureShape, this.gesturePattern.CurrentGesture, accuracy, isValid );

				Factory.Get<Data.SessionData>().DunkingFailGesture.Value += 1;

				GameSignals.OnShowFeedBack.ClearParameters();
				GameSignals.OnShowFeedBack.AddParameter("IsDamaged", true);
				GameSignals.OnShowFeedBack.Dispatch();
			}

		}

		#region Gameplay Logic Methods

		/// <summary>
		/// Runs from the base Awake, so the dictionary and commands exist before any enable; the
		/// four commands are built once and reused for every attempt.
		/// </summary>
		public override void Initialize()
		{
			knownGestures = new System.Collections.Generic.Dictionary<string, bool>();
			totalTimeLimit = 7.5f;

			dunkSuccessCommand = new GameCommand();
			dunkSuccessCommand.Type = GameCommandType.SHOOT;
			dunkSuccessCommand.FromPlayer = true;

			dunkFailCommand = new GameCommand();
			dunkFailCommand.Type = GameCommandType.MISS;
			dunkFailCommand.FromPlayer = true;

			dunkInitialize = new GameCommand();
			dunkInitialize.Type = GameCommandType.FORWARD;
			dunkInitialize.FromPlayer = true;

			dunkPreSuccessCommand = new GameCommand();
			dunkPreSuccessCommand.Type = GameCommandType.BLOCK;
			dunkPreSuccessCommand.FromPlayer = true;

			dunkLogicState = State.DEFAULT;
		}

		public override void EnableLogic()
		{
			base.EnableLogic();

			ResolveGestures();
			GenerateGestureQueue();
			

			// Dunking Challenge!

			LevelData levelData = Factory.Get<LevelManager>().Level;
			DunkingLevel dunkingLevel = Factory.Get<DunkingLevel>();

			// The window depends on the difficulty of the dunking level's current pattern.
			totalTimeLimit = levelData.DunkingTraceTimeWindow( dunkingLevel.Pattern.Difficulty );

			// A zero or negative window falls back to 10 seconds; a value of 0 gives
			// currentTimeLeft = 10.
			if ( totalTimeLimit <= 0f )
				totalTimeLimit = 10f;

			currentTimeLeft = totalTimeLimit;

			// The state stays DEFAULT until the air-time signal arrives, so the countdown starts
			// only after this coroutine's delay.
			StartCoroutine( DelayedDispatch( 3f ) );
		}

		public override void DisableLogic()
		{
			base.DisableLogic();
			gesturePattern.Clear();
		}

		#endregion

		private System.Collections.IEnumerator DelayedDispatch( float delay )
		{
			// Waits one frame before sending the forward command.
			yield return null;

			// Without this the game will probably freeze (because of COUNTING_DOWN).
			GameStateManager.Instance.OnUserInput( this.dunkInitialize );

			// the air-time clip's start event, sent when the jump would start
			yield return new WaitForSeconds( delay );
			// Handled by OnDunkAirTimeStarted, which starts the countdown.
			GameSignals.OnDunkAirTimeStarted.Dispatch();
		}

		#region Signal Callbacks

		/// <summary>
		/// Shows the first gesture, then switches to COUNTING_DOWN and slow-motion audio; the music
		/// stays paused until OnWin or OnLose resumes it.
		/// </summary>
		private void OnDunkAirTimeStarted( ISignalParameters parameters )
		{
			DisplayNextGesture();

			dunkLogicState = State.COUNTING_DOWN;

			Factory.Get<AudioPlayer>().PauseBGM();
			Factory.Get<AudioPlayer>().PlaySFX( SFX.SlowMoTransition, 1.0f );
			Factory.Get<AudioPlayer>().PlaySFXAsAmbience( SFX.SlowMoAmbience, 1.0f );
		}

		/// <summary>
		/// Called from Update only in the two active states.
		/// </summary>
		private void OnTimeEnd()
		{
			switch ( dunkLogicState )
			{
				case State.COUNTING_DOWN:
					dunkLogicState = State.DEFAULT;
					OnLose();
					Factory.Get<AudioPlayer>().PlaySFX( SFX.Buzzer1, 1.0f );
					break;

				// Running out of time after the pattern is done is how a win is paid: progress is
				// awarded, the success command is sent, then DelayedEnd follows.
				case State.WAITING_FOR_WIN:
					dunkLogicState = State.DEFAULT;
					AwardWin();
					GameStateManager.Instance.OnUserInput( dunkSuccessCommand );
					Factory.Get<AudioPlayer>().PlaySFX( SFX.Shoot, 1.0f );
					Factory.Get<AudioPlayer>().PlaySFX( SFX.BackBoard, 1.0f );
					StartCoroutine( DelayedEnd( 1.5f ) );
					
					break;
			}
		}

		/// <summary>
		/// Reached when the last gesture is drawn; WAITING_FOR_WIN blocks further input while the
		/// remaining time drains.
		/// </summary>
		private void OnWin()
		{
			Factory.Get<Kernel.TrailDrawer>().ShowWin();
			
			dunkLogicState = State.WAITING_FOR_WIN;
			
			GameStateManager.Instance.OnUserInput( dunkPreSuccessCommand );
			
			Factory.Get<AudioPlayer>().ResumeBGM();
			Factory.Get<AudioPlayer>().StopCurrentAmbience();
			
			Factory.Get<AudioPlayer>().PlaySFX( SFX.DunkPatternsComplete, 1.0f );
		}

		/// <summary>
		/// One-versus-one levels add two performance steps per win, others one; with a Target of 3,
		/// a count going from 2 to 4 raises the difficulty, as does 2 to 3 on other levels.
		/// </summary>
		private void AwardWin()
		{
			// Store progress
			var currLevel = Factory.Get<LevelManager>().Level;

			if(currLevel.Type == LevelType.OneVersusOne)
			{
				Factory.Get<Data.SessionData>().IncrementPerformanceCount();
				Factory.Get<Data.SessionData>().IncrementPerformanceCount();
			}
			else
			{
				Factory.Get<Data.SessionData>().IncrementPerformanceCount();
			}
			
			// The threshold always comes from the TrainingDunking module's Target, whatever the
			// level type.
			if ( Factory.Get<Data.SessionData>().PerformanceCount >= currLevel.GetModuleDifficulty( LevelType.TrainingDunking ).Target )
			{
				//Training level might have different level data, that's why we increment that one, and not the current one.
				if( IsTrainingModule())
					currLevel.NextDifficulty( LevelType.TrainingDunking );
				else
					currLevel.NextDifficulty();
			}
			Factory.Get<Data.SessionData>().DunkingSuccessfulDunk.Value += 1;
		}
		
		/// <summary>
		/// Deducts a ball before DelayedEnd checks the ball count 1.5 seconds later, so losing the
		/// last ball here can lead to second wind.
		/// </summary>
		private void OnLose()
		{
			Factory.Get<Kernel.TrailDrawer>().ShowLose();
			GameStateManager.Instance.OnUserInput( dunkFailCommand );
			
			StartCoroutine( DelayedEnd( 1.5f ) );
			
			Factory.Get<Data.SessionData>().DeductBallCount();

			Factory.Get<Data.SessionData>().DunkingFailDunk.Value += 1;
			Factory.Get<AudioPlayer>().ResumeBGM();
			Factory.Get<AudioPlayer>().StopCurrentAmbience();
		}

		/// <summary>
		/// After the delay, a reached three-star goal shows the cut scene; otherwise an empty ball
		/// count shows second wind first. Regular levels then move to BLOCKING, training modules
		/// back to DUNKING.
		/// </summary>
		private System.Collections.IEnumerator DelayedEnd( float delay )
		{
			yield return new WaitForSeconds( delay );

			if(!IsTrainingModule())
			{
				if(Factory.Get<GameProgressManager>().HasReachedThreeStarGoal(null))
				{
					ShowCutScene();
				}
				else if (NeedsToShowSendWind())
				{
					//Show second wind then shooting routine
					ShowSecondWind(()=>{
						GameStateManager.Instance.ChangePhase( GamePhase.BLOCKING );
					});
				}
				else
				{
					GameStateManager.Instance.ChangePhase( GamePhase.BLOCKING );
				}
			}
			else //Dunking Training Module
			{
				if(Factory.Get<GameProgressManager>().HasReachedThreeStarGoal(null))
				{
					ShowCutScene();
				}
				else if (NeedsToShowSendWind())
				{
					//Show second wind then shooting routine
					ShowSecondWind(()=>{
						GameStateManager.Instance.ChangePhase( GamePhase.DUNKING );
					});
				}
				else
				{
					GameStateManager.Instance.ChangePhase( GamePhase.DUNKING );
				}
			}
		}

		private void CheckOnWin()
		{
			if ( !gesturePattern.HasGestures )
				OnWin();
			else
				DisplayNextGesture();
		}
		
		#endregion

		/// <summary>
		/// Draws the current gesture and the remaining count, then tells listeners through
		/// OnSetGestureToCheck which shape to expect.
		/// </summary>
		private void DisplayNextGesture()
		{
			Factory.Get<Kernel.TrailDrawer>().Show();
			Factory.Get<Kernel.TrailDrawer>().Draw( gesturePattern.CurrentGesture );
			Factory.Get<Kernel.TrailDrawer>().UpdateCount( gesturePattern.GestureCount );

			var signal = GameSignals.OnSetGestureToCheck;
			
			signal.ClearParameters();
			signal.AddParameter( "GestureShape", gesturePattern.CurrentGesture );
			
			signal.Dispatch();
		}

		/// <summary>
		/// Queries only while the dictionary is empty; duplicate names in the list collapse into
		/// one key.
		/// </summary>
		private void ResolveGestures()
		{
			if ( knownGestures.Count <= 0 )
			{
				var gestures = QuerySystem.Query<System.Collections.Generic.List<string>>( "GestureShapes" );
			
				knownGestures.Clear();
				gestures.ForEach(( string g ) => knownGestures[ g ] = true);
			}
		}

		/// <summary>
		/// Picks a random pattern for the TrainingDunking module's difficulty value and keeps the
		/// Clone() result, which Pop and Clear then act on.
		/// </summary>
		private void GenerateGestureQueue()
		{
			DunkingLevel dunkingLevel = Factory.Get<DunkingLevel>();

			if ( dunkingLevel.HasPool )
			{
				Difficulty difficulty = Factory.Get<LevelManager>().Level.GetModuleDifficulty( LevelType.TrainingDunking ).Value;
				gesturePattern = dunkingLevel.GetAndSetRandomDunkingPattern( difficulty ).Clone();
			}
		}
	}
}
