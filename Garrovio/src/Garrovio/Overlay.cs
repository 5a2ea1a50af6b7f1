/*
 * Base for overlay windows: ShowWindow stores a click handler and activates the object, HideWindow
 * clears the handler and deactivates it.
 */
using UnityEngine;
using Common.Utils;

namespace Garrovio {
	public class Overlay : MonoBehaviour {

		protected OnClickedHandler callBackHandler;


		private void Awake() {
		}
		private void OnEnable() {
		}
		private void OnDisable() {
		}

		public virtual void ShowWindow(OnClickedHandler handler) {

			// A second call while visible is ignored, so the first handler stays in place.
			if (this.gameObject.activeSelf) {
				return;
			}

			callBackHandler = handler;
			this.gameObject.SetActive(true);
		}

		public virtual void HideWindow() {
			callBackHandler = null;
			this.gameObject.SetActive(false);
		}

	}
}
