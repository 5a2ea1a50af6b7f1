/*
 * Keeps a coin label in sync with PlayerData.Cash in currency format: Start writes the current
 * value, and while enabled a subscription rewrites it on every change.
 */
using UnityEngine;
using System;
using DG.Tweening;
using Garrovio.Data;
using Garneto;
using Common.Utils;
using UnityEngine.UI;

using UniRx;

using UnityEngine.Purchasing;

namespace Garrovio.UI {
	public class Coins : MonoBehaviour {

		[SerializeField]
		private Button button;


		[SerializeField]
		private Text textCoins;

		PlayerData playerData;
		SessionData sessionData;

		private void Awake() {
			Assertion.AssertNotNull(button);
			Assertion.AssertNotNull(textCoins);
		}

		private void Start() {
			UpdateDisplay();
		}

		private void OnEnable() {
			// The subscription ends on disable, so each re-enable subscribes again without
			// stacking handlers.
			ResolvedPlayerData()
				.Cash.TakeUntilDisable(this)
				.Subscribe(x => {
					textCoins.text = x.ToCurrencyFormat();
				});
		}

		void UpdateDisplay() {
			textCoins.text = ResolvedPlayerData().Cash.Value.ToCurrencyFormat();
		}

		SessionData ResolvedSessionData() {
			if (sessionData == null) {
				sessionData = Factory.Get<SessionData>();
			}
			return sessionData;
		}

		/// <summary>
		/// Looks PlayerData up from Factory once and caches it for later calls.
		/// </summary>
		PlayerData ResolvedPlayerData() {
			if (playerData == null) {
				playerData = Factory.Get<PlayerData>();
			}
			return playerData;
		}

		public void OnClickedAdd() {
		}

	}
}
