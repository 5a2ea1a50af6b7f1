/*
 * Holds three integer weights for easy, medium and hard, plus an optional target, built from ints
 * or parsed from text like "10-50/50/20". Reading Value rolls a weighted random Difficulty and
 * stores it in the serialized Difficulty field. Refresh and the int constructor roll this way too.
 * ToString writes the same target-prefixed format that the parser reads back.
 */
using System;

using UnityEngine;

using Common.Extensions;

namespace Garrovio
{
    [Serializable]
    public class Probability
    {
        public const char TARGET_DELIMETER = '-';
        public const char DELIMETER = '/';

        [SerializeField]
        private int easy;
        [SerializeField]
        private int medium;
        [SerializeField]
        private int hard;
        [SerializeField]
        private int target;

        /// <summary>
        /// Last rolled result. After the string constructor it keeps its default until Value is
        /// read or Refresh is called.
        /// </summary>
        [SerializeField]
        private Difficulty Difficulty;

        public Probability(string probability)
        {
            ParseProbability(probability);
        }

        public Probability(int easy, int medium, int hard)
        {
            this.easy = easy;
            this.medium = medium;
            this.hard = hard;

            Difficulty = Value;
        }

        public int Easy
        {
            get { return easy; }
        }

        public int Medium
        {
            get { return medium; }
        }

        public int Hard
        {
            get { return hard; }
        }

        public int Target
        {
            get { return target; }
        }

        public void Refresh()
        {
            Difficulty = Value;
        }

        public Difficulty Value
        {
            get
            {
                // Total range probability
                int range = UnityEngine.Random.Range(0, easy + medium + hard);
                int[] probabilities = new int[] {easy, medium, hard};
                int value = 0;
                
                Difficulty = Difficulty.Easy;
                // Bounds are cumulative: with 50/30/20, a range of 65 fails 50 and passes 80,
                // stopping at index 1.
                for (int currentProb = 0; currentProb < 3; currentProb++)
                {
                    value += probabilities[currentProb];
                    if (range < value)
                    {
                        // Indexes 0, 1 and 2 are passed to ToEnum as 1, 2 and 3.
                        Difficulty = (currentProb + 1).ToEnum<Difficulty>();
                        break;
                    }
                }

                return Difficulty;
            }
        }

        public override string ToString()
        {
            return string.Format("{0}-{1}/{2}/{3}", target, easy, medium, hard);
        }

        private void ParseProbability(string probability)
        {
            string[] values;

            if (probability.Contains(TARGET_DELIMETER.ToString()))
            {
                // 10-50/50/20
                string[] parts = probability.Split(TARGET_DELIMETER);
                Assertion.Assert(parts.Length == 2);

                Assertion.Assert(int.TryParse(parts[0], out target));

                values = parts[1].Split(DELIMETER);
            }
            else
            {
                // Input without a target, such as "50/50/20", leaves target at 0.
                target = 0;
                values = probability.Split(DELIMETER);
            }

            Assertion.Assert(values.Length == 3);
            Assertion.Assert(int.TryParse(values[0], out easy));
            Assertion.Assert(int.TryParse(values[1], out medium));
            Assertion.Assert(int.TryParse(values[2], out hard));
        }
    }
}
