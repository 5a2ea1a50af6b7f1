/*
 * Condition check that sends no command: Act succeeds when EnvironmentManager's current node is a
 * dribble point and fails on any other type. Because it reports Condition rather than Action, a
 * parent Selector or Sequence keeps evaluating in the same call instead of returning.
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
    public class IsInDribblePoint : Routine
    {
        public IsInDribblePoint()
        {
            this.routineName = "IsInDribblePoint";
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
            if (EnvironmentManager.Instance.CurrentNode.NodeType.Equals(Node.Type.DRIBBLE_POINT))
            {
                Succeed();
                return routineType;
            }
            Fail();
            return routineType;
        }
    }
}
