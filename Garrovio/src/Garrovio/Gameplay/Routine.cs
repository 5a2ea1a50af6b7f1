/*
 * Base class for behavior routines: tracks a state such as Running, Success, Failure or Invalid, a
 * routine type reported to parents, and a name used in logs. Leaves override Act(process) to send
 * a GameCommand through TriggerCommand and call Succeed or Fail; composites override StartRoutine,
 * Reset and IsDone. Unity serializes only state, routineType and routineName here.
 */
using Common.Attributes;
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Common.Singleton;
using Garrovio.Controls;

namespace Garrovio.Gameplay
{
    [Serializable]
    public class Routine : IRoutine
    {
        [SerializeField]
        protected RoutineState state;
        /// <summary>
        /// Callback fixed at construction by leaf routines; the two-argument TriggerCommand falls
        /// back to it when Act receives none.
        /// </summary>
        protected OnProcessRoutine process;
        protected float tempTimer;

        public const float END_TIMER = 1f;
        [SerializeField]
        protected RoutineType routineType;
        [SerializeField]
        protected string routineName = string.Empty;

        public Routine()
        {

        }

        public RoutineType Type
        {
            get
            {
                return routineType;
            }
        }

        protected void Succeed()
        {
            state = RoutineState.Success;
            Debug.LogFormat("Routine::Succeed[{0}]\n", routineName);
        }

        protected void Fail()
        {
            state = RoutineState.Failure;
            Debug.LogFormat("Routine::Fail[{0}]\n", routineName);
        }

        protected void TriggerCommand(GameCommand command)
        {
            if (process != null)
            {
                process(command);
            }
        }

        protected void TriggerCommand(OnProcessRoutine process, GameCommand command)
        {
            // The argument wins; when both are null the command is dropped without error.
            process = process ?? this.process;
            if (process != null)
            {
                process(command);
            }
        }

        // Public methods
        public virtual void StartRoutine()
        {
            state = RoutineState.Running;
            tempTimer = 0.0f;
        }

        public virtual void FreezeRoutine()
        {
            state = RoutineState.Invalid;
        }

        public bool IsSuccess()
        {
            return state.Equals(RoutineState.Success);
        }

        public bool IsFailure()
        {
            return state.Equals(RoutineState.Failure);
        }

        public bool IsRunning()
        {
            return state.Equals(RoutineState.Running);
        }

        /// <summary>
        /// Leaves count as done at once; Repeat, Selector and Sequence override this.
        /// </summary>
        public virtual bool IsDone()
        {
            return true;
        }

        public RoutineState GetState()
        {
            return state;
        }

        // Implement these methods for each routine
        public virtual void Reset()
        {
        }

        public virtual void Act()
        {
        }

        /// <summary>
        /// Leaves state unchanged, so a routine without its own override never succeeds or fails.
        /// </summary>
        public virtual RoutineType Act(OnProcessRoutine process = null)
        {
            return routineType;
        }
    }
}
