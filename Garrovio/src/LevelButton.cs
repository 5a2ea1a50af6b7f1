/*
 * Stands for one level on the map: it holds the level's LevelInfo and drives a LevelProgress
 * display from its Status. LevelSelectManager passes saved progression to UpdateProgress, which
 * shows the trail for playable levels and, when the saved status differs from the last one shown,
 * displays the previous status first, switches to the new one shortly after, then hands PlayerData
 * a callback that selects this button, clears the change flags and saves.
 */
using System;
using UniRx;

public class LevelButton : UnityEngine.MonoBehaviour {
	#region Variables

	[UnityEngine.SerializeField]
	LevelInfo myCurrentGame;

	[UnityEngine.SerializeField]
	Garrovio.LevelProgress progress;

	[UnityEngine.SerializeField]
	Garrovio.UI.MapTrail trail;

	[UnityEngine.SerializeField]
	Garrovio.LevelTrail levelTrail;

	[UnityEngine.SerializeField]
	Garrovio.Status status = Garrovio.Status.Locked;

	public Garrovio.Status Status { get { return this.status; } }
	#endregion

	void Awake() {
		Assertion.AssertNotNull(this.myCurrentGame);
		Assertion.AssertNotNull(this.progress);
	}

	// Use this for initialization
	void Start() {
		this.UpdateProgress();
	}

	void OnEnable() {
	}

	void OnDisable() {
	}

	#region methods
	public void ShowTrail(bool show = true) {
		if(this.levelTrail != null) {
			this.levelTrail.gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// Deselecting restores the plain status display instead of the selected look.
	/// </summary>
	public void SelectButton(bool selected = true) {
		if(selected) {
			this.progress.Selected();
		} else {
			this.progress.UpdateStatus(this.status);
		}
	}

	public void UpdateProgress() {
		this.progress.UpdateStatus(this.status);
		this.progress.UpdateProgress(myCurrentGame.eventNumber);
	}

	public void UpdateProgress(Garneto.LevelProgressionData progress) {
		// The trail is shown for Unlocked and for one to three stars, and hidden for any other
		// status such as Locked.
		if(progress.starsAcquired == Garrovio.Status.Unlocked ||
			progress.starsAcquired == Garrovio.Status.OneStar ||
			progress.starsAcquired == Garrovio.Status.TwoStar ||
			progress.starsAcquired == Garrovio.Status.ThreeStar) {
			ShowTrail();
		} else {
			ShowTrail(false);
		}

		// update sparkly effect
		if(progress.previousStatus != progress.starsAcquired) {
			status = progress.previousStatus;
			this.progress.UpdateStatus(status);
			this.progress.UpdateProgress(myCurrentGame.eventNumber);

			// A 20-frame ticker; Throttle on the same stream emits 100 ms after a tick with no
			// newer one, closing a Buffer batch, so the switch happens after a short delay and
			// only while this object stays enabled.
			UniRx.IObservable<long> perFrame = UniRx.Observable.IntervalFrame(20)
        .TakeUntilDisable(this);

			var ds = UniRx.Observable.Buffer(perFrame, perFrame
          .Throttle(TimeSpan.FromMilliseconds(100)))
        .TakeUntilDisable(this)
        .Where(s => progress.previousStatus != progress.starsAcquired)
        .Subscribe(_ => {
					status = progress.starsAcquired;
					this.progress.UpdateStatus(status, progress.isRecentyUnlocked);
					this.progress.UpdateProgress(myCurrentGame.eventNumber, false);

					Common.Utils.Factory
						.Get<Garrovio.Data.PlayerData>().UpdateProgress(
							progress.levelName,
							(target) => {
								this.LevelButtonSelect();

								// reset flag after showing
								target.previousStatus = target.starsAcquired;
								target.isRecentyUnlocked = false;
								Common.Utils.Factory
									.Get<Garrovio.Data.PlayerData>()
									.SaveProgression();
							});
				});
		} else {
			status = progress.starsAcquired;
			this.progress.UpdateStatus(status);
			this.progress.UpdateProgress(myCurrentGame.eventNumber);
		}
	}

	public void LevelButtonSelect() {
		// A locked level only logs its title; any other status opens and fills the panel and
		// scrolls to this button.
		if(!status.Equals(Garrovio.Status.Locked)) {
			Common.Utils.Factory.Get<LevelSelectManager>().OpenPanel();
			Common.Utils.Factory.Get<LevelSelectManager>().UpdateGameEvent(myCurrentGame);
			Common.Utils.Factory.Get<LevelSelectManager>().SelectButton(this);
		} else {
			UnityEngine.Debug.LogFormat("LevelButton::LevelButtonSelect LOCKED! Title:{0}\n",
				myCurrentGame.gameTitle);
		}
	}

	public void ClosePanel() {
		Common.Utils.Factory.Get<LevelSelectManager>().ClosePanel();
	}

	public LevelInfo GetInfo() {
		return this.myCurrentGame;
	}

	#endregion
}
