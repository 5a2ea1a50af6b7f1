/*
 * Draws a vertical shooting gauge: a fill, a window that extends threshold on each side of target,
 * and two markers at the window's edges. UpdateValues clamps target and threshold to 0..1.
 * LateUpdate redraws the window, markers and fill from the stored values every frame. UpdateFill
 * sets the fill amount and ChangeFillColor tints it green or red.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Garrovio.UI
{
    public class ShootingSlider : MonoBehaviour
    {
        /// <summary>
        /// MIN and MAX bound the markers' anchored y. The 663 in CalculateAnchorPosition equals MAX
        /// minus MIN.
        /// </summary>
        public const float MAX = 338;
        public const float MIN = -325;

        [SerializeField]
        private Image fill;
        [SerializeField]
        private Image thresholdFill;
        [SerializeField]
        private Image thresholdMask;
        [SerializeField]
        private Image fadeOverlay;
        [SerializeField]
        private List<RectTransform> thresholds;
        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float target;
        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float threshold;
        [SerializeField]
        [Range(0.0f, 1.0f)]
        private float fillTarget;
        [SerializeField]
        [Range(0.0f, 5.0f)]
        private float fillDuration = 5.0f;
        private float fillTime;

        public float Target { get { return target; } }
        public float Threshold { get { return threshold; } }
        public float FillTarget { get { return fillTarget; } }

        private void Awake()
        {
            Assertion.AssertNotNull(fill);
            Assertion.AssertNotNull(thresholdFill);
            Assertion.AssertNotNull(thresholdMask);
            // Exactly two markers: [0] for the lower edge of the window and [1] for the upper
            // edge.
            Assertion.Assert(thresholds.Count == 2);
            Assertion.AssertNotNull(thresholds[0]);
            Assertion.AssertNotNull(thresholds[1]);
        }

        private void LateUpdate()
        {
            UpdateValues();
        }

        public void UpdateFill(float fillTarget)
        {
            this.fillTarget = fillTarget;
            fill.fillAmount = this.fillTarget;
        }

        public void UpdateValues(float target, float threshold)
        {
            this.target = Mathf.Clamp01(target);
            this.threshold = Mathf.Clamp01(threshold);
            UpdateValues();
        }

        /// <summary>
        /// The overlay is shown when active is false and hidden when it is true.
        /// </summary>
        public void ToggleFade(bool active)
        {
            fadeOverlay.gameObject.SetActive(!active);
        }

        private void UpdateValues()
        {
            // Example: with target 0.6 and threshold 0.1, the mask fill is 1 - 0.5 = 0.5 and the
            // lower marker sits at 0.5. The upper fill and marker sit at 0.7.
            var invert = 1.0f - Mathf.Clamp01(target - threshold);
            var min = Mathf.Clamp01(invert);
            thresholdMask.fillAmount = min;

            // Only y is recomputed, and each marker keeps its x.
            var posX = thresholds[0].anchoredPosition.x;
            var perc = Mathf.Clamp01(target - threshold);
            thresholds[0].anchoredPosition = CalculateAnchorPosition(posX, perc);

            var max = Mathf.Clamp01(target + threshold);
            thresholdFill.fillAmount = max;

            posX = thresholds[1].anchoredPosition.x;
            perc = max;
            thresholds[1].anchoredPosition = CalculateAnchorPosition(posX, perc);

            fill.fillAmount = fillTarget;
        }

        /// <summary>
        /// Ramps fillTarget from 0 to 1 over fillDuration seconds. After the end is reached, the
        /// next call resets the timer to 0 without changing fillTarget.
        /// </summary>
        private void AnimateFill()
        {
            if(fillTime >= fillDuration)
            {
                fillTime = 0;
                return;
            }

            fillTime += Time.deltaTime;
            fillTime = Mathf.Clamp(fillTime, 0.0f, fillDuration);
            fillTarget = fillTime / fillDuration;
        }

        private Vector2 CalculateAnchorPosition(float x, float perc)
        {
            var per = Mathf.Clamp01(perc);
            // A linear map of 0..1 onto MIN..MAX: 0 gives -325, 1 gives 338, and 0.7 gives 663 ×
            // 0.7 − 325 = 139.1.
            var y = 663 * perc + MIN;
            return new Vector2(x, y); 
        }

        public void ChangeFillColor(bool isShoot)
        {
            if (isShoot)
            {
                fill.color = Color.green;
            }
            else
            {
                fill.color = Color.red;
            }
        }
    }
}
