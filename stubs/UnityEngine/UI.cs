// Stand-in for UnityEngine.UI: widgets that hold their values and fire their events as Unity's do.
// Nothing is laid out or drawn; the Player reads and drives them by name.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public FontStyle fontStyle = FontStyle.Normal;
    }

    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public static ColorBlock defaultColorBlock {
            get {
                return new ColorBlock {
                    normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f)
                };
            }
        }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [System.NonSerialized] internal List<Toggle> toggles = new List<Toggle>();

        internal void NotifyToggleOn(Toggle on) {
            foreach (Toggle t in toggles.ToArray())
                if (t != on && t.isOn) t.isOn = false;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on = true;
        ToggleGroup toggleGroup;

        public ToggleGroup group {
            get { return toggleGroup; }
            set {
                if (toggleGroup != null) toggleGroup.toggles.Remove(this);
                toggleGroup = value;
                if (value != null) {
                    value.toggles.Add(this);
                    if (on) value.NotifyToggleOn(this);
                }
            }
        }

        void OnEnable() { if (toggleGroup != null && !toggleGroup.toggles.Contains(this)) toggleGroup.toggles.Add(this); }
        void OnDisable() { if (toggleGroup != null) toggleGroup.toggles.Remove(this); }

        public bool isOn {
            get { return on; }
            set {
                if (toggleGroup != null && gameObject.activeInHierarchy && !value
                    && !toggleGroup.allowSwitchOff && !toggleGroup.toggles.Exists(t => t != this && t.isOn))
                    value = true;
                if (on == value) return;
                on = value;
                if (on && toggleGroup != null) toggleGroup.NotifyToggleOn(this);
                onValueChanged.Invoke(on);
            }
        }
    }

    public class InputField : Selectable
    {
        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        string value = "";
        public CharacterValidation characterValidation = CharacterValidation.None;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public OnChangeEvent onValueChange { get { return onValueChanged; } }

        public string text {
            get { return value; }
            set {
                string v = value ?? "";
                if (this.value == v) return;
                this.value = v;
                onValueChanged.Invoke(v);
            }
        }

        /// What typing the text gives under the field's validation.
        public string Validate(string typed) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in typed) {
                bool ok;
                switch (characterValidation) {
                    case CharacterValidation.Alphanumeric: ok = char.IsAsciiLetterOrDigit(c); break;
                    case CharacterValidation.Integer: ok = char.IsAsciiDigit(c) || (c == '-' && sb.Length == 0); break;
                    case CharacterValidation.Decimal:
                        ok = char.IsAsciiDigit(c) || (c == '-' && sb.Length == 0) || (c == '.' && !sb.ToString().Contains('.'));
                        break;
                    // Name and EmailAddress fall into this default and let every character
                    // through, while Unity filters the characters for both.
                    default: ok = true; break;
                }
                if (ok) sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0, maxValue = 1;
        public bool wholeNumbers;
        float current;

        public float value {
            get { return current; }
            set {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (wholeNumbers) v = (float)System.Math.Round(v);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }
        public ScrollEvent onValueChanged = new ScrollEvent();
        float current;

        public float value {
            get { return current; }
            set {
                float v = Mathf.Clamp01(value);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public string text;
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int current;

        public int value {
            get { return current; }
            set {
                int v = Mathf.Clamp(value, 0, System.Math.Max(0, options.Count - 1));
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class LayoutGroup : UIBehaviour { }
    public class VerticalLayoutGroup : LayoutGroup { }
    public class HorizontalLayoutGroup : LayoutGroup { }
}
