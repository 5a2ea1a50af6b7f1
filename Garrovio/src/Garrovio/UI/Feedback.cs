/*
 * Flashes a sprite red or green for about a second each time the feedback signal fires, picking
 * the color from its IsDamaged parameter. The flash runs on the shared CoroutineHelper rather than
 * on this object, and each new signal or a disable stops the one in progress.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using Common.Utils;
using Common.Signal;

namespace Garrovio.UI {
	public class Feedback : MonoBehaviour {

		public const float DURATION = 0.15f;

		public const float WAIT = 0.5f;

		[SerializeField]
		private SpriteRenderer image;

		[SerializeField]
		private AnimationCurve curve;

		[SerializeField]
		private Color to = Color.white;

		[SerializeField]
		private Color white = Color.white;

		[SerializeField]
		private Color green = new Color(15f / 255f, 184f / 255f, 25f / 255f);

		[SerializeField]
		private Color red = new Color(249f / 255f, 53f / 255f, 6f / 255f);

		private IEnumerator routine;

		private void Awake() {
			Assertion.AssertNotNull(image);
			// Created here so StopRoutines has a routine to stop even before any signal arrives.
			routine = Show();
		}

		private void OnEnable() {
			GameSignals.OnShowFeedBack.AddListener(OnDunkingGestureFeedback);
		}

		private void OnDisable() {
			GameSignals.OnShowFeedBack.RemoveListener(OnDunkingGestureFeedback);
			StopRoutines();
		}

		void StopRoutines() {
			Factory.Get<CoroutineHelper>().StopProcess(routine);
		}

		void OnDunkingGestureFeedback(ISignalParameters parameters) {
			// The cast throws if the value is not a boxed bool.
			var isDamaged = (bool)parameters.GetParameter("IsDamaged");
			if(isDamaged == true) {
				to = red;
			} else {
				to = green;
			}
			StopRoutines();
			Factory.Get<CoroutineHelper>().StartProcess(routine = Show());
		}

		IEnumerator Show() {
			yield return null;

			// The helper keeps running while this object is inactive, so the color change waits
			// until it is active again.
			while(this.gameObject.activeSelf == false) {
				Debug.LogFormat("Feedback::Show BLOCKED. this gameobject is inactive.");
				yield return null;
			}
			
			image.color = to;
			yield return new WaitForSeconds(1);
			image.color = white;
		}

	}
}
