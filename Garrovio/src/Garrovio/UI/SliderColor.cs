/*
 * Tints a slider's fill image every frame. The slider value goes through the curve, and the result
 * picks a color between to (at 0) and from (at 1).
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garrovio.UI
{
    public class SliderColor : MonoBehaviour
    {
        [SerializeField]
        private Color32 from;

        [SerializeField]
        private Color32 to;

        [SerializeField]
        private Image fillRect;

        [SerializeField]
        private Slider slider;

        [SerializeField]
        private AnimationCurve curve;

        private void Awake()
        {
            Assertion.AssertNotNull(fillRect);
            Assertion.AssertNotNull(slider);
        }

        private void Update()
        {
            UpdateColor();
        }

        private void UpdateColor()
        {
            // Color32.Lerp clamps its t to 0..1, so curve outputs outside that range stop at to or
            // from.
            fillRect.color = Color32.Lerp(to, from, curve.Evaluate(slider.value / 1f));
        }
	}
}
