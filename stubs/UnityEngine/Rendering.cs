// Stand-in for UnityEngine's rendering types: renderers (MeshRenderer, LineRenderer, ParticleSystemRenderer...),
// Material, Shader, Light, QualitySettings. Nothing is drawn: every field just holds its value.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }
    public enum LightShape { Cone = 0, Pyramid = 1, Box = 2 }
    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }
    public enum LightRenderMode { Auto, ForcePixel, ForceVertex }

    public static class QualitySettings
    {
        public static LightShadows shadows = LightShadows.Soft;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly List<Shader> known = new List<Shader>();
        public int renderQueue = 2000;

        public Shader() { known.Add(this); }
        /// <summary>
        /// Searches only Shader objects created earlier in this run, so a name gives null until
        /// such a shader exists. Unity looks the name up among the project's shaders.
        /// </summary>
        public static Shader Find(string name) => known.FirstOrDefault(s => s && s.name == name);
        /// <summary>A stable id per property name (the same name gives the same id).</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }
    }

    public class Material : Object
    {
        Shader materialShader;
        int customRenderQueue = -1;
        internal Renderer instanceOf;
        readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        readonly Dictionary<int, Color[]> colorArrays = new Dictionary<int, Color[]>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader) { materialShader = shader; }
        public Material(Material source)
        {
            materialShader = source.materialShader;
            customRenderQueue = source.customRenderQueue;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        /// <summary>Setting a shader resets the render queue to the shader's own.</summary>
        public Shader shader { get => materialShader; set { materialShader = value; customRenderQueue = -1; } }
        public int renderQueue { get => customRenderQueue >= 0 ? customRenderQueue : materialShader != null ? materialShader.renderQueue : 2000; set => customRenderQueue = value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public string[] shaderKeywords { get => keywords.ToArray(); set { keywords.Clear(); foreach (string k in value) keywords.Add(k); } }

        public void SetColor(string name, Color value) => colors[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => colors[nameID] = value;
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => colors.TryGetValue(nameID, out Color c) ? c : default;
        public void SetColorArray(string name, Color[] values) => SetColorArray(Shader.PropertyToID(name), values);
        public void SetColorArray(int nameID, Color[] values) => colorArrays[nameID] = (Color[])values.Clone();
        public Color[] GetColorArray(string name) => GetColorArray(Shader.PropertyToID(name));
        public Color[] GetColorArray(int nameID) => colorArrays.TryGetValue(nameID, out Color[] c) ? c : null;
        public void SetFloat(string name, float value) => floats[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => floats[nameID] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out float f) ? f : 0f;
        public void SetInt(string name, int value) => SetFloat(name, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetTexture(string name, Texture value) => textures[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => textures.TryGetValue(nameID, out Texture t) ? t : null;
        /// <summary>
        /// True only for a property that has already been set on this material or copied into it.
        /// Unity's version checks the shader's declared properties, so a property the shader
        /// declares but nobody has set gives false here.
        /// </summary>
        public bool HasProperty(string name) { int id = Shader.PropertyToID(name); return colors.ContainsKey(id) || floats.ContainsKey(id) || textures.ContainsKey(id) || colorArrays.ContainsKey(id); }
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public void CopyPropertiesFromMaterial(Material source)
        {
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.colorArrays) colorArrays[p.Key] = (Color[])p.Value.Clone();
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
            foreach (string k in source.keywords) keywords.Add(k);
        }
    }

    /// <summary>
    /// A renderer holds shared materials; reading material (or materials) first gives this renderer its
    /// own copies, named "&lt;name&gt; (Instance)", as the engine does.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        Material[] shared = { new Material((Shader)null) { name = "Default-Material" } };
        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        public int sortingOrder;
        /// <summary>
        /// A zero-size box at the transform's position, unlike Unity, which gives the world-space
        /// bounds of the rendered object.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
        /// <summary>
        /// Mirrors enabled alone, unlike Unity, where this is true only while some camera sees the
        /// renderer.
        /// </summary>
        public bool isVisible => enabled;

        public Material sharedMaterial { get => shared.Length > 0 ? shared[0] : null; set => shared = new[] { value }; }
        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set => shared = (Material[])(value ?? new Material[0]).Clone(); }
        public Material material
        {
            get
            {
                if (shared.Length == 0 || shared[0] == null) return null;
                if (shared[0].instanceOf != this) shared[0] = Instance(shared[0]);
                return shared[0];
            }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++) if (shared[i] != null && shared[i].instanceOf != this) shared[i] = Instance(shared[i]);
                return (Material[])shared.Clone();
            }
            set => sharedMaterials = value;
        }
        Material Instance(Material m)
        {
            var copy = new Material(m) { instanceOf = this };
            if (!copy.name.EndsWith(" (Instance)")) copy.name = m.name + " (Instance)";
            return copy;
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public bool emitting = true;
        public void Clear() { }
    }
    public class ParticleSystemRenderer : Renderer
    {
        public Material trailMaterial;
    }
    public class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3> { Vector3.zero, Vector3.zero };
        public Color startColor = Color.white, endColor = Color.white;
        public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
        public bool useWorldSpace = true;
        public bool loop;
        public Gradient colorGradient = new Gradient();
        public AnimationCurve widthCurve = new AnimationCurve();

        public int positionCount
        {
            get => points.Count;
            set { while (points.Count > value) points.RemoveAt(points.Count - 1); while (points.Count < value) points.Add(Vector3.zero); }
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            points[index] = position;
        }
        public Vector3 GetPosition(int index) => points[index];
        public void SetPositions(Vector3[] positions) { positionCount = positions.Length; for (int i = 0; i < positions.Length; i++) points[i] = positions[i]; }
        public int GetPositions(Vector3[] positions) { int n = System.Math.Min(positions.Length, points.Count); for (int i = 0; i < n; i++) positions[i] = points[i]; return n; }
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float bounceIntensity = 1f;
        public float spotAngle = 30f;
        public float innerSpotAngle;
        public LightShadows shadows = LightShadows.None;
        public float shadowStrength = 1f;
        public float shadowBias = 0.05f;
        public float shadowNormalBias = 0.4f;
        public float shadowNearPlane = 0.2f;
        public int shadowCustomResolution = -1;
        public LightShape shape = LightShape.Cone;
        public float colorTemperature = 6570f;
        public bool useColorTemperature;
        public int cullingMask = -1;
        public LightRenderMode renderMode;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
