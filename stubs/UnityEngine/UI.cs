// Stand-in for part of the Unity engine (UnityEngine.UI), written for this project so its scripts run on
// Mono: the controls keep their state and fire their events; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        internal bool Usable(PointerEventData d) => d.button == PointerEventData.InputButton.Left && isActiveAndEnabled && interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData eventData)
        {
            if (Usable(eventData)) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        bool m_on;
        ToggleGroup m_group;

        /// <summary>On a change: fires onValueChanged; turning on switches the group's other toggles off. An
        /// active group that doesn't allow switching off keeps its last toggle on.</summary>
        public bool isOn
        {
            get => m_on;
            set
            {
                if (m_on == value) return;
                bool grouped = m_group != null && m_group.isActiveAndEnabled && isActiveAndEnabled;
                if (!value && grouped && !m_group.allowSwitchOff && !m_group.toggles.Any(t => t != this && t && t.m_on)) return;
                m_on = value;
                if (value && grouped) m_group.TurnOffOthers(this);
                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get => m_group;
            set
            {
                m_group?.toggles.Remove(this);
                m_group = value;
                if (value == null) return;
                if (!value.toggles.Contains(this)) value.toggles.Add(this);
                if (m_on && value.isActiveAndEnabled && isActiveAndEnabled) value.TurnOffOthers(this);
            }
        }

        internal override void OnCloned()
        {
            if (m_group != null && !m_group.toggles.Contains(this)) m_group.toggles.Add(this);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Usable(eventData)) isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff { get; set; }
        internal readonly List<Toggle> toggles = new List<Toggle>();
        internal void TurnOffOthers(Toggle on)
        {
            toggles.RemoveAll(t => !t);
            foreach (var t in toggles.ToArray()) if (t != on) t.isOn = false;
        }
    }

    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        string m_text = "";
        int m_anchor, m_focus;

        /// <summary>Fires onValueChanged when the text changes.</summary>
        public string text
        {
            get => m_text;
            set
            {
                // Null becomes empty and the text is otherwise stored exactly as given. Unity's
                // InputField also cuts text to its character limit and, depending on its settings,
                // filters characters when text is set; this stub has none of those settings.
                value = value ?? "";
                if (m_text == value) return;
                m_text = value;
                m_anchor = Mathf.Min(m_anchor, value.Length);
                m_focus = Mathf.Min(m_focus, value.Length);
                onValueChanged.Invoke(value);
            }
        }
        /// <summary>The selection's moving end; setting it collapses the selection there.</summary>
        public int caretPosition { get => m_focus; set => selectionAnchorPosition = selectionFocusPosition = value; }
        public int selectionAnchorPosition { get => m_anchor; set => m_anchor = Mathf.Clamp(value, 0, m_text.Length); }
        public int selectionFocusPosition { get => m_focus; set => m_focus = Mathf.Clamp(value, 0, m_text.Length); }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        float m_min, m_max = 1, m_value;
        /// <summary>Kept within minValue..maxValue; fires onValueChanged on a change.</summary>
        public float value
        {
            get => m_value;
            set
            {
                value = Mathf.Clamp(value, m_min, m_max);
                if (m_value == value) return;
                m_value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        float m_value;
        /// <summary>Kept within 0..1; fires onValueChanged on a change.</summary>
        public float value
        {
            get => m_value;
            set
            {
                value = Mathf.Clamp01(value);
                if (m_value == value) return;
                m_value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
    }
}
