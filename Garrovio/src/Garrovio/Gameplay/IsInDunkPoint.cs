/*
 * Marked as a Condition but with no Act(process) of its own, so the base Act returns Condition
 * without touching state: once started it stays Running, neither succeeding nor failing.
 */
using System;

using Common.Attributes;
using Common.Singleton;
using Common.Utils;

using Garrovio.Environment;
using Garrovio.Controls;
using Garrovio.Data;
using Garrovio.Levels;

namespace Garrovio.Gameplay
{
    [Serializable]
    public class IsInDunkPoint : Routine
    {
        public IsInDunkPoint()
        {
            this.routineName = "IsInDunkPoint";
            this.routineType = RoutineType.Condition;
        }

        public override void Reset()
        {
            StartRoutine();
        }

        public override void Act()
        {
        }
    }
}
