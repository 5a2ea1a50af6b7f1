/*
 * Draws the player's energy as a row of bar images and grants energy over time. While enabled it
 * binds the energy values and the icon and button visibility flags. Roughly once a second it
 * compares the seconds since a saved epoch with the regeneration interval, adds one energy per
 * whole interval and moves the epoch. The click handlers add or deduct one energy and redraw.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;
using Garrovio.Data;
using Garneto;
using Common.Utils;
using UnityEngine.UI;

using UniRx;
using UniRx.Triggers;

namespace Garrovio.UI {
    public class Energy : MonoBehaviour {

        public const string KEY_ENERGY_EPOCH = "EnergyEpoch";
		public const long SEC_IN_MIN = 60;

		public const long MIN_IN_HOUR = 60;
        /// <summary>
        /// (60 * 60) / 2 = 1800 seconds per energy.
        /// </summary>
        public const long ENERGY_REGEN_RATE = ( MIN_IN_HOUR * SEC_IN_MIN ) / 2;

        // UI Stuff
		public const int UI_MAX_ENERGY = 6;
		// UI Stuff

		[SerializeField]
		private BoolReactiveProperty showIcon = new BoolReactiveProperty( true );

		[SerializeField]
		private BoolReactiveProperty showButton = new BoolReactiveProperty( true );


		[SerializeField]
		private Image icon;

		[SerializeField]
        private Button button;


        [SerializeField]
        private List<Image> bars;

        EpochTimeHelper timeKeeper;

        SessionData sessionData;
        PlayerData playerData;

        private void Awake() {
            Assertion.AssertNotNull(icon);
            Assertion.AssertNotNull(bars.Count < UI_MAX_ENERGY);
            Assertion.AssertNotNull(button);

            icon.gameObject.SetActive(showIcon.Value);
            button.gameObject.SetActive(showButton.Value);

            timeKeeper = new EpochTimeHelper(KEY_ENERGY_EPOCH);
        }

        private void Start() {
            UpdateDisplay();
        }

        private void OnEnable() {
            ResolvedPlayerData()
                .MaxEnergy.TakeUntilDisable(this)
                .Subscribe(UpdateMaxEnergy);
            ResolvedPlayerData()
                .Energy.TakeUntilDisable(this)
                .Subscribe(UpdateEnergy);

			// Subscribing pushes the current flag value at once; disabling either this component
			// or the target ends the binding.
			showIcon
				.TakeUntilDisable(this)
                .TakeUntilDisable(icon)
				.Subscribe(isActive => {
                    icon.gameObject.SetActive(isActive);
                });
			showButton
				.TakeUntilDisable(this)
                .TakeUntilDisable(button)
				.Subscribe(isActive => {
                    button.gameObject.SetActive(isActive);
                });


			// delta accumulates frame time so the regeneration check below runs about once per
			// second rather than every frame.
			float delta = 0;
			this.UpdateAsObservable()
				.Subscribe(_ => {
					delta += Time.deltaTime;
				});
			this.UpdateAsObservable()
				.TakeUntilDisable(this)
				.Where(_ => delta >= 1)
				.Subscribe(_ => {
                    var epoch = timeKeeper.GetEpoch();
					var time = timeKeeper.GetSecondsHavePassed();

					// Example: 4000 seconds elapsed gives remainder 400 and quotient 2, so two
					// energy are added and the saved epoch becomes the read epoch minus 400; under
					// 1800 seconds nothing changes.
					if ( time >= ENERGY_REGEN_RATE ) {
						var remainder = time % ENERGY_REGEN_RATE;
						var quotient = ( time - remainder ) / ENERGY_REGEN_RATE;

						timeKeeper.SaveEpoch(epoch - remainder);

						ResolvedPlayerData().AddEnergy(( int ) quotient);

					}

					// Reset after every check, whether or not energy was granted.
					delta = 0;
				});
		}

        void UpdateDisplay() {
            UpdateMaxEnergy(ResolvedPlayerData().MaxEnergy.Value);
            UpdateEnergy(ResolvedPlayerData().Energy.Value);
        }

        SessionData ResolvedSessionData() {
            if (sessionData == null) {
                sessionData = Factory.Get<SessionData>();
            }
            return sessionData;
        }

        PlayerData ResolvedPlayerData() {
            if (playerData == null) {
                playerData = Factory.Get<PlayerData>();
            }
            return playerData;
        }

        void UpdateMaxEnergy ( int val ) {
        }

        /// <summary>
        /// Clamps to 0..UI_MAX_ENERGY, hides every bar, then shows the first clampedVal; a value of
        /// 4 lights bars 0 to 3, and a value above the bar count lights all bars.
        /// </summary>
        void UpdateEnergy ( int val ) {

			var clampedVal = Mathf.Clamp( val , 0 , UI_MAX_ENERGY );


			bars.ForEach(b => b.gameObject.SetActive(false));
            for (int i = 0; i < bars.Count; i += 1) {
				if ( i < clampedVal ) {
					bars[i].gameObject.SetActive(true);
                }
            }
        }

        public void OnClickedAddEnergy() {
            Factory.Get<AudioPlayer>().PlaySFX(Garrovio.SFX.ButtonClick, 1f);
            ResolvedPlayerData().AddEnergy(1);
            UpdateDisplay();
        }

        public void OnClickedDeductEnergy() {
            ResolvedPlayerData().DeductEnergy(1);
            UpdateDisplay();
        }

	}
}
