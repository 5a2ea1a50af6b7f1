/*
 * Runs the match as a cycle of four phases, each mirrored by a GameState: changing phase sets the
 * state, which deactivates the old controls, activates the new ones, shows the phase UI and
 * schedules OnTransitionEnded, after which EnvironmentManager is told to start the phase. Player
 * input enters through OnUserInput, is dropped unless its type is whitelisted for the current
 * state's phase, and is otherwise forwarded to the environment delegates captured in OnEnable.
 * EndPhase picks the next phase from the outcome and keeps both scores. Awake builds the filters
 * first, OnEnable needs EnvironmentManager.Instance, and the first phase starts when
 * OnIntroCameraEnded fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Common.Utils;
using Common.Signal;
using Common.Singleton;

using Garrovio.Environment;
using Garrovio.Tutorial;
using Garrovio.Controls;
using Garrovio.Gameplay;

namespace Garrovio.Gameplay
{
    public class GameStateManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake with no check for another manager, so Instance returns whichever one
        /// awoke last; nothing here clears it.
        /// </summary>
        private static GameStateManager instance;

        private GameState currentState;
        private GamePhase currentPhase;

        /// <summary>
        /// Signature shared by the four environment handlers; the Process methods call them without
        /// a null check, so OnEnable must have filled them before input arrives.
        /// </summary>
        public delegate void EnvironmentCommand(GameCommand command);
        private EnvironmentCommand onEnvDribbling;
        private EnvironmentCommand onEnvShooting;
        private EnvironmentCommand onEnvDunking;
        private EnvironmentCommand onEnvBlocking;

        /// <summary>
        /// Per-phase whitelist of command types; OnUserInput silently drops any command whose type
        /// is missing from the list for the current phase, e.g. FAKE_LEFT during dribbling.
        /// </summary>
        private Dictionary<GamePhase, List<GameCommandType>> commandFilters;

        /// <summary>
        /// Only EndPhase changes the scores, each by one per successful phase.
        /// </summary>
        private int playerScore;
        private int enemyScore;

        public static GameStateManager Instance
        {
            get
            {
                return GameStateManager.instance;
            }
        }

        public GameState CurrentState
        {
            get
            {
                return currentState;
            }
        }

        public GamePhase CurrentPhase
        {
            get
            {
                return currentPhase;
            }
        }

        public int PlayerScore
        {
            get
            {
                return playerScore;
            }
        }

        public int EnemyScore
        {
            get
            {
                return enemyScore;
            }
        }

        void Awake()
        {
            instance = this;

            // Starting from INACTIVE means the first SetState finds nothing to unload.
            currentState = GameState.INACTIVE;

            commandFilters = new Dictionary<GamePhase, List<GameCommandType>>();

            commandFilters.Add(GamePhase.DRIBBLING, new List<GameCommandType>());
            commandFilters.Add(GamePhase.SHOOTING, new List<GameCommandType>());
            commandFilters.Add(GamePhase.DUNKING, new List<GameCommandType>());
            commandFilters.Add(GamePhase.BLOCKING, new List<GameCommandType>());

            commandFilters[GamePhase.DRIBBLING].Add(GameCommandType.IDLE); // This has no context for the user
            commandFilters[GamePhase.DRIBBLING].Add(GameCommandType.LEFT);
            commandFilters[GamePhase.DRIBBLING].Add(GameCommandType.RIGHT);
            commandFilters[GamePhase.DRIBBLING].Add(GameCommandType.FORWARD);
            commandFilters[GamePhase.DRIBBLING].Add(GameCommandType.SHOOT);
            commandFilters[GamePhase.DRIBBLING].Add(GameCommandType.STEAL);

            commandFilters[GamePhase.SHOOTING].Add(GameCommandType.IDLE); // This has no context for the user
            commandFilters[GamePhase.SHOOTING].Add(GameCommandType.SHOOT);
            commandFilters[GamePhase.SHOOTING].Add(GameCommandType.BLOCK);
            commandFilters[GamePhase.SHOOTING].Add(GameCommandType.MISS);

            // DUNKING takes SHOOTING's set plus FORWARD.
            commandFilters[GamePhase.DUNKING].Add(GameCommandType.IDLE);
            commandFilters[GamePhase.DUNKING].Add(GameCommandType.SHOOT);
            commandFilters[GamePhase.DUNKING].Add(GameCommandType.BLOCK);
            commandFilters[GamePhase.DUNKING].Add(GameCommandType.MISS);
            commandFilters[GamePhase.DUNKING].Add(GameCommandType.FORWARD);

            commandFilters[GamePhase.BLOCKING].Add(GameCommandType.IDLE);
            commandFilters[GamePhase.BLOCKING].Add(GameCommandType.BLOCK);
            commandFilters[GamePhase.BLOCKING].Add(GameCommandType.LEFT);
            commandFilters[GamePhase.BLOCKING].Add(GameCommandType.RIGHT);
            commandFilters[GamePhase.BLOCKING].Add(GameCommandType.STEAL);
            commandFilters[GamePhase.BLOCKING].Add(GameCommandType.SHOOT);
            // Fake moves and ATTEMPT_BLOCK are accepted only in the blocking phase.
            commandFilters[GamePhase.BLOCKING].Add(GameCommandType.FAKE_LEFT);
            commandFilters[GamePhase.BLOCKING].Add(GameCommandType.FAKE_RIGHT);
            commandFilters[GamePhase.BLOCKING].Add(GameCommandType.FAKE_SHOOT);
            commandFilters[GamePhase.BLOCKING].Add(GameCommandType.ATTEMPT_BLOCK);
        }

        void Start()
        {
            // Removed again in OnDestroy so the static signal keeps no handler of a destroyed
            // manager.
            GameSignals.OnIntroCameraEnded.AddListener(OnIntroEnded);
        }

        void OnDestroy()
        {
            GameSignals.OnIntroCameraEnded.RemoveListener(OnIntroEnded);

            // Dropping the cached delegates releases this object's references to
            // EnvironmentManager's handlers.
            onEnvDribbling = null;
            onEnvShooting = null;
            onEnvDunking = null;
            onEnvBlocking = null;
        }

        void OnEnable()
        {
            // OnEnable runs before Start, so EnvironmentManager.Instance must already exist when
            // this object is enabled; each enable registers OnTransitionEnded again and re-reads
            // the four handlers.
            EnvironmentManager.Instance.RegisterListeners(OnTransitionEnded);

            onEnvDribbling = EnvironmentManager.Instance.DribblingCommand;
            onEnvShooting = EnvironmentManager.Instance.ShootingCommand;
            onEnvDunking = EnvironmentManager.Instance.DunkingCommand;
            onEnvBlocking = EnvironmentManager.Instance.BlockingCommand;
        }

        /// <summary>
        /// From INACTIVE this unloads and loads no controls and shows no UI, since START maps to no
        /// phase, but it still schedules OnTransitionEnded.
        /// </summary>
        public void StartGame()
        {
            SetState(GameState.START);
        }

        public void OnIntroEnded(ISignalParameters param)
        {
            Debug.LogFormat("Initializing game\n");

            // The starting phase comes from the level rather than a fixed default.
            GamePhase phase = Common.Utils.Factory.Get<LevelManager>().LevelPhase;

            ChangePhase(phase);

            // Runs after the phase is set, so tutorial levels get the death-node signal with the
            // phase's controls already active.
            if(DribblingTutorial.IsTargetLevel())
            {
                TutorialSignal.DEATH_NODE.Dispatch();
            }	
        }

        public void ChangePhase(GamePhase phase)
        {
            SetPhase(phase);
        }

        /// <summary>
        /// Worked example from 0–0: a successful dribble goes to DUNKING; a successful dunk makes
        /// it 1–0 and goes to BLOCKING; a successful enemy attempt there makes it 1–1 and returns
        /// to DRIBBLING. A failed dribble goes to BLOCKING with no score change.
        /// </summary>
        public void EndPhase(bool successful)
        {
            switch (currentPhase)
            {
                case GamePhase.DRIBBLING:
                    {
                        if (successful)
                        {
                            ChangePhase(GamePhase.DUNKING);
                        }
                        else
                        {
                            ChangePhase(GamePhase.BLOCKING);
                        }
                        break;
                    }
                // Shooting and dunking both hand over to BLOCKING whatever the outcome; only
                // success scores.
                case GamePhase.SHOOTING:
                case GamePhase.DUNKING:
                    {
                        if (successful)
                        {
                            playerScore++;
                        }
                        ChangePhase(GamePhase.BLOCKING);
                        break;
                    }
                case GamePhase.BLOCKING:
                    {
                        if (successful)
                        {
                            enemyScore++;
                        }
                        ChangePhase(GamePhase.DRIBBLING);
                        break;
                    }
            }
        }

        /// <summary>
        /// Routes by currentState, not currentPhase, so in START or INACTIVE every command is
        /// ignored.
        /// </summary>
        public void OnUserInput(GameCommand command)
        {
            switch (currentState)
            {
                case GameState.DRIBBLING_PHASE:
                    {
                        if (commandFilters[GamePhase.DRIBBLING].Contains(command.Type))
                        {
                            ProcessDribblingCommand(command);
                        }
                        break;
                    }
                case GameState.SHOOTING_PHASE:
                    {
                        if (commandFilters[GamePhase.SHOOTING].Contains(command.Type))
                        {
                            ProcessShootingCommand(command);
                        }
                        break;
                    }
                case GameState.DUNKING_PHASE:
                    {
                        if (commandFilters[GamePhase.DUNKING].Contains(command.Type))
                        {
                            ProcessDunkingCommand(command);
                        }
                        break;
                    }
                case GameState.BLOCKING_PHASE:
                    {
                        if (commandFilters[GamePhase.BLOCKING].Contains(command.Type))
                        {
                            ProcessBlockingCommand(command);
                        }
                        break;
                    }
            }
        }

        private void ProcessDribblingCommand(GameCommand command)
        {
            // SHOOT while dribbling is handled here by switching to the shooting phase and never
            // reaches the environment's dribbling handler.
            if (command.Type == GameCommandType.SHOOT)
            {
                ChangePhase(GamePhase.SHOOTING);
            }
            else
            {
                onEnvDribbling(command);
            }
        }

        private void ProcessShootingCommand(GameCommand command)
        {
            onEnvShooting(command);
        }

        private void ProcessDunkingCommand(GameCommand command)
        {
            onEnvDunking(command);
        }

        private void ProcessBlockingCommand(GameCommand command)
        {
            onEnvBlocking(command);
        }

        /// <summary>
        /// Runs both from the timer SetState starts and whenever EnvironmentManager calls the
        /// listener registered in OnEnable; each run dispatches the global signal.
        /// </summary>
        public void OnTransitionEnded()
        {
            Debug.Log("GameStateManager::OnTransitionEnded\n");
            GameSignals.OnTransitionEnded.Dispatch();
        }

        /// <summary>
        /// currentPhase is stored before the state switch, and EnvironmentManager.StartPhase runs
        /// only after the new controls are active; a phase outside the four cases leaves the state
        /// unchanged but is still passed to StartPhase.
        /// </summary>
        private void SetPhase(GamePhase phase)
        {
            currentPhase = phase;

            switch (currentPhase)
            {
                case GamePhase.DRIBBLING:
                    {
                        SetState(GameState.DRIBBLING_PHASE);
                        break;
                    }
                case GamePhase.BLOCKING:
                    {
                        SetState(GameState.BLOCKING_PHASE);
                        break;
                    }
                case GamePhase.DUNKING:
                    {
                        SetState(GameState.DUNKING_PHASE);
                        break;
                    }
                case GamePhase.SHOOTING:
                    {
                        SetState(GameState.SHOOTING_PHASE);
                        break;
                    }
            }

            EnvironmentManager.Instance.StartPhase(phase);
        }

        /// <summary>
        /// Order matters: UnloadState reads the still-old currentState, so the field is updated
        /// only after both calls. Every call, even to the same state, asks CoroutineHelper to run
        /// OnTransitionEnded with 0.5 as its time, tied to this GameObject.
        /// </summary>
        private void SetState(GameState newState)
        {
            UnloadState(currentState);
            LoadState(newState);
            currentState = newState;

            Common.Utils.Factory.Get<CoroutineHelper>().StartProcess(0.5f, OnTransitionEnded, gameObject);
        }

        /// <summary>
        /// Only the four phase states activate controls and show UI; START leaves phase at Invalid,
        /// which skips the UI step, and that step also needs a UIManager registered in Factory.
        /// </summary>
        private void LoadState(GameState state)
        {
            GamePhase phase = GamePhase.Invalid;
            switch (state)
            {
               case GameState.START:
                    {
                        break;
                    }
                case GameState.DRIBBLING_PHASE:
                    {
                        Common.Utils.Factory.Get<Garrovio.Controls.DribblingControls>().Activate();
                        phase = GamePhase.DRIBBLING;
                        break;
                    }
                case GameState.SHOOTING_PHASE:
                    {
                        Common.Utils.Factory.Get<Garrovio.Controls.ShootingControls>().Activate();
                        phase = GamePhase.SHOOTING;
                        break;
                    }
                case GameState.DUNKING_PHASE:
                    {
                        Common.Utils.Factory.Get<Garrovio.Controls.DunkingControls>().Activate();
                        phase = GamePhase.DUNKING;
                        break;
                    }
                case GameState.BLOCKING_PHASE:
                    {
                        Common.Utils.Factory.Get<Garrovio.Controls.BlockingControls>().Activate();
                        phase = GamePhase.BLOCKING;
                        break;
                    }
            }
            if (Factory.Has<UIManager>() && !phase.Equals(GamePhase.Invalid))
            {
                Common.Utils.Factory.Get<UIManager>().Show(phase);
            }
        }

        /// <summary>
        /// Switches on the field rather than the parameter; SetState passes the field, so the two
        /// agree. A state with no case, such as INACTIVE, deactivates nothing.
        /// </summary>
        private void UnloadState(GameState state)
        {
            switch (currentState)
            {
                case GameState.START:
                    {
                        break;
                    }

                case GameState.DRIBBLING_PHASE:
                    {
                        Common.Utils.Factory.Get<Garrovio.Controls.DribblingControls>().DeActivate();
                        break;
                    }
                case GameState.SHOOTING_PHASE:
                    {
                        Common.Utils.Factory.Get<Garrovio.Controls.ShootingControls>().DeActivate();
                        break;
                    }
                case GameState.DUNKING_PHASE:
                    {
                        Common.Utils.Factory.Get<Garrovio.Controls.DunkingControls>().DeActivate();
                        break;
                    }
                case GameState.BLOCKING_PHASE:
                    {
                        Common.Utils.Factory.Get<Garrovio.Controls.BlockingControls>().DeActivate();
                        break;
                    }
            }
        }
    }
}
