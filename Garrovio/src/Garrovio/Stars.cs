/*
 * Shows a three-image star rating for a Status. UpdateStatus stores the status and redraws, while
 * UpdateProgress can be called on its own to redraw from the status set in the Inspector. Invalid
 * and Locked hide all three images. Unlocked, OneStar, TwoStar and ThreeStar show all three, with
 * 0, 1, 2 and 3 of them using SpriteStars[0] and the rest using SpriteStars[1]. A status not
 * listed in the switch leaves the images unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garrovio
{
	public class Stars : MonoBehaviour
	{
		public Status Status { get { return this.status; } }

		[SerializeField]
		private Sprite[] SpriteStars;

		[SerializeField]
		private Status status;

		[SerializeField]
		private Image[] stars;

		private void Awake()
		{
			// UpdateProgress indexes slots 0 to 2 directly, so it needs exactly three images.
			Assertion.Assert(stars.Length == 3);
		}

		public void UpdateStatus(Status status)
		{
			this.status = status;
			UpdateProgress();
		}

		public void UpdateProgress()
		{
			switch(status)
			{
				case Status.Invalid:
				case Status.Locked:
					stars[0].gameObject.SetActive(false);
					stars[1].gameObject.SetActive(false);
					stars[2].gameObject.SetActive(false);
					break;
				case Status.Unlocked:
					stars[0].gameObject.SetActive(true);
					stars[0].sprite = SpriteStars[1];
					stars[1].gameObject.SetActive(true);
					stars[1].sprite = SpriteStars[1];
					stars[2].gameObject.SetActive(true);
					stars[2].sprite = SpriteStars[1];
					break;
				case Status.OneStar:
					stars[0].gameObject.SetActive(true);
					stars[0].sprite = SpriteStars[0];
					stars[1].gameObject.SetActive(true);
					stars[1].sprite = SpriteStars[1];
					stars[2].gameObject.SetActive(true);
					stars[2].sprite = SpriteStars[1];
					break;
				// TwoStar puts SpriteStars[0] on the outer slots 0 and 2, leaving the middle slot
				// on SpriteStars[1].
				case Status.TwoStar:
					stars[0].gameObject.SetActive(true);
					stars[0].sprite = SpriteStars[0];
					stars[2].gameObject.SetActive(true);
					stars[2].sprite = SpriteStars[0];
					stars[1].gameObject.SetActive(true);
					stars[1].sprite = SpriteStars[1];
					break;
				case Status.ThreeStar:
					stars[0].gameObject.SetActive(true);
					stars[0].sprite = SpriteStars[0];
					stars[2].gameObject.SetActive(true);
					stars[2].sprite = SpriteStars[0];
					stars[1].gameObject.SetActive(true);
					stars[1].sprite = SpriteStars[0];
					break;
			}
		}
	}
}
