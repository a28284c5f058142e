// Stand-in for Unity's UnityEngine.UI (UGUI) components (engine stand-in, not the real engine): state and events, no drawing.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get => m_Color; set => m_Color = value; }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] ButtonClickedEvent m_OnClick = new();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        // What a pointer click does (console `click`).
        internal void Press()
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new();

        public bool isOn { get => m_IsOn; set => Set(value); }

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group = value;
                if (value != null && m_IsOn && IsActive())
                {
                    value.NotifyToggleOn(this);
                }
            }
        }

        void Set(bool value)
        {
            if (m_IsOn == value)
            {
                return;
            }
            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this);
            }
            onValueChanged.Invoke(m_IsOn);
        }

        // What a pointer click does (console `click`).
        internal void Press()
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        Toggle[] Toggles() => FindObjectsOfType<Toggle>().Where(t => t.group == this && t.IsActive()).ToArray();

        internal bool AnyTogglesOn() => Toggles().Any(t => t.isOn);

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in Toggles())
            {
                if (t != toggle)
                {
                    t.isOn = false;
                }
            }
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] string m_Text = "";
        [SerializeField] ContentType m_ContentType;
        public OnChangeEvent onValueChanged = new();

        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }

        public string text
        {
            get => m_Text;
            set
            {
                // Stores the text unfiltered; Unity's setter also drops characters rejected by the
                // validation that contentType selects.
                value ??= "";
                if (m_Text != value)
                {
                    m_Text = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
        public SliderEvent onValueChanged = new();

        /// <summary>
        /// Changing a bound only stores it here; Unity's setters also re-clamp value into the new
        /// range, which can raise onValueChanged.
        /// </summary>
        public float minValue { get => m_MinValue; set => m_MinValue = value; }
        public float maxValue { get => m_MaxValue; set => m_MaxValue = value; }

        public float value
        {
            get => m_Value;
            set
            {
                // Math.Clamp throws ArgumentException when minValue is above maxValue; Unity's
                // slider clamps with Mathf.Clamp, which does not throw.
                value = Math.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value != value)
                {
                    m_Value = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        /// <summary>
        /// Both layout calls do nothing here; Unity's resize the RectTransform to the content's
        /// preferred or minimum size, per the fitter's mode.
        /// </summary>
        public void SetLayoutHorizontal()
        {
        }

        public void SetLayoutVertical()
        {
        }
    }

    public class ScrollRect : UIBehaviour
    {
    }
}
