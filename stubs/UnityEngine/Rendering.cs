// Stand-in for the Unity engine: cameras, renderers, sprites, textures, materials (state only, no pixels).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> enabledCameras = new List<Camera>();
        static readonly Dictionary<Type, MethodInfo> renderImageMethods = new Dictionary<Type, MethodInfo>();

        // The stand-in only does orthographic math; the game's cameras look along +z.
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        float aspectOverride = -1f;
        RenderTexture renderSource, renderDestination;

        // First active, enabled camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                enabledCameras.RemoveAll(c => c == null);
                foreach (Camera camera in enabledCameras)
                    if (camera != null && camera.isActiveAndEnabled && camera.gameObject.CompareTag("MainCamera"))
                        return camera;
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get { return enabledCameras.FindAll(c => c != null && c.isActiveAndEnabled).ToArray(); }
        }

        void OnEnable() { if (!enabledCameras.Contains(this)) enabledCameras.Add(this); }
        void OnDisable() { enabledCameras.Remove(this); }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
        }
        public int pixelWidth { get { return Mathf.RoundToInt(rect.width * Screen.width); } }
        public int pixelHeight { get { return Mathf.RoundToInt(rect.height * Screen.height); } }

        public float aspect
        {
            get
            {
                if (aspectOverride > 0f) return aspectOverride;
                return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;
            }
            set { aspectOverride = value; }
        }

        // Half extents of the view in world units.
        float HalfHeight { get { return orthographicSize; } }
        float HalfWidth { get { return orthographicSize * aspect; } }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            // The camera's rotation is ignored and v.z is simply added to its world z, so this
            // stub's result holds only for an unrotated camera; Unity's ViewportToWorldPoint goes
            // through the camera's projection and full transform.
            return new Vector3(p.x + (v.x * 2f - 1f) * HalfWidth, p.y + (v.y * 2f - 1f) * HalfHeight, p.z + v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3((w.x - p.x) / (2f * HalfWidth) + 0.5f, (w.y - p.y) / (2f * HalfHeight) + 0.5f, w.z - p.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 v)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 s)
        {
            Rect r = pixelRect;
            return new Vector3(r.width != 0f ? (s.x - r.x) / r.width : 0f, r.height != 0f ? (s.y - r.y) / r.height : 0f, s.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
        public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }

        // Origin on the screen point at the camera's z, pointing forward (+z).
        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(s.x, s.y, 0f));
            // The ray here always points along world +z whatever the camera's rotation, whereas in
            // Unity it follows the camera's own orientation.
            return new Ray(origin, Vector3.forward);
        }

        // Whether the view (x/y) overlaps the box of that centre and half size.
        internal bool SeesArea(Vector3 center, Vector3 extents)
        {
            Vector3 p = transform.position;
            return Mathf.Abs(center.x - p.x) <= HalfWidth + extents.x && Mathf.Abs(center.y - p.y) <= HalfHeight + extents.y;
        }

        // Image effects: each enabled script on the camera's object that declares
        // OnRenderImage(RenderTexture, RenderTexture) gets it once per frame with blank textures.
        void LateUpdate()
        {
            if (renderSource == null || renderSource.width != Screen.width || renderSource.height != Screen.height)
            {
                renderSource = new RenderTexture(Screen.width, Screen.height, 24) { name = "CameraSource" };
                renderDestination = new RenderTexture(Screen.width, Screen.height, 24) { name = "CameraTarget" };
            }
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
            {
                if (script == null || !script.enabled) continue;
                MethodInfo method = RenderImageMethod(script.GetType());
                if (method != null)
                    method.Invoke(script, new object[] { renderSource, renderDestination });
            }
        }

        static MethodInfo RenderImageMethod(Type type)
        {
            MethodInfo method;
            if (renderImageMethods.TryGetValue(type, out method)) return method;
            for (Type t = type; t != null && method == null; t = t.BaseType)
                method = t.GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, new Type[] { typeof(RenderTexture), typeof(RenderTexture) }, null);
            renderImageMethods[type] = method;
            return method;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool isEnabled = true;
        [SerializeField] int layerId;
        [SerializeField] int order;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
        public int sortingOrder { get { return order; } set { order = value; } }
        public int sortingLayerID
        {
            get { return layerId; }
            set { layerId = SortingLayer.IsValid(value) ? value : 0; }
        }
        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(layerId); }
            set { layerId = SortingLayer.NameToID(value); }
        }

        /// <summary>
        /// The base renderer here reports a zero-size box at the object's position, while a Unity
        /// renderer's bounds come from its geometry.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // True while enabled on an active object and its bounds overlap a camera's view (x/y).
        public bool isVisible
        {
            get
            {
                if (!isEnabled || !gameObject.activeInHierarchy) return false;
                Bounds b = bounds;
                foreach (Camera camera in Camera.allCameras)
                    if (camera.SeesArea(b.center, b.extents)) return true;
                return false;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public bool flipY;

        // World AABB of the sprite's rectangle through the object's full transform.
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = sprite.bounds;
                Vector3 c = local.center, e = local.extents;
                if (flipX) c.x = -c.x;
                if (flipY) c.y = -c.y;
                Bounds world = new Bounds(transform.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3(c.x + ((i & 1) == 0 ? -e.x : e.x), c.y + ((i & 2) == 0 ? -e.y : e.y), c.z + ((i & 4) == 0 ? -e.z : e.z));
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }
    }

    public struct SortingLayer
    {
        /// <summary>
        /// The layer list is fixed in this stub, whereas Unity takes sorting layers from the
        /// project's Tags and Layers settings.
        /// </summary>
        static List<string> names = new List<string> { "Default", "Interface" };

        // Unknown names fall back to the Default layer.
        public static int NameToID(string name) { int i = names.IndexOf(name); return i < 0 ? 0 : i; }
        public static string IDToName(int id) { return IsValid(id) ? names[id] : ""; }
        public static bool IsValid(int id) { return id >= 0 && id < names.Count; }
        // The layers' order; here a layer's ID is its place in that order.
        public static int GetLayerValueFromID(int id) { return IsValid(id) ? id : 0; }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        // Pivot in pixels from the rect's bottom-left corner (as Unity reports it).
        public Vector2 pivot { get; private set; }

        // Local bounds in world units, around the pivot (z extent 0.1 as in Unity).
        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit);
                Vector2 center = new Vector2((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit);
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Sprite sprite = new Sprite();
            sprite.texture = texture;
            sprite.rect = rect;
            sprite.pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            if (texture != null) sprite.name = texture.name;
            return sprite;
        }

        // Host-facing: a blank placeholder of the given world size (100 pixels a unit, centred pivot).
        public static Sprite Blank(string name, float width, float height)
        {
            Texture2D texture = new Texture2D(Mathf.Max(1, Mathf.CeilToInt(width * 100f)), Mathf.Max(1, Mathf.CeilToInt(height * 100f)));
            texture.name = name;
            Sprite sprite = Create(texture, new Rect(0f, 0f, width * 100f, height * 100f), new Vector2(0.5f, 0.5f), 100f);
            sprite.name = name;
            return sprite;
        }
    }

    public class Texture : Object
    {
        protected int w, h;
        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public sealed class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored and no pixel data is allocated, only the size and format are kept; a
        /// Unity Texture2D allocates its pixel memory on construction.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = width;
            h = height;
            format = textureFormat;
        }
    }

    public sealed class RenderTexture : Texture
    {
        public int depth;
        public RenderTexture(int width, int height, int depth)
        {
            w = width;
            h = height;
            this.depth = depth;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        // One Shader per name, made on first request.
        public static Shader Find(string name)
        {
            Shader shader;
            // Any name yields a shader here, whereas Unity's Shader.Find returns null for a name
            // no shader has.
            if (!shaders.TryGetValue(name, out shader) || shader == null)
                shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public void SetFloat(string name, float value) { properties[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }
        public void SetColor(string name, Color value) { properties[name] = value; }

        T Get<T>(string name, T fallback)
        {
            object value;
            return properties.TryGetValue(name, out value) && value is T ? (T)value : fallback;
        }
    }

    public static class Graphics
    {
        // Host-facing: the material of the last Blit (null for a plain copy) and how many ran.
        public static Material lastBlitMaterial;
        public static int blitCount;

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            // Nothing is drawn or copied here; Unity's Blit renders source into dest through the
            // material's shader, and this stub only records the call.
            lastBlitMaterial = mat;
            blitCount++;
        }
    }

    public sealed class TextMesh : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        [SerializeField] int order;
        public int sortingOrder { get { return order; } set { order = value; } }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Empty here, without Unity's text and bytes members.
    /// </summary>
    public class TextAsset : Object
    {
    }
}
