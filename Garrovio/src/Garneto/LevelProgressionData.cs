/*
 * One level's progress, kept as a component on its own object under PlayerData (the object is
 * named after the level). It holds the stars, the status the level map last showed, the match
 * counts and what the level's rewards have already paid out. ToDictionary and FromDictionary give
 * the saved form; its keys are the level-progress keys BarangayDataHandler uses for the server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common.Extensions;
using Garrovio;

namespace Garneto
{
    public class LevelProgressionData : MonoBehaviour
    {
        #region Fields
        public string levelName;
        public Status starsAcquired = Status.Locked;

        /// <summary>
        /// The status the level map last showed; while it differs from starsAcquired the map
        /// animates the change, then sets it equal.
        /// </summary>
        public Status previousStatus = Status.Locked;

        /// <summary>
        /// Set when the level becomes unlocked, cleared once the map has shown it.
        /// </summary>
        public bool isRecentyUnlocked;

        public bool firstPlay = true;
        public int totalWin;
        public int totalLoss;
        public int totalMatch;

        /// <summary>
        /// Cash, pearls and stat points the level's star rewards have paid out so far, so a
        /// replay pays only the difference.
        /// </summary>
        public int consumedCash;
        public int consumedPearls;
        public Dictionary<LevelType, int> consumedStats = new Dictionary<LevelType, int>();
        #endregion

        #region Creation
        /// <summary>
        /// A new level entry on a new object (the caller parents it under PlayerData). A level
        /// created unlocked counts as newly unlocked, so the map shows it opening.
        /// </summary>
        public static LevelProgressionData Create(string levelName, Status status)
        {
            LevelProgressionData data = new GameObject(levelName).AddComponent<LevelProgressionData>();
            data.levelName = levelName;
            data.starsAcquired = status;
            data.previousStatus = Status.Locked;
            data.isRecentyUnlocked = status != Status.Locked && status != Status.Invalid;
            data.firstPlay = true;
            return data;
        }

        /// <summary>
        /// An entry rebuilt from its saved form. A key the dictionary lacks keeps its default (the
        /// server's progress has no unlock flag, previous status or rewards paid).
        /// </summary>
        public static LevelProgressionData FromDictionary(Dictionary<string, object> dict)
        {
            string levelName = dict[BarangayDataHandler.LEVEL_NAME].ToString();
            Status stars = dict[BarangayDataHandler.ACQUIRE_STAR].ToString().ToEnum<Status>();

            LevelProgressionData data = new GameObject(levelName).AddComponent<LevelProgressionData>();
            data.levelName = levelName;
            data.starsAcquired = stars;
            data.previousStatus = dict.ContainsKey(BarangayDataHandler.PREV_STATUS) ? dict[BarangayDataHandler.PREV_STATUS].ToString().ToEnum<Status>() : stars;
            data.isRecentyUnlocked = dict.ContainsKey(BarangayDataHandler.IS_UNLOCK) && bool.Parse(dict[BarangayDataHandler.IS_UNLOCK].ToString());
            data.firstPlay = !dict.ContainsKey(BarangayDataHandler.FIRST_PLAY) || bool.Parse(dict[BarangayDataHandler.FIRST_PLAY].ToString());
            data.totalWin = ReadInt(dict, BarangayDataHandler.TOTAL_WIN);
            data.totalLoss = ReadInt(dict, BarangayDataHandler.TOTAL_LOSS);
            data.totalMatch = ReadInt(dict, BarangayDataHandler.TOTAL_MATCH);
            data.consumedCash = ReadInt(dict, BarangayDataHandler.CONSUMED_CASH);
            data.consumedPearls = ReadInt(dict, BarangayDataHandler.CONSUMED_PEARLS);

            object stats;
            if (dict.TryGetValue(BarangayDataHandler.CONSUMED_STATS, out stats) && stats is Dictionary<string, object>)
            {
                foreach (KeyValuePair<string, object> pair in (Dictionary<string, object>)stats)
                {
                    data.consumedStats[pair.Key.ToEnum<LevelType>()] = int.Parse(pair.Value.ToString());
                }
            }

            return data;
        }

        private static int ReadInt(Dictionary<string, object> dict, string key)
        {
            object value;
            return dict.TryGetValue(key, out value) && value != null ? int.Parse(value.ToString()) : 0;
        }
        #endregion

        /// <summary>
        /// The saved form: statuses and stat types by name, the rest as bools and numbers.
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            var stats = new Dictionary<string, object>();
            foreach (KeyValuePair<LevelType, int> pair in consumedStats)
            {
                stats.Add(pair.Key.ToString(), pair.Value);
            }

            var dict = new Dictionary<string, object>();
            dict.Add(BarangayDataHandler.LEVEL_NAME, levelName);
            dict.Add(BarangayDataHandler.IS_UNLOCK, isRecentyUnlocked);
            dict.Add(BarangayDataHandler.FIRST_PLAY, firstPlay);
            dict.Add(BarangayDataHandler.ACQUIRE_STAR, starsAcquired.ToString());
            dict.Add(BarangayDataHandler.PREV_STATUS, previousStatus.ToString());
            dict.Add(BarangayDataHandler.TOTAL_WIN, totalWin);
            dict.Add(BarangayDataHandler.TOTAL_LOSS, totalLoss);
            dict.Add(BarangayDataHandler.TOTAL_MATCH, totalMatch);
            dict.Add(BarangayDataHandler.CONSUMED_CASH, consumedCash);
            dict.Add(BarangayDataHandler.CONSUMED_PEARLS, consumedPearls);
            dict.Add(BarangayDataHandler.CONSUMED_STATS, stats);
            return dict;
        }
    }
}
