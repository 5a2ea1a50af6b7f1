/*
 * Pause window that registers itself with Factory while enabled and, when shown, opens the quit
 * popup scene; Resume reports false and a confirmed quit reports true to the stored handler, then
 * clears it.
 */
using UnityEngine;
using Garneto;
using Common.Utils;
        
namespace Garrovio {
	public class PauseOverlay : Overlay {

		public PauseOverlay() {
		}

		private void Awake() {
		}

		private void OnEnable() {
			Factory.Register<PauseOverlay> (this);
		}

		private void OnDisable() {
			Factory.Clean<PauseOverlay>();
		}

		public override void ShowWindow(OnClickedHandler handler) {

			if (this.gameObject.activeSelf) {
				return;
			}

            // Activating here runs OnEnable, which registers this instance before the session
            // popup is set and the popup scene is loaded.
            base.ShowWindow(handler);

			Factory.Get<Data.SessionData>().UpdatePopUp(Popup.QuitWindow);
			S88Scene.LoadAdditive<PopUpCollectionRoot>(EScene.PopUpCollection);

			return;
		}

		public override void HideWindow() {
			base.HideWindow();
		}

		public void OnClickedResume() {
			Factory.Get<Garrovio.AudioPlayer>().PlaySFX(Garrovio.SFX.ButtonClick, 1f);
			callBackHandler.Invoke(false);
			callBackHandler = null;
		}

		/// <summary>
		/// Only plays the click; the handler stays set until OnConfirmQuit or HideWindow.
		/// </summary>
		public void OnClickedQuit() {
			Factory.Get<Garrovio.AudioPlayer>().PlaySFX(Garrovio.SFX.ButtonClick, 1f);
		}

		public void OnConfirmQuit() {
			callBackHandler.Invoke(true);
			callBackHandler = null;
		}

	}
}
