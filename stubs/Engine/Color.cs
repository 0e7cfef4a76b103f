// Plain stand-in for the Unity engine's colour API (Color, ColorUtility, Gradient), written for this
// project's scripts.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);

        public static Color Lerp(Color a, Color b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Color LerpUnclamped(Color a, Color b, float t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        // H, S and V are all in 0..1; a grey colour has hue 0 and saturation 0.
        public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
        {
            float max = MathF.Max(rgbColor.r, MathF.Max(rgbColor.g, rgbColor.b));
            float min = MathF.Min(rgbColor.r, MathF.Min(rgbColor.g, rgbColor.b));
            float delta = max - min;
            V = max;
            S = max > 0f ? delta / max : 0f;
            if (delta <= 0f)
            {
                H = 0f;
                return;
            }
            float h;
            if (max == rgbColor.r) h = (rgbColor.g - rgbColor.b) / delta;
            else if (max == rgbColor.g) h = 2f + (rgbColor.b - rgbColor.r) / delta;
            else h = 4f + (rgbColor.r - rgbColor.g) / delta;
            h /= 6f;
            if (h < 0f) h += 1f;
            H = h;
        }

        public bool Equals(Color other) => r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        public override bool Equals(object other) => other is Color c && Equals(c);
        public override int GetHashCode() => r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
        public override string ToString() => ToString("F3");
        public string ToString(string format) =>
            "RGBA(" + r.ToString(format, CultureInfo.InvariantCulture) + ", " + g.ToString(format, CultureInfo.InvariantCulture) + ", " +
            b.ToString(format, CultureInfo.InvariantCulture) + ", " + a.ToString(format, CultureInfo.InvariantCulture) + ")";
    }

    public static class ColorUtility
    {
        // Accepts "#RGB", "#RRGGBB", "#RGBA", "#RRGGBBAA" (hex, any case). Anything else returns false
        // with color set to clear.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0f, 0f, 0f, 0f);
            // Unity also parses colour names such as red or blue when there is no leading #, but
            // this stub returns false for any string without it.
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#') return false;
            string hex = htmlString.Substring(1);

            if (hex.Length == 3 || hex.Length == 4)
            {
                var expanded = new char[hex.Length * 2];
                for (int i = 0; i < hex.Length; i++) expanded[2 * i] = expanded[2 * i + 1] = hex[i];
                hex = new string(expanded);
            }
            if (hex.Length != 6 && hex.Length != 8) return false;

            var bytes = new int[4] { 0, 0, 0, 255 };
            for (int i = 0; i < hex.Length / 2; i++)
            {
                int hi = HexValue(hex[2 * i]), lo = HexValue(hex[2 * i + 1]);
                if (hi < 0 || lo < 0) return false;
                bytes[i] = hi * 16 + lo;
            }
            color = new Color(bytes[0] / 255f, bytes[1] / 255f, bytes[2] / 255f, bytes[3] / 255f);
            return true;
        }

        static int HexValue(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            return -1;
        }

        static int ToByte(float f) => (int)MathF.Round(Mathf.Clamp01(f) * 255f);

        public static string ToHtmlStringRGB(Color color) =>
            ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
    }

    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1,
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    // Keys are kept in the order given and returned as copies; Evaluate works on copies sorted by
    // time. Blend interpolates linearly between the neighbouring keys and clamps outside the first
    // and last keys. Fixed takes the first key whose time is >= t (the last key beyond it). Colour
    // and alpha keys are evaluated independently.
    [Serializable]
    public class Gradient
    {
        GradientColorKey[] _colorKeys;
        GradientAlphaKey[] _alphaKeys;
        GradientColorKey[] _sortedColor;
        GradientAlphaKey[] _sortedAlpha;

        public GradientMode mode { get; set; } = GradientMode.Blend;

        public Gradient()
        {
            SetKeys(
                new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        }

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])_colorKeys.Clone();
            set
            {
                _colorKeys = value == null ? new GradientColorKey[0] : (GradientColorKey[])value.Clone();
                _sortedColor = (GradientColorKey[])_colorKeys.Clone();
                StableSort(_sortedColor, k => k.time);
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])_alphaKeys.Clone();
            set
            {
                _alphaKeys = value == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])value.Clone();
                _sortedAlpha = (GradientAlphaKey[])_alphaKeys.Clone();
                StableSort(_sortedAlpha, k => k.time);
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            var ck = _sortedColor;
            if (ck.Length > 0)
            {
                int i = Segment(ck.Length, k => ck[k].time, time, out float f);
                c = mode == GradientMode.Fixed || f <= 0f ? ck[i].color : Color.LerpUnclamped(ck[i - 1].color, ck[i].color, f);
            }
            float alpha = 1f;
            var ak = _sortedAlpha;
            if (ak.Length > 0)
            {
                int i = Segment(ak.Length, k => ak[k].time, time, out float f);
                alpha = mode == GradientMode.Fixed || f <= 0f ? ak[i].alpha : Mathf.LerpUnclamped(ak[i - 1].alpha, ak[i].alpha, f);
            }
            c.a = alpha;
            return c;
        }

        // Returns the index of the first key with time >= t (the last key if none). When that key
        // has a predecessor and t lies strictly between them, f is the blend factor towards it;
        // otherwise f is 0.
        static int Segment(int count, Func<int, float> timeOf, float t, out float f)
        {
            f = 0f;
            int i = 0;
            while (i < count && timeOf(i) < t) i++;
            if (i >= count) return count - 1;
            if (i == 0) return 0;
            float t0 = timeOf(i - 1), t1 = timeOf(i);
            if (t1 > t0) f = (t - t0) / (t1 - t0);
            if (f >= 1f) f = 0f;
            return i;
        }

        static void StableSort<T>(T[] items, Func<T, float> key)
        {
            for (int i = 1; i < items.Length; i++)
            {
                T item = items[i];
                int j = i - 1;
                while (j >= 0 && key(items[j]) > key(item)) { items[j + 1] = items[j]; j--; }
                items[j + 1] = item;
            }
        }
    }
}
