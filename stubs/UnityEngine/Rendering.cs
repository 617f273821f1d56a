// Stand-in for the Unity engine (UnityEngine): cameras, renderers, materials, meshes, textures and sprites, plain holders that draw nothing.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0 }
    public enum ReflectionProbeUsage { Off = 0 }
    public enum LightProbeUsage { Off = 0 }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public enum TextureFormat { ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum FilterMode { Point = 0, Bilinear = 1 }

    /// <summary>A camera with a fixed orthographic view of the screen: world units map to pixels around its position.</summary>
    public class Camera : Behaviour
    {
        private static Camera s_Main;

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get
            {
                if (Object.IsAlive(s_Main) && s_Main.isActiveAndEnabled && s_Main.CompareTag("MainCamera")) return s_Main;
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return s_Main = c;
                return null;
            }
            internal set { s_Main = value; }
        }

        public int cullingMask { get; set; } = -1;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float orthographicSize { get; set; } = 5f;
        /// <summary>
        /// Stays fixed at identity unless set, where Unity builds it from the field of view,
        /// orthographic size and clip planes.
        /// </summary>
        public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
        public RenderTexture targetTexture { get; set; }

        private float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * u, c.y + (p.y - Screen.height / 2f) * u, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float u = UnitsPerPixel;
            return new Vector3((p.x - c.x) / u + Screen.width / 2f, (p.y - c.y) / u + Screen.height / 2f, p.z - c.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        public Vector3 WorldToViewportPoint(Vector3 p) { return ScreenToViewportPoint(WorldToScreenPoint(p)); }
        public Ray ScreenPointToRay(Vector3 p) { Vector3 w = ScreenToWorldPoint(p); return new Ray(new Vector3(w.x, w.y, transform.position.z), transform.forward); }
        /// <summary>
        /// Draws nothing, where Unity renders the camera's view.
        /// </summary>
        public void Render() { }
    }

    public class Renderer : Component
    {
        private Material[] m_Materials = new Material[0];

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; }
        public LightProbeUsage lightProbeUsage { get; set; }
        public bool useLightProbes { get; set; }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; } }

        /// <summary>As in Unity, reading material gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null) return null;
                if (!m_Materials[0].m_Instance) { m_Materials[0] = new Material(m_Materials[0]) { m_Instance = true }; }
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                    if (m_Materials[i] != null && !m_Materials[i].m_Instance) m_Materials[i] = new Material(m_Materials[i]) { m_Instance = true };
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = value ?? new Material[0]; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Bounds localBounds { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public void Clear() { }
    }

    public sealed class LineRenderer : Renderer
    {
        public bool useWorldSpace { get; set; } = true;

        /// <summary>
        /// Stores nothing, where Unity keeps the point for drawing and gives it back through
        /// GetPosition.
        /// </summary>
        public void SetPosition(int index, Vector3 position) { }
        /// <summary>The old setters, kept as the code calls them.</summary>
        public void SetVertexCount(int count) { }
        public void SetColors(Color start, Color end) { }
        public void SetWidth(float start, float end) { }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>Any shader name is found: a named holder, the same one for each name.</summary>
        public static Shader Find(string name)
        {
            // Unity gives null for a name it has no shader for; here a destroyed cached holder is
            // replaced.
            if (!s_Shaders.TryGetValue(name, out Shader s) || !s) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        internal bool m_Instance;
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, object> p in source.m_Values) m_Values[p.Key] = p.Value;
        }

        public Shader shader { get; set; }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_ST_scale", Vector2.one); } set { m_Values["_MainTex_ST_scale"] = value; } }

        private T Get<T>(string key, T fallback) { return m_Values.TryGetValue(key, out object v) && v is T t ? t : fallback; }

        public void SetColor(string name, Color value) { m_Values[name] = value; }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public void SetFloat(string name, float value) { m_Values[name] = value; }
        public void SetVector(string name, Vector4 value) { m_Values[name] = value; }
        public void SetTexture(string name, Texture value) { m_Values[name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureOffset(string name, Vector2 value) { m_Values[name + "_offset"] = value; }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_offset", Vector2.zero); }

        internal override Object CloneLoose() { return new Material(this); }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// Arrays are stored and returned as the same objects, where Unity copies them on set and
        /// get, so editing a read array changes this mesh but not a Unity one.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }

        public void Clear()
        {
            vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0];
        }

        /// <summary>
        /// Does nothing, where Unity computes vertex normals from the triangles; this mesh keeps no
        /// normals.
        /// </summary>
        public void RecalculateNormals() { }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 v in vertices) b.Encapsulate(v);
            bounds = b;
        }

        internal override Object CloneLoose()
        {
            var m = new Mesh
            {
                vertices = (Vector3[])vertices.Clone(), triangles = (int[])triangles.Clone(), uv = (Vector2[])uv.Clone(), colors = (Color[])colors.Clone(),
                bounds = bounds
            };
            return m;
        }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        /// <summary>As in Unity, reading mesh gives this filter its own copy of the shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh();
                else if (!m_Owned) m_Mesh = (Mesh)m_Mesh.CloneLoose();
                m_Owned = true;
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = false; }
        }

        private bool m_Owned;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        private Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            m_Pixels = new Color32[width * height];
        }

        public TextureFormat format { get; private set; }

        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
        /// <summary>Nothing is drawn, so the pixels read from the screen are black.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>
        /// Any non-empty bytes give true with nothing decoded and size unchanged, where Unity
        /// decodes PNG or JPG data, resizes the texture and gives false for data it cannot read.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        public byte[] EncodeToJPG() { return EncodeToJPG(75); }
        /// <summary>
        /// Gives the same four bytes whatever the pixels or quality, where Unity encodes the
        /// texture's pixels.
        /// </summary>
        public byte[] EncodeToJPG(int quality) { return new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }; }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Only the texture is kept; rect, pivot and pixels per unit are dropped, where Unity's
            // sprite takes its area, pivot and scale from them.
            return new Sprite { texture = texture };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return Create(texture, rect, pivot);
        }
    }
}
