/*
 * Leaf routine that emits a STEAL command marked as from the enemy on every Act, through the
 * passed callback or else the stored one, and then records success. Reset does nothing beyond
 * restarting it.
 */
using Common.Attributes;
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Garrovio.Controls;

namespace Garrovio.Gameplay
{
    [Serializable]
    public class Steal : Routine
    {
        public Steal(OnProcessRoutine process)
        {
            this.routineName = "Steal";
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
            gameCommand.Type = GameCommandType.STEAL;
            gameCommand.FromEnemy = true;

            this.TriggerCommand(process, gameCommand);

            Succeed();

            return routineType;
        }
    }
}
