// Plain stand-in for Unity's camera, materials, shaders, textures, sprites, line renderer, particles and gizmos.
// The camera's screen/world maths and textures' pixels (with PNG encoding) are real; the rest keeps state and logs.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Material property names become small integer ids through Shader.PropertyToID, shared by all
    /// materials, and Shader.IdToName turns them back into names for the material logs; texture
    /// pixels are rounded to 8 bits per channel on each write.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }

    // Every view is orthographic (the scripts set orthographic and never turn it off).
    public class Camera : Behaviour
    {
        const float NearClipPlane = 0.3f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        // The enabled camera tagged MainCamera, else the first enabled camera on an active object.
        public static Camera main
        {
            get
            {
                // Unlike this fallback, Unity's Camera.main gives null when no enabled camera is
                // tagged MainCamera.
                var cams = Engine.LiveComponents().OfType<Camera>().Where(c => c.enabled).ToList();
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }

        Vector2 HalfView() => new Vector2(orthographicSize * Screen.width / Screen.height, orthographicSize);

        // The ray starts on the near clip plane, as in Unity.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var t = transform;
            Vector3 right = t.right, up = t.up, fwd = t.forward, cam = t.position;
            float nx = pos.x / Screen.width * 2f - 1f, ny = pos.y / Screen.height * 2f - 1f;
            var h = HalfView();
            return new Ray(cam + right * (nx * h.x) + up * (ny * h.y) + fwd * NearClipPlane, fwd);
        }

        // z is the depth along the camera's forward axis.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var t = transform;
            var v = p - t.position;
            float x = Vector3.Dot(v, t.right), y = Vector3.Dot(v, t.up), z = Vector3.Dot(v, t.forward);
            var h = HalfView();
            return new Vector3((x / h.x + 1f) * 0.5f * Screen.width, (y / h.y + 1f) * 0.5f * Screen.height, z);
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        static readonly Dictionary<int, string> Names = new Dictionary<int, string>();

        /// <summary>
        /// Unity returns null for an unknown shader name; here any name gets a new cached Shader,
        /// so Find never gives null.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!Shaders.TryGetValue(name, out var s)) Shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!Ids.TryGetValue(name, out int id)) { Ids[name] = id = Ids.Count + 1; Names[id] = name; }
            return id;
        }

        internal static string IdToName(int id) => Names.TryGetValue(id, out var n) ? n : id.ToString();
    }

    public class Material : Object
    {
        Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        Dictionary<int, float> _floats = new Dictionary<int, float>();
        Dictionary<int, Texture> _textures = new Dictionary<int, Texture>();
        Dictionary<int, Vector2> _offsets = new Dictionary<int, Vector2>();
        static readonly int ColorId = Shader.PropertyToID("_Color"), MainTexId = Shader.PropertyToID("_MainTex");

        /// <summary>
        /// The shader argument is ignored, unlike Unity, where the material is built on it; a new
        /// material holds only _Color, set to white.
        /// </summary>
        public Material(Shader shader)
        {
            name = "";
            _colors[ColorId] = Color.white;
        }

        public Material(Material source)
        {
            name = source.name;
            _colors = new Dictionary<int, Color>(source._colors);
            _floats = new Dictionary<int, float>(source._floats);
            _textures = new Dictionary<int, Texture>(source._textures);
            _offsets = new Dictionary<int, Vector2>(source._offsets);
        }

        public Color color { get => _colors.TryGetValue(ColorId, out var c) ? c : default; set => SetColor(ColorId, value); }
        public Texture mainTexture { get => _textures.TryGetValue(MainTexId, out var t) && t != null ? t : null; set => SetTexture(MainTexId, value); }
        public Vector2 mainTextureOffset
        {
            get => _offsets.TryGetValue(MainTexId, out var o) ? o : Vector2.zero;
            set => _offsets[MainTexId] = value;
        }

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        void SetColor(int nameID, Color value)
        {
            if (_colors.TryGetValue(nameID, out var old) && old.Equals(value)) return;
            _colors[nameID] = value;
            Debug.Log("Material " + name + ": " + Shader.IdToName(nameID) + " = " + value);
        }

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        void SetTexture(int nameID, Texture value)
        {
            if (_textures.TryGetValue(nameID, out var old) && ReferenceEquals(old, value)) return;
            _textures[nameID] = value;
            Debug.Log("Material " + name + ": " + Shader.IdToName(nameID) + " = "
                + (value == null ? "null" : value.name + " (" + value.width + "x" + value.height + ")"));
        }

        public void SetFloat(int nameID, float value) => _floats[nameID] = value;
        public float GetFloat(string name) => _floats.TryGetValue(Shader.PropertyToID(name), out var f) ? f : 0f;
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }
    public enum TextureWrapMode { Clamp = 1 }

    public class Texture : Object
    {
        internal int _width, _height;
        public int width => _width;
        public int height => _height;
        public TextureWrapMode wrapMode;
    }

    public sealed class Texture2D : Texture
    {
        Color[] _pixels;
        readonly TextureFormat _format;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            name = "";
            _width = width; _height = height; _format = textureFormat;
            _pixels = new Color[width * height];
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Store(default);
        }

        // 8 bits per channel; RGB24 has no alpha.
        Color Store(Color c)
        {
            static float Q(float v) => Mathf.Round(Mathf.Clamp01(v) * 255f) / 255f;
            return new Color(Q(c.r), Q(c.g), Q(c.b), _format == TextureFormat.RGB24 ? 1f : Q(c.a));
        }

        /// <summary>
        /// Coordinates outside the texture are always clamped here, whatever wrapMode says; Unity
        /// clamps or repeats them according to the wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => _pixels[Mathf.Clamp(y, 0, _height - 1) * _width + Mathf.Clamp(x, 0, _width - 1)];
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != _pixels.Length) { Debug.LogError("Texture2D.SetPixels: array size does not match the texture"); return; }
            for (int i = 0; i < colors.Length; i++) _pixels[i] = Store(colors[i]);
        }
        /// <summary>
        /// Empty because pixels can be read as soon as they are set; in Unity, Apply uploads
        /// SetPixels changes to the GPU.
        /// </summary>
        public void Apply() { }

        // 8-bit RGBA PNG; texture row 0 is the bottom image row.
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int row = 0; row < _height; row++)
            {
                raw.WriteByte(0);
                int y = _height - 1 - row;
                for (int x = 0; x < _width; x++)
                {
                    var c = _pixels[y * _width + x];
                    raw.WriteByte(B(c.r)); raw.WriteByte(B(c.g)); raw.WriteByte(B(c.b)); raw.WriteByte(B(c.a));
                }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BE(ihdr, 0, (uint)_width); BE(ihdr, 4, (uint)_height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte B(float v) => (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
        static void BE(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BE(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (var b in data) crc = Crc(crc, b);
            var tail = new byte[4];
            BE(tail, 0, crc ^ 0xFFFFFFFFu);
            s.Write(tail);
        }

        static uint[] _crcTable;
        static uint Crc(uint crc, byte b)
        {
            if (_crcTable == null)
            {
                _crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    _crcTable[n] = c;
                }
            }
            return _crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
        }
    }

    public sealed class Sprite : Object { }

    public class LineRenderer : Renderer
    {
        Gradient _gradient = new Gradient();
        Vector3[] _positions = new Vector3[0];

        static Gradient Copy(Gradient g)
        {
            var c = new Gradient { mode = g.mode };
            c.SetKeys(g.colorKeys, g.alphaKeys);
            return c;
        }

        public Gradient colorGradient
        {
            get => Copy(_gradient);
            set
            {
                _gradient = Copy(value);
                Debug.Log("LineRenderer " + name + ": colorGradient " + string.Join(" -> ", _gradient.colorKeys.Select(k => k.color.ToString())));
            }
        }

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, Math.Max(0, value));
        }
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public MinMaxGradient startColor { get => _ps._startColor; set { _ps._startColor = value; Debug.Log("ParticleSystem " + _ps.name + ": startColor " + value.color); } }
        }

        MinMaxGradient _startColor = new MinMaxGradient(Color.white);
        bool _playing;

        public MainModule main => new MainModule(this);

        /// <summary>
        /// withChildren is ignored by Play and Stop; in Unity it also plays or stops child particle
        /// systems.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            if (_playing) return;
            _playing = true;
            Debug.Log("ParticleSystem " + name + ": Play");
        }
        public void Stop(bool withChildren = true)
        {
            if (!_playing) return;
            _playing = false;
            Debug.Log("ParticleSystem " + name + ": Stop");
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        /// <summary>
        /// The draw calls are empty, while Unity draws these shapes in the Scene view; only the
        /// colour is kept.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
