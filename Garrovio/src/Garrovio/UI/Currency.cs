/*
 * Shows the player's cash and pearl totals as plain ToString text and opens the shop from its add
 * button. Start writes both values once, and OnEnable binds each label to its PlayerData reactive
 * value until the component is disabled, so the text follows every later change.
 */
using UnityEngine;
using DG.Tweening;
using Garrovio.Data;
using Garneto;
using Common.Utils;
using UnityEngine.UI;

using UniRx;

namespace Garrovio.UI {
    public class Currency : MonoBehaviour {

        [SerializeField]
        private Button buttonAdd;

        [SerializeField]
        private Image imageCash;

        [SerializeField]
        private Image imagePearls;

        [SerializeField]
        private Text textCash;

        [SerializeField]
        private Text textPearls;

        PlayerData playerData;
        SessionData sessionData;


        private void Awake() {
            Assertion.AssertNotNull(buttonAdd);
            Assertion.AssertNotNull(imageCash);
            Assertion.AssertNotNull(imagePearls);
            Assertion.AssertNotNull(textCash);
            Assertion.AssertNotNull(textPearls);
        }

        private void Start() {
            UpdateDisplay();
        }

        /// <summary>
        /// SubscribeToText writes each emitted value's ToString into its label; TakeUntilDisable
        /// ends both bindings on disable, so re-enabling does not double them.
        /// </summary>
        private void OnEnable() {
            // https://github.com/neuecc/UniRx

            ResolvedPlayerData()
                .Cash.TakeUntilDisable(this)
                .SubscribeToText(textCash);
            ResolvedPlayerData()
                .Pearls.TakeUntilDisable(this)
                .SubscribeToText(textPearls);
        }

        void UpdateDisplay() {
            textCash.text = ResolvedPlayerData().Cash.Value.ToString();
            textPearls.text = ResolvedPlayerData().Pearls.Value.ToString();
        }

        SessionData ResolvedSessionData() {
            if (sessionData == null) {
                sessionData = Factory.Get<SessionData>();
            }
            return sessionData;
        }

        /// <summary>
        /// Resolves PlayerData from Factory on first use and reuses it afterwards.
        /// </summary>
        PlayerData ResolvedPlayerData() {
            if (playerData == null) {
                playerData = Factory.Get<PlayerData>();
            }
            return playerData;
        }

        /// <summary>
        /// Plays the click, then dispatches the shop-open signal for whatever listens to it.
        /// </summary>
        public void OnClickedAdd() {
            Factory.Get<AudioPlayer>().PlaySFX(Garrovio.SFX.ButtonClick, 1f);
            S88Signals.ON_OPEN_SHOP.Dispatch();
        }

    }
}
