/*
 * Runs the post-match screen. Start reads the goal flags from GameProgressManager, shows the win
 * or lose window, and pays cash, pearls and stats only for the part of a star tier not paid
 * before. It then unlocks or updates the next level and saves the player data once. Awake wires
 * the Back, Next, Share and Refresh buttons, and Back and Next may request an ad before leaving.
 * Whether an ad may show is kept in PlayerPrefs and switched back on by a once-per-second check
 * after the cooldown, timed by an EpochTimeHelper created in Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;
using uPromise;

using Common.Utils;
using Common.Signal;
using Common.Extensions;

using Garneto;

using Garrovio.Data;


namespace Garrovio.Kernel
{
	public class Result : S88Scene
	{
		public const string KEY_RESULT_AD_COOLDOWN_EPOCH = "ResultAdCoolDownEpoch";
		public const long SEC_IN_MIN = 60;
		public const long MIN_IN_HOUR = 60;
		/// <summary>
		/// 1800 seconds. The check in Start allows ads again once this much time has passed since
		/// the saved epoch.
		/// </summary>
		public const long AD_COOLDOWN = 30 * SEC_IN_MIN;
		/// <summary>
		/// PlayerPrefs key holding canShowAd as 1 or 0, written only by SaveCanShowAd.
		/// </summary>
		public const string KEY_RESULT_CAN_SHOW_AD = "ResultCanShowAd";

		// Timer for showing the ad
		private EpochTimeHelper timeKeeper;

		[SerializeField]
		private Canvas fadeCanvas;

		[SerializeField]
		private GameObject WinWindow;
		[SerializeField]
		private GameObject LoseWindow;

		[SerializeField]
		private Image ResultBG;

		[SerializeField]
		private GameObject CoinRewards;
		[SerializeField]
		private GameObject PearlRewards;

		[SerializeField]
		private Text CoinRewardValue;
		[SerializeField]
		private Text PearlRewardValue;

		[SerializeField]
		private Sprite[] bgCollection;

		[SerializeField]
		private UnityEngine.UI.Button shareButton;

		[SerializeField]
		private ResultProgress resultProgress;


		public readonly Color RED =  new Color(1f, 0.23137255f, 0.23137255f);
		public readonly Color VIOLET = new Color(0.6392157f, 0.23137255f, 1f);

		/// <summary>
		/// True until an ad is requested. Start overwrites it from PlayerPrefs when the key exists.
		/// </summary>
		private bool canShowAd = true;

		// Monobehavior interface
		protected override void Awake ()
		{
			Assertion.AssertNotNull(canvas);
			// This canvas and the fade canvas are both bound to the camera queried as
			// SystemCamera.
			canvas.renderMode = RenderMode.ScreenSpaceCamera;
			canvas.worldCamera = Common.Query.QuerySystem.Query<Camera>("SystemCamera");

			fadeCanvas.renderMode = RenderMode.ScreenSpaceCamera;
			fadeCanvas.worldCamera = Common.Query.QuerySystem.Query<Camera>("SystemCamera");

			sceneType = EScene.Result;
			base.Awake();

			// FB onLoginSuccess not handling the Share button interactable state
			shareButton.interactable = Facebook.Unity.FB.IsLoggedIn;

			Assertion.AssertNotNull(resultProgress);

			// Back and Next behave the same: at most one ad request per cooldown, then
			// ON_EXIT_RESULT. timeKeeper is only assigned in Start, so these handlers rely on
			// Start having run before a press.
			AddButtonHandler(EButtonType.Back, (parameters) => {	
				
				// Play button sound SFX
				Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick, 1.0f);

				// If eligible, show ad
				if(canShowAd)
				{
					Signal showUnityAds = Garneto.S88Signals.ON_SHOW_UNITY_ADS;
					showUnityAds.ClearParameters();
					showUnityAds.AddParameter("UnityAdsRegion", "video");                        
					showUnityAds.Dispatch();

					// Clearing the flag, persisting it and saving the current epoch together start
					// the 1800-second cooldown that the check in Start measures.
					canShowAd = false;
					SaveCanShowAd();
					timeKeeper.SaveEpoch(timeKeeper.GetEpoch());
				}

				S88Signals.ON_EXIT_RESULT.Dispatch();
			});

			AddButtonHandler(EButtonType.Share, (parameters) => {
				// Play button sound SFX
				Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick, 1.0f);

				// Post to FB
				if(Factory.Get<UserDataHandler>().getfbID != null)
				{
					// The button is disabled before posting, so the feed share can't be sent twice
					// from this screen, and nothing here enables it again. Without a stored
					// Facebook ID nothing is posted.
					shareButton.interactable = false;
					Facebook.Unity.FB.FeedShare(
						Factory.Get<UserDataHandler>().getfbID,
						new Uri(Garneto.Const.getRedirectLink()),
						"Barangay Basketball",
						"Become A 1v1 Basketball Star!",
						"Learn to dribble, shoot, block shots, dunk, and play with heart!",
						new Uri("http://i.imgur.com/t1rvDDe.png"),
						string.Empty,
						null
					);
				}
			});

			AddButtonHandler(EButtonType.Refresh, (parameters) => {
				// Refresh retries the level through CheckEnergy instead of leaving the screen.
				CheckEnergy();
			});

			AddButtonHandler(EButtonType.Next, (parameters) => {
				// Play button sound SFX
				Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick, 1.0f);

				// If eligible, show ad
				if(canShowAd)
				{
					Signal showUnityAds = Garneto.S88Signals.ON_SHOW_UNITY_ADS;
					showUnityAds.ClearParameters();
					showUnityAds.AddParameter("UnityAdsRegion", "video");                        
					showUnityAds.Dispatch();

					canShowAd = false;
					SaveCanShowAd();
					timeKeeper.SaveEpoch(timeKeeper.GetEpoch());
				}

				S88Signals.ON_EXIT_RESULT.Dispatch();
			});
				
		}

	    protected override void Start ()
		{
			base.Start();

			GameProgressManager gameProgressManager = Factory.Get<GameProgressManager>();
			SessionData session = Factory.Get<SessionData>();
			PlayerData playerData = Factory.Get<PlayerData>();
			LevelManager levelManager = Factory.Get<LevelManager>();
			LevelData levelData = levelManager.Level;

			LevelProgressionData currentProgress = playerData.GetProgressionData();

			Debug.LogFormat("Result::Start Level:{0} Type:{1}\n", levelData.Name, levelData.Type);
			Debug.LogFormat("Result::Start ShootCount:{0} BallCount:{1} PerformanceCount:{2}\n", 
				session.ShootCount, 
				session.BallCount, 
				session.PerformanceCount);

			// Applies a status to the level after the current one. It stops when there is no next
			// level or when its index is 15 or more. An existing record that is Locked or Invalid
			// becomes Unlocked and is flagged as newly unlocked. Otherwise the stored status is
			// only raised, compared by ToInt. A missing record is created with the given status,
			// and both new-unlock paths track the unlock in analytics.
			Action<Status> CreateUpdateNextLevel = status => {
				if(!levelManager.HasNextLevel)
				{
					Debug.LogErrorFormat("Result::Start CreateUpdateNextLevel no next level! currentLevel:{0}\n", levelManager.Level.Name);
					return;
				}
				
				if(levelManager.NextLevelIndex >= 15)
				{
					string prefix = ColorExtension.LogHeader(ColorNames.yellow, "[WARNING]");
					Debug.LogFormat("{0} Result::Start Blocked next level! Level:{1} Index:{2}\n", prefix, levelManager.NextLevel.Name, levelManager.NextLevelIndex);
					return;
				}

				LevelData nextLevelData = levelManager.NextLevel;
				if(playerData.HasProgression(nextLevelData.Name))
				{
					playerData.UpdateProgress(nextLevelData.Name, (prog) => {
						if(status.Equals(Status.Unlocked))
						{
							if(prog.starsAcquired.Equals(Status.Locked) || prog.starsAcquired.Equals(Status.Invalid))
							{
								// Newly Unlocked the level

								// Set Status to Unlocked
								prog.starsAcquired = status;

								// Let the level select know it's been newly unlocked
								prog.isRecentyUnlocked = true;
								// Track Unlocked Level
								Factory.Get<UnityAnalytics>().TrackUnlockLevel(nextLevelData.Name);
								return;
							}
						}

						// Reached for Locked, or when the level was already unlocked. A lower
						// status never replaces a higher one.
						if(prog.starsAcquired.ToInt() < status.ToInt())
						{
							prog.starsAcquired = status;
						}
					});
				}
				else
				{	
					// Not yet unlocked
					Factory.Get<UnityAnalytics>().TrackUnlockLevel(nextLevelData.Name);
					// Also runs after a lost match, which creates the next level with the Locked
					// status.
					playerData.CreateNextLevel(nextLevelData.Name, status);
				}
			};

			/* 
				 * Guaranteed no overlapping state for the early return
				 */
			bool bNoStarGoal = gameProgressManager.HasReachedNoStarGoal(null);
			bool bOneStarGoal = gameProgressManager.HasReachedOneStarGoal(null);
			bool bTwoStarGoal = gameProgressManager.HasReachedTwoStarGoal(null);
			bool bThreeStarGoal = gameProgressManager.HasReachedThreeStarGoal(null);

			// Losing depends on the no-star flag alone. Any other result counts as a win for the
			// sound, background and window.
			if(bNoStarGoal) {
				playerData.ModifyLevelMatchAttrib(false);
				Factory.Get<AudioPlayer>().PlaySFXFadeBgm(SFX.Defeat,1.0f);
				
				// bgCollection needs at least two sprites: index 0 is the win background and index
				// 1 the lose background.
				ResultBG.sprite = bgCollection[1];
				LoseWindow.SetActive(true);
			}
			else {
				
				playerData.ModifyLevelMatchAttrib(true);
				Factory.Get<AudioPlayer>().PlaySFXFadeBgm(SFX.Victory,1.0f);
				
				ResultBG.sprite = bgCollection[0];
				WinWindow.SetActive(true);
			}

			int cashDelta = 0;
			int pearlDelta = 0;

			// Label shown on a first-time star reward. Only these five level types have one, so a
			// newly earned tier on any other type would throw KeyNotFoundException.
			Dictionary<LevelType, string> units = new Dictionary<LevelType, string>();
			units[LevelType.TrainingBlocking] = "Blocking Skill Improved";
			units[LevelType.TrainingShooting] = "Shooting Skill Improved";
			units[LevelType.TrainingDribbling] = "Dribbling Skill Improved";
			units[LevelType.TrainingDunking] = "Dunking Skill Improved";
			units[LevelType.OneVersusOne] = "All Skills Improved";

			/*
				 * Guaranteed no overlapping state
				 * 
				 * Only reward when the status is higher than before, to avoid:
				 * 		- Rewarded multiple times with value potentially lower than before
				 */
			if(bThreeStarGoal) {

				// Only reward and unlock the next level if they have not acquired 
				// this status before
				if(currentProgress.starsAcquired < Status.ThreeStar) {

					playerData.ModifyLevelStatus(Status.ThreeStar);
					CreateUpdateNextLevel(Status.Unlocked);

					// Example: a Star3CashReward of 100 after consumedCash of 40 from an earlier
					// one-star clear gives cashDelta 60, and consumedCash becomes 100. The running
					// total always ends equal to the reward of the tier just paid.
					cashDelta = levelData.Star3CashReward - currentProgress.consumedCash;
					pearlDelta = levelData.Star3PearlReward - currentProgress.consumedPearls;

					currentProgress.consumedCash += cashDelta;
					currentProgress.consumedPearls += pearlDelta;


					resultProgress.UpdateResult(units[levelData.Type]);

					Factory.Get<UnityAnalytics>().TrackCompleteLevel(levelData.Name, Status.ThreeStar.ToString());
				}
				else
				{
					// Replaying a tier already held pays only RegularCashReward, no pearls, and
					// shows a praise line instead of the skill label.
					cashDelta = levelData.RegularCashReward;
					resultProgress.UpdateResult("Astig!");
				}

				resultProgress.UpdateStars(Status.ThreeStar);
			} else if(bTwoStarGoal) {


				// Only reward and unlock the next level if they have not acquired 
				// this status before
				if(currentProgress.starsAcquired < Status.TwoStar) {

					// Same scheme as the three-star branch, using the two-star rewards.
					playerData.ModifyLevelStatus(Status.TwoStar);
					CreateUpdateNextLevel(Status.Unlocked);

					// Substract from past consumption to prevent double earnings
					cashDelta = levelData.Star2CashReward - currentProgress.consumedCash;
					pearlDelta = levelData.Star2PearlReward - currentProgress.consumedPearls;

					currentProgress.consumedCash += cashDelta;
					currentProgress.consumedPearls += pearlDelta;

					resultProgress.UpdateResult(units[levelData.Type]);

					Factory.Get<UnityAnalytics>().TrackCompleteLevel(levelData.Name, Status.TwoStar.ToString());
				}
				else
				{
					cashDelta = levelData.RegularCashReward;
					resultProgress.UpdateResult("Ayos!");
				}

				resultProgress.UpdateStars(Status.TwoStar);
			} else if(bOneStarGoal) {

				// Only reward and unlock the next level if they have not acquired 
				// this status before
				if(currentProgress.starsAcquired < Status.OneStar) {

					playerData.ModifyLevelStatus(Status.OneStar);
					CreateUpdateNextLevel(Status.Unlocked);

					// Substract from past consumption to prevent double earnings
					cashDelta = levelData.Star1CashReward - currentProgress.consumedCash;
					pearlDelta = levelData.Star1PearlReward - currentProgress.consumedPearls;

					currentProgress.consumedCash += cashDelta;
					currentProgress.consumedPearls += pearlDelta;

					resultProgress.UpdateResult(units[levelData.Type]);

					Factory.Get<UnityAnalytics>().TrackCompleteLevel(levelData.Name, Status.OneStar.ToString());
				}
				else
				{
					cashDelta = levelData.RegularCashReward;
					resultProgress.UpdateResult("Pwede!");
				}

				resultProgress.UpdateStars(Status.OneStar);
			}
			else
			{
				// No star reached: no cash or pearls and an empty stats list, and the next level
				// is only touched with Locked.
				resultProgress.UpdateStars(Status.Locked);
				if(levelData.Type == LevelType.TrainingDunking)
					resultProgress.UpdateResult("Practice pa more!");
				else
					resultProgress.UpdateResult("More Practice");
				
				CreateUpdateNextLevel(Status.Locked);
			}

			// Only a positive delta is paid and shown. A zero or negative delta, as when the tier
			// was already paid, hides the coin row.
			if (cashDelta > 0) {
				// Cash UI early unhandled situation
				CoinRewards.SetActive(true);
				playerData.AddCash(cashDelta);
				CoinRewardValue.text = string.Format("+{0}", cashDelta);
			}else{
				// Coin Present no cash earning
				CoinRewards.SetActive(false);
			}

			if (pearlDelta > 0) {
				// Cash UI early update
				PearlRewards.SetActive(true);
				playerData.AddPearls(pearlDelta);
				PearlRewardValue.text = string.Format("+{0}", pearlDelta);
			}else{
				// No pearl earning
				PearlRewards.SetActive(false);
			}

			/*
				 * Below algorithm insures the following:
				 * 		- No rewarding of negative value in statistics
				 * 		- Rewarding of statistics which has not been earned, prevents double earning
				 * 		- Shortens the algorithm from using multiple if/else if statements
				 */
			List<StatsReward> stats = new List<StatsReward>();
			// Stats follow the same tier as cash but also run on repeat clears. The consumed tally
			// keeps them from being paid twice.
			if(bThreeStarGoal) {
				stats.AddRange(levelData.Star3StatsRewards);
			}
			else if(bTwoStarGoal) {
				stats.AddRange(levelData.Star2StatsRewards);
			}
			else if(bOneStarGoal) {
				stats.AddRange(levelData.Star1StatsRewards);
			}

			// Example: a tier giving 5 for a stat already consumed at 3 cuts the value to 2 and
			// tallies 5. If the tally had been 6, the value becomes 0 and the tally stays 6. A
			// type not seen before keeps its full value and is recorded.
			stats.ForEach(s => {
				if(currentProgress.consumedStats.ContainsKey(s.Type)) {
					s.Value = Math.Max(0, s.Value - currentProgress.consumedStats[s.Type]);
					currentProgress.consumedStats[s.Type] += s.Value;
				}
				else{
					currentProgress.consumedStats.Add(s.Type, s.Value);
				}
			});

			stats.ForEach( s => {

				// Each stat must name a skill, so OneVersusOne and Training are rejected as stat
				// types.
				Assertion.Assert(
					s.Type != LevelType.OneVersusOne,
					string.Format(
						"Invalid stats! Stat:{0} Level:{1}", 
						s.Type, 
						levelData.Name)
				);

				Assertion.Assert(
					s.Type != LevelType.Training,
					string.Format(
						"Invalid stats! Stat:{0} Level:{1}", 
						s.Type, 
						levelData.Name)
				);


				playerData.AddStats(s.Type, s.Value);
			});

			// Save all modification done to the playerData
			playerData.SavePlayerData();

			// Update the epoch time reference
			timeKeeper = new EpochTimeHelper(KEY_RESULT_AD_COOLDOWN_EPOCH);

			// Limited update frequency checker
			float delta = 0;
			// Counts elapsed seconds, so the check below runs about once per second instead of
			// every frame.
			this.UpdateAsObservable()
				.Subscribe(_ => 
					{
						delta += Time.deltaTime;
					}
				);

			// Check time epoch time difference
			this.UpdateAsObservable()
				.TakeUntilDisable(this)
				.Where(_ => delta >= 1)
				.Subscribe(_ => 
					{
						long epoch = timeKeeper.GetEpoch();
						long secsHavePassed = timeKeeper.GetSecondsHavePassed();

						// Example: 4000 seconds since the saved epoch is past 1800, so the epoch
						// moves to now and ads are allowed again. At 1000 seconds nothing changes.
						if(secsHavePassed >= AD_COOLDOWN)
						{
							// Get the left over seconds
							long leftOverSeconds = secsHavePassed % AD_COOLDOWN;
							// Get the number of cooldowns that have passed
							long skips = (secsHavePassed - leftOverSeconds) / AD_COOLDOWN;

							// Save the new epoch
							timeKeeper.SaveEpoch(epoch);

							canShowAd = true;
							SaveCanShowAd();
						}

						// Reset the tick
						delta = 0;
					}
				);

			
			// First run
			if(!PlayerPrefs.HasKey(KEY_RESULT_CAN_SHOW_AD))
			{
				// The first run writes the default true, and later runs load the stored 1 or 0.
				// This happens before any Update, so the cooldown check starts from the loaded
				// value.
				SaveCanShowAd();
			}
			else{
				// Load
				if(PlayerPrefs.GetInt(KEY_RESULT_CAN_SHOW_AD) == 1)
					canShowAd = true;
				else
					canShowAd = false;
			}
	    }

		// Store bool into an int
		private void SaveCanShowAd()
		{
			if(canShowAd)
				PlayerPrefs.SetInt(KEY_RESULT_CAN_SHOW_AD, 1);
			else
				PlayerPrefs.SetInt(KEY_RESULT_CAN_SHOW_AD, 0);
		}

		private void CheckEnergy()
		{
			// A one-versus-one retry costs 2 energy and any other level costs 1.
			int deduction = Factory.Get<LevelManager>().currentLevel.Type == LevelType.OneVersusOne ? 2 : 1;



            // With enough energy, it pays, calls UpdateLevel and dispatches RETRY_GAME. Otherwise
            // it loads the popup collection scene additively and, once loaded, shows the refill
            // window.
            if (Factory.Get<PlayerData>().Energy.Value >= deduction)
            {
                Factory.Get<PlayerData>().DeductEnergy(deduction);
                Factory.Get<AudioPlayer>().PlaySFX(SFX.ButtonClick, 1.0f);
                Factory.Get<LevelManager>().UpdateLevel();
                S88Signals.RETRY_GAME.Dispatch();
            }
            else
            {
                Factory.Get<SessionData>().UpdatePopUp(Popup.Invalid);

                Promise.All(
                   this.LoadAdditivePromise<PopUpCollectionRoot>(EScene.PopUpCollection)
                ).Then((objects) => {
					var root = GetScene<PopUpCollectionRoot>(EScene.PopUpCollection);
                    root.Show(Popup.RefillWindow);
                });

            }
        }

		protected override void OnEnable ()
		{
			base.OnEnable();	
		}

		protected override void OnDisable ()
		{
			base.OnDisable();

			// Resets the in-game session once the result screen is disabled, after Start has read
			// its counts.
			Factory.Get<SessionData>().ResetInGameSession();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy();
		}
			
	}
}
