/*
 * Runs the level-select screen. While enabled it is registered with the Factory so each
 * LevelButton can call it; at Start it loads saved progression into every button and asks the
 * button before the first level saved as Locked to select itself. Selecting a button restyles all
 * buttons, starts a 0.25-second linear scroll of the level map that FixedUpdate advances, and
 * fills the info board with the level's text, icon, difficulty, energy cost, enemy portrait and
 * remaining prizes. Play checks energy and either starts the level or shows a refill popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.UI.Extensions;
using Garrovio.UI;

public class LevelSelectManager : MonoBehaviour {
	/// <summary>
	/// Seconds an auto-scroll lasts; FixedUpdate's interpolation fraction is 1 − timeLeft / this
	/// value.
	/// </summary>
	private const float AUTOSCROLL_TIME = 0.25f;

	#region Variables
	/// <summary>
	/// UpdateGameEvent toggles entry 0 for pearls, 1 for money and 2 for stat rewards, so at least
	/// three entries are needed.
	/// </summary>
	[SerializeField]
	GameObject[] gamePrize;

	// tentatively use 25. to prevent allocation on start
	[SerializeField]
	List<LevelButton> gameEvents = new List<LevelButton>(25);

	[SerializeField]
	Text evntName;

	[SerializeField]
	Text evntDescription;

	[SerializeField]
	Image evntIcon;

	[SerializeField]
	InfoBoard infoBoard;

	[SerializeField]
	ScrollRect levelMapScrollRect;

	[SerializeField]
	HorizontalScrollSnap levelMapSegments;

	[SerializeField]
	LevelMap levelMap;

	[SerializeField]
	HorizontalScrollSnap scrollSnap;

	[SerializeField]
	Slider enemyMeter;

	[SerializeField]
	Text difficultyDisplay;
	[SerializeField]
	Text energyRequirement;
	[SerializeField]
	Text sectionTitle;

	[SerializeField]
	Garneto.EnemyPortraits enemyPortraits;

	/// <summary>
	/// Awake maps entry i to EnemyType value i, so this list must follow the enum's order.
	/// </summary>
	[SerializeField]
	List<GameObject> portraits;

	private Garrovio.LevelData selectedLevel;
	private string evntTitle;
	private string description;
	private string xmlFile;
	private Sprite gameEventIcon;
	private int currentEvent;
	/// <summary>
	/// Auto-scroll state: SelectButton sets the flag, target x, start x and time left, and
	/// FixedUpdate counts the time down and clears the flag.
	/// </summary>
	private bool autoScrolling;
	private float targetScrollPositionX;

	// cache
	private Vector2 autoScrollPosCache;
	private float autoScrollOriginalPosX;

	private float autoScrollTimeLeft;

	void Awake() {
		Assertion.AssertNotNull(this.evntName);
		Assertion.AssertNotNull(this.evntDescription);
		Assertion.AssertNotNull(this.evntIcon);

		Assertion.AssertNotNull(this.infoBoard);
		Assertion.AssertNotNull(this.levelMapSegments);
		Assertion.AssertNotNull(this.levelMap);
		Assertion.AssertNotNull(this.scrollSnap);
		Assertion.AssertNotNull(this.enemyMeter);
		Assertion.AssertNotNull(this.energyRequirement);
		Assertion.AssertNotNull(this.sectionTitle);

		int pCount = this.portraits.Count;
		for(int i = 0; i < pCount; ++i) {
			this.enemyPortraits[(Garrovio.EnemyType)i] = this.portraits[i];
		}
	}

	/// <summary>
	/// Example: start x −400, target −1200 and 0.1 s left give fraction 0.6 and x = −400 + (−800 ×
	/// 0.6) = −880; at 0 s or less x snaps to −1200.
	/// </summary>
	void FixedUpdate() {
		if(this.autoScrolling) {
			this.autoScrollTimeLeft -= Time.fixedDeltaTime;
			if(this.autoScrollTimeLeft <= 0f) {
				this.autoScrolling = false;
				this.autoScrollPosCache.x = this.targetScrollPositionX;
				this.levelMap.transform.GetComponent<RectTransform>().anchoredPosition = this.autoScrollPosCache;
			} else {
			  // use linear interpolation
			  this.autoScrollPosCache.x = this.autoScrollOriginalPosX +
						((this.targetScrollPositionX - this.autoScrollOriginalPosX) *
						 (1f - (this.autoScrollTimeLeft / AUTOSCROLL_TIME)));
			  this.levelMap.transform.GetComponent<RectTransform>().anchoredPosition = this.autoScrollPosCache;
			}

			// While auto-scrolling, once the scroll rect is at 90% or more of its horizontal
			// range, the segment strip's right offset becomes −550; ClosePanel sets it back to 0.
			Vector2 offsetMax = this.levelMapSegments.transform.GetComponent<RectTransform>().offsetMax;
			if(offsetMax.x != -550f) {
				Vector2 np = levelMapScrollRect.normalizedPosition;
				if(np.x >= 0.9f) {
					this.levelMapSegments.transform.GetComponent<RectTransform>().offsetMax =
						new Vector2(-550f, this.levelMapSegments.transform.GetComponent<RectTransform>().offsetMax.y);
				}
			}

			// Going past either end stops the auto-scroll and pins the position at 0 or 1;
			// Vector2.right and Vector2.zero also reset y to 0.
			Vector2 normalizedPosition = levelMapScrollRect.normalizedPosition;
			if(normalizedPosition.x > 1f) {
				this.levelMapScrollRect.normalizedPosition = Vector2.right;
				this.autoScrolling = false;
			} else if(levelMapScrollRect.normalizedPosition.x < 0f) {
				this.levelMapScrollRect.normalizedPosition = Vector2.zero;
				this.autoScrolling = false;
			}
		}
	}

	/// <summary>
	/// The board is filled for gameEvents[currentEvent] before saved progress is loaded;
	/// LoadLevelData may select another button, which fills it again.
	/// </summary>
	void Start() {
		this.UpdateGameEvent(this.gameEvents[this.currentEvent].GetInfo());
		this.levelMapSegments.UpdateCurrentSegment(0);

		this.LoadLevelData();
		this.StartCoroutine(StartUpdate());
	}

	/// <summary>
	/// Registering here is what lets each LevelButton reach this manager via Factory.Get; OnDisable
	/// removes the registration.
	/// </summary>
	void OnEnable() {
		Common.Utils.Factory.Register<LevelSelectManager>(this);
		List<string> sectionNames = new List<string> {
			"Tabing riles", "Sto. Niño", "Bora", "Baseco", "Blue Valley Gilid", "LRT TODA"
		};

		// Widths passed to the title container, keyed by section name; the scroll snap's section
		// index must be 0 to 5 to find a name.
		Dictionary<string, float> sectionScale = new Dictionary<string, float> {
			{ sectionNames[0], 428f },
			{ sectionNames[1], 324f },
			{ sectionNames[2], 234f },
			{ sectionNames[3], 297f },
			{ sectionNames[4], 579f },
			{ sectionNames[5], 327f },
		};

		// Each change of the snapped section index sets the title text and rescales its container;
		// the subscription ends when this object is disabled.
		this.scrollSnap.SectionPosition
			.ObserveEveryValueChanged(a => a.Value)
			.TakeUntilDisable(base.gameObject)
			.Subscribe( a => {
				this.sectionTitle.text = sectionNames[a];
				this.sectionTitle.GetComponentInParent<Garrovio.ScaleContainerBasedOnText>()
					.Scale(sectionScale[sectionNames[a]]);
			});
	}

	void OnDisable() {
		Common.Utils.Factory.Clean<LevelSelectManager>();
	}

	/// <summary>
	/// After a one-second wait, lets the map segments begin updating and hides the preloader scene.
	/// </summary>
	IEnumerator StartUpdate() {
		yield return new WaitForSeconds(1f);
    this.levelMapSegments.startUpdate = true;
		Garneto.S88Scene.GetScene<Garrovio.Kernel.Preloader>(EScene.Preloader).Hide();
	}

	void LoadLevelData() {
		Garrovio.Data.PlayerData dataHandler =
			Common.Utils.Factory.Get<Garrovio.Data.PlayerData>();

		// The first pass loads each level's saved progress into its button, or hides the trail
		// when none is saved.
		foreach(var level in gameEvents) {
			LevelInfo info = level.GetInfo();
			if(dataHandler.HasProgression(info.xmlFile)) {
				// load progress
				var progress = dataHandler.GetProgressionData(info.xmlFile);
				level.UpdateProgress(progress);
			} else {
				// hide trail
				level.ShowTrail(false);
			}
		}
		// current trails one entry behind e; levels without saved progress never stop the search,
		// and if none is saved as Locked nothing is selected.
		LevelButton current = null;
		foreach(var e in this.gameEvents) {
			LevelInfo info = e.GetInfo();
			if(dataHandler.HasProgression(info.xmlFile)) {
				var progression = dataHandler.GetProgressionData(info.xmlFile);
				if(progression.starsAcquired == Garrovio.Status.Locked) {
					current.LevelButtonSelect();
					break;
				}
			}

			current = e;
		}
	}

	public void OpenPanel() {
		Common.Utils.Factory.Get<Garrovio.AudioPlayer>().PlaySFX(Garrovio.SFX.PlayClick3);
		this.infoBoard.Show();
		Garrovio.Tutorial.TutorialSignal.MAP_PLAY.Dispatch();
	}

	public void ClosePanel() {
		Common.Utils.Factory.Get<Garrovio.AudioPlayer>().PlaySFX(Garrovio.SFX.PlayClick3);
		this.infoBoard.Hide();

		// restore segment
		Vector2 offsetMax = this.levelMapSegments.transform.GetComponent<RectTransform>().offsetMax;
		// Undoes the −550 right offset FixedUpdate may set while auto-scrolling.
		if(offsetMax.x != 0f) {
			this.levelMapSegments.transform.GetComponent<RectTransform>().offsetMax =
				new Vector2(0f, this.levelMapSegments.transform.GetComponent<RectTransform>().offsetMax.y);
		}
	}

	/// <summary>
	/// Closes the board only when it is shown and the map moves faster than 500 units per second in
	/// any direction.
	/// </summary>
	public void OnListenedMap(ScrollRect rect) {
		if(this.infoBoard.IsShown && Vector2.Distance(rect.velocity, Vector2.zero) > 500f) {
			this.ClosePanel();
		}
	}

	/// <summary>
	/// Resets every button to its status display, highlights this one, then scrolls so the button's
	/// x within the map lands at map x 0.
	/// </summary>
	public void SelectButton(LevelButton button) {
		this.gameEvents.ForEach(a => a.SelectButton(false));
		button.SelectButton();
		// Example: a button at x 300 inside a parent at x 1200 gives a target map x of −1500.
		this.targetScrollPositionX = -(
			button.transform.GetComponent<RectTransform>().anchoredPosition.x +
			button.transform.parent.GetComponent<RectTransform>().anchoredPosition.x
		);
		this.autoScrolling = true;
		this.autoScrollTimeLeft = AUTOSCROLL_TIME;
		this.autoScrollPosCache = this.levelMap.transform.GetComponent<RectTransform>().anchoredPosition;
		this.autoScrollOriginalPosX = this.autoScrollPosCache.x;
	}

	/// <summary>
	/// The meter value is the enemy's lead as a share of its stat, or 0.01 when the player matches
	/// or beats it. Example: enemy 40 against player 30 gives 0.25 (Easy), against 10 gives 0.75
	/// (Difficult); above 0.25 and under 0.60 is Medium.
	/// </summary>
	private void ComputeSelectedTraining(int enemyStat, int playerStats)
	{
		this.enemyMeter.value = Mathf.Clamp01(enemyStat > playerStats ?
			(((float)(enemyStat - playerStats)) / ((float)enemyStat)) : 0.01f);
		// The value is read back from the Slider, so the slider's own min and max also bound it.
		if (this.enemyMeter.value <= .25f)
		{
			this.difficultyDisplay.text = "Easy";
		}
		else if (this.enemyMeter.value > .25f && this.enemyMeter.value < .60f)
		{
			this.difficultyDisplay.text = "Medium";
		}
		else
		{
			this.difficultyDisplay.text = "Difficult";
		}
	}
	/// <summary>
	/// Loads the level's enemy data and hands it to LevelManager before UpdateGameEvent reads
	/// LevelManager.Level. Training levels compare the one matching stat; any other type compares
	/// the sums of all four. Example: enemy 10+12+8+10 = 40 against a player total of 30 passes 40
	/// and 30.
	/// </summary>
	private void ComputeDifficulty(string levelName)
	{
		selectedLevel = Common.Utils.Factory.Get<Garrovio.LevelManager>()
			.getLevelEnemyStats(levelName);
		Garrovio.CharacterData playerStats =
			Common.Utils.Factory.Get<Garrovio.Data.PlayerData>().PlayerStats;
		Common.Utils.Factory.Get<Garrovio.LevelManager>().UpdateLevel(selectedLevel);
		
		int enemyStats = 0;
		int playerOnStats = 0;
		if (selectedLevel.Type == Garrovio.LevelType.TrainingDribbling){
			enemyStats = selectedLevel.Enemy.Dribbling;
			playerOnStats = playerStats.Dribbling;
		}
		else if (selectedLevel.Type == Garrovio.LevelType.TrainingBlocking){
			enemyStats = selectedLevel.Enemy.Defense;
			playerOnStats = playerStats.Defense;
		}
		else if (selectedLevel.Type == Garrovio.LevelType.TrainingShooting){
			enemyStats = selectedLevel.Enemy.Shooting;
			playerOnStats = playerStats.Shooting;
		}
		else if(selectedLevel.Type == Garrovio.LevelType.TrainingDunking)
		{
			playerOnStats = playerStats.Dunking;
			enemyStats = selectedLevel.Enemy.Dunking;
		}
		else
		{
			enemyStats = selectedLevel.Enemy.Dribbling + selectedLevel.Enemy.Defense + 
				selectedLevel.Enemy.Shooting+ selectedLevel.Enemy.Dunking;
			playerOnStats = playerStats.Defense + playerStats.Shooting + playerStats.Dribbling +  playerStats.Dunking;
		}
		ComputeSelectedTraining(enemyStats, playerOnStats);
	}

	public void UpdateGameEvent(LevelInfo p_info) {
		this.evntTitle = p_info.gameTitle;
		this.description = p_info.gameDescription;
		this.gameEventIcon = p_info.gameIcon;
		this.xmlFile = p_info.xmlFile;
		ComputeDifficulty(p_info.xmlFile);

		Garrovio.Data.PlayerData dataHandler =
			Common.Utils.Factory.Get<Garrovio.Data.PlayerData>();
		Garrovio.LevelManager levelManager =
			Common.Utils.Factory.Get<Garrovio.LevelManager>();

		Garrovio.LevelData levelData = levelManager.Level;
		Garneto.LevelProgressionData progression =
			dataHandler.GetProgressionData(p_info.xmlFile);

		// The prize tests use < on Status, so they rely on fewer stars comparing lower. Example:
		// TwoStar adds only the three-star rewards, OneStar adds three- and two-star ones, and
		// ThreeStar adds only RegularCashReward, so at most the money icon shows.
		int moneyPrize		 = 0;
		int pearlPrize		 = 0;
		int remainingStats = 0;

		// only give rewards if did not match the perfect score
		// and only give the remaining difference
		if(progression.starsAcquired == Garrovio.Status.ThreeStar) {
			moneyPrize += levelData.RegularCashReward;
		}
		if(progression.starsAcquired < Garrovio.Status.ThreeStar) {
			moneyPrize += levelData.Star3CashReward;
			pearlPrize += levelData.Star3PearlReward;
			levelData.Star3StatsRewards.ForEach(
				s => remainingStats += s.Value
			);
		}
		if(progression.starsAcquired < Garrovio.Status.TwoStar) {
			moneyPrize += levelData.Star2CashReward;
			pearlPrize += levelData.Star2PearlReward;
			levelData.Star2StatsRewards.ForEach(
				s => remainingStats += s.Value
			);
		}
		if(progression.starsAcquired < Garrovio.Status.OneStar) {
			moneyPrize += levelData.Star1CashReward;
			pearlPrize += levelData.Star1PearlReward;
			levelData.Star1StatsRewards.ForEach(
				s => remainingStats += s.Value
			);
		}

		this.gamePrize[0].SetActive(pearlPrize > 0);
		this.gamePrize[1].SetActive(moneyPrize > 0);
		this.gamePrize[2].SetActive(remainingStats > 0);

		this.UpdatePanel();
	}

	/// <summary>
	/// Updates the panel.
	/// </summary>
	public void UpdatePanel() {
		this.evntName.text = this.evntTitle;
		this.evntDescription.text = this.description;
		this.evntIcon.sprite = this.gameEventIcon;
		this.evntIcon.SetNativeSize();
		// The energy cost shown is 2 for OneVersusOne and 1 for other types, matching what Play
		// requires.
		energyRequirement.text = string.Format("{0}",
			((selectedLevel.Type == Garrovio.LevelType.OneVersusOne) ? 2 : 1));

		// Types without a case keep the native size set above; TrainingShooting sets it again.
		switch(selectedLevel.Type)
		{
			case Garrovio.LevelType.OneVersusOne:
				this.evntIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(28f, 8f);
				this.evntIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(452f, 369f);
				break;
			case Garrovio.LevelType.TrainingDribbling:
			case Garrovio.LevelType.TrainingBlocking:
				this.evntIcon.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
				this.evntIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(459f, 364f);
				break;
			case Garrovio.LevelType.TrainingShooting:
				this.evntIcon.SetNativeSize();
				break;
			case Garrovio.LevelType.TrainingDunking:
				this.evntIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 8f);
				this.evntIcon.GetComponent<RectTransform>().sizeDelta = new Vector2(491f, 396f);
				break;
		}

		Assertion.AssertNotNull(this.enemyPortraits
				.ContainsKey(this.selectedLevel.EnemyType));
		// Every portrait is turned off first so that only the selected level's enemy portrait ends
		// up active.
		foreach(var pair in this.enemyPortraits) {
			pair.Value.SetActive(false);
		}
		this.enemyPortraits[this.selectedLevel.EnemyType].SetActive(true);
	}

	/// <summary>
	/// Initiate gameplay after clicking play.
	/// </summary>
	public void ProceedGame() {
		// The session's current level is set before LevelManager.SelectLevel and DeductEnergy run,
		// and the load signal is dispatched last.
		Common.Utils.Factory.Get<Garrovio.AudioPlayer>().PlaySFX(Garrovio.SFX.PlayClick2);
		Common.Utils.Factory.Get<Garrovio.Data.SessionData>()
			.UpdateCurrentLevel(this.xmlFile);
		Common.Utils.Factory.Get<Garrovio.Data.SessionData>().UpdateCutScene(CutsceneSceneCategory.INITIAL);
		Common.Utils.Factory.Get<Garrovio.LevelManager>().SelectLevel();
		Common.Utils.Factory.Get<Garrovio.LevelManager>().DeductEnergy();
		Common.Utils.Factory.Get<Garneto.BarangayDataHandler>()
			.SignalUpdatePlayerUpdate();
		Garneto.S88Signals.ON_LOAD_LEVEL_FROM_LEVEL_SELECTION.Dispatch();
	}

	/// <summary>
	/// Energy equal to the cost is enough, since the test is Energy − cost ≥ 0. Without enough, the
	/// popup is set to Invalid, the popup collection scene is loaded additively under the System
	/// scene, and the refill window is shown once that load resolves.
	/// </summary>
	public void Play() {

		if(selectedLevel.Type == Garrovio.LevelType.OneVersusOne) {
			if(Common.Utils.Factory.Get<Garrovio.Data.PlayerData>().Energy.Value - 2 >= 0) {
				this.ProceedGame();
			} else {
				Common.Utils.Factory.Get<Garrovio.Data.SessionData>()
					.UpdatePopUp(Garneto.Popup.Invalid);
				uPromise.Promise
					.All(Garneto.S88SceneExtensions.LoadAdditivePromise<Garneto.PopUpCollectionRoot>(
						Garneto.S88Scene.GetScene<Garneto.SystemRoot>(EScene.System), EScene.PopUpCollection))
					.Then( _ =>
							Garneto.S88Scene.GetScene<Garneto.PopUpCollectionRoot>(EScene.PopUpCollection)
								.Show(Garneto.Popup.RefillWindow)
					);
			}
		} else {
			if(Common.Utils.Factory.Get<Garrovio.Data.PlayerData>().Energy.Value - 1 >= 0) {
				this.ProceedGame();
			} else {
				Common.Utils.Factory.Get<Garrovio.Data.SessionData>()
					.UpdatePopUp(Garneto.Popup.Invalid);
				uPromise.Promise
					.All(Garneto.S88SceneExtensions.LoadAdditivePromise<Garneto.PopUpCollectionRoot>(
						Garneto.S88Scene.GetScene<Garneto.SystemRoot>(EScene.System), EScene.PopUpCollection))
					.Then( _ =>
							Garneto.S88Scene.GetScene<Garneto.PopUpCollectionRoot>(EScene.PopUpCollection)
								.Show(Garneto.Popup.RefillWindow)
					);
			}
		}
	}
	#endregion
}
