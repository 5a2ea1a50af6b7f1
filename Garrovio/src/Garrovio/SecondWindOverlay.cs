/*
 * Offers a failed player a second wind: keep playing by spending pearls, keep playing by watching
 * an ad, or end now. On enable it loads the level's star thresholds into the Performance meter and
 * takes the pearl cost from the kernel. It also restores the ad state from PlayerPrefs: a daily
 * count capped at three, and a can-show flag that a 1200-second cooldown turns back on. The ad
 * button sets adPressed and dispatches a show signal. Update then treats the first frame with no
 * ad showing as the ad's end and reports success.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

using Common.Utils;
using Garneto;
using Common.Signal;
using Garrovio.Kernel;
using Garrovio.Data;
using Garrovio.UI;

namespace Garrovio
{
    public class SecondWindOverlay : Overlay
    {
        public const string FORMAT = "{0}";
        public const string KEY_SECOND_WIND_AD_COOLDOWN_EPOCH 
            = "SecondWindAdCoolDownEpoch";
        public const long SEC_IN_MIN = 60;
        public const long MIN_IN_HOUR = 60;
        /// <summary>
        /// 20 * 60 = 1200 seconds. OnEnable compares it with the seconds EpochTimeHelper reports
        /// since the saved epoch.
        /// </summary>
        public const long AD_COOLDOWN = 20 * SEC_IN_MIN;

        public const string KEY_ADS_PLAYED_SECOND_WIND = "SecondWindAdsPlayed";
        public const string KEY_CAN_SHOW_ADS = "SecondWindCanPlayAds";

        [SerializeField]
        private Performance performance;
        [SerializeField]
        private Text textPearlDamage;
        [SerializeField]
        private GameObject PlayAdsButton;

        [SerializeField]
        private int pearlDamage = -1;
        /// <summary>
        /// These ad fields are static, so every instance shares them and they keep their values
        /// between showings. adsPlayed and canShowAds are mirrored to PlayerPrefs, while adsCap and
        /// adsDay are not.
        /// </summary>
        private static int adsPlayed;
        private static bool canShowAds = true;
        private static bool adPressed = false;
        private static int adsCap = 3;
        /// <summary>
        /// Set when the class is first used. Update resets the daily ad count whenever today's date
        /// differs from this value.
        /// </summary>
        private static DateTime adsDay = DateTime.Today;

        private EpochTimeHelper timeKeeper;
        private uint oneStar;
        private uint twoStar;
        private uint threeStar;

        public int PearlDamage { get { return pearlDamage; } }

        private void Awake()
        {
            Assertion.AssertNotNull(textPearlDamage);
            Assertion.AssertNotNull(PlayAdsButton);
        }

        private void Update()
        {
            // adPressed is set only by OnClickedKeepPlayingAndWatchVideo, so this branch runs once
            // per ad press. It counts the ad, persists the count, reports true and closes the
            // overlay.
            if( !Advertisement.isShowing && 
                adPressed)
            {
                adsPlayed++;
                PlayerPrefs.SetInt(KEY_ADS_PLAYED_SECOND_WIND, adsPlayed);
                adPressed = false;
                Debug.Log("ADS Played: " + adsPlayed);
                callBackHandler(true);
                callBackHandler = null;
                HideWindow();
            }

            // A new calendar day resets the count, so the cap of three applies per day. Pressing
            // the A key forces the same reset.
            if( DateTime.Today != adsDay ||
                Input.GetKeyDown(KeyCode.A))
            {
                adsDay = DateTime.Today;
                adsPlayed = 0;
                PlayerPrefs.SetInt(KEY_ADS_PLAYED_SECOND_WIND, adsPlayed);
                TogglePlayAdsButton();
            }

            // Pressing the S key turns the ad flag back on without waiting out the cooldown.
            if (Input.GetKeyDown(KeyCode.S))
            {
                canShowAds = true;
                SaveCanShowAds();
                TogglePlayAdsButton();
            }
        }

        private void OnEnable()
        {
            var levelManager = Factory.Get<LevelManager>();
            UpdateTargetTries(0,
                (uint)levelManager.Level.Star1Requirement,
                (uint)levelManager.Level.Star2Requirement,
                (uint)levelManager.Level.Star3Requirement);

            // Example: a PerformanceCount of 30 with a three-star requirement of 40 gives 0.75.
            // Counts above 40 clamp to 1.
            var percentage = Mathf.Clamp01(Factory.Get<SessionData>().PerformanceCount / (float)threeStar);
            performance.UpdateCurrent(percentage);

            var kernel = Factory.Get<GameKernelRoot>();
            pearlDamage = kernel.PearlDamage;
            textPearlDamage.text = String.Format(FORMAT, pearlDamage);
            // Runs on every enable of the overlay.
            kernel.IncremmentSecondWindCounter();

            timeKeeper = new EpochTimeHelper(KEY_SECOND_WIND_AD_COOLDOWN_EPOCH);
            long epoch = timeKeeper.GetEpoch();
            long secondsHavePassed = timeKeeper.GetSecondsHavePassed();
            // A result of zero is handled like an expired cooldown. In both cases the current
            // epoch is saved as the new start and the ad flag is turned on.
            if(secondsHavePassed >= AD_COOLDOWN || secondsHavePassed == 0)
            {
                timeKeeper.SaveEpoch(epoch);
                canShowAds = true;
                SaveCanShowAds();
                TogglePlayAdsButton();
            }

            // On the first run, the in-memory count is written out. Later runs load the stored
            // count over the static value.
            if(!PlayerPrefs.HasKey(KEY_ADS_PLAYED_SECOND_WIND))
            {
                PlayerPrefs.SetInt(KEY_ADS_PLAYED_SECOND_WIND, adsPlayed);
            }
            else
            {
                adsPlayed = PlayerPrefs.GetInt(KEY_ADS_PLAYED_SECOND_WIND);
            }

            // If the flag is missing, the current static value is written out. Otherwise a stored
            // 1 or 0 decides canShowAds.
            if(!PlayerPrefs.HasKey(KEY_CAN_SHOW_ADS))
            {
                SaveCanShowAds();
            }
            else
            {
                if(PlayerPrefs.GetInt(KEY_CAN_SHOW_ADS) == 1)
                {
                    canShowAds = true;
                }
                else
                {
                    canShowAds = false;
                }
            }

            // Called after both PlayerPrefs reads, so the button reflects the restored values.
            TogglePlayAdsButton();
            Debug.Log("AdsPlayed: " + adsPlayed + " Can Show Ads:" + canShowAds);
        }

        void SaveCanShowAds()
        {
            if(canShowAds)
            {
                PlayerPrefs.SetInt(KEY_CAN_SHOW_ADS, 1);
            }
            else
            {
                PlayerPrefs.SetInt(KEY_CAN_SHOW_ADS, 0);                
            }
        }

        /// <summary>
        /// The button shows only when the flag is on and fewer than adsCap (3) ads have been
        /// counted. For example, after the third ad of a day it stays hidden until the date
        /// changes.
        /// </summary>
        void TogglePlayAdsButton()
        {
            if(canShowAds && adsPlayed < adsCap)
            {
                PlayAdsButton.SetActive(true);
            }
            else
            {
                PlayAdsButton.SetActive(false);
            }
        }

        /// <summary>
        /// Stores each requirement as a fraction of the three-star one. Requirements of 10, 20 and
        /// 40 become segments 0.25, 0.5 and 1. Performance.Segments must hold at least three
        /// entries.
        /// </summary>
        public void UpdateTargetTries(uint targetTries, uint oneStar, uint twoStar, uint threeStar)
        {
            float max = threeStar;
            performance.Segments[0] = Mathf.Clamp01(oneStar / max);
            performance.Segments[1] = Mathf.Clamp01(twoStar / max);
            performance.Segments[2] = Mathf.Clamp01(threeStar / max);

            this.oneStar = oneStar;
            this.twoStar = twoStar;
            this.threeStar = threeStar;
        }

        /// <summary>
        /// Does not call the base. It stores the handler and activates the object itself. Clearing
        /// adPressed stops Update from counting a press left over from an earlier showing.
        /// </summary>
        public override void ShowWindow(OnClickedHandler handler)
        {
            // adPressed must always be turn off.
            adPressed = false;

            this.callBackHandler = handler;
            gameObject.SetActive(true);
        }

        public override void HideWindow()
        {
            base.HideWindow();
        }

        public void OnClickedEndNow()
        {
            Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick, 1.0f);
            callBackHandler(false);
            callBackHandler = null;
        }

        public void OnClickedKeepPlayingAndWatchVideo()
        {
            // Repeats the conditions that decide the button's visibility. Clearing canShowAds and
            // saving the current epoch starts the 1200-second cooldown that OnEnable checks.
            if(adsPlayed < adsCap && canShowAds)
            {
                adPressed = true;
                canShowAds = false;
                SaveCanShowAds();

                Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick, 1.0f);
                timeKeeper.SaveEpoch(timeKeeper.GetEpoch());

                // The editor requests the "video" region and device builds request
                // "rewardedVideo". Both go out on the same signal, and showing the ad is left to
                // whatever handles it.
                if (Platform.IsEditor())
                {
                    var signal = S88Signals.ON_SHOW_UNITY_ADS;
                    signal.ClearParameters();
                    signal.AddParameter("UnityAdsRegion", "video");
                    signal.Dispatch();
                }
                else
                {
                    var signal = S88Signals.ON_SHOW_UNITY_ADS;
                    signal.ClearParameters();
                    signal.AddParameter("UnityAdsRegion", "rewardedVideo");
                    signal.Dispatch();
                }
            }
        }

        public void OnClickedKeepPlaying()
        {
            Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick, 1.0f);
            var playerData = Factory.Get<PlayerData>();
            var cash = playerData.Pearls.Value;
            // The stored pearls must be at least the cost. On success the pearls are deducted, a
            // player update is signalled, the purchase is tracked, and the overlay closes
            // reporting true. Otherwise the shop signal is sent and the overlay stays open with
            // its handler kept.
            var valid = cash >= PearlDamage;
            if(valid)
            {
                Factory.Get<PlayerData>().DeductPearls(PearlDamage);
                Factory.Get<Garneto.BarangayDataHandler>().SignalUpdatePlayerUpdate();
                Factory.Get<Garneto.UnityAnalytics>().TrackSecondWindEnergyPurchase(PearlDamage);
                callBackHandler(true);
                callBackHandler = null;
                HideWindow();
            }
            else
            {
                var signal = S88Signals.ON_POPUP_SHOP_IAP;
                signal.ClearParameters();
                signal.Dispatch();
            }
        }
    }
}
