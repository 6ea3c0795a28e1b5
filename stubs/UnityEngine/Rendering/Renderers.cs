// Stand-in for UnityEngine's Renderer family (SpriteRenderer, LineRenderer, TrailRenderer, MeshRenderer), Mesh, Material and Shader: plain state, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Shader.Find in this stub never gives null: any name, known or not, makes one cached
        /// Shader that later calls with that name get back, while Unity returns null for a shader
        /// it cannot find.
        /// </summary>
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        static readonly List<string> idNames = new List<string>();

        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out var s)) found[name] = s = new Shader { name = name };
            return s;
        }
        /// <summary>
        /// In Unity an integer property ID and its string name reach the same property, but here an
        /// ID that idNames does not hold becomes "#" plus the number, so it reads and writes an
        /// entry apart from any string-named one.
        /// </summary>
        internal static string NameOf(int id) => id >= 0 && id < idNames.Count ? idNames[id] : "#" + id;
    }

    // Renderer.material gives this renderer its own copy of the shared material on first use, as Unity does.
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
            foreach (var p in source.offsets) offsets[p.Key] = p.Value;
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        /// <summary>
        /// This stub answers true only for a color, float or texture that was set on this material
        /// (texture offsets are not counted), while Unity answers from the properties that the
        /// shader declares.
        /// </summary>
        public bool HasProperty(string name) => colors.ContainsKey(name) || floats.ContainsKey(name) || textures.ContainsKey(name);
        public bool HasProperty(int nameID) => HasProperty(Shader.NameOf(nameID));
        public Color GetColor(string name) => colors.TryGetValue(name, out var c) ? c : Color.white;
        public Color GetColor(int nameID) => GetColor(Shader.NameOf(nameID));
        public void SetColor(string name, Color value) => colors[name] = value;
        public void SetColor(int nameID, Color value) => SetColor(Shader.NameOf(nameID), value);
        public float GetFloat(string name) => floats.TryGetValue(name, out var f) ? f : 0f;
        public float GetFloat(int nameID) => GetFloat(Shader.NameOf(nameID));
        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.NameOf(nameID), value);
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var t) ? t : null;
        public Texture GetTexture(int nameID) => GetTexture(Shader.NameOf(nameID));
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.NameOf(nameID), value);
        public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
    }

    public class Mesh : Object { }

    public class Renderer : Component
    {
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] bool m_Enabled = true;
        [NonSerialized] bool instanced;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set { SetFirst(value); instanced = false; } }
        public Material material
        {
            get { Instance(); return m_Materials[0]; }
            set { SetFirst(value); instanced = true; }
        }
        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); instanced = true; }
        }

        void SetFirst(Material m) { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = m; }
        void Instance()
        {
            if (m_Materials.Length == 0) m_Materials = new Material[1];
            if (instanced) return;
            instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                m_Materials[i] = m_Materials[i] is null ? new Material((Shader)null) : new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }

        void Awake() { instanced = false; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        Gradient gradient = new Gradient();

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Gradient colorGradient { get => gradient.Copy(); set => gradient = value is null ? new Gradient() : value.Copy(); }
        public int positionCount { get => points.Length; set => Array.Resize(ref points, Math.Max(0, value)); }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < points.Length; i++) points[i] = positions[i]; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        /// <summary>
        /// Nothing here ever adds trail points, so positionCount stays 0; in Unity it grows as the
        /// object moves while emitting is on.
        /// </summary>
        public int positionCount { get; private set; }
        public void Clear() => positionCount = 0;
    }

    public class MeshRenderer : Renderer { }
}
