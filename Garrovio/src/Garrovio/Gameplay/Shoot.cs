/*
 * Sends one SHOOT command flagged as from the enemy via the Act argument or, when that is null,
 * the constructor's callback, then succeeds. Its name is the public constant ROUTINE_NAME, which
 * is also what Succeed writes to the log.
 */
using Common.Attributes;
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Garrovio.Controls;

namespace Garrovio.Gameplay
{
    [Serializable]
    public class Shoot : Routine
    {
        public const string ROUTINE_NAME = "Shoot";

        public Shoot(OnProcessRoutine process)
        {
            this.routineName = ROUTINE_NAME;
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
            GameCommand gameCommand = new GameCommand();
            gameCommand.Type = GameCommandType.SHOOT;
            gameCommand.FromEnemy = true;

            this.TriggerCommand(process, gameCommand);

            Succeed();

            return routineType;
        }
    }
}
