// Stand-in for UnityEngine (rendering module): plain stand-in that runs the game headless.
// Renderers and materials keep the state the code sets; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        internal Shader() { }

        internal Shader(string shaderName) { name = shaderName; }

        // Every shader name is known: a blank shader of that name is returned.
        public static Shader Find(string name)
        {
            // Unity returns null when no shader of that name exists; here Find never returns null.
            return new Shader(name);
        }
    }

    public class Material : Object
    {
        private Shader m_Shader;
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private Dictionary<string, Vector2> m_TexOffsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> m_TexScales = new Dictionary<string, Vector2>();

        // Blank placeholder (Resources) and the renderers' default material.
        internal Material() : this(new Shader("Sprites/Default")) { }

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            name = source.name;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_TexOffsets = new Dictionary<string, Vector2>(source.m_TexOffsets);
            m_TexScales = new Dictionary<string, Vector2>(source.m_TexScales);
        }

        public Shader shader
        {
            get { return m_Shader; }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale("_MainTex"); }
            set { SetTextureScale("_MainTex", value); }
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }

        public Color GetColor(string name)
        {
            Color c;
            return m_Colors.TryGetValue(name, out c) ? c : Color.white;
        }

        public void SetTextureOffset(string name, Vector2 value) { m_TexOffsets[name] = value; }

        public Vector2 GetTextureOffset(string name)
        {
            Vector2 v;
            return m_TexOffsets.TryGetValue(name, out v) ? v : Vector2.zero;
        }

        public void SetTextureScale(string name, Vector2 value) { m_TexScales[name] = value; }

        public Vector2 GetTextureScale(string name)
        {
            Vector2 v;
            return m_TexScales.TryGetValue(name, out v) ? v : Vector2.one;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private string m_SortingLayerName = "Default";
        // Like Unity, reading material/materials gives this renderer its own copies once.
        [System.NonSerialized] private bool m_Instanced;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public string sortingLayerName
        {
            get { return m_SortingLayerName; }
            set { m_SortingLayerName = value ?? "Default"; }
        }

        public Material material
        {
            get { return materials[0]; }
            set { SetFirst(value); m_Instanced = true; }
        }

        public Material[] materials
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new[] { new Material() };
                    m_Instanced = true;
                }
                if (!m_Instanced)
                {
                    for (int i = 0; i < m_Materials.Length; i++)
                        if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]);
                    m_Instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = true; }
        }

        // World bounds: a point at the object's position (sprites are blank placeholders with no size).
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        private void SetFirst(Material value)
        {
            if (m_Materials.Length == 0) m_Materials = new Material[1];
            else m_Materials = (Material[])m_Materials.Clone();
            m_Materials[0] = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, Vector3.zero };
        [SerializeField] private float m_WidthMultiplier = 1f;

        public int positionCount
        {
            get { return m_Positions.Count; }
            set
            {
                int n = Mathf.Max(0, value);
                while (m_Positions.Count < n) m_Positions.Add(Vector3.zero);
                if (m_Positions.Count > n) m_Positions.RemoveRange(n, m_Positions.Count - n);
            }
        }

        public float widthMultiplier
        {
            get { return m_WidthMultiplier; }
            set { m_WidthMultiplier = value; }
        }

        // Indices outside positionCount are ignored, as Unity does after logging.
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_Positions.Count) m_Positions[index] = position;
        }
    }
}
