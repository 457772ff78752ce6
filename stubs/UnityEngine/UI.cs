// Plain stand-in for the Unity engine's UI: graphics with screen rectangles, text, buttons, sliders, canvas groups and UnityEvents.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Runtime listeners only; a copied event starts without them.
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> calls;

        public void AddListener(UnityAction call) => (calls ??= new List<UnityAction>()).Add(call);

        public void Invoke()
        {
            if (calls != null)
            {
                foreach (var c in calls.ToArray())
                {
                    c();
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] List<UnityAction<T0>> calls;

        public void AddListener(UnityAction<T0> call) => (calls ??= new List<UnityAction<T0>>()).Add(call);

        public void Invoke(T0 arg0)
        {
            if (calls != null)
            {
                foreach (var c in calls.ToArray())
                {
                    c(arg0);
                }
            }
        }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        float _alpha = 1f;

        public float alpha
        {
            get => _alpha;
            set => _alpha = Mathf.Clamp01(value);
        }
    }
}

namespace UnityEngine.UI
{
    // Anything the UI ray cast can hit: its RectTransform's screen rectangle.
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;

        internal bool Holds(Vector2 screenPoint) => rectTransform != null && rectTransform.screenRect.Contains(screenPoint);
    }

    public class Text : Graphic
    {
        public string text { get; set; }
    }

    public class Image : Graphic
    {
    }

    public class Button : MonoBehaviour
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }
    }

    public class Slider : MonoBehaviour
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        // Held within 0..1; listeners hear only a real change.
        public float value
        {
            get => m_Value;
            set
            {
                // The range is fixed at 0..1. Unity clamps to the slider's minValue..maxValue,
                // which default to 0 and 1.
                float v = Mathf.Clamp01(value);
                if (v != m_Value)
                {
                    m_Value = v;
                    m_OnValueChanged.Invoke(v);
                }
            }
        }
    }
}
