using System;

using Garrovio.Common.Attributes;
using Garrovio.Common.Singleton;
using Garrovio.Common.Utils;

using Garrovio.Environment;
using Garrovio.Control;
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
