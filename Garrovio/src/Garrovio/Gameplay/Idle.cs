/*
 * Leaf routine whose Act sends one IDLE command marked as from the enemy and then succeeds at
 * once; a callback passed to Act wins over the one given to the constructor. Reset only restarts
 * it, and the returned routineType stays at its enum default.
 */
using Common.Attributes;
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Common.Singleton;
using Garrovio.Controls;

namespace Garrovio.Gameplay
{
    [Serializable]
    public class Idle : Routine
    {
        public Idle(OnProcessRoutine process)
        {
            this.routineName = "Idle";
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
            gameCommand.Type = GameCommandType.IDLE;
            gameCommand.FromEnemy = true;

            this.TriggerCommand(process, gameCommand);

            Succeed();

            return routineType;
        }
    }
}
