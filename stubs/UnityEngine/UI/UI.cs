// Stand-in for Unity's UI package (UnityEngine.UI): the components keep their values; nothing is drawn, the
// Player's `screen` command shows them. Only the members the game calls.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        /// <summary>
        /// This does nothing here, unlike Unity, which resizes the RectTransform to the sprite's
        /// pixel size, so sizeDelta keeps its value.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>What a press on the button does: the host calls it for `click`.</summary>
        public void Press()
        {
            if (isActiveAndEnabled && interactable) { onClick.Invoke(); }
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>What a press on the toggle does: the host calls it for `click`.</summary>
        public void Press()
        {
            if (isActiveAndEnabled && interactable) { isOn = !isOn; }
        }
        private bool on = true;
        public bool isOn
        {
            get { return on; }
            set { if (on != value) { on = value; onValueChanged.Invoke(value); } }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f;
        public float maxValue = 1f;
        private float current;
        public float value
        {
            get { return current; }
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped != current) { current = clamped; onValueChanged.Invoke(clamped); }
            }
        }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public Vector2 velocity;
        public Vector2 normalizedPosition;
        /// <summary>
        /// The setter only stores the number, unlike Unity's, which scrolls content to that
        /// position.
        /// </summary>
        public float horizontalNormalizedPosition { get { return normalizedPosition.x; } set { normalizedPosition = new Vector2(value, normalizedPosition.y); } }
    }

    public class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }
}
