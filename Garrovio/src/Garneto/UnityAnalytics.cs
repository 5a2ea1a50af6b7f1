/*
 * STAND-IN for the analytics service: nothing is sent anywhere. Each event the game tracks is
 * written as one log line instead.
 */
using UnityEngine;

namespace Garneto
{
    public class UnityAnalytics
    {
        public void TrackCompleteLevel(string levelName, string stars)
        {
            Debug.LogFormat("[UnityAnalytics] CompleteLevel Level:{0} Stars:{1}", levelName, stars);
        }

        public void TrackUnlockLevel(string levelName)
        {
            Debug.LogFormat("[UnityAnalytics] UnlockLevel Level:{0}", levelName);
        }

        /// <summary>
        /// A shop item the player chose to buy (whether or not it was paid).
        /// </summary>
        public void Track(ShopItem item)
        {
            Debug.LogFormat("[UnityAnalytics] ShopItem Item:{0}", item.ItemData != null ? item.ItemData.ItemId : item.name);
        }

        public void TrackSecondWindEnergyPurchase(int pearls)
        {
            Debug.LogFormat("[UnityAnalytics] SecondWindEnergyPurchase Pearls:{0}", pearls);
        }
    }
}
