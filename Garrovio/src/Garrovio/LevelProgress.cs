/*
 * Draws one level node on a map: marker sprite, lock icon, level number, shadow and a star
 * container, all chosen from the node's Status, with alternate marker sprites for boss levels.
 * UpdateStatus stores a new status, passes it to the star container, then redraws through
 * UpdateProgress. Selected also redraws first and then swaps in the selected marker at
 * SELECTED_POSITION. A fresh unlock shows the lock briefly and removes it with a short coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using UnityEngine.UI;
using Garrovio.Data;
using UniRx;

namespace Garrovio {
	public class LevelProgress : MonoBehaviour {

		/// <summary>
		/// Every redraw in UpdateProgress resets the marker to this position; only Selected moves
		/// it to SELECTED_POSITION.
		/// </summary>
		public static readonly Vector2 MARKER_POSITION = new Vector2( 0, -123 );
		public static readonly Vector2 SELECTED_POSITION = new Vector2( 2.1f, -107.8f );

		/// <summary>
		/// Markers are indexed directly: 0 for ordinary nodes, 2 selected, 3 boss, 4 selected boss,
		/// so the array needs at least five entries.
		/// </summary>
		[SerializeField]
		private Sprite[] Markers;

		[SerializeField]
		private Sprite[ ] Stars;

		/// <summary>
		/// Index 0 is shown while locked and at the start of an unlock; index 1 is swapped in by
		/// AnimateUnlock, so at least two entries are needed.
		/// </summary>
		[SerializeField]
		private Sprite[] LockIcons;

		[SerializeField]
		private Stars starsContainer;

		[SerializeField]
		private Sprite Icon;

		[SerializeField]
		private Sprite Shadow;


		[SerializeField]
		private int level;
		public int Level { get { return level; } }

		[SerializeField]
		private Status status;
		public Status Status { get { return status; } }

		[SerializeField]
		private Image[] stars;

		[SerializeField]
		private Image marker;

		[SerializeField]
		private Image lockIcon;

		[SerializeField]
		private Text number;

		[SerializeField]
		private Image shadow;

		[SerializeField]
		private AnimationCurve inCurve;

		[SerializeField]
		private AnimationCurve outCurve;


		private void Awake()
		{
			// Exactly three star images are expected, and every wired reference must be set.
			Assertion.Assert(stars.Length == 3);
			Assertion.AssertNotNull(starsContainer);
			Assertion.AssertNotNull(marker);
			Assertion.AssertNotNull(lockIcon);
			Assertion.AssertNotNull(number);
			Assertion.AssertNotNull(shadow);
		}

		/// <summary>
		/// Redraws with the stored level first, since UpdateProgress resets the marker, then
		/// overrides it: boss levels get sprite 4, others sprite 2, both at SELECTED_POSITION.
		/// </summary>
		public void Selected()
		{
			UpdateProgress(level);
			if (IsBoss())
			{
				marker.sprite = Markers[ 4 ];
				marker.GetComponent<RectTransform>().anchoredPosition = SELECTED_POSITION;
				marker.SetNativeSize();
			}
			else
			{
				marker.sprite = Markers[ 2 ];
				marker.GetComponent<RectTransform>().anchoredPosition = SELECTED_POSITION;
				marker.SetNativeSize();
			}
		}

		/// <summary>
		/// Only the status changes; the stored level is passed back so the number and boss check
		/// stay the same. recently starts the unlock animation when the status is Unlocked.
		/// </summary>
		public void UpdateStatus(Status status, bool recently = false)
		{
			this.status = status;
			starsContainer.UpdateStatus(status);
			UpdateProgress(level, recently);
		}

		/// <summary>
		/// level defaults to 0, so a call with no arguments overwrites the stored level with 0,
		/// which IsBoss treats as a boss since 0 % 5 == 0.
		/// </summary>
		public void UpdateProgress(int level = 0, bool isRecently = false)
		{

					// Each handled status resets the marker to sprite 0, white, at
					// MARKER_POSITION, undoing an earlier selection; any other status leaves it as
					// it was.
					switch ( status )
					{
						case Status.Invalid:
						case Status.Locked:
							marker.sprite = Markers[ 0 ];
							marker.color = Color.white;
							marker.GetComponent<RectTransform>().anchoredPosition = MARKER_POSITION;
							marker.SetNativeSize();
							break;
						case Status.Unlocked:
						case Status.OneStar:
						case Status.TwoStar:
						case Status.ThreeStar:

							marker.sprite = Markers[ 0 ];
							marker.color = Color.white;
							marker.GetComponent<RectTransform>().anchoredPosition = MARKER_POSITION;
							marker.SetNativeSize();
							break;
						default:
							break;
					}
					switch (status)
					{
						case Status.Invalid:
						case Status.Locked:
							lockIcon.gameObject.SetActive(true);
							lockIcon.sprite = LockIcons[0];
							number.gameObject.SetActive(false);
							shadow.gameObject.SetActive(false);
							break;
						case Status.Unlocked:
							// A fresh unlock keeps the lock visible and lets AnimateUnlock remove
							// it about two seconds later.
							if (isRecently == false)
							{
								lockIcon.gameObject.SetActive(false);
							}
							else
							{
								lockIcon.gameObject.SetActive(true);
								lockIcon.sprite = LockIcons[0];
								StartCoroutine(AnimateUnlock());
							}
							number.gameObject.SetActive(true);
							shadow.gameObject.SetActive(true);
							break;
						case Status.OneStar:
							lockIcon.gameObject.SetActive(false);
							number.gameObject.SetActive(true);
							shadow.gameObject.SetActive(true);
							break;
						case Status.TwoStar:
							lockIcon.gameObject.SetActive(false);
							number.gameObject.SetActive(true);
							shadow.gameObject.SetActive(true);
							break;
						case Status.ThreeStar:
							lockIcon.gameObject.SetActive(false);
							number.gameObject.SetActive(true);
							shadow.gameObject.SetActive(true);
							break;
						default:
							break;
					}
					// The level is stored before the boss check so IsBoss tests the new value;
					// level 10 shows "10" and switches the marker to sprite 3 while keeping
					// MARKER_POSITION.
					this.level = level;
					number.text = string.Format("{0}", this.level);
					if (IsBoss())
					{
						marker.sprite = Markers[ 3 ];
						marker.SetNativeSize();
					}
		}

		IEnumerator FadeOut(Image image, float duration)
		{
			yield return new WaitForEndOfFrame();
			var timer = 0f;
			timer = Mathf.Clamp( timer + Time.deltaTime , 0 , duration );
			var scale = outCurve.Evaluate( timer / duration );

			while( timer <= duration )
			{
				image.color = Color.Lerp(Color.clear, Color.white, scale);
				yield return new WaitForEndOfFrame();
			}
		}

		private bool IsBoss()
		{
			// Every fifth level is a boss: 5, 10 and 15 match, and so does 0.
			return level % 5 == 0;
		}

		/// <summary>
		/// Waits one frame, then about a second before showing the second lock sprite, and another
		/// second before hiding the icon.
		/// </summary>
		IEnumerator AnimateUnlock()
		{
			yield return null;
			yield return new WaitForSeconds(1);
			lockIcon.sprite = LockIcons[1];
			yield return new WaitForSeconds(1);
			lockIcon.gameObject.SetActive(false);
		}

	}
}
