/*
 * Each Act sends one RIGHT command, flagged as from the enemy, to the callback handed to Act or
 * otherwise the one stored at construction, then marks success. Reset only restarts it; without
 * either callback nothing is sent but it still succeeds.
 */
using Common.Attributes;
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using Garrovio.Controls;

namespace Garrovio.Gameplay
{
    [Serializable]
    public class MoveRight : Routine
    {
        public MoveRight(OnProcessRoutine process)
        {
            this.routineName = "MoveRight";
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
            gameCommand.Type = GameCommandType.RIGHT;
            gameCommand.FromEnemy = true;

            this.TriggerCommand(process, gameCommand);

            Succeed();

            return routineType;
        }
    }
}
