/*
 * Three enemy feint routines with the same shape. Each Act builds a GameCommand of its own type
 * (FAKE_LEFT, FAKE_RIGHT or FAKE_SHOOT) with FromEnemy set, passes it to TriggerCommand along with
 * the process given to Act, then calls Succeed and returns routineType. Reset restarts the routine
 * through StartRoutine, and the parameterless Act does nothing.
 */
using System;

namespace Garrovio.Gameplay
{
  [Serializable]
    public class FakeLeft : Routine
    {

        public FakeLeft(OnProcessRoutine process)
        {
            routineName = "FakeLeft";
            this.process = process;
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
            var command = new GameCommand
            {
                Type = GameCommandType.FAKE_LEFT,
                FromEnemy = true
            };

            // The Act parameter hides the process field set in the constructor, so a call without
            // an argument hands null to TriggerCommand.
            TriggerCommand(process, command);

            Succeed();
            return routineType;
        }

    }

    [Serializable]
    public class FakeRight : Routine
    {

        public FakeRight(OnProcessRoutine process)
        {
            routineName = "FakeRight";
            this.process = process;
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
            var command = new GameCommand
            {
                Type = GameCommandType.FAKE_RIGHT,
                FromEnemy = true
            };

            // Here too the process comes from the Act argument, not from the constructor.
            TriggerCommand(process, command);

            Succeed();
            return routineType;
        }

    }

    [Serializable]
    public class FakeShoot : Routine
    {
        /// <summary>
        /// The name is a public constant, while FakeLeft and FakeRight set theirs from literals.
        /// </summary>
        public const string ROUTINE_NAME = "FakeShoot";

        public FakeShoot(OnProcessRoutine process)
        {
            routineName = ROUTINE_NAME;
            this.process = process;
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
            var command = new GameCommand
            {
                Type = GameCommandType.FAKE_SHOOT,
                FromEnemy = true
            };

            // Here too the process comes from the Act argument, and the routine succeeds right
            // after sending.
            TriggerCommand(process, command);

            Succeed();
            return routineType;
        }

    }

}
