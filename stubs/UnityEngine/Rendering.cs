// Stand-in for the Unity engine: renderers, meshes, materials, textures, lights and render settings.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private bool m_Enabled = true;
        private Material[] m_Materials = new Material[1];
        // Materials this renderer instantiated itself; a generic set, so a cloned renderer starts with none of its own.
        private HashSet<Material> m_Owned = new HashSet<Material>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        /// <summary>
        /// Always the box around the transform's unit cube, whatever mesh is attached; Unity bounds
        /// the renderer's actual geometry.
        /// </summary>
        public Bounds bounds { get { return WorldBounds(transform); } }

        // The world axis-aligned box around the transform's unit cube (shared with Collider.bounds).
        internal static Bounds WorldBounds(Transform t)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            var b = new Bounds(m.MultiplyPoint3x4(new Vector3(-0.5f, -0.5f, -0.5f)), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? 0.5f : -0.5f, (i & 2) != 0 ? 0.5f : -0.5f, (i & 4) != 0 ? 0.5f : -0.5f)));
            return b;
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetSlot(0, value, false); }
        }

        public Material material
        {
            get { return Instance(0); }
            set { SetSlot(0, value, true); }
        }

        public Material[] materials
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                var result = new Material[m_Materials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
                return result;
            }
            set
            {
                m_Materials = value != null ? (Material[])value.Clone() : new Material[1];
                foreach (Material m in m_Materials)
                    if (m != null) m_Owned.Add(m);
            }
        }

        private void SetSlot(int index, Material value, bool own)
        {
            if (m_Materials.Length <= index) System.Array.Resize(ref m_Materials, index + 1);
            m_Materials[index] = value;
            if (own && value != null) m_Owned.Add(value);
        }

        private Material Instance(int index)
        {
            if (m_Materials.Length <= index) System.Array.Resize(ref m_Materials, index + 1);
            Material current = m_Materials[index];
            if (!IsNull(current) && m_Owned.Contains(current)) return current;
            Material copy = IsNull(current) ? new Material((Shader)null) : new Material(current);
            copy.name = (IsNull(current) ? "Default-Material" : current.name) + " (Instance)";
            m_Materials[index] = copy;
            m_Owned.Add(copy);
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public bool updateWhenOffscreen { get; set; }
    }

    public class LineRenderer : Renderer
    {
        internal List<Vector3> m_Positions = new List<Vector3>();
        internal float m_StartWidth = 1f, m_EndWidth = 1f;
        internal Color m_StartColor = Color.white, m_EndColor = Color.white;

        public bool useWorldSpace { get; set; } = true;

        public void SetVertexCount(int count)
        {
            if (count < 0) count = 0;
            if (m_Positions.Count > count) m_Positions.RemoveRange(count, m_Positions.Count - count);
            while (m_Positions.Count < count) m_Positions.Add(Vector3.zero);
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Count) return;
            m_Positions[index] = position;
        }

        public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }

        public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;
        private HashSet<Mesh> m_Owned = new HashSet<Mesh>();

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        public Mesh mesh
        {
            get
            {
                if (!IsNull(m_Mesh) && m_Owned.Contains(m_Mesh)) return m_Mesh;
                Mesh copy = IsNull(m_Mesh) ? new Mesh() : new Mesh(m_Mesh);
                copy.name = (IsNull(m_Mesh) ? "" : m_Mesh.name) + " Instance";
                m_Mesh = copy;
                m_Owned.Add(copy);
                return copy;
            }
            set
            {
                m_Mesh = value;
                if (value != null) m_Owned.Add(value);
            }
        }
    }

    public class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector2[] m_UV = new Vector2[0];
        private int[] m_Triangles = new int[0];
        private Bounds m_Bounds;

        public Mesh() { }

        internal Mesh(Mesh source)
        {
            m_Vertices = source.m_Vertices;
            m_Normals = source.m_Normals;
            m_UV = source.m_UV;
            m_Triangles = source.m_Triangles;
            m_Bounds = source.m_Bounds;
            name = source.name;
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; RecalculateBounds(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UV.Clone(); }
            set { m_UV = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public void Clear(bool keepVertexLayout = true)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_UV = new Vector2[0];
            m_Triangles = new int[0];
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
            m_Bounds = b;
        }
    }

    public class Material : Object
    {
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        // Object.Instantiate copies members shallowly; a copy notices it is not its own self and takes its own dictionaries.
        private Material m_Self;

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            m_Self = this;
            this.shader = shader;
            m_Colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            m_Self = this;
            m_Colors["_Color"] = Color.white;
            if (IsNull(source)) return;
            name = source.name;
            shader = source.shader;
            CopyFrom(source);
        }

        private void CopyFrom(Material source)
        {
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
        }

        private void Own()
        {
            if (ReferenceEquals(m_Self, this)) return;
            CopyFrom(this);
            m_Self = this;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public Vector2 mainTextureScale
        {
            get { Own(); Vector2 v; return m_Scales.TryGetValue("_MainTex", out v) ? v : new Vector2(1f, 1f); }
            set { Own(); m_Scales["_MainTex"] = value; }
        }

        public float GetFloat(string propertyName) { Own(); float v; return m_Floats.TryGetValue(propertyName, out v) ? v : 0f; }
        public void SetFloat(string propertyName, float value) { Own(); m_Floats[propertyName] = value; }
        public Color GetColor(string propertyName) { Own(); Color v; return m_Colors.TryGetValue(propertyName, out v) ? v : new Color(0f, 0f, 0f, 0f); }
        public void SetColor(string propertyName, Color value) { Own(); m_Colors[propertyName] = value; }
        public Texture GetTexture(string propertyName) { Own(); Texture v; return m_Textures.TryGetValue(propertyName, out v) ? v : null; }
        public void SetTexture(string propertyName, Texture value) { Own(); m_Textures[propertyName] = value; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { Own(); m_Offsets[propertyName] = offset; }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        internal Shader() { }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            // Any name, even one that no shader has, gets a new shader cached under it; Unity's
            // Find returns null for unknown shaders.
            if (!s_Shaders.TryGetValue(name, out s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Texture : Object
    {
        internal int m_Width, m_Height;

        public Texture() { }

        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        /// <summary>
        /// Records only the size; Unity also allocates pixel storage for the texture.
        /// </summary>
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
    }

    public class MovieTexture : Texture
    {
        internal bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }
        /// <summary>
        /// Fixed true; Unity's is false until the movie has loaded.
        /// </summary>
        public bool isReadyToPlay { get { return true; } }
        public float duration { get; internal set; }

        /// <summary>
        /// Only sets a flag: nothing plays, so isPlaying stays true until Stop, whereas Unity's
        /// turns false when a movie that does not loop ends.
        /// </summary>
        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
    }

    public static class Graphics
    {
        internal static int s_DrawMeshCount;

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
        {
            // Counts the call and draws nothing; Unity queues the mesh to render in the current
            // frame.
            s_DrawMeshCount++;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        /// <summary>
        /// Both drawing calls are empty; Unity draws these shapes in the scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }
}
