/*
 * Composite that runs its children in list order through a queue, moving on only when the current
 * child is done and has succeeded. A failing child that is not last stays current and is acted
 * again rather than failing the Sequence; only once the queue is empty does the Sequence copy the
 * current child's state.
 */
using Common.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

namespace Garrovio.Gameplay
{
    [Serializable]
    public class Sequence : Routine
    {
        [SerializeField]
        private Routine currentRoutine;
        [SerializeField]
        private List<Routine> routines;
        /// <summary>
        /// Non-generic queue of children still to start; Add and Reset rebuild it from the whole
        /// list, so children already run are queued again.
        /// </summary>
        Queue queueRoutines;

        public Sequence(params Routine[] routines)
        {
            this.routineName = "Sequence";
            this.routineType = RoutineType.Collection;

            this.routines = new List<Routine>();
            queueRoutines = new Queue();
            currentRoutine = null;

            foreach (Routine routine in routines)
            {
                this.routines.Add(routine);
            }

            queueRoutines.Clear();
            this.routines.ForEach((r) => queueRoutines.Enqueue(r));
        }

        public void Add(params Routine[] routines)
        {
            foreach (Routine routine in routines)
            {
                this.routines.Add(routine);
            }

            queueRoutines.Clear();
            this.routines.ForEach((r) => queueRoutines.Enqueue(r));
        }

        /// <summary>
        /// No child starts here; the first Act dequeues one.
        /// </summary>
        public override void StartRoutine()
        {
            state = RoutineState.Running;
        }

        public override void FreezeRoutine()
        {
            state = RoutineState.Invalid;
        }

        public override void Reset()
        {
            foreach (Routine routine in routines)
            {
                routine.Reset();
            }
            queueRoutines.Clear();
            routines.ForEach((r) => queueRoutines.Enqueue(r));
            currentRoutine = null;
            StartRoutine();
        }

        public override void Act()
        {
        }

        public override RoutineType Act(OnProcessRoutine process = null)
        {
            RoutineType type = routineType;

            if (currentRoutine == null && queueRoutines.Count > 0)
            {
                currentRoutine = (Routine)queueRoutines.Dequeue();
                currentRoutine.StartRoutine();
            }

            // Needs at least one child, since an empty queue with no current routine leaves
            // nothing to read. Example with A, B, C, each succeeding on one Act: call 1 starts A,
            // call 2 starts B, call 3 dequeues C and empties the queue, call 4 copies C's state
            // and acts C again.
            if (queueRoutines.Count <= 0)
            {
                state = currentRoutine.GetState();
            }
            else if (currentRoutine == null || (currentRoutine.IsDone() && currentRoutine.IsSuccess()))
            {
                currentRoutine = (Routine)queueRoutines.Dequeue();
                currentRoutine.StartRoutine();
            }

            type = currentRoutine.Act(process);

            if (type.Equals(RoutineType.Action) || !IsRunning())
            {
                return type;
            }

            return Act(process);
        }

        public override bool IsDone()
        {
            if (currentRoutine == null)
                return false;

            return currentRoutine.IsDone();
        }
    }
}
