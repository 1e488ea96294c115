// Stand-in for Unity's renderers, materials and meshes (UnityEngine): plain data holders, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        // There are no shader assets here: every name stands for a built-in shader of that name.
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        internal Renderer instanceOwner;   // set on the per-renderer copy made by Renderer.material

        public Shader shader { get; set; }

        // A new material starts with the Standard shader's defaults for the properties the game reads.
        public Material(Shader shader)
        {
            this.shader = shader;
            name = ReferenceEquals(shader, null) ? "" : shader.name;
            colors["_Color"] = Color.white;
            floats["_Metallic"] = 0f;
            floats["_Glossiness"] = 0.5f;
        }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
        }

        // The main colour is the "_Color" property, as in Unity's built-in shaders; unset colours read as clear.
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0f;
        public void SetFloat(string name, float value) => floats[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : new Color(0f, 0f, 0f, 0f);
        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Renderer : Component
    {
        Material shared;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => shared; set => shared = value; }

        // Unity: the first read gives this renderer its own copy "<name> (Instance)"; a clone made by
        // Instantiate shares the original's copy until it reads .material itself.
        public Material material
        {
            get
            {
                if (ReferenceEquals(shared, null)) return null;
                if (!ReferenceEquals(shared.instanceOwner, this))
                {
                    string baseName = shared.name;
                    if (!ReferenceEquals(shared.instanceOwner, null) && baseName.EndsWith(" (Instance)"))
                        baseName = baseName.Substring(0, baseName.Length - " (Instance)".Length);
                    shared = new Material(shared) { name = baseName + " (Instance)", instanceOwner = this };
                }
                return shared;
            }
            set => shared = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
    }

    public class ParticleSystemRenderer : Renderer { }

    public class Mesh : Object
    {
        internal MeshFilter instanceOwner;
        public Bounds bounds { get; set; }
    }

    public class MeshFilter : Component
    {
        Mesh shared;

        public Mesh sharedMesh { get => shared; set => shared = value; }

        // Unity: the first read gives this filter its own copy "<name> Instance" (a new empty mesh if none).
        public Mesh mesh
        {
            get
            {
                if (ReferenceEquals(shared, null)) shared = new Mesh { name = "", instanceOwner = this };
                else if (!ReferenceEquals(shared.instanceOwner, this))
                    shared = new Mesh { name = shared.name + " Instance", bounds = shared.bounds, instanceOwner = this };
                return shared;
            }
            set => shared = value;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }
}
