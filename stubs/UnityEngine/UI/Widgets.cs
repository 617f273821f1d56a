// Stand-in for the Unity engine (UnityEngine.UI): the uGUI widgets the debug panels use, plain holders of their values.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : Behaviour { }

    public class Button : Selectable
    {
        public sealed class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        private bool m_IsOn;
        private ToggleGroup m_Group;

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.m_Toggles.Remove(this);
                m_Group = value;
                if (value != null) { value.m_Toggles.Add(this); if (m_IsOn) value.NotifyOn(this); }
            }
        }

        /// <summary>Turning a toggle on in a group turns the group's others off.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                // Setting isOn raises no event in this stub, unlike Unity's Toggle, which invokes
                // onValueChanged when the value changes, and the Slider below likewise has no such
                // event.
                m_IsOn = value;
                if (value && m_Group != null) m_Group.NotifyOn(this);
            }
        }
    }

    public class ToggleGroup : Behaviour
    {
        internal readonly List<Toggle> m_Toggles = new List<Toggle>();

        internal void NotifyOn(Toggle on)
        {
            foreach (Toggle t in m_Toggles.ToArray()) if (t != on && t.isOn) t.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        private float m_Value;

        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public bool wholeNumbers { get; set; }

        /// <summary>Kept between minValue and maxValue, and whole when wholeNumbers is set.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                m_Value = wholeNumbers ? Mathf.Round(v) : v;
            }
        }
    }

    public class InputField : Selectable
    {
        public string text { get; set; } = "";
    }

    public class Dropdown : Selectable
    {
        public int value { get; set; }
    }
}
