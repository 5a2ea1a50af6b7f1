/*
 * Wraps one child routine and restarts it each time it succeeds, a set number of times or, with a
 * negative count, without end; a failed child is restarted without using up a count. IsDone is
 * always false, so a parent Selector or Sequence never advances past it.
 */
using Common.Attributes;
using System;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Garrovio.Gameplay
{
    [Serializable]
    public class Repeat : Routine
    {
        [SerializeField]
        private Routine routine;
        [SerializeField]
        private int times;
        /// <summary>
        /// Keeps the configured count so Reset can restore times.
        /// </summary>
        private int originalTimes;

        /// <summary>
        /// This form leaves routine null; SetRoutine must supply one before StartRoutine or Reset.
        /// </summary>
        public Repeat() : this(null) { }

        public Repeat(Routine routine) : this(routine, -1) { }

        public Repeat(Routine routine, int times)
        {
            this.routineName = "Repeat";
            this.routine = routine;
            this.times = times;
            this.originalTimes = times;
            this.routineType = RoutineType.Collection;
        }

        public void SetRoutine(Routine routine, int times)
        {
            this.routine = routine;
            this.times = times;
            this.originalTimes = times;
        }

        public override void StartRoutine()
        {
            state = RoutineState.Running;
            routine.StartRoutine();
        }

        public override void FreezeRoutine()
        {
            state = RoutineState.Invalid;
        }

        public override void Reset()
        {
            times = originalTimes;
            routine.Reset();
            StartRoutine();
        }

        public override void Act()
        {
        }

        public override RoutineType Act(OnProcessRoutine process = null)
        {
            RoutineType type = routineType;
            if (routine.IsFailure())
            {
                routine.Reset();
                routine.StartRoutine();
            }
            else if (routine.IsSuccess())
            {
                // Example with times = 2 and a child that succeeds on each Act: calls two and
                // three restart the child and drop times to 1 and 0; call four marks Repeat
                // succeeded and acts the child once more without restarting it.
                if (times == 0)
                {
                    Succeed();
                    type = routine.Act(process);
                }
                // A negative count keeps decrementing (-1, -2, ...) and so never reaches zero.
                if (times > 0 || times <= -1)
                {
                    --times;
                    routine.Reset();
                    routine.StartRoutine();
                }
            }

            if (routine.IsRunning())
                type = routine.Act(process);

            if (type.Equals(RoutineType.Action) && !IsFailure() || !routine.IsRunning())
            {
                return type;
            }

            return Act(process);
        }

        public override bool IsDone()
        {
            return false;
        }
    }
}
