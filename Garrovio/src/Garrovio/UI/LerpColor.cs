/*
 * While Start is true, blends an image's color over duration seconds from to toward from, then
 * clears the image and resets the timer.
 */
using UnityEngine;
using System;
using Common.Utils;
using UnityEngine.UI;

using UniRx;

namespace Garrovio.UI
{
	public class LerpColor : MonoBehaviour
	{
		[SerializeField]
		private Color32 from;
		public Color32 From { get { return from; } set { from = value; } }

		[SerializeField]
		private Color32 to;
		public Color32 To { get { return to; } set { to = value; } }

		[SerializeField]
		private float duration;

		[SerializeField]
		private Image image;

		[SerializeField]
		private AnimationCurve curve;

		[SerializeField]
		private float timer;
		public float Timer { get { return timer; } }

		[SerializeField]
		[Range(0, 1)]
		private float scale;
		public float Scale { get { return scale; } }

		private bool start = false;
		public bool Start { get { return start; } set { start = value; } }


		private void Awake()
		{
		}

		private void Update()
		{
			if (Start) {
				timer = Mathf.Clamp( timer + Time.deltaTime , 0 , duration );
				// scale is timer as a fraction of duration; duration 2 with timer 0.5 gives 0.25.
				scale = Mathf.Clamp( timer, 0, duration ) / duration;
				UpdateColor();
			};
		}

		private void UpdateColor() {
			if( image != null )
			{
				// Lerp gives to at scale 0 and from at scale 1.
				image.color = Color32.Lerp(to, from, scale);
			}

			if( scale >= 1 )
			{
				Stop();
			}
		}

		/// <summary>
		/// A finished run ends with a clear image, not the last blended color, and timer goes back
		/// to 0 for the next run.
		/// </summary>
		public void Stop() {
			image.color = Color.clear;
			start = false;
			timer = 0;
		}

	}
}
