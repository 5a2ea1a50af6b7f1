/*
 * Draws a segmented progress bar with star markers. Each segment value is a 0–1 position along its
 * meter where a star and a divider sit. UpdateSegments repositions those markers on every
 * LateUpdate, so changes made through Segments appear within a frame. UpdateCurrent fills the
 * meters up to current, swaps each reached star's sprite, and moves starTarget onto the first star
 * not yet reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Garrovio.UI
{
	public class Performance : MonoBehaviour
	{
        [SerializeField]
        private RectTransform starTarget;
        [SerializeField]
        private List<Sprite> starSprites;
		[SerializeField]
		private List<Image> meters;
		[SerializeField]
		private List<float> segments;
		[SerializeField]
		private List<RectTransform> stars;
		[SerializeField]
		private List<RectTransform> dividers;
		[SerializeField]
		[Range(0.0f, 1.0f)]
		private float current;
        [SerializeField]
        private bool willUpdate;

        public List<float> Segments { get { return segments; } }

        public float Current { get { return current; } }

		private void Awake()
		{
			// The list sizes must line up: one segment and one star per meter, and one divider
			// fewer than there are meters.
			Assertion.Assert(meters.Count > 0);
			Assertion.Assert(segments.Count == meters.Count);
            Assertion.Assert(segments.Count == stars.Count);
            Assertion.Assert(dividers.Count == meters.Count - 1);
            if (starTarget != null)
            {
                starTarget.gameObject.SetActive(false);
            }
		}

		private void Start()
		{
			UpdateSegments();
			UpdateCurrent(current);
		}

        private void OnDisable()
        {
            if (starTarget != null)
            {
                starTarget.gameObject.SetActive(false);
            }
        }

		private void LateUpdate()
		{
			UpdateSegments();
            // willUpdate triggers one redraw from current and then clears itself.
            if (willUpdate)
            {
                willUpdate = false;
                UpdateCurrent(current);
            }
		}

        public void UpdateCurrent(float current)
        {
            this.current = Mathf.Clamp01(current);

            var count = segments.Count;
            for(int i = 0; i < count; ++i)
            {
                // starSprites[1] marks a reached star and starSprites[0] an unreached one. The
                // test is inclusive, so with current 0.5 and segments 0.25, 0.5 and 1, the first
                // two stars count as reached.
                if (this.current >= segments[i])
                {
                    stars[i].GetComponentInChildren<Image>().sprite = starSprites[1];
                }
                else
                {
                    stars[i].GetComponentInChildren<Image>().sprite = starSprites[0];
                }
            }

			for(int i = 0; i < count; ++i)
			{			
				var image = meters[i];
                float seg = Mathf.Clamp01(segments[i]);
				// Each meter fills to current but never past its own segment. With current 0.4, a
				// meter whose segment is 0.25 stays at 0.25, while one at 1 shows 0.4.
				image.fillAmount = Mathf.Clamp(this.current, 0.0f, seg); 
			}

            if(starTarget != null)
            {
                // Stops at the first segment above current and places the marker there. If every
                // segment is reached, the marker ends up hidden.
                for(int i = 0; i < count; ++i)
                {
                    if(this.current < segments[i])
                    {
                        ShowStarTargetAt(i);
                        break;
                    }
                    else
                    {
                        starTarget.gameObject.SetActive(false);
                    }
                }
            }
        }

        public void ShowStarTargetAt(int index)
        {
            if(starTarget == null)
            {
                return;
            }

            if(index < 0 || index >= segments.Count)
            {
                return;
            }

            starTarget.gameObject.SetActive(true);
            // Reparenting the marker and zeroing its anchored position centres it on that star.
            starTarget.transform.SetParent(stars[index].transform);
            starTarget.anchoredPosition = Vector2.zero;
        }

		private void UpdateSegments()
		{
			var count = segments.Count;
			for(int i = 0; i < count; ++i)
			{			
				var image = meters[i];
                float seg = Mathf.Clamp01(segments[i]);
				
				// The star's position is the meter's width scaled by the segment. A 400-wide meter
				// with segment 0.5 puts the star and divider at x 200, y 0.
				Vector2 location = image.GetComponent<RectTransform>().sizeDelta; 
                location.x = location.x * seg;
				location.y = 0.0f;
				stars[i].anchoredPosition = location;

                UpdateCurrent(current);

			    // The last meter has no divider, so only its star is positioned.
			    if(i >= dividers.Count) { continue; }

                Vector2 divLocation = image.GetComponent<RectTransform>().sizeDelta; 
                divLocation.x = divLocation.x * seg;
                divLocation.y = 0.0f;
                dividers[i].anchoredPosition = divLocation;
            }
		}
	}
}
