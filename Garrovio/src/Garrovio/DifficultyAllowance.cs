/*
 * Pairs a Difficulty with a float duration, both set once by the constructor and then exposed
 * through read-only properties. The fields stay public but are hidden in the Inspector.
 */
using System;

using UnityEngine;

namespace Garrovio
{
    [Serializable]
    public class DifficultyAllowance
    {
        [HideInInspector]
        public Difficulty difficulty;
        [HideInInspector]
        public float duration;

        public DifficultyAllowance(Difficulty difficulty, float duration)
        {
            this.difficulty = difficulty;
            this.duration = duration;
        }

        public Difficulty Difficulty
        {
            get { return difficulty; }
        }

        public float Duration
        {
            get { return duration; }
        }
    }
}
