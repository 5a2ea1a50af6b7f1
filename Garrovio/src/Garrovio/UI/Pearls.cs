/*
 * Keeps a pearl label in sync with PlayerData.Pearls in currency format: Start writes the current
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
	public class Pearls : MonoBehaviour {

		[SerializeField]
		private Button button;


		[SerializeField]
		private Text textPearls;

		PlayerData playerData;
		SessionData sessionData;


		private void Awake() {
			Assertion.AssertNotNull(button);
			Assertion.AssertNotNull(textPearls);
		}

		private void Start() {
			UpdateDisplay();
		}

		private void OnEnable() {
			// Ends on disable, so each re-enable subscribes afresh without stacking handlers.
			ResolvedPlayerData()
				.Pearls.TakeUntilDisable(this)
				.Subscribe(x => {
					textPearls.text = x.ToCurrencyFormat();
				});
		}

		void UpdateDisplay() {
			textPearls.text = ResolvedPlayerData().Pearls.Value.ToCurrencyFormat();
		}

		SessionData ResolvedSessionData() {
			if (sessionData == null) {
				sessionData = Factory.Get<SessionData>();
			}
			return sessionData;
		}

		/// <summary>
		/// Looks PlayerData up from Factory on first use and caches it.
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
