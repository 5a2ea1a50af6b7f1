/*
 * Composite that runs one child at a time, picked from a working list with the Random extension,
 * and removes each pick made in Act from that list so it is not chosen again. A failing current
 * child fails the Selector; once the list is empty the Selector copies the current child's state.
 * Reset restores the list from originalRoutines and restarts every child.
 */
using Common.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Garrovio.Gameplay
{
    [Serializable]
    public class Selector : Routine
    {
        [SerializeField]
        private Routine currentRoutine;
        [SerializeField]
        private List<Routine> routines;
        /// <summary>
        /// The full set Reset rebuilds from; routines shrinks as picks are removed.
        /// </summary>
        [SerializeField]
        private List<Routine> originalRoutines;

        public Selector(params Routine[] routines)
        {
            this.routineName = "Selector";
            this.routineType = RoutineType.Collection;

            this.routines = new List<Routine>();
            this.originalRoutines = new List<Routine>();

            currentRoutine = null;

            foreach (Routine routine in routines)
            {
                this.originalRoutines.Add(routine);
            }

            this.routines.AddRange(originalRoutines);
        }

        public void Add(params Routine[] routines)
        {
            foreach (Routine routine in routines)
            {
                originalRoutines.Add(routine);
            }

            this.routines.AddRange(routines);
        }

        public override void StartRoutine()
        {
            state = RoutineState.Running;
            if (routines.Count > 0)
            {
                // The child chosen here is not removed, so later picks in Act may choose it again.
                currentRoutine = routines.Random();
                currentRoutine.StartRoutine();
            }
        }

        public override void FreezeRoutine()
        {
            state = RoutineState.Invalid;
        }

        public override void Reset()
        {
            foreach (Routine routine in originalRoutines)
            {
                routine.Reset();
            }
            routines.Clear();
            routines.AddRange(originalRoutines);
            StartRoutine();
        }

        public override void Act()
        {
        }
        
        /// <summary>
        /// Needs currentRoutine set, i.e. StartRoutine run with at least one child. Example with A,
        /// B, C: StartRoutine picks B and keeps all three; once B succeeds, a pick such as A is
        /// started and removed, leaving B and C.
        /// </summary>
        public override RoutineType Act(OnProcessRoutine process = null)
        {
            RoutineType type = routineType;

            if (currentRoutine.IsFailure())
            {
                Fail();
            }

            if (routines.Count <= 0)
            {
                state = currentRoutine.GetState();
            }
            else if (currentRoutine.IsDone() && currentRoutine.IsSuccess())
            {
                currentRoutine = routines.Random();
                currentRoutine.StartRoutine();
                routines.Remove(currentRoutine);
            }

            type = currentRoutine.Act(process);

            // Returns on an Action from a child that hasn't failed, or once the Selector stops
            // running; a Condition result loops into another Act.
            if (type.Equals(RoutineType.Action) && !currentRoutine.IsFailure() || !IsRunning())
            {
                return type;
            }

            return Act(process);
        }

        public override bool IsDone()
        {
            if (currentRoutine == null)
            {
                return true;
            }
            else
            {
                return currentRoutine.IsDone();
            }
        }
    }
}
