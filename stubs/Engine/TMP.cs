// Plain stand-in for TextMesh Pro (TMPro): text components that only keep their text, font asset
// and font material, and log each font set.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : Graphic
    {
        string _text = "";
        public string text { get => _text; set => _text = value ?? ""; }
        TMP_FontAsset _font;
        public TMP_FontAsset font { get => _font; set { _font = value; Debug.Log("TMP " + name + ": font " + (value == null ? "null" : value.name)); } }
        public Material fontSharedMaterial { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
