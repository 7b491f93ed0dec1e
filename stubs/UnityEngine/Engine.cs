// Stand-in for the rest of UnityEngine that the plug-in calls: Time, Input, KeyCode, Cursor, Screen,
// Camera, renderers, meshes, materials, textures, fonts, colliders, Resources, JsonUtility (real
// serialisation of public fields through System.Text.Json) and UnityEngine.SceneManagement.
// Nothing is drawn; values are kept so the plug-in and a host can read them back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt; deltaTime = dt * timeScale;
            time += deltaTime; unscaledTime += dt; frameCount++;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323,
    }

    /// <summary>
    /// Keys and mouse as the host presses them: Press makes keys go down on the next frame and
    /// come up after it; ClickAt puts the mouse at a GUI point and clicks on the next frame.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _queued = new(), _down = new(), _held = new();
        private static Vector2? _queuedClick;
        private static bool _mouseDown;
        internal static Vector2 GuiMouse;

        public static void Press(params KeyCode[] keys) { foreach (var k in keys) _queued.Add(k); }
        public static void ClickAt(Vector2 guiPosition) => _queuedClick = guiPosition;
        /// <summary>Turns the mouse wheel by dy pixels over a point, for the next frame.</summary>
        public static void WheelAt(Vector2 guiPosition, float dy) { GuiMouse = guiPosition; _queuedWheel = dy; }
        private static float _queuedWheel;
        internal static float Wheel;

        /// <summary>
        /// True only on the frame a pressed key goes down, because EndFrame clears the held set;
        /// Unity keeps it true while the key stays down.
        /// </summary>
        public static bool GetKey(KeyCode k) => _held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => _down.Contains(k);
        /// <summary>
        /// Always false in this stub; Unity reports true on the frame a key is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode k) => false;
        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;
        /// <summary>
        /// Same as GetMouseButtonDown here: true only on the click frame and only for button 0, not
        /// for as long as the button is held as in Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && _mouseDown;
        public static bool anyKeyDown => _down.Count > 0 || _mouseDown;
        /// <summary>Unity's screen coordinates: y grows upward.</summary>
        public static Vector3 mousePosition => new Vector3(GuiMouse.x, Screen.height - GuiMouse.y, 0);

        internal static void BeginFrame()
        {
            foreach (var k in _queued) { _down.Add(k); _held.Add(k); }
            _queued.Clear();
            if (_queuedClick is Vector2 p) { GuiMouse = p; _mouseDown = true; _queuedClick = null; }
            Wheel = _queuedWheel; _queuedWheel = 0;
        }
        internal static void ConsumeClick() => _mouseDown = false;
        internal static void EndFrame() { _down.Clear(); _held.Clear(); _mouseDown = false; }
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState = CursorLockMode.None;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class Application
    {
        public static bool isPlaying = true;
    }

    public class Camera : Behaviour
    {
        public const float PixelsPerUnit = 60f;
        public static Camera main => FindObjectsByType<Camera>(FindObjectsSortMode.None).FirstOrDefault(c => c.tag == "MainCamera");
        /// <summary>Orthographic view centred on the camera: world units times PixelsPerUnit from the screen centre.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader with the given name; Unity returns null for a name it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public int sortingOrder;
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Color color = Color.white; public Sprite sprite; public Material sharedMaterial; }
    public class Sprite : Object { }

    public class Mesh : Object
    {
        public Vector3[] vertices = Array.Empty<Vector3>();
        public int[] triangles = Array.Empty<int>();
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component { public Mesh mesh; public Mesh sharedMesh => mesh; }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = Array.Empty<Vector3>();
        public bool useWorldSpace = true, loop;
        public float startWidth, endWidth;
        public Color startColor = Color.white, endColor = Color.white;
        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
        public void SetPosition(int index, Vector3 p) => _positions[index] = p;
        public Vector3 GetPosition(int index) => _positions[index];
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }
    public class BoxCollider2D : Collider2D { public Vector2 size = new(1, 1); }
    public class CircleCollider2D : Collider2D { public float radius = 0.5f; }

    public class Rigidbody2D : Component { public Vector2 velocity; public Vector2 linearVelocity { get => velocity; set => velocity = value; } }

    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width, height;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;
        private static Texture2D _white;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// The format and mipChain arguments are ignored: the stub keeps one level of Color pixels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; _pixels = new Color[width * height];
        }
        public static Texture2D whiteTexture
        {
            get
            {
                if (_white == null) { _white = new Texture2D(4, 4) { name = "UnityWhite" }; _white.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray()); }
                return _white;
            }
        }
        public void SetPixel(int x, int y, Color c) => _pixels[y * width + x] = c;
        public Color GetPixel(int x, int y) => _pixels[y * width + x];
        public void SetPixels(Color[] colors) => Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length));
        public void SetPixels32(Color32[] colors) => SetPixels(colors.Select(c => (Color)c).ToArray());
        public void Apply() { }
    }

    public class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public static class Resources
    {
        /// <summary>Every live object of type T, inactive ones included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.All.OfType<T>().ToArray();
    }

    public static class JsonUtility
    {
        /// <summary>
        /// IncludeFields adds public fields to System.Text.Json's public properties, so properties
        /// are serialised too, unlike Unity's JsonUtility, which handles only fields.
        /// </summary>
        private static readonly JsonSerializerOptions Compact = new() { IncludeFields = true };
        private static readonly JsonSerializerOptions Pretty = new() { IncludeFields = true, WriteIndented = true };
        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? Pretty : Compact);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Compact);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        private static Scene _active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => _active;

        /// <summary>Makes the named scene the active one and raises sceneLoaded, as the engine does once it is loaded.</summary>
        /// <summary>What each scene holds: the host registers a builder that creates its objects.</summary>
        public static readonly Dictionary<string, Action> SceneContent = new();
        /// <summary>
        /// Loads at once, within the call, and sceneLoaded fires before it returns; Unity completes
        /// a LoadScene on the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var go in Object.All.OfType<GameObject>().Where(g => g.scene.name == _active.name && g.transform.parent == null).ToList())
                    Object.Destroy(go);
            // Additive loads also become the active scene here, and buildIndex is left at 0; Unity
            // keeps the active scene on an additive load and reports the real build index.
            _active = new Scene { name = sceneName };
            if (SceneContent.TryGetValue(sceneName, out var build)) build();
            sceneLoaded?.Invoke(_active, mode);
        }
    }
}
