/*
 * Shows the player's tries on a slider against three star goals. UpdateTargetTries stores the
 * goals and, through CoroutineHelper, moves the three star markers to positions set by each goal
 * divided by targetTries. ShowTargetMarker places a circle on the first goal the current fill has
 * not reached. Update recomputes the slider from currentTries every frame, so UpdateTries only has
 * to set the count. Every marker's x is scaled from star1's starting local position, captured in
 * Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Common.Extensions;
using Common.Utils;

namespace Garrovio.UI
{
    public class PerformanceMeter : MonoBehaviour
    {
        [SerializeField]
        private Slider slider;
        [SerializeField]
        private RectTransform star1;
        [SerializeField]
        private RectTransform star2;
        [SerializeField]
        private RectTransform star3;
        [SerializeField]
        private Image circle;
        [SerializeField]
        private uint targetTries;
        [SerializeField]
        private uint targetTriesOneStar;
        [SerializeField]
        private uint targetTriesTwoStar;
        [SerializeField]
        private uint targetTriesThreeStar;
        [SerializeField]
        private int currentTries;
        [SerializeField]
        private float currentValue;

        /// <summary>
        /// Markers are placed between -pos.x and +pos.x and keep pos's y and z.
        /// </summary>
        private Vector3 pos;
        private Vector2 size;
        /// <summary>
        /// The timer and step direction used by DebugTries.
        /// </summary>
        private float delta;
        private bool isAdd = true;
        
        public int CurrentTries { get { return currentTries; } }

        private void Awake()
        {
            Assertion.AssertNotNull(slider);
            Assertion.AssertNotNull(star1);
            Assertion.AssertNotNull(star2);
            Assertion.AssertNotNull(star3);
            Assertion.AssertNotNull(circle);

            pos = star1.localPosition;
            size = star1.sizeDelta;
            circle.gameObject.SetActive(false);
        }

        /// <summary>
        /// Recomputes every frame, so any change to currentTries shows within a frame.
        /// </summary>
        private void Update()
        {
            UpdateUserTries();
        }

        public void UpdateTries(int tries)
        {
            currentTries = tries;
            UpdateUserTries();
        }

        public void UpdateTargetTries(uint targetTries, uint oneStar, uint twoStar, uint threeStar)
        {
            this.targetTries = targetTries;
            this.targetTriesOneStar = oneStar;
            this.targetTriesTwoStar = twoStar;
            this.targetTriesThreeStar = threeStar;

            // The three goals must all differ from one another. Each assertion names the pair that
            // matched.
            Assertion.Assert(targetTriesOneStar != targetTriesTwoStar,
                String.Format("PerformaceMeter::UpdateTargetTries " +
                    "1StarGoal:{0} must never be equal with 2StarGoal:{1}",
                    oneStar, twoStar));
            Assertion.Assert(targetTriesTwoStar != targetTriesThreeStar,
                String.Format("PerformaceMeter::UpdateTargetTries " +
                    "2StarGoal:{0} must never be equal with 3StarGoal:{1}",
                    twoStar, threeStar));
            Assertion.Assert(targetTriesThreeStar != targetTriesOneStar,
                String.Format("PerformaceMeter::UpdateTargetTries " +
                    "3StarGoal:{0} must never be equal with 1StarGoal:{1}",
                    threeStar, oneStar));

            // Marker placement runs as a process started by CoroutineHelper with this gameObject,
            // not inline.
            Factory.Get<CoroutineHelper>().StartProcess(() =>
            {
                var logFormat = ColorExtension.LogHeader(ColorNames.green, "[NOTE]");
                Debug.LogFormat("{0} " +
                    "PerformanceMeter::UpdateTargetTries " +
                    "Target:{1} " +
                    "Star1:{2} " +
                    "Star2:{3} " +
                    "Star3:{4}\n",
                    logFormat,
                    targetTries,
                    targetTriesOneStar,
                    targetTriesTwoStar,
                    targetTriesThreeStar);

                // Example: goals of 10, 20 and 30 with targetTries 30 give 0.33, 0.67 and 1. These
                // place the markers at about -0.33, 0.33 and 1 times pos.x.
                UpdateTargetLocation(ref star1,
                    ((float)targetTriesOneStar / (float)targetTries));
                UpdateTargetLocation(ref star2,
                    ((float)targetTriesTwoStar / (float)targetTries));
                UpdateTargetLocation(ref star3,
                    ((float)targetTriesThreeStar / (float)targetTries));
            }, gameObject);
        }

        public void ShowTargetMarker()
        {
            Factory.Get<CoroutineHelper>().StartProcess(() =>
            {
                var star1 = ((float)targetTriesOneStar / (float)targetTries);
                var star2 = ((float)targetTriesTwoStar / (float)targetTries);
                var star3 = ((float)targetTriesThreeStar / (float)targetTries);

                var rt = circle.rectTransform;
                // Picks the nearest goal above the current fill. Once currentValue reaches the
                // three-star fraction, no branch runs and the circle keeps its previous state.
                if(currentValue < star1)
                {
                    circle.gameObject.SetActive(true);
                    UpdateTargetLocation(ref rt, star1);
                }
                else if(currentValue < star2)
                {
                    circle.gameObject.SetActive(true);
                    UpdateTargetLocation(ref rt, star2);
                }
                else if(currentValue < star3)
                {
                    circle.gameObject.SetActive(true);
                    UpdateTargetLocation(ref rt, star3);
                }
            }, gameObject);
        }

        public void HideTargetMarker()
        {
            circle.gameObject.SetActive(false);
        }

        private void UpdateTargetLocation(ref RectTransform star, float location)
        {
            // Maps 0..1 onto -1..1 after clamping. A location of 0 gives -pos.x, 0.5 gives 0, and
            // 1 gives pos.x.
            var perc = Mathf.Clamp(Mathf.Clamp01(location) * 2.0f - 1.0f, -1.0f, 1.0f);
            Vector3 _pos = pos;
            _pos.x = pos.x * perc;
            star.localPosition = _pos;

            var logFormat = ColorExtension.LogHeader(ColorNames.green, "[NOTE]");
            Debug.LogFormat("{0} " +
                "PerformanceMeter::UpdateTargetTries " +
                ">> Target:{1} LocalX:{2}\n",
                logFormat,
                perc,
                _pos.x);
        }

        private void DebugTries()
        {
            delta += Time.deltaTime;
            if(delta >= 2.0f)
            {
                delta = 0.0f;
                // Steps currentTries by one every 2 seconds, clamped to 0..targetTries, and writes
                // the slider directly.
                currentTries = isAdd ? currentTries + 1 : currentTries - 1;
                currentTries = Mathf.Clamp(currentTries, 0, (int)targetTries);
                currentValue = (float)currentTries / (float)targetTries;
                slider.value = currentValue;
            }
        }

        private void UpdateUserTries()
        {
            // Example: 6 tries with targetTries 20 sets the slider to 0.3.
            currentValue = (float)currentTries / (float)targetTries;
            slider.value = currentValue;
        }
    }
}
