/*
 * Succeeds when EnvironmentManager's current node is a shoot point and fails on any other node
 * type, sending no command. Returning Condition rather than Action lets a parent Selector or
 * Sequence go on to its next step within the same call.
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
    public class IsInShootPoint : Routine
    {
        public IsInShootPoint()
        {
            this.routineName = "IsInShootPoint";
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
            if (EnvironmentManager.Instance.CurrentNode.NodeType.Equals(Node.Type.SHOOT_POINT))
            {
                Succeed();
                return routineType;
            }
            Fail();
            return routineType;
        }
    }
}
