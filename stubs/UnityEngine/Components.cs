// Stand-in for Unity's rendering, audio, animation and text components, as state holders that the
// scripts write and read back. Nothing is drawn: Graphics, GL and Shader do nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader
    {
        public string name;
        /// <summary>
        /// Any name yields a new shader here, while Unity's Shader.Find returns null when no shader
        /// has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object { }
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public RenderBuffer colorBuffer, depthBuffer;
    }
    public struct RenderBuffer { }
    public class Sprite : Object { }
    public class Mesh : Object { }
    public class AudioClip : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats);
        }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Color GetColor(string n) => colors.TryGetValue(n, out Color c) ? c : Color.white;
        public void SetColor(string n, Color c) => colors[n] = c;
        public float GetFloat(string n) => floats.TryGetValue(n, out float f) ? f : 0f;
        public void SetFloat(string n, float f) => floats[n] = f;
        /// <summary>
        /// The texture is dropped here, while Unity assigns it to the named property.
        /// </summary>
        public void SetTexture(string n, Texture t) { }
        public bool SetPass(int pass) => true;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] Material instance;
        /// <summary>As in Unity, the first read gives this renderer its own copy of the material.</summary>
        public Material material
        {
            get { if (instance == null) instance = sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial); return instance; }
            set { sharedMaterial = instance = value; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh sharedMesh; }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public int positionCount { get => points.Length; set => Array.Resize(ref points, value); }
        public void SetPositions(Vector3[] p) { Array.Copy(p, points, Math.Min(p.Length, points.Length)); }
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public string playing;
        public void SetBool(string n, bool v) => bools[n] = v;
        public bool GetBool(string n) => bools.TryGetValue(n, out bool v) && v;
        public void Play(string state) => playing = state;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool isPlaying;
        public readonly List<AudioClip> oneShots = new List<AudioClip>();
        public void Play() => isPlaying = true;
        /// <summary>
        /// Only the clip is recorded: volumeScale is ignored here, while Unity scales the
        /// one-shot's loudness by it.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) => oneShots.Add(c);
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public static Camera main
        {
            get
            {
                foreach (Component c in Host.SceneComponents(typeof(Camera)))
                    if (((Camera)c).enabled && c.CompareTag("MainCamera")) return (Camera)c;
                return null;
            }
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void SetRenderTarget(RenderBuffer color, RenderBuffer depth) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
    }

    public static class GL
    {
        public const int QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void TexCoord2(float x, float y) { }
        public static void Vertex3(float x, float y, float z) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string t) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    /// <summary>
    /// The listed types are ignored here, while Unity adds the required components to the object
    /// when the script is added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public class RequireComponent : Attribute { public RequireComponent(Type a, Type b = null) { } }
    [AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
}

namespace UnityEngine.Rendering
{
    public enum StencilOp { Keep, Zero, Replace }
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
}

namespace UnityEngine.Serialization { internal static class Placeholder { } }

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action a) => listeners.Add(a);
        public void Invoke() { foreach (Action a in listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public Color color = Color.white; }

    public class Text : Graphic { public string text = ""; }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
        public float fillAmount = 1f;
    }

    public class Slider : Behaviour { public float value; }

    /// <summary>A button: the host presses it through onClick, as a touch would.</summary>
    public class Button : Behaviour
    {
        public bool interactable = true;
        public readonly Events.UnityEvent onClick = new Events.UnityEvent();
    }

    /// <summary>
    /// Starts at 900 by 1600 here, while Unity's CanvasScaler defaults to 800 by 600.
    /// </summary>
    public class CanvasScaler : Behaviour { public Vector2 referenceResolution = new Vector2(900, 1600); }
}
