// Stand-in for UnityEngine.UI.Selectable, Button, Slider, Dropdown and InputField (Unity 5 UI):
// plain state holders; nothing is drawn. The host's `click` invokes onClick of an active,
// interactable Button.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>Base of the UI controls a player can use.</summary>
    public class Selectable : MonoBehaviour
    {
        /// <summary>Whether the control takes input.</summary>
        public bool interactable { get; set; } = true;
    }

    /// <summary>A UI button.</summary>
    public class Button : Selectable
    {
        /// <summary>The event a click raises.</summary>
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        private ButtonClickedEvent clicked = new ButtonClickedEvent();

        /// <summary>Raised when the button is clicked.</summary>
        public ButtonClickedEvent onClick { get { return clicked; } }
    }

    /// <summary>A UI slider over a range.</summary>
    public class Slider : Selectable
    {
        private float current;

        /// <summary>Lower end of the range.</summary>
        public float minValue { get; }

        /// <summary>Upper end of the range.</summary>
        public float maxValue { get; set; } = 1f;

        /// <summary>The value, kept within the range.</summary>
        public float value { get { return current; } set { current = Mathf.Clamp(value, minValue, maxValue); } }
    }

    /// <summary>A UI drop-down list of options.</summary>
    public class Dropdown : Selectable
    {
        /// <summary>One entry of a drop-down list.</summary>
        [Serializable]
        public class OptionData
        {
            private OptionData() { }

            /// <summary>An option showing the text.</summary>
            public OptionData(string text) { this.text = text; }

            /// <summary>Text of the option.</summary>
            public string text { get; set; }
        }

        /// <summary>The entries, in order.</summary>
        public List<OptionData> options { get; set; } = new List<OptionData>();

        /// <summary>Index of the chosen entry.</summary>
        public int value { get; set; }

        /// <summary>Shows the chosen entry's text on the closed list (nothing is drawn).</summary>
        public void RefreshShownValue() { }
    }

    /// <summary>A UI text field.</summary>
    public class InputField : Selectable
    {
        /// <summary>The text entered.</summary>
        public string text { get; set; } = "";
    }
}
