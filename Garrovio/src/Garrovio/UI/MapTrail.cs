/*
 * Stretches a trail image between two target objects each frame, easing its length factor toward a
 * target scale and raising an event once that scale is reached. UpdateTarget sets the goal, and
 * OnEnable rearms the event.
 */
using UnityEngine;
using Common.Utils;
using System;
using UnityEngine.UI;

using UniRx;

namespace Garrovio.UI {
	public class MapTrail : MonoBehaviour {

		[SerializeField]
		private Canvas canvas;

		[SerializeField]
		private Image trail;

		[SerializeField]
		private GameObject[] targets;

		[Range(0, 1), SerializeField]
		private float targetScale;

		[SerializeField]
		private Vector2 originalSize;

		[SerializeField]
		private Vector2 computedSize;

		[SerializeField]
		private float distance;

		[Range( 0.0f , 1f ), SerializeField]
		private float range = 0.5f;


		[Range ( 0 , 1 ) , SerializeField]
		private float scaleY = 0.5f;


		[SerializeField]
		private AnimationCurve curve;

		[SerializeField]
		private bool hasTriggered;
		public bool HasTriggered {  get { return hasTriggered; } }

		private System.Action onTrailFinish;
		public event System.Action OnTrailFinishListener {
			add {
				onTrailFinish += value;
			}
			remove {
				onTrailFinish -= value;
			}
		}



		[SerializeField]
		private float offset = 3;


		private void Awake() {
			Assertion.AssertNotNull( trail );

			originalSize = trail.GetComponent<RectTransform> ().sizeDelta;
			computedSize = trail.GetComponent<RectTransform> ().sizeDelta;
		}

		private void OnEnable()
		{
			hasTriggered = false;
		}

		/// <summary>
		/// scaleY moves toward targetScale at one unit per second, and the clamp lands it exactly
		/// on the target, which the Equals check below relies on.
		/// </summary>
		private void Update() {
			if (scaleY >= targetScale ) {
				scaleY = Mathf.Clamp(scaleY - Time.deltaTime, targetScale, 1f);
			}
			else {
				scaleY = Mathf.Clamp(scaleY + Time.deltaTime, 0f, targetScale);
			}

			var p0 = targets[0].transform.position;
			var p1 = targets[1].transform.position;
			// Points the trail's up axis from the first target toward the second and places it at
			// fraction range along that line.
			trail.transform.rotation = Quaternion.LookRotation(Vector3.forward, p1 - p0);
			trail.transform.position = p0 + (p1 - p0) * range;
			trail.transform.localScale = new Vector3(1f, 1f, 1);
			distance = Vector3.Distance(p0, p1);
			// Example: original height 10, distance 2, offset 3 and scaleY 0.5 give a height of
			// 30.
			computedSize.y = originalSize.y * distance * offset * scaleY;

			trail.GetComponent<RectTransform>().sizeDelta = computedSize;

			// Fires once per enable; a target of 0 never fires.
			if ( scaleY > 0 && scaleY.Equals( targetScale ) && hasTriggered == false ) {
				hasTriggered = true;
				if (onTrailFinish != null) {
					onTrailFinish ();
				}

			}
		}

		public void UpdateTarget( float targetScale ) {
			this.targetScale = Mathf.Clamp( targetScale , 0f , 1f );
		}

	}

}
