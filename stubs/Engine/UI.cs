// Plain stand-in for Unity's UI: UnityEngine.UI graphics and controls (values and events work for
// real, nothing is drawn; an image logs each sprite set) plus Canvas and CanvasGroup.
using System.Text;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Each control fires its change event only when its stored value really changes, after
    /// clamping or filtering, so assigning the value it already holds raises nothing; Canvas adds
    /// no members and CanvasGroup only an alpha starting at 1.
    /// </summary>
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic
    {
        string _text = "";
        public string text { get => _text; set => _text = value ?? ""; }
    }

    public class Image : Graphic
    {
        Sprite _sprite;
        public Sprite sprite { get => _sprite; set { _sprite = value; Debug.Log("Image " + name + ": sprite " + (value == null ? "null" : value.name)); } }
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool _isOn = true;
        public bool isOn
        {
            get => _isOn;
            set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged { get; } = new SliderEvent();
        float _min, _max = 1f, _value;
        // Changing a bound re-clamps the value, raising onValueChanged if that moves it.
        public float minValue { get => _min; set { if (_min == value) return; _min = value; Set(_value); } }
        public float maxValue { get => _max; set { if (_max == value) return; _max = value; Set(_value); } }
        public float value { get => _value; set => Set(value); }

        void Set(float v)
        {
            v = v < _min ? _min : v > _max ? _max : v;
            if (_value == v) return;
            _value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        public enum CharacterValidation { None, Integer, Alphanumeric }
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();
        public CharacterValidation characterValidation { get; set; }
        string _text = "";

        // Assigned text is filtered character by character as if typed.
        public string text
        {
            get => _text;
            set
            {
                var sb = new StringBuilder();
                foreach (char c in value ?? "") if (Accepts(sb, c)) sb.Append(c);
                var t = sb.ToString();
                if (t == _text) return;
                _text = t;
                onValueChanged.Invoke(t);
            }
        }

        bool Accepts(StringBuilder sb, char c)
        {
            bool digit = c >= '0' && c <= '9';
            switch (characterValidation)
            {
                case CharacterValidation.Integer: return digit || (c == '-' && sb.Length == 0);
                case CharacterValidation.Alphanumeric: return digit || (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
                default: return true;
            }
        }
    }
}
