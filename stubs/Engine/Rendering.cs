// Stand-in for the engine's rendering (UnityEngine, UnityEngine.Rendering): cameras with a real
// projection, renderers and materials that keep their properties, meshes, lines, particles, textures
// (PNG encode/decode), light probes, gizmos and GUI. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public OpaqueSortMode opaqueSortMode;
        public RenderTexture targetTexture;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;
        /// <summary>
        /// Always a perspective matrix built from fieldOfView, even when orthographic is set; in
        /// Unity an orthographic camera gives an orthographic projection instead.
        /// </summary>
        public Matrix4x4 projectionMatrix => Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix;

        public Ray ViewportPointToRay(Vector3 p)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return orthographic ? new Ray(near, transform.forward) : new Ray(transform.position, near - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            float h = orthographic ? orthographicSize : p.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return transform.position + transform.rotation * new Vector3((p.x * 2 - 1) * h * aspect, (p.y * 2 - 1) * h, p.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float h = orthographic ? orthographicSize : l.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3((l.x / (h * aspect) + 1) / 2, (l.y / h + 1) / 2, l.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
        public void Render() { if (targetTexture != null) targetTexture.m_renderedBy = this; }
    }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();
        /// <summary>
        /// Always returns a new Shader carrying the given name, whereas Unity returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static void SetGlobalFloat(string name, float value) => s_globals[name] = value;
        public static void SetGlobalInt(string name, int value) => s_globals[name] = value;
        public static void SetGlobalVector(string name, Vector4 value) => s_globals[name] = value;
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => s_globals[name] = value;
        public static Vector4 GetGlobalVector(string name) => s_globals.TryGetValue(name, out object v) && v is Vector4 f ? f : Vector4.zero;
        public static int GetGlobalInt(string name) => s_globals.TryGetValue(name, out object v) && v is int f ? f : 0;
    }

    public class Material : Object
    {
        internal Dictionary<string, object> m_props = new Dictionary<string, object>();
        public Shader shader;
        public int renderQueue = 2000;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; name = source.name; m_props = new Dictionary<string, object>(source.m_props); }
        internal Material() { }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        T Get<T>(string n, T d) => m_props.TryGetValue(n, out object v) && v is T t ? t : d;
        /// <summary>
        /// True only for names a value has been set for on this material, whereas Unity's
        /// HasProperty asks whether the material's shader declares the property.
        /// </summary>
        public bool HasProperty(string n) => m_props.ContainsKey(n);
        public void SetColor(string n, Color v) => m_props[n] = v;
        public Color GetColor(string n) => Get(n, Color.white);
        public void SetFloat(string n, float v) => m_props[n] = v;
        public float GetFloat(string n) => Get(n, 0f);
        public void SetInt(string n, int v) => m_props[n] = (float)v;
        public int GetInt(string n) => (int)Get(n, 0f);
        public void SetVector(string n, Vector4 v) => m_props[n] = v;
        public Vector4 GetVector(string n) => Get(n, Vector4.zero);
        public void SetTexture(string n, Texture v) => m_props[n] = v;
        public Texture GetTexture(string n) => Get<Texture>(n, null);
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
        public void SetColor(string n, Color v) => m_props[n] = v;
        public void SetFloat(string n, float v) => m_props[n] = v;
        public void SetVector(string n, Vector4 v) => m_props[n] = v;
        public Color GetColor(string n) => m_props.TryGetValue(n, out object v) && v is Color c ? c : Color.clear;
        public float GetFloat(string n) => m_props.TryGetValue(n, out object v) && v is float f ? f : 0f;
        public Vector4 GetVector(string n) => m_props.TryGetValue(n, out object v) && v is Vector4 f ? f : Vector4.zero;
        public void Clear() => m_props.Clear();
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] m_shared = { new Material { name = "Default-Material" } };
        bool m_instanced;
        MaterialPropertyBlock m_block;
        public int sortingOrder;
        public Bounds bounds
        {
            get
            {
                // Only a MeshFilter's mesh on the same object counts, with a unit cube at the
                // local origin when there is none, so line positions and sprites never widen the
                // box as they do for the engine's renderers.
                Bounds local = GetComponent<MeshFilter>()?.sharedMesh?.bounds ?? new Bounds(Vector3.zero, Vector3.one);
                var b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(local.center + Vector3.Scale(local.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
                return b;
            }
        }
        public Material sharedMaterial { get => m_shared.FirstOrDefault(); set { m_shared = new[] { value }; m_instanced = false; } }
        public Material[] sharedMaterials { get => m_shared.ToArray(); set { m_shared = value.ToArray(); m_instanced = false; } }
        /// <summary>Reading the materials gives this renderer its own copies, as the engine does.</summary>
        public Material[] materials
        {
            get
            {
                if (!m_instanced)
                {
                    m_shared = m_shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    m_instanced = true;
                }
                return m_shared.ToArray();
            }
            set { m_shared = value.ToArray(); m_instanced = true; }
        }
        public Material material { get => materials.FirstOrDefault(); set => materials = new[] { value }; }
        public void SetPropertyBlock(MaterialPropertyBlock block) => m_block = block;
        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            if (m_block != null) foreach (var kv in m_block.m_props) dest.m_props[kv.Key] = kv.Value;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }

    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[2];
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public int positionCount { get => m_positions.Length; set => Array.Resize(ref m_positions, value); }
        public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
        public void SetPositions(Vector3[] positions) => m_positions = positions.ToArray();
    }

    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public Bounds bounds;
        public Vector3[] vertices { get => m_vertices.ToArray(); set { m_vertices = value.ToArray(); RecalculateBounds(); } }
        public void Clear() { m_vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_vertices[0], Vector3.zero);
            foreach (Vector3 v in m_vertices) b.Encapsulate(v);
            bounds = b;
        }
        public void MarkDynamic() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        public Mesh mesh
        {
            get
            {
                // Unity gives the caller its own copy of the shared mesh the first time mesh is
                // read; this returns the shared mesh itself, creating one only when none is set,
                // so edits reach everything that shares it.
                if (sharedMesh == null) sharedMesh = new Mesh();
                return sharedMesh;
            }
            set => sharedMesh = value;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        internal Camera m_renderedBy;
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public bool Create() => true;
    }

    public class Texture2D : Texture
    {
        Color[] m_pixels;
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.format = format;
            m_pixels = Enumerable.Repeat(Color.white, width * height).ToArray();
        }
        public Color GetPixel(int x, int y) => m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = c; }
        public void Apply() { }
        public bool Resize(int w, int h) { width = w; height = h; m_pixels = new Color[w * h]; return true; }
        /// <summary>Reads the active render texture; with nothing drawn it holds the camera's background.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color background = RenderTexture.active?.m_renderedBy?.backgroundColor ?? Color.black;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, background);
        }

        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = GetPixel(x, y);
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            WriteInt(header, width); WriteInt(header, height);
            header.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", header.ToArray());
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>Decodes an 8-bit RGB or RGBA PNG written without interlacing.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is read here; Unity's LoadImage also accepts JPG, which this stub
            // turns down with false.
            if (data == null || data.Length < 8 || data[1] != 'P') return false;
            int pos = 8, w = 0, h = 0, type = 6;
            var idat = new MemoryStream();
            while (pos + 8 <= data.Length)
            {
                int len = ReadInt(data, pos);
                string kind = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
                if (kind == "IHDR") { w = ReadInt(data, pos + 8); h = ReadInt(data, pos + 12); type = data[pos + 17]; }
                else if (kind == "IDAT") idat.Write(data, pos + 8, len);
                pos += 12 + len;
            }
            int bpp = type == 6 ? 4 : 3;
            var raw = new MemoryStream();
            idat.Position = 0;
            using (var zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(raw);
            byte[] bytes = raw.ToArray();
            int stride = w * bpp;
            var prev = new byte[stride];
            width = w; height = h; m_pixels = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                int filter = bytes[y * (stride + 1)];
                var line = new byte[stride];
                Array.Copy(bytes, y * (stride + 1) + 1, line, 0, stride);
                for (int i = 0; i < stride; i++)
                {
                    int a = i >= bpp ? line[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                    int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                    int add = filter switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => pa <= pb && pa <= pc ? a : pb <= pc ? b : c, _ => 0 };
                    line[i] = (byte)(line[i] + add);
                }
                for (int x = 0; x < w; x++)
                    m_pixels[(h - 1 - y) * w + x] = new Color32(line[x * bpp], line[x * bpp + 1], line[x * bpp + 2], bpp == 4 ? line[x * bpp + 3] : (byte)255);
                prev = line;
            }
            return true;
        }

        static int ReadInt(byte[] d, int p) => (d[p] << 24) | (d[p + 1] << 16) | (d[p + 2] << 8) | d[p + 3];
        static void WriteInt(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string kind, byte[] body)
        {
            WriteInt(s, body.Length);
            byte[] k = System.Text.Encoding.ASCII.GetBytes(kind);
            s.Write(k); s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in k.Concat(body))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(s, (int)~crc);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot argument is dropped, while Unity's Sprite keeps it and reports it through its
        /// pivot property.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public float characterSize = 1f;
        public int fontSize;
    }

    public class ParticleSystem : Component, IEngineComponent
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float startLifetime { get; set; }
        }
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
        public class MainModule
        {
            public MinMaxCurve startSize { get; set; } = 1f;
            public MinMaxCurve startLifetime { get; set; } = 5f;
            public MinMaxGradient startColor { get; set; } = Color.white;
            public float duration { get; set; } = 5f;
            public bool loop { get; set; } = true;
            public bool playOnAwake { get; set; } = true;
        }
        public class EmissionModule
        {
            public bool enabled { get; set; } = true;
        }
        MainModule m_main = new MainModule();
        EmissionModule m_emission = new EmissionModule();
        Particle[] m_particles = new Particle[0];
        bool m_playing;
        public MainModule main => m_main;
        public int particleCount => m_particles.Length;
        public EmissionModule emission => m_emission;
        public bool isPlaying => m_playing && gameObject.activeInHierarchy;
        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            m_playing = true;
            if (withChildren) foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_playing = true;
        }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren)
        {
            m_playing = false;
            if (withChildren) foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) ps.m_playing = false;
        }
        public void Pause() => m_playing = false;
        public void Clear() => m_particles = new Particle[0];
        /// <summary>
        /// New particles get only the system's position; the main module's start size, colour,
        /// lifetime and velocity are not applied as Unity applies them, and no particle here ever
        /// moves or expires.
        /// </summary>
        public void Emit(int count) { Array.Resize(ref m_particles, m_particles.Length + count); for (int i = m_particles.Length - count; i < m_particles.Length; i++) m_particles[i].position = transform.position; }
        public void SetParticles(Particle[] particles, int size) => m_particles = particles.Take(size).ToArray();
        public void SetParticles(Particle[] particles) => m_particles = particles.ToArray();
        void IEngineComponent.OnActivated() { if (m_main.playOnAwake) m_playing = true; }
        void IEngineComponent.OnDeactivated() { }
    }

    public sealed class ParticleSystemRenderer : Renderer { }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 p = t.position;
            Vector3 nl = camera.ViewportToWorldPoint(new Vector3(0, 0.5f, 1)) - p, nr = camera.ViewportToWorldPoint(new Vector3(1, 0.5f, 1)) - p;
            Vector3 nb = camera.ViewportToWorldPoint(new Vector3(0.5f, 0, 1)) - p, nt = camera.ViewportToWorldPoint(new Vector3(0.5f, 1, 1)) - p;
            return new[]
            {
                new Plane(Vector3.Cross(t.up, nl).normalized, p), new Plane(Vector3.Cross(nr, t.up).normalized, p),
                new Plane(Vector3.Cross(nb, t.right).normalized, p), new Plane(Vector3.Cross(t.right, nt).normalized, p),
                new Plane(t.forward, p + t.forward * camera.nearClipPlane), new Plane(-t.forward, p + t.forward * camera.farClipPlane),
            };
        }
    }

    public sealed class LightProbes : Object
    {
        public SphericalHarmonicsL2[] bakedProbes { get; set; } = new SphericalHarmonicsL2[0];
        public Vector3[] positions { get; set; } = new Vector3[0];
        public int count => positions.Length;
        public static void GetInterpolatedProbe(Vector3 position, Renderer renderer, out SphericalHarmonicsL2 probe)
        {
            LightProbes lp = LightmapSettings.lightProbes;
            probe = default;
            if (lp == null || lp.count == 0) return;
            // The single nearest probe by squared distance is copied as it is, and the renderer
            // argument is ignored, where Unity interpolates between the surrounding probes.
            int best = 0;
            for (int i = 1; i < lp.count; i++)
                if ((lp.positions[i] - position).sqrMagnitude < (lp.positions[best] - position).sqrMagnitude) best = i;
            probe = lp.bakedProbes[best];
        }
    }

    public static class LightmapSettings
    {
        public static LightProbes lightProbes { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class GUI
    {
        /// <summary>The host sets which button label counts as pressed during the next OnGUI.</summary>
        internal static string s_pressed;
        public static Color color { get; set; } = Color.white;
        public static bool Button(Rect position, string text) => text == s_pressed;
        public static void Label(Rect position, string text) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum OpaqueSortMode { Default, FrontToBack, NoDistanceSort }

    public struct SphericalHarmonicsL2
    {
        float[] m_coefficients;
        public float this[int rgb, int coefficient]
        {
            get => m_coefficients == null ? 0 : m_coefficients[rgb * 9 + coefficient];
            set { if (m_coefficients == null) m_coefficients = new float[27]; m_coefficients[rgb * 9 + coefficient] = value; }
        }
        public void Clear() => m_coefficients = new float[27];
    }
}
