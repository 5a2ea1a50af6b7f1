/*
 * Condition routine that checks whether EnvironmentManager's current node is a turnover point,
 * succeeding if so and failing otherwise, without emitting a command. Its Condition result keeps a
 * parent Selector or Sequence evaluating within the same call.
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
    public class IsInTurnOverPoint : Routine
    {
        public IsInTurnOverPoint()
        {
            this.routineName = "IsInTurnOverPoint";
            this.routineType = RoutineType.Condition;
        }

        public override void Reset()
        {
            StartRoutine();
        }

        public override void Act()
        {
        }

        public override RoutineType Act(OnProcessRoutine process = null)
        {
            if (EnvironmentManager.Instance.CurrentNode.NodeType.Equals(Node.Type.TURNOVER_POINT))
            {
                Succeed();
                return routineType;
            }
            Fail();
            return routineType;
        }
    }
}
