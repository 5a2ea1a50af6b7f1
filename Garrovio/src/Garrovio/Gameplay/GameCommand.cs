/*
 * Pairs a command type with its sender; FromEnemy only reads and writes the negation of
 * FromPlayer.
 */
using Common.Singleton;
using System;

namespace Garrovio.Gameplay
{
    [Serializable]
    public struct GameCommand
    {
        public GameCommandType Type;
        public bool FromPlayer;
        public bool FromEnemy { get { return !FromPlayer; } set { FromPlayer = !value; } }
    }
}
