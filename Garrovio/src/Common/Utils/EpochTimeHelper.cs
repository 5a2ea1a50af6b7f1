// The studio framework's EpochTimeHelper, written from its callers (energy refill in TopBarRoot and
// UI/Energy, ad cooldowns in SecondWindOverlay and Result): a reference time in Unix seconds kept in
// PlayerPrefs under a key. Callers read GetEpoch() (now) and GetSecondsHavePassed() (now minus the
// reference), and once a period has passed they SaveEpoch() to restart it (the energy refill keeps the part of
// a period already counted, and restarts it when the energy drops from full).
using System;
using UnityEngine;

namespace Common.Utils
{
    public class EpochTimeHelper
    {
        private readonly string key;

        public EpochTimeHelper(string key)
        {
            this.key = key;
        }

        /// <summary>
        /// The current time in whole seconds since 1970-01-01 UTC.
        /// </summary>
        public long GetEpoch()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public void SaveEpoch(long epoch)
        {
            PlayerPrefs.SetString(key, epoch.ToString());
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Seconds from the saved reference to now. With nothing saved yet the count starts now and
        /// this returns 0 (SecondWindOverlay tests for that 0 as the first run).
        /// </summary>
        public long GetSecondsHavePassed()
        {
            long now = GetEpoch();
            if (!PlayerPrefs.HasKey(key))
            {
                SaveEpoch(now);
            }

            return now - long.Parse(PlayerPrefs.GetString(key));
        }
    }
}
