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
