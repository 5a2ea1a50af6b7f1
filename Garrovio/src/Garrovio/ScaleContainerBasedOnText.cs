/*
 * Resizes an Image horizontally, either to fit a string drawn in a Text component's font or to a
 * given width. Scale(string) measures the string by summing per-character advances at the Text's
 * font size, then adds left and right padding. Scale(float) writes the width directly. Only
 * sizeDelta.x changes, so the image keeps its height, and the Text itself is never altered.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Common.Query;

namespace Garrovio
{
    public class ScaleContainerBasedOnText : MonoBehaviour
    {
        [SerializeField]
        private Text text;

        [SerializeField]
        private Image image;

        [SerializeField]
        private float offsetL = 10;

        [SerializeField]
        private float offsetR = 10;

        [Range(0, 500)]
        [SerializeField]
        private float scaleX;

        CanvasScaler canvasScaler;

        private void Awake()
        {
            Assertion.AssertNotNull(text);
            Assertion.AssertNotNull(image);
        }

        public void Scale(string str = "")
        {
            Vector2 imageSize = image.GetComponent<RectTransform>().sizeDelta;
            imageSize.x = CalculateLength(str);
            image.GetComponent<RectTransform>().sizeDelta = imageSize;

        }

        public void Scale(float scaleX)
        {
            Vector2 imageSize = image.GetComponent<RectTransform>().sizeDelta;
            imageSize.x = scaleX;
            image.GetComponent<RectTransform>().sizeDelta = imageSize;
        }
        /// <summary>
        /// Returns the width of the text in the font's pixel units at text.fontSize. Each
        /// character's advance is added as-is, with no kerning, and every character counts,
        /// including any markup in the string.
        /// </summary>
        private float CalculateLength(string str = "")
        {
            char[] characters;
            float _length = 0;
            Font font = text.font;

            CharacterInfo charInfo = new CharacterInfo();

            // When no string is given, the Text component's current content is measured instead,
            // so Scale() fits the image to what is already displayed.
            if (string.IsNullOrEmpty(str))
            {
                characters = text.text.ToCharArray();
            }
            else
            {
                characters = str.ToCharArray();
            }

            foreach (char c in characters)
            {
                // The bool result of GetCharacterInfo is not checked; the advance stored in
                // charInfo is added either way.
                font.GetCharacterInfo(c, out charInfo, text.fontSize);
                _length += charInfo.advance;
            }

            // Example: three characters of advance 12 with the default offsets of 10 and 10 give
            // 36 + 10 + 10 = 56.
            return _length + offsetL + offsetR;
        }

        //Ratio of the Canvas Scaler Reference Resolution to the actual screen size.
        private Vector2 ScreenScale
        {
            get
            {
                // The scaler is looked up on this object or its parents, then cached; the lookup
                // is repeated on each access while none is found.
                if (canvasScaler == null)
                {
                    canvasScaler = GetComponentInParent<CanvasScaler>();
                }

                if (canvasScaler)
                {
                    // Example: a 1080x1920 reference resolution on a 540x960 screen gives (2, 2).
                    Vector2 resolution = canvasScaler.referenceResolution;
                    return new Vector2(
                        resolution.x / Screen.width,
                        canvasScaler.referenceResolution.y / Screen.height
                    );
                }
                else
                {
                    return Vector2.one;
                }
            }
        }

    }
}
