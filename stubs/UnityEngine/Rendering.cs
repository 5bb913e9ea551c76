// Stand-in for Unity's cameras, renderers, materials, textures, immediate-mode GUI, GL, Gizmos,
// text meshes, lights and audio. Nothing is drawn: values are held, and what a user could read
// (GUI labels, drawn textures by name, text meshes) is kept for the Player to print.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public RenderTexture targetTexture;

        public static Camera main {
            get {
                foreach (Camera c in Engine.FindAll<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
        static float Aspect { get { return (float)Screen.width / Screen.height; } }

        public Ray ScreenPointToRay(Vector3 p) {
            float t = TanHalf;
            Vector3 local = new Vector3((2 * p.x / Screen.width - 1) * t * Aspect, (2 * p.y / Screen.height - 1) * t, 1);
            return new Ray(transform.position, transform.rotation * local);
        }

        /// Where a world point shows on the screen; z is its depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 p) {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            // A point at or behind the camera gives x and y of zero here, where Unity still
            // returns its projected x and y.
            if (v.z <= 1e-4f) return new Vector3(0, 0, v.z);
            float t = TanHalf;
            return new Vector3((v.x / v.z / (t * Aspect) + 1) * Screen.width / 2, (v.y / v.z / t + 1) * Screen.height / 2, v.z);
        }

        internal bool Sees(Vector3 p) {
            Vector3 s = WorldToScreenPoint(p);
            return s.z > 0.01f && s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] mats = new Material[0];
        [NonSerialized] bool instanced;

        public bool isVisible {
            get {
                // Only the object's position is tested against each enabled camera's screen. Unity
                // culls the renderer's whole bounds, so an object partly on screen with its
                // position off screen is visible in Unity but not here.
                if (!enabled || !gameObject.activeInHierarchy || !gameObject.inScene) return false;
                foreach (Camera c in Engine.FindAll<Camera>())
                    if (c.enabled && c.Sees(transform.position)) return true;
                return false;
            }
        }

        public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = (Material[])value.Clone(); instanced = false; } }
        public Material sharedMaterial {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }
        public Material[] materials {
            get {
                if (!instanced) {
                    mats = Array.ConvertAll(mats, m => m == null ? null : new Material(m));
                    instanced = true;
                }
                return (Material[])mats.Clone();
            }
            set { mats = (Material[])value.Clone(); instanced = true; }
        }
        public Material material {
            get {
                if (mats.Length == 0) { mats = new[] { new Material(Shader.Find("Standard")) }; instanced = true; }
                return materials[0];
            }
            set {
                if (mats.Length == 0) mats = new Material[1];
                mats[0] = value;
                instanced = true;
            }
        }
    }

    public sealed class MeshRenderer : Renderer { }
    public sealed class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];
        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        /// <summary>
        /// The widths are ignored, while Unity's LineRenderer keeps them.
        /// </summary>
        public void SetWidth(float start, float end) { }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }

    public sealed class Shader : Object
    {
        internal static Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        /// The shaders the Player's build holds; any other name is not found, as in a build.
        public static void Register(params string[] names) {
            foreach (string n in names) known[n] = new Shader { name = n };
        }
        public static Shader Find(string name) { return known.TryGetValue(name, out Shader s) ? s : null; }
    }

    public sealed class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
        /// <summary>
        /// This always reports success and sets up nothing, unlike Unity, which prepares the pass
        /// for drawing and can return false.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Texture : Object
    {
        internal int w, h;
        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public enum TextureFormat { ARGB32, RGB24, DXT5 }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { w = width; h = height; }
        /// <summary>
        /// The format and mipmap arguments are ignored.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        public void Apply() { }
        /// <summary>
        /// Nothing is copied, where Unity reads the given screen rectangle into the texture, so
        /// EncodeToPNG still gives a blank image afterwards.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        /// A real PNG of the texture's size, blank: there is no renderer.
        public byte[] EncodeToPNG() {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            BigEndian(header, 0, (uint)w);
            BigEndian(header, 4, (uint)h);
            header[8] = 8; // bit depth
            header[9] = 2; // RGB
            Chunk(png, "IHDR", header);
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = 0; y < h; y++) z.Write(new byte[1 + 3 * w]);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// Reads a PNG's size; the pixels stay blank.
        public bool LoadImage(byte[] data) {
            // Only data that starts like a PNG is accepted, while Unity's LoadImage also takes
            // JPG.
            if (data == null || data.Length < 24 || data[0] != 137 || data[1] != 80) return false;
            w = (int)ReadBigEndian(data, 16);
            h = (int)ReadBigEndian(data, 20);
            return true;
        }

        static void BigEndian(byte[] b, int at, uint v) {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }
        static uint ReadBigEndian(byte[] b, int at) {
            return (uint)(b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]);
        }
        static void Chunk(Stream s, string type, byte[] data) {
            byte[] len = new byte[4], crc = new byte[4];
            BigEndian(len, 0, (uint)data.Length);
            s.Write(len);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body);
            BigEndian(crc, 0, Crc(body));
            s.Write(crc);
        }
        static uint Crc(byte[] data) {
            uint c = 0xffffffff;
            foreach (byte b in data) {
                c ^= b;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xedb88320 ^ (c >> 1) : c >> 1;
            }
            return c ^ 0xffffffff;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { w = width; h = height; }
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
    }

    public sealed class Light : Behaviour { }
    public sealed class GUITexture : Behaviour
    {
        public Texture texture { get; set; }
    }

    public sealed class Canvas : Behaviour { }
    public sealed class CanvasGroup : Component { }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public sealed class GUISkin : Object { }

    public static class GUI
    {
        internal static List<string> labels = new List<string>();
        public static GUISkin skin { get; set; }
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text) { if (!string.IsNullOrEmpty(text)) labels.Add(text); }
        public static void Box(Rect position, string text) { if (!string.IsNullOrEmpty(text)) labels.Add(text); }
        /// A drawn texture is remembered by its name, as "texture NAME".
        public static void DrawTexture(Rect position, Texture image) { if (image != null) labels.Add("texture " + image.name); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image); }
    }

    public static class GL
    {
        public const int QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Color(Color c) { }
        public static void Begin(int mode) { }
        public static void Vertex3(float x, float y, float z) { }
        public static void End() { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop is called and never ends with the clip as it does in
        /// Unity. A null clip leaves it false.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { }
    }

    /// Reads local files ("file://" addresses or plain paths); there is no network. A sound is done
    /// loading from the next frame on; before that its clip is not there.
    public sealed class WWW
    {
        readonly string path;
        readonly int frame = Time.frameCount;
        public WWW(string url) { path = url.StartsWith("file://", StringComparison.Ordinal) ? url.Substring(7) : url; }
        public bool isDone { get { return Time.frameCount > frame; } }
        public AudioClip audioClip {
            get { return isDone && File.Exists(path) ? new AudioClip { name = Path.GetFileNameWithoutExtension(path) } : null; }
        }
        public void LoadImageIntoTexture(Texture2D texture) {
            if (File.Exists(path)) texture.LoadImage(File.ReadAllBytes(path));
        }
    }
}
