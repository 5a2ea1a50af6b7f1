/*
 * Serializable pair of a LevelType and an int Value, without logic.
 */
using System;

namespace Garrovio
{
    [Serializable]
    public class StatsReward
    {
        public LevelType Type;
        public int Value;
    }
}
