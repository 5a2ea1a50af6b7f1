/*
 * A routine that succeeds or fails at once, based on a delegate checked on every Act, and that
 * sends no command.
 */
using System;

namespace Garrovio.Gameplay
{

    [Serializable]
    public class Condition : Routine
    {
        private ConditionDelegate condition;

        public Condition(): this(null)
        {
        }

        public Condition(ConditionDelegate conditioon)
        {
            routineName = "Block";
            condition = conditioon;
            // Unlike the command routines, it sets routineType itself, to RoutineType.Condition.
            routineType = RoutineType.Condition;
        }

        public void AddCondition(ConditionDelegate conditioon)
        {
            condition = conditioon;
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
            // A missing delegate counts as true, so a Condition built with the parameterless
            // constructor always succeeds.
            if (condition == null || condition())
            {
                Succeed();
                return routineType;
            }
            else
            {
                Fail();
                return routineType;
            }
            
        }


    }
}
