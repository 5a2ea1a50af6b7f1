/*
 * Runs the blocking phase as a state machine fed by a queue of enemy actions: Start loads a
 * pattern into currentActions, Actions takes one enemy move, shows its indicator and runs a
 * countdown, and CrossCheck compares the last input stored by OnUserInput with that move to choose
 * the next state. A matching answer continues the pattern through DoActions, while a wrong answer
 * or a timeout goes through PreInterruptAction into an interrupt sequence that reports an enemy
 * shot. All states share the fields enemyCommand, playerInput, currentAction and currentActions
 * through the lambdas built in PrepareFsm. Ball-shot and blocking-resolved signals send FINISH to
 * leave the states that have no timer of their own, and ChangePhase then hands over to dribbling
 * or, in the training module, loops back through PrepareForNextAction. Initialize must run before
 * EnableLogic, whose delayed coroutine sends START, and the machine only advances in Update while
 * the pause query resolves to false.
 */
using TouchScript.Gestures;
using UnityEngine;

using Garrovio;
using Garrovio.Gameplay;
using Garrovio.Controls;
using Garrovio.Tutorial;

using Common.Fsm;
using Common.Utils;
using Common.Extensions;
using Common.Query;
using Common.Signal;
using Common.Fsm.Action;

using System.Collections;
using System.Collections.Generic;

namespace Garrovio
{
    /// <summary>
    /// Wraps the state machine built in PrepareFsm in the GameplayLogic hooks: Initialize builds
    /// it, EnableLogic starts it after a delay, DisableLogic cancels that delay, and Update ticks
    /// it.
    /// </summary>
    public class BlockingLogic : GameplayLogic, IGameplayLogic
    {
        public const float WAIT_DURATION = 2.5f;
        public const int UPDATE_RATE = 25;
        /// <summary>
        /// Tick value handed to every timed wait created in PrepareFsm.
        /// </summary>
        public const int FRAME_DELTA_TIME = 40;
        public const int WAIT_TIME_FOR_ANIMATION = 1000;
        /// <summary>
        /// Delay CrossCheck waits before firing the transition it chose, so its verdict is applied
        /// almost at once.
        /// </summary>
        public const int INSTANT_ACTION = 10;
        /// <summary>
        /// Used as the pause in PrepareForNextAction and as the duration of the shoot action that
        /// PrepareBlockingActions appends.
        /// </summary>
        public const int TIMER_WAIT_ANIMATION = 2000;

        /// <summary>
        /// Euler angles for the action indicator; shots use the zero rotation, and UpdateIndicators
        /// swaps LEFT and RIGHT for non-normal gestures.
        /// </summary>
        public static readonly Vector3 UP = Vector3.zero;
        public static readonly Vector3 LEFT = new Vector3(0, 0, -90);
        public static readonly Vector3 RIGHT = new Vector3(0, 0, 90);

        private const string IDLE = "Idle";
        private const string START = "Start";

        /// <summary>
        /// ACTIONS names the Actions state and is also the event that moves from Actions to
        /// DoActions, from CrossCheck to DoActions and from DoActions back to Actions, so what it
        /// does depends on the state that sends it.
        /// </summary>
        private const string ACTIONS = "Actions";
        private const string PREPARE_INTERRUPTION = "PrepareInterruption";
        private const string INTERRUPT_ACTIONS = "InterruptActions";
        private const string CROSS_CHECK_ACTION = "CrossCheckActions";
        private const string PREPARE_FOR_NEXT_ACTION = "PrepareForNextAction";

        private const string FAIL = "Fail";
        private const string FINISH = "Finish";

        private List<List<BlockingActionData>> Actions;
        /// <summary>
        /// Candidate interrupt sequences; PreInterruptAction copies a random one into
        /// currentActions, and Initialize fills this with one list that holds a single normal
        /// SHOOT.
        /// </summary>
        private List<List<BlockingActionData>> InterruptActions;
        /// <summary>
        /// Queue of pending actions, consumed from index 0 by the Actions and InterruptActions
        /// states; PrepareBlockingActions and PreInterruptAction refill it and PrepareForNextAction
        /// clears it.
        /// </summary>
        private List<BlockingActionData> currentActions = new List<BlockingActionData>();
        /// <summary>
        /// Pattern last picked by PrepareBlockingActions; it is serialized, so it shows in the
        /// Unity inspector.
        /// </summary>
        [SerializeField]
        private BlockingLevelData currentBlockingData;

        /// <summary>
        /// Set up by Initialize and passed to the environment each time UpdateIndicators shows a
        /// new move.
        /// </summary>
        private GameCommand IdleCommand;

        private Fsm fsm;
        /// <summary>
        /// Enemy move of the current action; the Actions and CrossCheck states rewrite its type to
        /// the real or fake variant before reporting it, and DoActions resets it to the raw action
        /// type.
        /// </summary>
        private GameCommand enemyCommand;
        /// <summary>
        /// Last input pushed through OnUserInput; the states poll Command.Type, where Invalid means
        /// no answer yet, and CrossCheck also reads Gesture to detect a downward swipe.
        /// </summary>
        private BlockingGestureInput playerInput;
        /// <summary>
        /// Action being played; it is null between rounds and after PreInterruptAction has read its
        /// duration.
        /// </summary>
        private BlockingActionData currentAction;
        /// <summary>
        /// Handle of the delayed start coroutine, kept so DisableLogic can stop it before START is
        /// sent.
        /// </summary>
        private IEnumerator startLogic;

        /// <summary>
        /// Every listener added here is removed in OnDisable, so signals stop reaching this
        /// component while it is disabled.
        /// </summary>
        protected void OnEnable()
        {
            GameSignals.OnRoutineTrigger.AddListener(OnRoutineTriggered);
            GameSignals.OnTransitionEnded.AddListener(OnTransitionEnded);
            GameSignals.OnBlockingResolved.AddListener(OnBlockingResolved);
            GameSignals.OnBallShoot.AddListener(OnBallShoot);
        }

        protected void OnDisable()
        {
            GameSignals.OnRoutineTrigger.RemoveListener(OnRoutineTriggered);
            GameSignals.OnTransitionEnded.RemoveListener(OnTransitionEnded);
            GameSignals.OnBlockingResolved.RemoveListener(OnBlockingResolved);
            GameSignals.OnBallShoot.RemoveListener(OnBallShoot);
        }

        /// <summary>
        /// Refills currentActions with a pattern and registers it with BlockingLevel; when
        /// BlockingLevel has no pool, the queue and currentBlockingData are left as they were.
        /// </summary>
        private void PrepareBlockingActions()
        {
            if (Factory.Get<BlockingLevel>().HasPool)
            {
                // The pattern is chosen by the difficulty of the TrainingBlocking module, even
                // outside training.
                Difficulty d = Factory.Get<LevelManager>().Level.GetModuleDifficulty(LevelType.TrainingBlocking).Value;
                currentBlockingData = Factory.Get<BlockingLevel>().RandomPattern(d);
                currentActions.Clear();
                currentActions.AddRange(currentBlockingData.Actions);
                // An active blocking tutorial on its target level replaces the random pick with
                // the pattern named BlockingTutorial.
                if (BlockingTutorial.IsTargetLevel() && BlockingTutorial.HasActiveTutorial())
                {
                    currentBlockingData = Factory.Get<BlockingLevel>().Patterns.Find((p) => { return p.Name.Equals("BlockingTutorial"); });
                    currentActions.Clear();
                    currentActions.AddRange(currentBlockingData.Actions);
                }

                // Makes the queue end on a normal SHOOT; for example, a pattern of LEFT Normal
                // then RIGHT Reverse gets a SHOOT Normal with duration 2000 added, which the
                // DoActions callback later uses to send FINISH.
                if ((currentActions[currentActions.Count - 1].ActionGestureType != ActionGestureType.Normal) ||
                    (currentActions[currentActions.Count - 1].Type != GameCommandType.SHOOT))
                {
                    Debug.LogWarning("Adding a shoot action because the current pattern ends with : " + currentActions[currentActions.Count - 1].Type + " - " + currentActions[currentActions.Count - 1].ActionGestureType);
                    currentActions.Add(new BlockingActionData(GameCommandType.SHOOT, ActionGestureType.Normal, TIMER_WAIT_ANIMATION));
                }
                // The appended shoot goes only into currentActions; the data passed here still
                // holds the pattern's own actions.
                Factory.Get<BlockingLevel>().LoadLevelData(currentBlockingData);
            }
        }

        /// <summary>
        /// Builds every state, its actions and transitions, then starts in Idle; the lambdas
        /// capture the shared fields, so they read their values when they run, not when they are
        /// built.
        /// </summary>
        private void PrepareFsm()
        {
            fsm = new Fsm("BlockingFsm");
            UIManager uIManager = Factory.Get<UIManager>();

            FsmState Idle = fsm.AddState(IDLE);
            FsmState Start = fsm.AddState(START);

            FsmState Actions = fsm.AddState(ACTIONS);
            // States created with inline names are only reached through transitions, never through
            // an event of the same name.
            FsmState DoActions = fsm.AddState("DoActions");
            FsmState CrossCheck = fsm.AddState(CROSS_CHECK_ACTION);
            FsmState FailAction = fsm.AddState("failAction");
            FsmState PreInterruptAction = fsm.AddState("PreInterruptAction");
            // This local shadows the InterruptActions field, which is why PreInterruptAction reads
            // the field through this.
            FsmState InterruptActions = fsm.AddState(INTERRUPT_ACTIONS);

            FsmState PrepareForNextAction = fsm.AddState(PREPARE_FOR_NEXT_ACTION);
            FsmState ChangePhase = fsm.AddState("ChangePhase");

            // Clears both commands to Invalid and tags their source, so no earlier answer counts
            // once Start runs.
            Idle.AddAction(new FsmDelegateAction(Idle, (owner) =>
            {
                enemyCommand.FromEnemy = true;
                enemyCommand.Type = GameCommandType.Invalid;
                playerInput.Command.FromPlayer = true;
                playerInput.Command.Type = GameCommandType.Invalid;
            })
            );

            // Loads a fresh pattern and goes straight to the first action.
            Start.AddAction(new FsmDelegateAction(Start, (owner) =>
            {
                PrepareBlockingActions();
                owner.SendEvent(ACTIONS);
            })
            );

            //ACTIONS
            {
                // Captured by both lambdas of the Actions state and reset on each entry, so the
                // tick sound restarts with every action.
                float tickTimer = 0;
                // Runs when the countdown of the Actions state ends: with no answer the player's
                // command becomes IDLE and is cross-checked, which matches no case there and so
                // falls through to the interruption; with an answer the state moves on to
                // DoActions.
                TimedWaitActionDelegate wait = new TimedWaitActionDelegate(
                Actions, FRAME_DELTA_TIME,
                (owner) =>
                {
                    Factory.Get<AudioPlayer>().PlaySFX(SFX.TimerEnd, 1f);
                    if (playerInput.Command.Type.Equals(GameCommandType.Invalid))
                    {
                        playerInput.Command.Type = GameCommandType.IDLE;
                        owner.SendEvent(CROSS_CHECK_ACTION);
                    }
                    else
                    {
                        Factory.Get<AudioPlayer>().PlaySFX(SFX.PerformanceGain002, 1f);
                        owner.SendEvent(ACTIONS);
                    }
                });

                // Enter, update and exit steps of the Actions state; the enter step takes the next
                // queued action and arms the countdown that the wait added below carries out.
                Actions.AddAction(new FsmDelegateAction(Actions,
                    (owner) =>
                    {
                        // An empty queue here trips the assertion.
                        Assertion.Assert(currentActions.Count > 0);
                        currentAction = currentActions[0];
                        currentActions.RemoveAt(0);

                        enemyCommand.Type = currentAction.Type;
                        // The previous answer is cleared so the update step doesn't leave at once
                        // on stale input.
                        playerInput.Command.Type = GameCommandType.Invalid;
                        playerInput.Gesture = default(TKSwipeDirection);

                        // The indicator is driven by the raw action type, before it is turned into
                        // its real or fake variant below.
                        UpdateIndicators(enemyCommand.Type, currentAction.ActionGestureType);

                        // The gesture type decides whether the move is real or a feint: a
                        // FAKE_LEFT action with a Normal gesture plays as LEFT, and a LEFT action
                        // with any other gesture plays as FAKE_LEFT.
                        if (currentAction.ActionGestureType == ActionGestureType.Normal)
                        {
                            switch (enemyCommand.Type)
                            {
                                case GameCommandType.FAKE_LEFT:
                                    enemyCommand.Type = GameCommandType.LEFT;
                                    break;
                                case GameCommandType.FAKE_RIGHT:
                                    enemyCommand.Type = GameCommandType.RIGHT;
                                    break;
                                case GameCommandType.FAKE_SHOOT:
                                    enemyCommand.Type = GameCommandType.SHOOT;
                                    break;
                            }
                        }
                        else
                        {
                            switch (enemyCommand.Type)
                            {
                                case GameCommandType.LEFT:
                                    enemyCommand.Type = GameCommandType.FAKE_LEFT;
                                    break;
                                case GameCommandType.RIGHT:
                                    enemyCommand.Type = GameCommandType.FAKE_RIGHT;
                                    break;
                                case GameCommandType.SHOOT:
                                    enemyCommand.Type = GameCommandType.FAKE_SHOOT;
                                    break;
                            }
                        }

                        // Moves and feints are reported to the game state as soon as they start; a
                        // real SHOOT isn't reported here.
                        if (!enemyCommand.Type.Equals(GameCommandType.Invalid) &&
                            !enemyCommand.Type.Equals(GameCommandType.SHOOT))
                        {
                            GameStateManager.Instance.OnUserInput(enemyCommand);
                            UpdateScores(GameCommandType.Invalid, enemyCommand.Type);
                        }

                        // The level's wait factor is scaled by 2000, so a factor of 1.5 gives a
                        // countdown of 3000.
                        double waitDuration = (2000 * (Factory.Get<LevelManager>().Level.BlockingWaitDuration));
                        wait.Init((int)waitDuration);
                        tickTimer = 0f;
                        uIManager.ActionTimer.value = 1f;
                        Factory.Get<AudioPlayer>().PlaySFX(SFX.TimerTick, 1f);
                    },
                    (owner) =>
                    {
                        // The timer bar falls from 1 to 0 as the wait runs, clamped in case the
                        // ratio passes 1.
                        uIManager.ActionTimer.value = Mathf.Clamp01(1 - wait.GetRatio());
                        // Plays a tick each time deltaTime adds up to a full second.
                        tickTimer = tickTimer + Time.deltaTime;
                        if(tickTimer >= 1f){
                            tickTimer = 0f;
                            Factory.Get<AudioPlayer>().PlaySFX(SFX.TimerTick, 1f);
                        }

                        // Any answer ends the countdown early and goes to the cross-check.
                        if (!playerInput.Command.Type.Equals(GameCommandType.Invalid))
                        {
                            owner.SendEvent(CROSS_CHECK_ACTION);
                        }
                    },
                    (owner) =>
                    {
                        // Hides the timer and indicator whichever way the state is left.
                        uIManager.ActionTimer.value = 0;
                        uIManager.getActionIndicator.ClearActionIndicator();
                    })
                );

                // The wait is added after the delegate action, so its Init call in the enter step
                // sets it up for this entry.
                Actions.AddAction(wait);
            }
            {
                // Runs when an action's own duration ends: with actions still queued it returns to
                // Actions; with an empty queue it loads the next pattern and, if the action just
                // played was a SHOOT, sends FINISH to ChangePhase instead.
                TimedWaitActionDelegate wait = new TimedWaitActionDelegate(DoActions, FRAME_DELTA_TIME, (owner) =>
                {
                    string transition = ACTIONS;
                    // For example, with the appended SHOOT as the last action, the queue is empty,
                    // a new pattern is loaded, and FINISH is chosen because currentAction.Type is
                    // SHOOT.
                    if (currentActions.Count <= 0)
                    {
                        PrepareBlockingActions();
                        if (currentAction.Type.Equals(GameCommandType.SHOOT))
                        {
                            transition = FINISH;
                        }
                    }
                    owner.SendEvent(transition);


                });

                DoActions.AddAction(new FsmDelegateAction(DoActions, (owner) =>
                {
                    // Undoes the real or fake rewrite so the callback above checks the action's
                    // raw type.
                    enemyCommand.Type = currentAction.Type;

                    // Reports the player's answer before the action's duration starts to run.
                    if (!playerInput.Command.Type.Equals(GameCommandType.Invalid))
                    {
                        GameStateManager.Instance.OnUserInput(playerInput.Command);
                        UpdateScores(playerInput.Command.Type, GameCommandType.Invalid);
                    }

                    wait.Init(currentAction.Duration);
                }));

                DoActions.AddAction(wait);
            }

            {
                // Reports the player's answer, waits out the failed action's duration, then starts
                // the interrupt sequence.
                TimedWaitActionDelegate wait = new TimedWaitActionDelegate(PreInterruptAction, FRAME_DELTA_TIME,
                                                                    (owner) => { owner.SendEvent(INTERRUPT_ACTIONS); });
                PreInterruptAction.AddAction(new FsmDelegateAction(PreInterruptAction, (owner) =>
                {
                    if (!playerInput.Command.Type.Equals(GameCommandType.Invalid))
                    {
                        GameStateManager.Instance.OnUserInput(playerInput.Command);
                        UpdateScores(playerInput.Command.Type, GameCommandType.Invalid);
                    }

                    // Init must come before currentAction is cleared, since it reads the action's
                    // duration.
                    wait.Init(currentAction.Duration);
                    currentAction = null;
                    currentActions.Clear();
                    // Replaces the remaining pattern with a copy of a random interrupt sequence.
                    currentActions.AddRange(this.InterruptActions.Random());
                }));

                PreInterruptAction.AddAction(wait);
            }

            {
                // Steps to the next interrupt action only while the queue still holds one; the
                // InterruptActions self-transition re-enters the state to take it.
                TimedWaitActionDelegate wait = new TimedWaitActionDelegate(InterruptActions, FRAME_DELTA_TIME, (owner) =>
               {
                   if (currentActions.Count > 0)
                   {
                       owner.SendEvent(INTERRUPT_ACTIONS);
                   }

               });
                InterruptActions.AddAction(new FsmDelegateAction(InterruptActions, (owner) =>
                {
                    // Relies on PreInterruptAction or the previous step having left at least one
                    // action in the queue.
                    currentAction = currentActions[0];
                    currentActions.RemoveAt(0);

                    enemyCommand.Type = currentAction.Type;

                    // Each interrupt action is reported as an enemy command; a SHOOT also costs a
                    // ball and counts as a failed block in UpdateScores.
                    if (!enemyCommand.Type.Equals(GameCommandType.Invalid))
                    {
                        GameStateManager.Instance.OnUserInput(enemyCommand);
                        UpdateScores(GameCommandType.Invalid, enemyCommand.Type);
                    }

                    // After the last action no wait is started, so the state stays until FINISH
                    // arrives from OnBallShoot or OnBlockingResolved.
                    if (currentActions.Count > 0)
                    {
                        wait.Init(currentAction.Duration);

                    }
                }));

                InterruptActions.AddAction(wait);
            }

            {
                // Set on each entry to the instant delay and handed to the wait together with the
                // chosen event.
                int crossCheckDuration = 0;

                // This wait sends the event passed to its Init call instead of running a callback.
                TimedWaitActionAnonymous waitAction = new TimedWaitActionAnonymous(CrossCheck, FRAME_DELTA_TIME);
                CrossCheck.AddAction(new FsmDelegateAction(CrossCheck, (owner) =>
                {
                    // Snapshots both commands, because the cases below rewrite them while they are
                    // still being compared.
                    GameCommandType playerCommand = playerInput.Command.Type;
                    GameCommandType enemyType = enemyCommand.Type;
                    string transition = null;
                    crossCheckDuration = INSTANT_ACTION;

                    switch (currentAction.ActionGestureType)
                    {
                        // A normal move must be answered with the opposite swipe; anything else
                        // leads to the interruption.
                        case ActionGestureType.Normal:
                            transition = PREPARE_INTERRUPTION;

                            // For example, an enemy LEFT answered with RIGHT goes to DoActions,
                            // while LEFT answered with BLOCK turns the answer into ATTEMPT_BLOCK
                            // and still ends in the interruption.
                            switch (enemyType)
                            {
                                case GameCommandType.LEFT:
                                case GameCommandType.FAKE_LEFT:
                                    enemyCommand.Type = GameCommandType.LEFT;
                                    if (playerCommand.Equals(GameCommandType.RIGHT)) { transition = ACTIONS; }
                                    if (playerCommand.Equals(GameCommandType.BLOCK)) { playerInput.Command.Type = GameCommandType.ATTEMPT_BLOCK; }
                                    break;
                                case GameCommandType.RIGHT:
                                case GameCommandType.FAKE_RIGHT:
                                    enemyCommand.Type = GameCommandType.RIGHT;
                                    if (playerCommand.Equals(GameCommandType.LEFT)) { transition = ACTIONS; }
                                    if (playerCommand.Equals(GameCommandType.BLOCK)) { playerInput.Command.Type = GameCommandType.ATTEMPT_BLOCK; }
                                    break;
                                case GameCommandType.SHOOT:
                                case GameCommandType.FAKE_SHOOT:

                                    // Blocking a real shot clears the enemy command and goes to
                                    // FailAction, which then reports only the player's BLOCK, and
                                    // UpdateScores counts that as a block.
                                    if (playerCommand.Equals(GameCommandType.BLOCK))
                                    {
                                        enemyCommand.Type = GameCommandType.Invalid;
                                        transition = FAIL;
                                    }

                                    // A downward swipe is checked after the block and takes
                                    // priority, turning the answer into a steal that still leads
                                    // to the interruption.
                                    if (playerInput.Gesture.Equals(TKSwipeDirection.Down))
                                    {
                                        playerInput.Command.Type = GameCommandType.STEAL;
                                        transition = PREPARE_INTERRUPTION;
                                    }
                                    break;
                                default:
                                    Debug.LogError("Enemy Command '" + enemyType + "' not recognized as a proper action.");
                                    break;
                            }

                            break;
                        // A feint or do-nothing move is beaten by a steal; a block is only
                        // recorded as an attempt and leads to the interruption.
                        case ActionGestureType.Reverse:
                        case ActionGestureType.DoNothing:

                            transition = PREPARE_INTERRUPTION;

                            if (playerCommand.Equals(GameCommandType.BLOCK))
                            {
                                playerInput.Command.Type = GameCommandType.ATTEMPT_BLOCK;
                            }

                            switch (enemyType)
                            {
                                case GameCommandType.LEFT:
                                case GameCommandType.FAKE_LEFT:
                                    // Swiping against a left feint steals and continues the
                                    // pattern; any other answer keeps the interruption chosen
                                    // above.
                                    enemyCommand.Type = GameCommandType.FAKE_LEFT;
                                    if (playerCommand.Equals(GameCommandType.RIGHT))
                                    {
                                        playerInput.Command.Type = GameCommandType.STEAL;
                                        transition = ACTIONS;
                                    }
                                    break;
                                case GameCommandType.RIGHT:
                                case GameCommandType.FAKE_RIGHT:
                                    enemyCommand.Type = GameCommandType.FAKE_RIGHT;
                                    if (playerCommand.Equals(GameCommandType.LEFT))
                                    {
                                        playerInput.Command.Type = GameCommandType.STEAL;
                                        transition = ACTIONS;
                                    }
                                    break;
                                case GameCommandType.SHOOT:
                                case GameCommandType.FAKE_SHOOT:
                                    // A downward swipe on a fake shot steals and continues the
                                    // pattern.
                                    if (playerInput.Gesture.Equals(TKSwipeDirection.Down))
                                    {
                                        playerInput.Command.Type = GameCommandType.STEAL;
                                        transition = ACTIONS;
                                    }
                                    break;
                                default:
                                    Debug.LogError("Enemy Command '" + enemyType + "' not recognized as a proper action.");
                                    break;
                            }

                            break;
                    }

                    // Fires the chosen transition after the instant delay; an unrecognized enemy
                    // type keeps PREPARE_INTERRUPTION.
                    waitAction.Init(crossCheckDuration, transition);
                }));

                CrossCheck.AddAction(waitAction);
            }

            // Reports both commands; the state has no timer, so it is left only when FINISH
            // arrives from a signal.
            FailAction.AddAction(new FsmDelegateAction(FailAction, (owner) =>
            {
                if (!enemyCommand.Type.Equals(GameCommandType.Invalid))
                {
                    GameStateManager.Instance.OnUserInput(enemyCommand);
                    UpdateScores(GameCommandType.Invalid, enemyCommand.Type);
                }
                if (!playerInput.Command.Type.Equals(GameCommandType.Invalid))
                {
                    GameStateManager.Instance.OnUserInput(playerInput.Command);
                    UpdateScores(playerInput.Command.Type, GameCommandType.Invalid);
                }
            }));

            {
                // After the pause, clears both commands and the queue, then restarts through
                // Start, which loads a fresh pattern.
                TimedWaitActionDelegate wait = new TimedWaitActionDelegate(PrepareForNextAction, FRAME_DELTA_TIME, (owner) =>
                {
                    enemyCommand.FromEnemy = true;
                    enemyCommand.Type = GameCommandType.Invalid;
                    playerInput.Command.FromPlayer = true;
                    playerInput.Command.Type = GameCommandType.Invalid;
                    currentAction = null;
                    currentActions.Clear();
                    owner.SendEvent(FINISH);
                });


                PrepareForNextAction.AddAction(new FsmDelegateAction(PrepareForNextAction, (owner) =>
                {
                    wait.Init(TIMER_WAIT_ANIMATION);
                }));

                PrepareForNextAction.AddAction(wait);
            }
            // Decides what follows a finished round: outside the training module the game moves to
            // dribbling, inside it the blocking phase restarts; reaching the three-star goal shows
            // the cut scene in both.
            ChangePhase.AddAction(new FsmDelegateAction(ChangePhase, (owner) =>
            {
                if (!IsTrainingModule())
                {
                    if (Factory.Get<GameProgressManager>().HasReachedThreeStarGoal())
                    {
                        ShowCutScene();
                    }
                    else if (NeedsToShowSendWind())
                    {
                        ShowSecondWind(delegate
                        {
                            GameStateManager.Instance.ChangePhase(GamePhase.DRIBBLING);
                        });
                    }
                    else
                    {
                        GameStateManager.Instance.ChangePhase(GamePhase.DRIBBLING);
                    }
                    // FINISH is sent straight away, even while the second wind is still showing,
                    // so the machine returns to Idle.
                    owner.SendEvent(FINISH);
                }
                else
                {
                    // In training, the cut-scene branch sends no event, so the machine stays in
                    // ChangePhase; the other branches restart blocking, the second-wind one only
                    // from its callback.
                    if (Factory.Get<GameProgressManager>().HasReachedThreeStarGoal())
                    {
                        ShowCutScene();
                    }
                    else if (NeedsToShowSendWind())
                    {
                        ShowSecondWind(delegate
                        {
                            GameStateManager.Instance.ChangePhase(GamePhase.BLOCKING);
                            owner.SendEvent(PREPARE_FOR_NEXT_ACTION);
                        });
                    }
                    else
                    {
                        GameStateManager.Instance.ChangePhase(GamePhase.BLOCKING);
                        owner.SendEvent(PREPARE_FOR_NEXT_ACTION);
                    }

                }
            }));

            // Main loop: Start, then Actions, then CrossCheck or DoActions, then back to Actions
            // until a pattern's final shoot sends FINISH.
            Idle.AddTransition(START, Start);
            Start.AddTransition(ACTIONS, Actions);
            Actions.AddTransition(CROSS_CHECK_ACTION, CrossCheck);
            Actions.AddTransition(ACTIONS, DoActions);
            DoActions.AddTransition(ACTIONS, Actions);
            DoActions.AddTransition(FINISH, ChangePhase);

            // Interrupt chain: PreInterruptAction, then InterruptActions repeated per queued
            // action, then ChangePhase on FINISH.
            PreInterruptAction.AddTransition(INTERRUPT_ACTIONS, InterruptActions);
            InterruptActions.AddTransition(INTERRUPT_ACTIONS, InterruptActions);
            InterruptActions.AddTransition(FINISH, ChangePhase);

            CrossCheck.AddTransition(PREPARE_INTERRUPTION, PreInterruptAction);
            CrossCheck.AddTransition(FAIL, FailAction);
            CrossCheck.AddTransition(ACTIONS, DoActions);

            FailAction.AddTransition(FINISH, ChangePhase);

            // Training loop: ChangePhase, then PrepareForNextAction, then Start.
            PrepareForNextAction.AddTransition(FINISH, Start);
            ChangePhase.AddTransition(FINISH, Idle);
            ChangePhase.AddTransition(PREPARE_FOR_NEXT_ACTION, PrepareForNextAction);

            fsm.Start(IDLE);
        }

        /// <summary>
        /// Skips the tick while no GameIsPaused resolver is registered or while it reports a pause,
        /// so the timers don't run then.
        /// </summary>
        protected override void Update()
        {
            if (!QuerySystem.HasResolver("GameIsPaused") || QuerySystem.Query<bool>("GameIsPaused"))
            {
                return;
            }

            if (!fsm.Equals(null))
            {
                fsm.Update();
            }
        }

        /// <summary>
        /// Replaces the stored input; the states poll it instead of reacting to this call.
        /// </summary>
        public void OnUserInput(BlockingGestureInput input)
        {
            playerInput = input;
        }

        /// <summary>
        /// Updates session counters: the player's BLOCK counts as a block and may raise the
        /// difficulty, and the enemy's SHOOT costs a ball and counts as a failed block; every other
        /// type changes nothing.
        /// </summary>
        private void UpdateScores(GameCommandType pCommand = GameCommandType.Invalid,
                                    GameCommandType eCommand = GameCommandType.Invalid)
        {
            if (!pCommand.Equals(GameCommandType.Invalid))
            {
                switch (pCommand)
                {
                    case GameCommandType.BLOCK:
                        Factory.Get<Data.SessionData>().IncrementPerformanceCount();
                        // With a target of 5 and a count of 4, this block makes the count 5 and
                        // raises the difficulty; nothing here resets the count, so later blocks
                        // raise it again while the count stays at or above the target.
                        if (Factory.Get<Data.SessionData>().PerformanceCount >= Factory.Get<LevelManager>().Level.GetModuleDifficulty(LevelType.TrainingBlocking).Target)
                        {
                            if (IsTrainingModule())
                            {
                                Factory.Get<LevelManager>().Level.NextDifficulty(LevelType.TrainingBlocking);
                            }
                            else
                            {
                                Factory.Get<LevelManager>().Level.NextDifficulty();
                            }
                        }
                        Factory.Get<Data.SessionData>().BlockingBlockedCount.Value += 1;
                        break;
                    case GameCommandType.STEAL:
                        break;
                    case GameCommandType.ATTEMPT_BLOCK:
                        break;

                }
            }

            if (!eCommand.Equals(GameCommandType.Invalid))
            {
                switch (eCommand)
                {
                    case GameCommandType.SHOOT:
                        Factory.Get<Data.SessionData>().DeductBallCount();
                        Factory.Get<Data.SessionData>().BlockingBlockedFail.Value += 1;
                        break;
                    case GameCommandType.STEAL:
                        break;
                    case GameCommandType.ATTEMPT_BLOCK:
                        break;
                }
            }
        }

        /// <summary>
        /// Shows the next enemy move: tutorial hint on its target level, idle pose in the
        /// environment, fake flag and arrow direction.
        /// </summary>
        private void UpdateIndicators(GameCommandType type, ActionGestureType gestureType)
        {
            // Without a UIManager, nothing is shown, not even the tutorial signal.
            if (!Factory.Has<UIManager>()) return;


            if (BlockingTutorial.IsTargetLevel())
            {
                TutorialSignal.SHOW_BLOCKING.ClearParameters();
                TutorialSignal.SHOW_BLOCKING.AddParameter("IsFake", gestureType != ActionGestureType.Normal);
                TutorialSignal.SHOW_BLOCKING.AddParameter("SwipeDirection", type);
                TutorialSignal.SHOW_BLOCKING.Dispatch();

            }
            // The environment receives the idle command for each new action, whatever the move is.
            Garrovio.Environment.EnvironmentManager.Instance.BlockingCommand(IdleCommand);
            UIManager uiManager = Factory.Get<UIManager>();
            ActionIndicatorManager indicator = uiManager.getActionIndicator;
            if (gestureType == ActionGestureType.Normal)
            {
                indicator.SetActionIndicator(false);
            }
            else
            {
                indicator.SetActionIndicator(true);
            }

            // Shots point up; for non-normal gestures the left and right arrows are swapped, so a
            // reversed LEFT shows RIGHT.
            switch (type)
            {
                case GameCommandType.SHOOT:
                case GameCommandType.FAKE_SHOOT:
                    indicator.SetActionOrientation(Quaternion.Euler(UP));
                    break;
                case GameCommandType.LEFT:
                case GameCommandType.FAKE_LEFT:
                    if (gestureType == ActionGestureType.Normal)
                    {
                        indicator.SetActionOrientation(Quaternion.Euler(LEFT));
                    }
                    else
                    {
                        indicator.SetActionOrientation(Quaternion.Euler(RIGHT));
                    }
                    break;
                case GameCommandType.RIGHT:
                case GameCommandType.FAKE_RIGHT:
                    if (gestureType == ActionGestureType.Normal)
                    {
                        indicator.SetActionOrientation(Quaternion.Euler(RIGHT));
                    }
                    else
                    {
                        indicator.SetActionOrientation(Quaternion.Euler(LEFT));
                    }
                    break;
            }
        }
        /// <summary>
        /// The RoutineName parameter must hold a boxed int, or the cast through int throws.
        /// </summary>
        private void OnRoutineTriggered(ISignalParameters parameters)
        {
            GameCommandType gameCommand = (GameCommandType)(int)parameters.GetParameter("RoutineName");
        }
        private void OnTransitionEnded(ISignalParameters parameters)
        {
        }

        /// <summary>
        /// Sends FINISH one second after the shot, which leaves FailAction, DoActions,
        /// InterruptActions, PrepareForNextAction or ChangePhase by their FINISH transitions.
        /// </summary>
        private void OnBallShoot(ISignalParameters parameters)
        {
            Factory.Get<CoroutineHelper>().StartProcess(1.0f, () =>
            {
                fsm.SendEvent(FINISH);
            });
        }

        /// <summary>
        /// Sends FINISH at once, leaving any state that has a FINISH transition.
        /// </summary>
        private void OnBlockingResolved(ISignalParameters parameters)
        {
            fsm.SendEvent(FINISH);
        }

        /// <summary>
        /// Builds the interrupt sequences, then the state machine, then the idle command; it must
        /// run before EnableLogic sends START.
        /// </summary>
        public override void Initialize()
        {
            Actions = new List<List<BlockingActionData>>();
            InterruptActions = new List<List<BlockingActionData>>();

            // Appends an empty sequence and returns it so the caller can fill it in place.
            System.Func<List<BlockingActionData>> add = () =>
            {
                InterruptActions.Add(new List<BlockingActionData>());
                return InterruptActions[InterruptActions.Count - 1];
            };

            List<BlockingActionData> interruptAction = new List<BlockingActionData>();
            interruptAction = add();
            interruptAction.Add(new BlockingActionData(GameCommandType.SHOOT, ActionGestureType.Normal, 8000));

            PrepareFsm();

            IdleCommand.Type = GameCommandType.IDLE;
            IdleCommand.FromPlayer = true;
        }

        public override void EnableLogic()
        {
            startLogic = StartLogic(2.0f);
            Factory.Get<CoroutineHelper>().StartProcess(startLogic);
        }

        public override void DisableLogic()
        {
            Factory.Get<CoroutineHelper>().StopProcess(startLogic);
        }

        /// <summary>
        /// Waits the delay, enables the base logic, then sends START to leave Idle.
        /// </summary>
        private IEnumerator StartLogic(float delay = 2.0f)
        {
            yield return (new WaitForSeconds(delay));
            base.EnableLogic();
            fsm.SendEvent(START);
        }

    }
}
