/*
 * An enemy routine that sends one BLOCK command marked as coming from the enemy each time it acts,
 * then reports success straight away.
 */
using System;

namespace Garrovio.Gameplay
{

    [Serializable]
    public class Block : Routine
    {

        public Block(OnProcessRoutine process)
        {
            routineName = "Block";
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
                Type = GameCommandType.BLOCK,
                FromEnemy = true
            };

            // Uses the process passed to Act, which defaults to null, not the one the constructor
            // stored.
            TriggerCommand(process, command);

            Succeed();
            return routineType;
        }

    }

}
