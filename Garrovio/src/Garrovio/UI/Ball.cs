/*
 * A single try icon with two images: On and Off toggle the ball image, Enable and Disable toggle
 * its background. On also enables the background, but Off leaves it as it was.
 */
using UnityEngine;
using UnityEngine.UI;
using Common.Utils;

namespace Garrovio.UI
{
    public class Ball : MonoBehaviour
    {
        [SerializeField]
        private Image ball = null;

        [SerializeField]
        private Image background = null;

        void Awake()
        {
            Assertion.AssertNotNull(ball);
            Assertion.AssertNotNull(background);
        }

        public void On()
        {
            ball.gameObject.SetActive(true);
            Enable();
        }

        public void Off()
        {
            ball.gameObject.SetActive(false);
        }

        public void Enable()
        {
            background.gameObject.SetActive(true);
        }

        public void Disable()
        {
            background.gameObject.SetActive(false);
        }
    }
}
