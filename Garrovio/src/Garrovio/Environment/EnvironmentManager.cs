/*
 * Coordinates a match scene. It registers itself as the single instance and in Factory, additively
 * loads the level scene and the TransitionManager scene, wires up the player, enemy, ball and
 * ring, and chooses which training helper is active for the level type. It then hides the loading
 * screen and plays the intro. After that, StartPhase and the per-phase command methods turn game
 * commands into character, ball, camera and transition calls. Signal handlers added in Start and
 * removed in OnDestroy share two flags with BlockingCommand: overrideShotDelegate and
 * allowBlocking. These flags decide whether the enemy's ball release becomes a normal shot or a
 * blocked one.
 */
using Common.Signal;
using Common.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using Garrovio.Gameplay;
using Garrovio.Data;

namespace Garrovio.Environment
{
	public class EnvironmentManager : MonoBehaviour
	{
		public delegate void Handshake();

		private enum MovementState
		{
			FREE_POSITION,
			OFFENSIVE_GROUP
		}

		private static EnvironmentManager instance;
		public static EnvironmentManager Instance { get { return instance; } }

		[SerializeField]
		private GameObject loadingScreen;
		[SerializeField]
		private PositionSet dribblingPositions;
		public PositionSet DribblingPositionSet { get { return dribblingPositions; } }
		[SerializeField]
		private Player player;
		[SerializeField]
		private Enemy enemy;
		[SerializeField]
		private CrocoMartin croco;
		[SerializeField]
		private BoyPana boyPana;
		public BoyPana BoyPana { get { return boyPana; } }
		[SerializeField]
		private Gardo gardo;
		[SerializeField]
		private Ball ball;
		[SerializeField]
		private CameraDirector cameraDirector;
		[SerializeField]
		private GameObject additionalMissTargets;
		[SerializeField]
		private GameObject ringVFXs;

		private WaypointManager waypointManager;
		private Ring ring;

		/// <summary>
		/// Each handshake slot holds a single delegate, so registering again replaces the previous
		/// one.
		/// </summary>
		private Handshake transitionEndHandshake = null;
		private Handshake moveEndHandshake = null;

		private LevelType currentEnvironmentType;
		private MovementState currentMovementState;
		/// <summary>
		/// Index into the dribbling waypoint nodes. It is reset to 0 when entering the offensive
		/// group and advanced by each FORWARD dribbling command.
		/// </summary>
		private int currentNodeGroupIndex;
		private float currentSideStepSpeed;

		private bool overrideShotDelegate;
		private bool allowBlocking;

		public Node CurrentNode { get { return activeNode; } }
		private Node activeNode;

		private void Awake()
		{
			Factory.Register<EnvironmentManager>(this);
			instance = this;

			currentMovementState = MovementState.FREE_POSITION;

			// The loading screen stays visible until LoadEnvironments has finished setting up the
			// level.
			loadingScreen.SetActive(true);
		}

		void Start()
		{
			var level = Factory.Get<LevelManager>();
			currentEnvironmentType = level.LevelType;

			// Only the first entry of LevelEnvironments is loaded. LevelManager must already be in
			// Factory when Start runs.
			StartCoroutine(LoadEnvironments(level.LevelEnvironments[0], level.currentLevel.EnemyType));

			GameSignals.OnShotBallRelease.AddListener(OnBallShotRelease);
			GameSignals.OnEnemyShootStarted.AddListener(OnEnemyShootStarted);
			GameSignals.OnAnimationBallRelease.AddListener(OnAnimationBallRelease);
			GameSignals.OnDunkingSwitchPosition.AddListener(SwitchDunkingPosition);
			GameSignals.OnUpdatePerformanceCount.AddListener(OnUpdatePerformanceCount);
		}

		private IEnumerator LoadEnvironments(string levelScene, EnemyType enemyType)
		{
			AsyncOperation tempTemplateAsync = SceneManager.LoadSceneAsync(levelScene, LoadSceneMode.Additive);
			// Setting the level scene active after it loads makes it the scene that objects
			// created from now on belong to.
			yield return tempTemplateAsync;
			currentSideStepSpeed = 1.5f;

			SceneManager.SetActiveScene(SceneManager.GetSceneByName(levelScene));

			yield return new WaitForSeconds(0.5f);

			AsyncOperation transitionWindowAsync = SceneManager.LoadSceneAsync("TransitionManager", LoadSceneMode.Additive);
			yield return transitionWindowAsync;

			// The EnvironmentLevel lookup happens only after both scenes have finished loading.
			ring = Factory.Get<EnvironmentLevel>().Ring;
			player.Initialize(enemy, ring.transform);
			player.SetDunkingAnimPosition(ring.Target.position);
			// Only one-versus-one matches use the level's enemy type; every other mode shows
			// Popoy.
			if (currentEnvironmentType == LevelType.OneVersusOne)
            {
				enemy.SetEnemyModel(enemyType);
			}
			else
            {
				enemy.SetEnemyModel(EnemyType.Popoy);
			}
			
			enemy.Initialize(player, ring.transform);
			ball.Initialize(ring, Factory.Get<PlayerData>().BallEquipped);
			ring.Initialize(ball, additionalMissTargets, ringVFXs);

			waypointManager = Factory.Get<EnvironmentLevel>().WaypointManager;

			yield return null;

			switch (currentEnvironmentType)
			{
				case LevelType.TrainingDribbling:
					enemy.SetActive(false);
					croco.gameObject.SetActive(false);
					boyPana.gameObject.SetActive(true);
					gardo.gameObject.SetActive(false);

					// Dribbling training places the player and the position set on node 0 here, so
					// the intro already shows the start position.
					activeNode = waypointManager.GetDribblingNode(0);
					player.Teleport(activeNode);
					dribblingPositions.Move(activeNode);
					boyPana.Initialize();
					cameraDirector.SetIntroPosition(true);
					break;

				case LevelType.TrainingShooting:
					enemy.SetActive(false);
					croco.gameObject.SetActive(true);
					boyPana.gameObject.SetActive(false);
					gardo.gameObject.SetActive(false);
					// Crocodile gets BallExplode as its callback, which explodes the ball and
					// resets the shooting camera.
					croco.Initialize(BallExplode);

					player.Teleport(waypointManager.GetDribblingNode(0));
					cameraDirector.SetIntroPosition(true);
					break;

				// Dunking training places no one here; StartPhase(DUNKING) teleports the player
				// later.
				case LevelType.TrainingDunking:
					enemy.SetActive(false);
					croco.gameObject.SetActive(false);
					boyPana.gameObject.SetActive(false);
					gardo.gameObject.SetActive(true);
					cameraDirector.SetIntroPosition(true);
					break;

				case LevelType.OneVersusOne:
				case LevelType.TrainingBlocking:
					enemy.SetActive(true);
					croco.gameObject.SetActive(false);
					boyPana.gameObject.SetActive(false);
					gardo.gameObject.SetActive(false);
					cameraDirector.SetIntroPosition(false);
					break;
			}

			yield return new WaitForSeconds(1.0f);

			loadingScreen.SetActive(false);
			// Guarantees normal time speed before the intro starts.
			Resume();

			StartIntro();
		}

		private void OnDestroy()
		{
			GameSignals.OnShotBallRelease.RemoveListener(OnBallShotRelease);
			GameSignals.OnEnemyShootStarted.RemoveListener(OnEnemyShootStarted);
			GameSignals.OnAnimationBallRelease.RemoveListener(OnAnimationBallRelease);
			GameSignals.OnDunkingSwitchPosition.RemoveListener(SwitchDunkingPosition);
			GameSignals.OnUpdatePerformanceCount.RemoveListener(OnUpdatePerformanceCount);

			transitionEndHandshake = null;
			moveEndHandshake = null;
			// Time.timeScale is global and outlives the scene, so it is restored here to keep a
			// paused value from carrying into the next scene.
			Resume();

			Factory.Clean<EnvironmentManager>();
		}

		public void RegisterListeners(Handshake transitionEnd)
		{
			transitionEndHandshake = transitionEnd;
		}

		public void RegisterMoveEnd(Handshake moveEnd)
		{
			moveEndHandshake = moveEnd;
		}

		public void ResetMoveEnd()
		{
			moveEndHandshake = null;
		}

		/// <summary>
		/// This is handed to dribbling and sidestep moves as their end callback, so the registered
		/// handshake fires when the character's move finishes. With nothing registered, it does
		/// nothing.
		/// </summary>
		public void OnMovementFinished()
		{
			if (moveEndHandshake != null)
			{
				moveEndHandshake();
			}
		}

		public void Pause()
		{
			// A time scale of 0 also stops FixedUpdate, so Actor movement and scaled waits freeze
			// until Resume is called.
			Time.timeScale = 0.0f;
		}

		public void Resume()
		{
			Time.timeScale = 1.0f;
		}

        public void BallExplode()
		{
			ball.Explode();
			cameraDirector.ResetShootingCamera();
		}

		public void StartIntro()
		{
			switch (currentEnvironmentType)
			{
				case LevelType.TrainingDribbling:
					cameraDirector.PlayIntro(GamePhase.DRIBBLING);
					boyPana.PlayIntro();
					break;

				case LevelType.TrainingShooting:
					cameraDirector.PlayIntro(GamePhase.SHOOTING);
					croco.PlayIntro();
					break;

				case LevelType.TrainingDunking:
					cameraDirector.PlayIntro(GamePhase.DUNKING);
					gardo.PlayIntro();
					break;

				case LevelType.OneVersusOne:
				case LevelType.TrainingBlocking:
					cameraDirector.PlayIntro(GamePhase.BLOCKING);
					break;
			}
		}

		public void ShowGameEndTransition(bool win)
		{
			dribblingPositions.Pause();
			AudioPlayer audioPlayer = Factory.Get<AudioPlayer>();
			audioPlayer.PlaySFXFadeBgm((win) ? SFX.Safe : SFX.Stripped, 1.0f);

			if(currentEnvironmentType == LevelType.OneVersusOne)
            {
				// The transition is chosen by result and mode: vertical rotations in
				// one-versus-one, horizontal ones otherwise, focusing on the ring for a win and on
				// the player for a loss.
				Factory.Get<TransitionWindow>().Queue((win) ? TransitionAnimationType.ROTATE_VERTICAL_RING : TransitionAnimationType.ROTATE_VERTICAL_PLAYER);
			}
			else
            {
				Factory.Get<TransitionWindow>().Queue((win) ? TransitionAnimationType.ROTATE_HORIZONTAL_RING : TransitionAnimationType.ROTATE_HORIZONATL_PLAYER);
			}

			// Resume lets the transition and any scaled-time waits run even if the game was paused
			// when it ended.
			Resume();

			player.SetResultAnim(win);
			// The enemy gets the opposite result, so exactly one side plays the win animation.
			enemy.SetResultAnim(!win);
			ball.SetParent(transform, true);
			ball.Release();
		}

		public void PlaySecondWindAnimations()
		{
			// Clearing the queue first makes the gaze animation play next instead of after
			// whatever was already queued.
			Factory.Get<TransitionWindow>().ClearQueue();
			Factory.Get<TransitionWindow>().Queue(TransitionAnimationType.GAZE_PLAYER);
			Factory.Get<AudioPlayer>().PlaySFX(SFX.SecondWind);
		}

		public void OnBallShotRelease(ISignalParameters parameters)
		{
			// After a BLOCK command this flag is true, so the release signal from a shot that is
			// about to be blocked does not launch the ball normally.
			if(!overrideShotDelegate)
            {
				SetBallShoot(true);
				cameraDirector.SetBlockingShot();
			}
		}

		public void OnEnemyShootStarted(ISignalParameters parameters)
        {
			// A one-shot permission: it is cleared after use, so each BLOCK command produces at
			// most one block. About 0.6 s after the player's block starts, the ball is sent to the
			// player's hand.
			if(allowBlocking)
			{
				player.Block(true, 0);
				Factory.Get<CoroutineHelper>().StartProcess(0.6f, SetBallBlocked, gameObject);
				allowBlocking = false;
			}
		}

		public void OnAnimationBallRelease(ISignalParameters parameters)
		{
			ball.SetParent(transform, true);
			ball.Release();
		}

		public void SwitchDunkingPosition(ISignalParameters parameters)
		{

		}

		public void OnUpdatePerformanceCount(ISignalParameters parameters)
		{
			player.PlayPerformanceIncreaseVFX();
		}
		#region GameManager Commands
		//Actions called by GameManager
		public void StartPhase(GamePhase phase)
		{
			// The camera switches before any characters or the ball are placed for the new phase.
			cameraDirector.SwitchPhase(phase, currentEnvironmentType);

			switch (phase)
			{
				case GamePhase.DRIBBLING:
					dribblingPositions.gameObject.SetActive(true);

					SetBallHandler(player, enemy);
					// Entering the offensive group resets the node index to 0, matching the node-0
					// teleport just below.
					SetMovementState(MovementState.OFFENSIVE_GROUP);
					activeNode = waypointManager.GetDribblingNode(0);
					player.Teleport(activeNode);
					dribblingPositions.Move(activeNode);
					player.SwitchToNormalAnim();
					break;

				case GamePhase.SHOOTING:
					dribblingPositions.gameObject.SetActive(false);

					SetBallHandler(player, enemy);
					player.SwitchToNormalAnim();
					// In one-versus-one the player shoots from wherever dribbling ended and only
					// turns to the ring; other modes teleport to the main 3-point node.
					if(currentEnvironmentType == LevelType.OneVersusOne)
                    {
						player.transform.LookAt(ring.transform);
					}
					else
                    {
						activeNode = waypointManager.GetMain3PointNode();
						player.Teleport(activeNode);
					}
					break;

				case GamePhase.DUNKING:
					dribblingPositions.gameObject.SetActive(false);

					// When the dunking flag is set, the ball goes to the player's dunking hold
					// point.
					SetBallHandler(player, enemy, true);
					player.Teleport(waypointManager.GetDunkingNode());
					if(currentEnvironmentType == LevelType.OneVersusOne)
                    {
						// An enemy is placed for the dunk only in one-versus-one.
						enemy.Teleport(waypointManager.GetDunkingEnemyNode());
					}
					player.SwitchToDunkingAnim();
					cameraDirector.DunkReset();
					gardo.PlayIdle();
					break;

				case GamePhase.BLOCKING:
					dribblingPositions.gameObject.SetActive(false);

					SetBallHandler(enemy, player);
					// FREE_POSITION picks a random node, but activeNode is set to the main 3-point
					// node right after, so the enemy starts there.
					SetMovementState(MovementState.FREE_POSITION);
					activeNode = waypointManager.GetMain3PointNode();
					enemy.Teleport(activeNode);
					player.SwitchToNormalAnim();
					break;
			}
		}

		public void DribblingCommand(GameCommand command)
		{
			switch (command.Type)
			{
				case GameCommandType.IDLE:
					break;

				case GameCommandType.LEFT:
					if (command.FromPlayer)
                    {
						// Sidesteps use currentSideStepSpeed (1.5 after loading) and report their
						// end through OnMovementFinished.
						player.DribbleLeft(OnMovementFinished, currentSideStepSpeed);
					}
					else if (command.FromEnemy)
                    {
						enemy.SidestepLeft(false, OnMovementFinished, currentSideStepSpeed);
					}
					break;

				case GameCommandType.RIGHT:
					if (command.FromPlayer)
					{
						player.DribbleRight(OnMovementFinished, currentSideStepSpeed);
					}
					else if (command.FromEnemy)
					{
						enemy.SidestepRight(false, OnMovementFinished, currentSideStepSpeed);
					}
					break;

				case GameCommandType.FORWARD:
					currentNodeGroupIndex++;
					// Wrap-around happens only in dribbling training. With MaxDribblingNodeIndex 3
					// the index goes 1, 2, then 3 wraps to 0; other modes keep counting.
					if (currentEnvironmentType == LevelType.TrainingDribbling && currentNodeGroupIndex >= waypointManager.MaxDribblingNodeIndex)
					{
						currentNodeGroupIndex = 0;
					}

					activeNode = waypointManager.GetDribblingNode(currentNodeGroupIndex);

					// Only one-versus-one moves the player and position set forward. Other modes
					// update activeNode alone.
					if (currentEnvironmentType == LevelType.OneVersusOne)
					{
						player.DribbleForward(activeNode);

						dribblingPositions.Move(activeNode);
					}
					break;

				case GameCommandType.SHOOT:
					break;

				case GameCommandType.STEAL:
					if(currentEnvironmentType == LevelType.OneVersusOne)
                    {
						Factory.Get<TransitionWindow>().Queue(TransitionAnimationType.STEAL);
					}
					enemy.Steal();
					break;
			}
		}

		public void ShootingCommand(GameCommand command)
		{
			switch (command.Type)
			{
				case GameCommandType.IDLE:
					break;

				case GameCommandType.SHOOT:
					if (currentEnvironmentType == LevelType.OneVersusOne)
                    {
						Factory.Get<TransitionWindow>().Queue(TransitionAnimationType.SHOOT);
					}
					// The ball leaves about 0.7 s after the shot starts, so it launches partway
					// through the player's shooting animation. The enemy's block attempt comes at
					// 0.5 s, just before that.
					Factory.Get<CoroutineHelper>().StartProcess(0.7f, () => { SetBallShoot(true); });

					player.Shoot();
					if (currentEnvironmentType == LevelType.TrainingBlocking || currentEnvironmentType == LevelType.OneVersusOne)
					{
						Factory.Get<CoroutineHelper>().StartProcess(0.5f, () => { enemy.Block(); }, gameObject);
					}
					cameraDirector.ShootingEnd();
					break;

				case GameCommandType.MISS:
					// On a miss the enemy reacts earlier (0.3 s) than on a made shot; the ball is
					// still released at 0.7 s.
					Factory.Get<CoroutineHelper>().StartProcess(0.7f, () => { SetBallMiss(true); }, gameObject);

					player.Shoot();
					if (currentEnvironmentType == LevelType.TrainingBlocking || currentEnvironmentType == LevelType.OneVersusOne)
					{
						Factory.Get<CoroutineHelper>().StartProcess(0.3f, () => { enemy.Block(); }, gameObject);
					}
					cameraDirector.ShootingEnd();
					break;

				case GameCommandType.LEFT:
					if(command.FromPlayer)
                    {
						player.SidestepLeft(true, null, 1.5f);
					}
					else if(command.FromEnemy)
                    {
						enemy.SidestepLeft(true, null, 1.5f);
                    }
					break;

				case GameCommandType.RIGHT:
					if(command.FromPlayer)
					{
						player.SidestepRight(true, null, 1.5f);
					}
					else if(command.FromEnemy)
					{
						enemy.SidestepRight(true, null, 1.5f);
					}
					break;

				case GameCommandType.BLOCK:
					// The ball is launched without the follow camera, and the player's shoot
					// animation plays as usual.
					SetBallShoot(false);
					player.Shoot();
					break;
			}
		}

		public void DunkingCommand(GameCommand command)
		{
			switch (command.Type)
			{
				//Dunk Successful
				case GameCommandType.SHOOT:
					player.Dunk(true);
					cameraDirector.DunkEnd(true);
					ring.PlayNetAnimation(true);
					ball.PlayShotVFX(Ball.ShotVFXType.DUNK_EXPLOSION);
					break;

				case GameCommandType.MISS:
					player.Dunk(false);
					cameraDirector.DunkEnd(false);
					gardo.PlayLose();
					ring.PlayNetAnimation(true);
					break;

				//Dunk Start
				case GameCommandType.FORWARD:
					ball.Stop();
					// Starting a dunk moves the ball into the dunk hold point. The animation speed
					// comes from the level's trace time window for the current pattern's
					// difficulty.
					ball.SetParent(player.DunkingBallPosition, false);
					LevelData levelData = Factory.Get<LevelManager>().Level;
					DunkingLevel dunkingLevel = Factory.Get<DunkingLevel>();
					float loopTime = levelData.DunkingTraceTimeWindow(dunkingLevel.Pattern.Difficulty);
					player.SetDunkingAnimSpeed(loopTime);
					if(currentEnvironmentType == LevelType.OneVersusOne)
                    {
						Factory.Get<TransitionWindow>().Queue(TransitionAnimationType.DUNK);
						Factory.Get<CoroutineHelper>().StartProcess(TransitionDunk.TOTAL_TIME, () => 
						{ 
							player.StartDunk(false);
							cameraDirector.DunkAirTime();
						}, gameObject);
					}
					else
                    {
						// The flag passed to StartDunk is true only in dunking training.
						player.StartDunk(currentEnvironmentType == LevelType.TrainingDunking);
						cameraDirector.DunkRunIntro();
                    }
					break;

				//Dunk Blocked
				case GameCommandType.BLOCK:
					gardo.PlayWin();
					break;
			}
		}

		public void BlockingCommand(GameCommand command)
		{
			switch (command.Type)
			{
				case GameCommandType.IDLE:
					cameraDirector.SetBlockingInputWait();
					break;

				case GameCommandType.BLOCK:
					if(currentEnvironmentType == LevelType.OneVersusOne)
					{
						Factory.Get<TransitionWindow>().Queue(TransitionAnimationType.BLOCK);
					}
					ball.Stop();
					ball.SetParent(enemy.BallPosition, false);
					// Both flags take effect when the enemy's shot signals arrive:
					// OnEnemyShootStarted runs the block, and OnBallShotRelease skips the normal
					// launch.
					allowBlocking = true;
					enemy.Shoot();
					overrideShotDelegate = true;
					break;

				case GameCommandType.ATTEMPT_BLOCK:
					cameraDirector.SetBlockingIdle();
					player.Block(false, player.SideStepPosition - enemy.SideStepPosition * -1);
					break;

				case GameCommandType.STEAL:
					player.Steal();
					break;

				case GameCommandType.LEFT:
					if (command.FromPlayer)
					{
						cameraDirector.SetBlockingIdle();
						player.SidestepLeft(true, null, 1.5f);
					}
					else if(command.FromEnemy)
                    {
						enemy.SidestepLeft(true, null, 1.5f);
					}
					break;

				case GameCommandType.RIGHT:
					cameraDirector.SetBlockingIdle();
					if (command.FromPlayer)
					{
						cameraDirector.SetBlockingIdle();
						player.SidestepRight(true, null, 1.5f);
					}
					else if(command.FromEnemy)
					{
						enemy.SidestepRight(true, null, 1.5f);
					}
					break;

				case GameCommandType.SHOOT:
					ball.Stop();
					ball.SetParent(enemy.BallPosition, false);
					// Clearing the override lets the enemy's release signal launch the ball
					// through SetBallShoot. Clearing allowBlocking stops a leftover block
					// permission from triggering.
					overrideShotDelegate = false;
					allowBlocking = false;
					enemy.Shoot();
					break;

				case GameCommandType.MISS:
					cameraDirector.SetBlockingShot();
					ball.Stop();
					ball.SetParent(enemy.BallPosition, false);
					// MISS clears only the override; allowBlocking keeps whatever value it had.
					overrideShotDelegate = false;
					enemy.Shoot();
					break;

				case GameCommandType.FAKE_LEFT:
					enemy.FakeLeft();
					break;

				case GameCommandType.FAKE_RIGHT:
					enemy.FakeRight();
					break;

				case GameCommandType.FAKE_SHOOT:
					enemy.FakeShoot();
					break;
			}
		}
		#endregion

		#region Move Positions
		private void SetMovementState(MovementState newMovementState)
		{
			currentMovementState = newMovementState;
			switch (currentMovementState)
			{
				case MovementState.FREE_POSITION:
					// FREE_POSITION chooses a random node; OFFENSIVE_GROUP restarts the node-group
					// index so the next FORWARD goes to node 1.
					activeNode = waypointManager.GetRandomNode();
					break;
				case MovementState.OFFENSIVE_GROUP:
					currentNodeGroupIndex = 0;
					break;
			}
		}
		#endregion

		#region Ball
		private void SetBallHandler(Character offensive, Character defensive, bool dunking = false)
		{
			offensive.SetOffending();
			// Defensive roles are assigned only to active characters, so a disabled enemy in
			// training modes is skipped.
			if(defensive.isActiveAndEnabled)
			{
				defensive.SetDefending();
			}
			ball.Stop();

			if (dunking)
			{
				ball.SetParent(player.DunkingBallPosition, false);
			}
			else
			{
				ball.SetParent(offensive.BallPosition, false);
			}
			// Zeroing the local position snaps the ball onto its new parent's hold point.
			ball.transform.localPosition = Vector3.zero;
		}

		private void SetBallShoot(bool cameraFollow)
		{
			ball.SetParent(transform, true);
			ball.Shoot(true);

			if (cameraFollow)
			{
				cameraDirector.SwitchToShotCamera(currentEnvironmentType == LevelType.OneVersusOne);

				// The shooting camera goes back to normal 1.3 s after the follow shot begins.
				Factory.Get<CoroutineHelper>().StartProcess(1.3f, () => { cameraDirector.ResetShootingCamera(); }, gameObject);
			}
		}

		private void SetBallMiss(bool cameraFollow)
		{
			ball.SetParent(transform, true);
			ball.Shoot(false);

			// In shooting training, Crocodile reacts to the miss and the miss camera is used, so
			// the 1.3 s camera reset below is scheduled only in the other modes.
			if (currentEnvironmentType == LevelType.TrainingShooting)
			{
				croco.PlayShoot();
			}

			if (cameraFollow)
			{
				if (currentEnvironmentType == LevelType.TrainingShooting)
				{
					cameraDirector.SwitchToMissCamera();
				}
				else
                {
					cameraDirector.SwitchToShotCamera(currentEnvironmentType == LevelType.OneVersusOne);

					Factory.Get<CoroutineHelper>().StartProcess(1.3f, () => { cameraDirector.ResetShootingCamera(); }, gameObject);
				}
			}
		}

		private void SetBallBlocked()
		{
			ball.SetParent(transform, true);
			// The ball is fired at the player's blocking hand, and the enemy plays its blocked
			// reaction.
			ball.ShootAt(player.BlockHandPosition.position);
			ball.PlayBlocked();

			enemy.Blocked();

			Factory.Get<AudioPlayer>().PlaySFX(SFX.HandHit1);

			//Reset game loop after 2.5s
			Factory.Get<CoroutineHelper>().StartProcess(2.5f, () => { GameSignals.OnBlockingResolved.Dispatch(); }, gameObject);
		}
		#endregion
	}
}
