/*
 * Declares the game's event channels as static readonly Signal instances, each built with its own
 * field name as its label; any class reaches them statically to add or remove listeners and to
 * dispatch. GameStateManager, for example, listens to OnIntroCameraEnded to begin the first phase
 * and dispatches OnTransitionEnded after each state change. Being static, the channels live beyond
 * any one scene object, and GameStateManager removes its listener again in OnDestroy.
 */
using Common.Signal;
using UnityEngine.Advertisements;
namespace Garrovio
{
    public class GameSignals
    {
		/// <summary>
		/// Gesture channels: updating recognition, setting the gesture to check, and one channel
		/// per recognized kind, namely swipe, tap, long press, pinch and generic gesture.
		/// </summary>
		public static readonly Signal OnUpdateGestureRecognition = new Signal("OnUpdateGestureRecognition");
		public static readonly Signal OnSetGestureToCheck = new Signal("OnSetGestureToCheck");
		public static readonly Signal OnSwipeRecognized = new Signal("OnSwipeRecognized");
		public static readonly Signal OnTapRecognized = new Signal("OnTapRecognized");
		public static readonly Signal OnLongPressRecognized = new Signal("OnLongPressRecognized");

		public static readonly Signal OnPinchedRecognized = new Signal("OnPinchedRecognized");

		public static readonly Signal OnGestureRecognized = new Signal("OnGestureRecognized");


		public static readonly Signal OnButtonClicked = new Signal("OnButtonClicked");
		/// <summary>
		/// Blocking and dribbling action updates come as separate player and enemy channels.
		/// </summary>
		public static readonly Signal OnUpdatePlayerBlockingActions = new Signal("OnUpdatePlayerBlockingActions");
		public static readonly Signal OnUpdateEnemyBlockingActions = new Signal("OnUpdateEnemyBlockingActions");


		public static readonly Signal OnUpdatePlayerDribblingActions = new Signal("OnUpdatePlayerDribblingActions");
		public static readonly Signal OnUpdateEnemyDribblingActions = new Signal("OnUpdateEnemyDribblingActions");

        public static readonly Signal OnPlayerShoots = new Signal("OnPlayerShoots");
		public static readonly Signal OnRoutineTrigger = new Signal("OnRoutineTrigger");

        /// <summary>
        /// Dispatched from GameStateManager.OnTransitionEnded, which runs from the timer SetState
        /// starts and is also handed to EnvironmentManager.RegisterListeners.
        /// </summary>
        public static readonly Signal OnTransitionEnded = new Signal("OnTransitionEnded");
        public static readonly Signal OnShowExplossion = new Signal("OnShowExplossion");

        public static readonly Signal OnUpdateShootCount = new Signal("OnUpdateShootCount");
        public static readonly Signal OnUpdateBallCount = new Signal("OnUpdateBallCount");
        public static readonly Signal OnUpdateMaxBalls = new Signal("OnUpdateMaxBalls");
        public static readonly Signal OnUpdatePerformanceCount = new Signal("OnUpdatePerformanceCount");
        public static readonly Signal OnDeductBallCount = new Signal("OnDeductBallCount");
        public static readonly Signal OnTogglePause = new Signal("OnTogglePause");
        public static readonly Signal OnBallShoot = new Signal("OnBallShoot");
        public static readonly Signal OnBallMiss = new Signal("OnBallMiss");
        public static readonly Signal OnBallBounce = new Signal("OnBallBounce");
        public static readonly Signal OnDeathNodeBurst = new Signal("OnDeathNodeBurst");
        public static readonly Signal OnShowFeedBack = new Signal("OnShowFeedBack");
        public static readonly Signal OnBlockingResolved = new Signal("OnBlockingResolved");

        public static readonly Signal OnEnemyShootStarted = new Signal("OnEnemyShootStarted");
        public static readonly Signal OnShotBallRelease = new Signal("OnShotBallRelease");
        public static readonly Signal OnAnimationBallRelease = new Signal("OnAnimationBallRelease");

		public static readonly Signal OnDunkingSwitchPosition = new Signal("OnDunkingSwitchPosition");
        public static readonly Signal OnDunkAirTimeStarted = new Signal("OnDunkAirTimeStarted");

        /// <summary>
        /// GameStateManager listens here; its handler reads the level's phase from LevelManager and
        /// starts it.
        /// </summary>
        public static readonly Signal OnIntroCameraEnded = new Signal("OnIntroCameraEnded");
        public static readonly Signal OnCinematicNext = new Signal("OnCinematicNext");
        public static readonly Signal OnUpdateLoadingInfo = new Signal("OnUpdateLoadingInfo");
	}
}
