/*
 * Runs the player's shooting turn on a Common.Fsm state machine built in Awake. On the end of a
 * transition the machine goes from Idle to Waiting, which leads to Shoot when a swipe was made or
 * to Steal when none was. Either path then reaches ChangePhase, which returns to Idle, directly or
 * through PrepareForNextAction. Enabling subscribes to the ball and transition signals, registers
 * the component in Factory and, one frame later, sets a random meter target on the shooting panel.
 * A shot reads the panel's result and sends a shoot or miss command to GameStateManager, and the
 * resulting ball signals update session counts and, after half a second, finish the turn with
 * BLOCKING as the next phase. Update ticks the machine only while the GameIsPaused resolver exists
 * and reports false.
 */
using Garrovio.Data;
using Garrovio.Environment;
using Garrovio.Gameplay;
using Garrovio.Kernel;
using Garrovio.Tutorial;
using Common.Extensions;
using Common.Fsm;
using Common.Fsm.Action;
using Common.Query;
using Common.Signal;
using Common.Utils;
using System.Collections;
using UnityEngine;

namespace Garrovio
{
    public class ShootingLogic : GameplayLogic, IGameplayLogic
    {
        #region Constants

        /// <summary>
        /// The integer timing constants fit together: 25 updates of 40 each make up the 1000 of
        /// ONE_SECOND. WAIT_TIME_FOR_ANIMATION is doubled to 2000 for the steal wait.
        /// </summary>
        public const int UPDATE_RATE = 25;
        public const int FRAME_DELTA_TIME = 40;
        public const int WAIT_TIME_FOR_ANIMATION = 1000;
        public const int ONE_SECOND = 1000;

        public const float BALL_TRAVEL_DURATION = 2f;

        /// <summary>
        /// IDLE must match the name of the "Idle" state added in PrepareFsm, because fsm.Start
        /// looks the state up by this string. PREPARE_FOR_NEXT_ACTION serves as both a state name
        /// and an event name, and the others are event names used in the transition table.
        /// </summary>
        private const string IDLE = "Idle";
        private const string START = "Start";
        private const string ON_TIMER_DONE = "OnTimerDone";
        private const string ON_SHOOT = "OnShoot";
        private const string PREPARE_FOR_NEXT_ACTION = "PrepareForNextAction";
        private const string FINISH = "Finish";
        private const string CANCEL_ACTION = "CancelAction";

        private const float WAIT_DURATION = 3f;
        #endregion

        #region Member Fields

        /// <summary>
        /// Set from LevelManager in Start.
        /// </summary>
        public LevelType currentLevelType;

        /// <summary>
        /// One command object per kind is reused for every turn. Shoot and miss are marked as
        /// coming from the player, and steal as coming from the enemy.
        /// </summary>
        private readonly GameCommand shootCommand = new GameCommand { FromPlayer = true, Type = GameCommandType.SHOOT };
        private readonly GameCommand missCommand = new GameCommand { FromPlayer = true, Type = GameCommandType.MISS };
        private readonly GameCommand stealCommand = new GameCommand { FromEnemy = true, Type = GameCommandType.STEAL };
        private ShootingGestureLogic gestureLogic;
        private Common.Fsm.Fsm fsm;
        /// <summary>
        /// Written just before FINISH by the steal wait and by OnShotConcluded, and read by the
        /// ChangePhase state when the level is not a training module.
        /// </summary>
        private GamePhase nextPhase;
        #endregion

        #region Unity Messages
        /// <summary>
        /// The machine is built before base.Awake, so it exists before OnEnable subscribes handlers
        /// that send events to it. PrepareFsm also fetches its services from Factory at this point.
        /// </summary>
        protected override void Awake()
        {
            PrepareFsm();

            base.Awake();
        }

        void Start()
        {
            //prepare gestureLogic
            gestureLogic = GetComponent<ShootingGestureLogic>();
            // The Waiting and WaitingIdle states call into gestureLogic, so it must be present on
            // the same object.
            Assertion.AssertNotNull(gestureLogic);

            currentLevelType = Factory.Get<LevelManager>().LevelType;
        }

        /// <summary>
        /// base.Update and the machine both freeze while the game is paused. They also freeze when
        /// no GameIsPaused resolver is registered, which happens before GameKernelRoot.Awake and
        /// after its OnDestroy.
        /// </summary>
        protected override void Update()
        {
            if (!QuerySystem.HasResolver(QueryName.GameIsPaused)
                || QuerySystem.Query<bool>(QueryName.GameIsPaused))
            {
                return;
            }

            base.Update();

            if (fsm != null)
            {
                fsm.Update();
            }
        }

        /// <summary>
        /// OnBallShoot and OnBallMiss each get two listeners: a counter update and OnShotConcluded,
        /// which ends the turn for a hit and a miss alike.
        /// </summary>
        void OnEnable()
        {
            //register callback
            GameSignals.OnBallShoot.AddListener(OnBallShoot);
            GameSignals.OnBallMiss.AddListener(OnBallMiss);
            GameSignals.OnTransitionEnded.AddListener(OnTransitionEnded);

            GameSignals.OnBallShoot.AddListener(OnShotConcluded);
            GameSignals.OnBallMiss.AddListener(OnShotConcluded);

            // The meter target is rebuilt each time the component is enabled.
            StartCoroutine(StartShootingLogic());

            Factory.Register<ShootingLogic>(this);
        }

        /// <summary>
        /// The listeners removed here are the same ones OnEnable added, and the Factory entry is
        /// cleaned so ShootingLogic cannot be fetched while disabled.
        /// </summary>
        void OnDisable()
        {
            //de-register callback
            GameSignals.OnBallShoot.RemoveListener(OnBallShoot);
            GameSignals.OnBallMiss.RemoveListener(OnBallMiss);
            GameSignals.OnTransitionEnded.RemoveListener(OnTransitionEnded);

            GameSignals.OnBallShoot.RemoveListener(OnShotConcluded);
            GameSignals.OnBallMiss.RemoveListener(OnShotConcluded);

            Factory.Clean<ShootingLogic>();
        }
        #endregion

        private void ProcessAction(GameCommand command)
        {
        }

        /// <summary>
        /// Runs deferred from the Shoot state. A paused kernel sends CANCEL_ACTION, which moves
        /// Shoot to WaitingIdle so the player can swipe again. Otherwise it acts only while the
        /// meter is still running: it stops the meter and sends a shoot command on success, or
        /// bumps the miss counter and sends a miss command. With the meter stopped, nothing is sent
        /// here and the machine stays in Shoot.
        /// </summary>
        private void DoShootAction()
        {
            if (Factory.Get<GameKernelRoot>().IsPaused)
            {
                Debug.Log("Shooting => Canceling shot action.");
                fsm.SendEvent(CANCEL_ACTION);
                return;
            }

            // This is a direct cast, so it throws if the current panel is not a UIPanelShooting.
            UIPanelShooting panel = (UIPanelShooting)Factory.Get<UIManager>().CurrentPanel;
            float result = panel.GetActionResultPercentage() * 100f;
            if (panel.IsRunning)
            {
                panel.StopPingPong();

                if (panel.GetActionResult())
                {
                    GameStateManager.Instance.OnUserInput(shootCommand);
                }
                else
                {
                    Factory.Get<SessionData>().ShootingMissCount.Value += 1;
                    GameStateManager.Instance.OnUserInput(missCommand);
                }
            }
        }

        /// <summary>
        /// Runs from OnEnable.
        /// </summary>
        private IEnumerator StartShootingLogic()
        {
            //1. Wait for the end of the frame to allow Transition to enable the necessary game objects.
            yield return new WaitForEndOfFrame();

            //2. Set target value
            UpdateShootingValues();
        }

        /// <summary>
        /// Example: a ShootingInitialSwipeLength of 20 gives a swipe length of 0.2, and a random
        /// draw of 65 from the 30 to 100 range gives a target of 0.65. The target therefore always
        /// lies between 0.3 and 1.0.
        /// </summary>
        private void UpdateShootingValues()
        {
            //retrieve panel
            UIPanelShooting panel = (UIPanelShooting)Factory.Get<UIManager>().CurrentPanel;

            //retrieve level data
            LevelData level = Factory.Get<LevelManager>().Level;

            //generate random target value
            Common.Utils.Random random = Factory.Get<Common.Utils.Random>();

            float min = 30f;
            float max = 100f;
            float swipeLength = level.ShootingInitialSwipeLength / max;
            float mainDefaultValue = UnityEngine.Random.Range(min, max) / max;

            // The panel target and the slider target receive the same pair of values. The
            // ping-pong meter starts with the level's ShootingMeterDuration before any input
            // arrives.
            panel.SetTarget(mainDefaultValue, swipeLength);
            panel.StartPingPong(level.ShootingMeterDuration);
            panel.UpdateShootingSliderTarget(mainDefaultValue, swipeLength);
        }

        /// <summary>
        /// Input is ignored unless the shooting panel is the current panel. ON_SHOOT is only mapped
        /// from Waiting and WaitingIdle in the transition table.
        /// </summary>
        public void OnUserInput()
        {
            if (!(Factory.Get<UIManager>().CurrentPanel is UIPanelShooting))
            {
                return;
            }

            fsm.SendEvent(ON_SHOOT);
        }

        #region IGameplayLogic implementation
        /// <summary>
        /// Clears the inherited currentRoutine reference.
        /// </summary>
        override public void Initialize()
        {
            currentRoutine = null;
        }
        #endregion

        /// <summary>
        /// Each successful shot signal raises both the performance count and the shoot count by
        /// one.
        /// </summary>
        private void OnBallShoot(ISignalParameters paraeters)
        {
            Factory.Get<SessionData>().IncrementPerformanceCount();
            Factory.Get<SessionData>().IncrementShootCount();
        }

        /// <summary>
        /// Each miss signal costs one ball.
        /// </summary>
        private void OnBallMiss(ISignalParameters paraeters)
        {
            Factory.Get<SessionData>().DeductBallCount();
        }

        /// <summary>
        /// The end of a transition is what starts a turn: START moves the machine from Idle to
        /// Waiting.
        /// </summary>
        private void OnTransitionEnded(ISignalParameters parameters)
        {
            Factory.Get<UIManager>().ShowActionTimerSlider(false);
            fsm.SendEvent(START);
        }

        /// <summary>
        /// After a 0.5 second delay this sets BLOCKING as the next phase and sends FINISH, which
        /// moves Shoot to ChangePhase. ShootingShootCount goes up for a hit and a miss alike,
        /// because both ball signals route here.
        /// </summary>
        private void OnShotConcluded(ISignalParameters parameters)
        {
           Factory.Get<CoroutineHelper>().StartProcess(0.5f, () =>
            {
                nextPhase = GamePhase.BLOCKING;
                fsm.SendEvent(FINISH);
                Factory.Get<SessionData>().ShootingShootCount.Value += 1;
            
            },gameObject);
        }

        private void PrepareFsm()
        {
            // The machine's name is ShootingFsm.
            fsm = new Common.Fsm.Fsm("ShootingFsm");

            // These references are captured once at Awake time. The Steal and ChangePhase closures
            // use the captured sessionData, while the other closures fetch their services from
            // Factory each time they run.
            UIManager uiManager = Factory.Get<UIManager>();
            PlayerData playerData = Factory.Get<PlayerData>();
            SessionData sessionData = Factory.Get<SessionData>();

            // The state named "Idle" must keep this exact name to match the IDLE constant used by
            // fsm.Start.
            FsmState idle = fsm.AddState("Idle");
            FsmState waiting = fsm.AddState("Waiting");
            FsmState waitingIdle = fsm.AddState("WaitingIdle");
            FsmState steal = fsm.AddState("Steal");
            FsmState shoot = fsm.AddState("Shoot");
            FsmState changePhase = fsm.AddState("ChangePhase");
            FsmState prepareForNextAction = fsm.AddState(PREPARE_FOR_NEXT_ACTION);

            //Idle
            idle.AddAction(new FsmDelegateAction(idle, (FsmState owner) =>
            {
            }));

            //Waiting

            waiting.AddAction(new FsmDelegateAction(waiting,
                                                    (FsmState owner) =>
                                                    {
                                                        // The first delegate begins a turn: it starts
                                                        // gesture tracking, zeroes and enables the accuracy
                                                        // slider, plays the timer tick and, on the shooting
                                                        // tutorial's target level, asks for the swipe
                                                        // tutorial.
                                                        gestureLogic.StartGestureTracking();

                                                        UIPanelShooting panel = Factory.Get<UIManager>().CurrentPanel as UIPanelShooting;
                                                        panel.SetAccuracySlider(0);
                                                        panel.UpdateSliderStatus(true);

                                                        //play SFX for Timer
                                                        Factory.Get<AudioPlayer>().PlaySFX(SFX.TimerTick);

                                                        if (ShootingTutorial.IsTargetLevel())
                                                        {
                                                            TutorialSignal.SHOW_SWIPE_TUTORIAL.Dispatch();
                                                        }
                                                    },
                                                    (FsmState owner) =>
                                                    {
                                                        //if user has not yet input an action and done is true, send event
                                                        if (!gestureLogic.DoneInput)
                                                        {
                                                            //check for input
                                                            if (gestureLogic.HasInpute)
                                                            {
                                                                // HasInpute chooses between the shot path and the
                                                                // steal path, and the timer-end sound plays on
                                                                // either branch.
                                                                owner.SendEvent(ON_SHOOT);
                                                            }
                                                            else
                                                            {
                                                                owner.SendEvent(ON_TIMER_DONE);
                                                            }

                                                            //play SFX for timer end
                                                            Factory.Get<AudioPlayer>().PlaySFX(SFX.TimerEnd);
                                                        }
                                                    },
                                                    (FsmState owner) =>
                                                    {
                                                        // The third delegate stops gesture tracking when the
                                                        // machine leaves Waiting for Shoot or Steal.
                                                        gestureLogic.StopGestureTracking();
                                                    })
            );

            //WaitingIdle
            waitingIdle.AddAction(new FsmDelegateAction(waitingIdle,
                                                    (FsmState owner) =>
                                                    {
                                                        // Same as Waiting but without the tick sound or
                                                        // tutorial prompt. It is reached only through
                                                        // CANCEL_ACTION after a shot was tried during a
                                                        // pause, and it leads to Shoot or Steal like
                                                        // Waiting.
                                                        gestureLogic.StartGestureTracking();

                                                        UIPanelShooting panel = Factory.Get<UIManager>().CurrentPanel as UIPanelShooting;
                                                        panel.SetAccuracySlider(0);
                                                        panel.UpdateSliderStatus(true);
                                                    },
                                                    (FsmState owner) =>
                                                    {
                                                        //if user has not yet input an action and done is true, send event
                                                        if (!gestureLogic.DoneInput)
                                                        {
                                                            //check for input
                                                            if (gestureLogic.HasInpute)
                                                            {
                                                                // A swipe recorded during the retry leads back to
                                                                // Shoot, while no swipe leads to Steal.
                                                                owner.SendEvent(ON_SHOOT);
                                                            }
                                                            else
                                                            {
                                                                owner.SendEvent(ON_TIMER_DONE);
                                                            }

                                                            //play SFX for timer end
                                                            Factory.Get<AudioPlayer>().PlaySFX(SFX.TimerEnd);
                                                        }
                                                    },
                                                    (FsmState owner) =>
                                                    {
                                                // Stops gesture tracking when the machine leaves
                                                // WaitingIdle for Shoot or Steal.
                                                gestureLogic.StopGestureTracking();
                                                    })
            );
            //Steal
            {
                // The wait is built with FRAME_DELTA_TIME and re-armed each time Steal is entered.
                // When it finishes, the turn counts as lost: one ball is taken, BLOCKING is set as
                // the next phase, FINISH moves Steal to ChangePhase and the miss counter goes up.
                TimedWaitActionDelegate wait = new TimedWaitActionDelegate(steal, FRAME_DELTA_TIME,
                                                                            (FsmState owner) =>
                                                                            {
                                                                                // This deducts through the sessionData captured in
                                                                                // PrepareFsm, not a fresh Factory lookup.
                                                                                sessionData.DeductBallCount();
                                                                                nextPhase = GamePhase.BLOCKING;
                                                                                owner.SendEvent(FINISH);

                                                                                Factory.Get<SessionData>().ShootingMissCount.Value += 1;
                                                                            });

                // Arms the wait for 2000 (twice WAIT_TIME_FOR_ANIMATION) and sends the enemy's
                // steal command to GameStateManager.
                steal.AddAction(new FsmDelegateAction(steal,
                                                    (FsmState owner) =>
                                                    {
                                                        //wait 2s
                                                        wait.Init(WAIT_TIME_FOR_ANIMATION * 2);

                                                        //trigger steal action
                                                        GameStateManager.Instance.OnUserInput(stealCommand);
                                                    }));

                // The wait is added after the delegate action, so Init runs before the wait.
                steal.AddAction(wait);
            }

            //Shoot
            shoot.AddAction(new FsmDelegateAction(shoot,
                                                    (FsmState owner) =>
                                                    {
                                                        // The shot is resolved through
                                                        // CoroutineHelper.StartProcess rather than inside
                                                        // this action. The state only moves on through
                                                        // DoShootAction's CANCEL_ACTION or the later FINISH
                                                        // from OnShotConcluded.
                                                        Factory.Get<CoroutineHelper>().StartProcess(() =>
                                                        {
                                                            DoShootAction();

                                                            return;
                                                        }, gameObject);
                                                    }));

            // ChangePhase
            changePhase.AddAction(new FsmDelegateAction(changePhase,
                                                        (FsmState owner) =>
                                                        {
                                                            // The accuracy slider is zeroed and disabled, and
                                                            // the ball count is read once on entry. The state
                                                            // then takes one of four branches: a reached
                                                            // three-star goal plays the cut-scene and sends no
                                                            // event; a non-training level moves to nextPhase and
                                                            // returns to Idle; a training level with no balls
                                                            // left goes through second wind back to SHOOTING;
                                                            // otherwise it goes straight back to SHOOTING.
                                                            UIPanelShooting panel = Factory.Get<UIManager>().CurrentPanel as UIPanelShooting;
                                                            int numberOfBalls = sessionData.BallCount;
                                                            panel.SetAccuracySlider(0);
                                                            panel.UpdateSliderStatus(false);

                                                            // A reached three-star goal sends no event from
                                                            // here, so the machine stays in ChangePhase.
                                                            if( Factory.Get<GameProgressManager>().HasReachedThreeStarGoal(null)) 
                                                            {
                                                                ShowCutScene();
                                                            }
                                                            //Force proceeding of gameplay if the level isn't a training module
                                                            else if (!IsTrainingModule())
                                                            {
                                                                // The phase change waits for the second-wind
                                                                // callback when one is shown. FINISH is still sent
                                                                // right away, so the machine is already in Idle when
                                                                // the phase changes.
                                                                if(NeedsToShowSendWind())
                                                                    ShowSecondWind(() => {
                                                                                GameStateManager.Instance.ChangePhase(nextPhase);
                                                                          });
                                                                else
                                                                    GameStateManager.Instance.ChangePhase(nextPhase);

                                                                owner.SendEvent(FINISH);
                                                            }
                                                            else if (numberOfBalls <= 0)
                                                            {
                                                                // In training with no balls left, both the return to
                                                                // SHOOTING and the PREPARE_FOR_NEXT_ACTION event
                                                                // wait for the second-wind callback.
                                                                ShowSecondWind(() =>
                                                                {
                                                                    GameStateManager.Instance.ChangePhase(GamePhase.SHOOTING);
                                                                    owner.SendEvent(PREPARE_FOR_NEXT_ACTION);
                                                                });
                                                            }
                                                            else
                                                            {
                                                                // In training with balls left, the phase resets to
                                                                // SHOOTING and the next shot starts immediately.
                                                                GameStateManager.Instance.ChangePhase(GamePhase.SHOOTING);
                                                                owner.SendEvent(PREPARE_FOR_NEXT_ACTION);
                                                            }
                                                        })
                                    );

            //Prepare For Next Action
            prepareForNextAction.AddAction(new FsmDelegateAction(prepareForNextAction,
                                                                (FsmState owner) =>
                                                                {
                                                                    // This state only sends FINISH to return to Idle,
                                                                    // where the next transition's START begins another
                                                                    // turn.
                                                                    owner.SendEvent(FINISH);
                                                                })
                                );

            // Example turn: Idle goes to Waiting on START, to Shoot on ON_SHOOT, to ChangePhase on
            // FINISH and back to Idle on FINISH. A missed swipe window takes Waiting to Steal on
            // ON_TIMER_DONE instead.
            idle.AddTransition(START, waiting);
            waiting.AddTransition(ON_TIMER_DONE, steal);
            waiting.AddTransition(ON_SHOOT, shoot);
            steal.AddTransition(FINISH, changePhase);
            shoot.AddTransition(FINISH, changePhase);
            // This is the only way into WaitingIdle: a shot attempted while the game is paused.
            shoot.AddTransition(CANCEL_ACTION, waitingIdle);
            waitingIdle.AddTransition(ON_TIMER_DONE, steal);
            waitingIdle.AddTransition(ON_SHOOT, shoot);
            changePhase.AddTransition(FINISH, idle);
            changePhase.AddTransition(PREPARE_FOR_NEXT_ACTION, prepareForNextAction);
            prepareForNextAction.AddTransition(FINISH, idle);

            // The machine starts in Idle, resolved by its name "Idle".
            fsm.Start(IDLE);
        }

    }
}
