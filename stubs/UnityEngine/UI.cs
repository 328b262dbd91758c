// Stand-in for the Unity engine: uGUI (RectTransform, Canvas, layout, graphics, selectables).
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    /// <summary>
    /// Only Wrap is defined here; Unity also has Overflow.
    /// </summary>
    public enum HorizontalWrapMode { Wrap }

    // anchoredPosition is kept as the primary value; localPosition is written from it (anchor
    // reference point in the parent rect + anchoredPosition). A localPosition moved from outside
    // (position, SetParent with worldPositionStays) is read back into anchoredPosition.
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchoredPosition, m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector3 m_Written;
        [SerializeField] Vector2 m_NaturalSize = new Vector2(100f, 100f); // last size set by code, not by layout

        Rect ParentRect { get { RectTransform p = parent as RectTransform; return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f); } }

        public Rect rect
        {
            get
            {
                Rect p = ParentRect;
                float w = p.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float h = p.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        Vector2 AnchorRef()
        {
            Rect p = ParentRect;
            return new Vector2(p.x + p.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
                               p.y + p.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
        }

        internal void Pull()
        {
            Vector3 lp = localPosition;
            if (lp.x != m_Written.x || lp.y != m_Written.y)
            {
                Vector2 r = AnchorRef();
                m_AnchoredPosition = new Vector2(lp.x - r.x, lp.y - r.y);
            }
            m_Written = lp;
        }

        // Writes localPosition from the anchors, then does the same for the RectTransform children.
        internal void Push()
        {
            Vector2 r = AnchorRef();
            Vector3 lp = localPosition;
            lp.x = r.x + m_AnchoredPosition.x;
            lp.y = r.y + m_AnchoredPosition.y;
            localPosition = lp;
            m_Written = lp;
            for (int i = 0; i < childCount; i++)
                if (GetChild(i) is RectTransform c) c.Sync();
        }

        // Re-derives localPosition after a parent change (the rect it is anchored in may differ).
        internal void Sync() { Pull(); Push(); }

        void Set(ref Vector2 field, Vector2 value)
        {
            Pull();
            if (field == value) return;
            field = value;
            Push();
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { Set(ref m_AnchorMin, value); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { Set(ref m_AnchorMax, value); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_NaturalSize = value; Set(ref m_SizeDelta, value); } }
        internal Vector2 naturalSize { get { return m_NaturalSize; } }
        public Vector2 pivot { get { return m_Pivot; } set { Set(ref m_Pivot, value); } }
        public Vector2 anchoredPosition { get { Pull(); return m_AnchoredPosition; } set { Set(ref m_AnchoredPosition, value); } }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta = m_SizeDelta - offset;
                anchoredPosition = m_AnchoredPosition + Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta = m_SizeDelta + offset;
                anchoredPosition = m_AnchoredPosition + Vector2.Scale(offset, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Rect p = ParentRect;
            Vector2 s = m_SizeDelta;
            s[i] = size - (i == 0 ? p.width : p.height) * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = s;
        }

        internal void SetEdge(Edge edge, float inset, float size, bool byLayout)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            Pull();
            m_AnchorMin[axis] = m_AnchorMax[axis] = end ? 1f : 0f;
            m_SizeDelta[axis] = size;
            if (!byLayout) m_NaturalSize[axis] = size;
            m_AnchoredPosition[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            Push();
        }
    }

    public static class RectTransformUtility
    {
        // A null camera means an overlay canvas: world units are screen pixels.
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            return cam != null ? cam.ScreenPointToRay(screenPos) : new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = ScreenPointToRay(cam, screenPoint);
            Vector3 normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Math.Abs(denom) < 1e-6f) return false;
            float d = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            if (d < 0f) return false;
            worldPoint = ray.GetPoint(d);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);
        }
    }

    // A root overlay or camera canvas sizes itself to the screen (size = screen / scaleFactor). Overlay:
    // world units are screen pixels. Camera: placed planeDistance in front of worldCamera (orthographic),
    // filling its view. Layout runs at the end of every frame and in ForceUpdateCanvases.
    public sealed class Canvas : Behaviour
    {
        static readonly List<Canvas> s_Canvases = new List<Canvas>();
        static bool s_Hooked;

        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera;
        public int sortingOrder;
        public bool overrideSorting;
        public float planeDistance = 100f;
        float m_ScaleFactor = 1f;

        public bool isRootCanvas { get { return ParentCanvas(this) == null; } }
        public Canvas rootCanvas { get { Canvas c = this; for (Canvas p = ParentCanvas(c); p != null; p = ParentCanvas(p)) c = p; return c; } }

        static Canvas ParentCanvas(Canvas c)
        {
            for (Transform t = c.transform.parent; t != null; t = t.parent)
            {
                Canvas p = t.GetComponent<Canvas>();
                if (p != null && p.enabled) return p;
            }
            return null;
        }

        // The camera pointer positions go through (null = overlay).
        internal Camera eventCamera
        {
            get
            {
                if (renderMode == RenderMode.ScreenSpaceOverlay) return null;
                if (renderMode == RenderMode.ScreenSpaceCamera) return worldCamera;
                return worldCamera != null ? worldCamera : Camera.main;
            }
        }

        internal static Camera EventCameraFor(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                Canvas c = t.GetComponent<Canvas>();
                if (c != null && c.enabled) return c.rootCanvas.eventCamera;
            }
            return null;
        }

        void Awake()
        {
            if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>();
        }

        void OnEnable()
        {
            if (!s_Hooked) { s_Hooked = true; Engine.frameEnded += ForceUpdateCanvases; }
            s_Canvases.Remove(this);
            s_Canvases.Add(this);
            if (isRootCanvas) { Place(); LayoutPass.Run(transform as RectTransform); }
        }

        void OnDisable() { s_Canvases.Remove(this); }

        internal void Place()
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || !isRootCanvas) return;
            CanvasScaler scaler = GetComponent<CanvasScaler>();
            if (scaler != null && scaler.enabled && renderMode != RenderMode.WorldSpace) m_ScaleFactor = scaler.ComputeScaleFactor();
            if (renderMode == RenderMode.WorldSpace || Screen.width <= 0 || Screen.height <= 0) return;
            float s = m_ScaleFactor;
            Vector2 screen = new Vector2(Screen.width, Screen.height);
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = screen / s;
            Camera cam = renderMode == RenderMode.ScreenSpaceCamera ? worldCamera : null;
            if (cam == null)
            {
                rt.rotation = Quaternion.identity;
                rt.localScale = Vector3.one * s;
                rt.position = new Vector3(screen.x / 2f, screen.y / 2f, 0f);
            }
            else
            {
                rt.rotation = cam.transform.rotation;
                // The scale assumes an orthographic worldCamera; Unity also fits a camera canvas
                // to a perspective camera through its field of view.
                rt.localScale = Vector3.one * (2f * cam.orthographicSize / screen.y * s);
                rt.position = cam.transform.position + cam.transform.forward * planeDistance;
            }
        }

        // Live root canvases, lowest first: camera canvases under overlay ones, then by sortingOrder.
        internal static List<Canvas> RootsInOrder()
        {
            List<Canvas> roots = new List<Canvas>();
            foreach (Canvas c in s_Canvases) if (c != null && c.isActiveAndEnabled && c.isRootCanvas) roots.Add(c);
            List<Canvas> order = new List<Canvas>(roots);
            order.Sort((a, b) =>
            {
                int ka = a.renderMode == RenderMode.ScreenSpaceOverlay ? 1 : 0, kb = b.renderMode == RenderMode.ScreenSpaceOverlay ? 1 : 0;
                if (ka != kb) return ka.CompareTo(kb);
                if (a.sortingOrder != b.sortingOrder) return a.sortingOrder.CompareTo(b.sortingOrder);
                return roots.IndexOf(a).CompareTo(roots.IndexOf(b));
            });
            return order;
        }

        public static void ForceUpdateCanvases()
        {
            foreach (Canvas c in RootsInOrder())
            {
                c.Place();
                LayoutPass.Run(c.transform as RectTransform);
            }
        }
    }

    /// <summary>
    /// This stub has no alpha, unlike Unity's CanvasGroup; only its raycast and interaction flags
    /// are kept.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;

        // Whether the groups above t (up to one ignoring its parents) allow raycasts / interaction.
        internal static bool Allows(Transform t, bool raycast)
        {
            for (; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!(raycast ? g.blocksRaycasts : g.interactable)) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) return true;
            }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Unity's ConstantPhysicalSize mode is absent from this stub.
        /// </summary>
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        [SerializeField] ScaleMode m_UiScaleMode;
        [SerializeField] float m_ScaleFactor = 1f;
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] ScreenMatchMode m_ScreenMatchMode;
        [SerializeField] float m_MatchWidthOrHeight;

        public ScaleMode uiScaleMode { set { m_UiScaleMode = value; Apply(); } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; Apply(); } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } }

        // Takes effect on the canvas at once (Unity does it in the scaler's next Update).
        void Apply()
        {
            Canvas c = GetComponent<Canvas>();
            if (c != null && isActiveAndEnabled) c.Place();
        }

        internal float ComputeScaleFactor()
        {
            if (m_UiScaleMode != ScaleMode.ScaleWithScreenSize) return m_ScaleFactor;
            float rw = Screen.width / m_ReferenceResolution.x, rh = Screen.height / m_ReferenceResolution.y;
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.Expand: return Math.Min(rw, rh);
                case ScreenMatchMode.Shrink: return Math.Max(rw, rh);
                default:
                    double lw = Math.Log(rw, 2), lh = Math.Log(rh, 2);
                    return (float)Math.Pow(2, lw + (lh - lw) * m_MatchWidthOrHeight);
            }
        }
    }

    // Marks a canvas whose graphics take pointer hits (a nested canvas needs its own, as in Unity).
    public class GraphicRaycaster : UIBehaviour
    {
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public bool raycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void SetNativeSize() { }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] Sprite m_OverrideSprite;

        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; } }

        // Size from the sprite's pixel rect (at 100 pixels per unit, one pixel per canvas unit).
        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null) return;
            // The canvas's reference pixels per unit is fixed at 100 here, whereas Unity divides
            // the sprite's pixelsPerUnit by the canvas's referencePixelsPerUnit.
            float ppu = s.pixelsPerUnit > 0f ? s.pixelsPerUnit / 100f : 1f;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width / ppu, s.rect.height / ppu);
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Text : Graphic
    {
        static readonly Regex tags = new Regex("<[^>]*>");

        [SerializeField] string m_Text = "";
        public int fontSize = 14;
        public float lineSpacing = 1f;
        public HorizontalWrapMode horizontalOverflow;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        string[] Lines { get { return tags.Replace(m_Text, "").Split('\n'); } }

        // Estimates: half the font size per character, one font size (times lineSpacing) per line.
        public float preferredWidth
        {
            get { int n = 0; foreach (string l in Lines) n = Math.Max(n, l.Length); return n * fontSize * 0.5f; }
        }

        public float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (string l in Lines)
                    lines += horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f
                        ? Math.Max(1, (int)Math.Ceiling(l.Length * fontSize * 0.5f / width)) : 1;
                return lines * fontSize * lineSpacing;
            }
        }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite selectedSprite;
    }

    public struct Navigation
    {
        [Flags] public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        public Mode mode;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;

        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler,
        ISelectHandler, IDeselectHandler, IMoveHandler
    {
        static readonly List<Selectable> s_Selectables = new List<Selectable>();

        [SerializeField] bool m_Interactable = true;
        public Navigation navigation = Navigation.defaultNavigation;
        public Graphic targetGraphic;
        public SpriteState spriteState;

        /// <summary>
        /// Write-only in this stub, whereas Unity's interactable can also be read; IsInteractable
        /// gives the combined answer with the canvas groups.
        /// </summary>
        public bool interactable
        {
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        protected virtual void Awake() { if (targetGraphic == null) targetGraphic = GetComponent<Graphic>(); }
        protected virtual void OnEnable() { s_Selectables.Add(this); }
        protected virtual void OnDisable() { s_Selectables.Remove(this); }

        public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.Allows(transform, false); }

        // Unity's scoring: the most in-line, nearest interactable selectable from this rect's edge.
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 localDir = transform.InverseTransformDirection(dir);
            Vector3 pos = transform.TransformPoint(EdgePoint(transform as RectTransform, localDir));
            float best = float.NegativeInfinity;
            Selectable found = null;
            foreach (Selectable sel in s_Selectables)
            {
                if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) continue;
                RectTransform r = sel.transform as RectTransform;
                Vector3 center = r != null ? (Vector3)r.rect.center : Vector3.zero;
                Vector3 v = sel.transform.TransformPoint(center) - pos;
                float dot = Vector3.Dot(dir, v);
                if (dot <= 0f) continue;
                float score = dot / v.sqrMagnitude;
                if (score > best) { best = score; found = sel; }
            }
            return found;
        }

        static Vector3 EdgePoint(RectTransform rect, Vector2 dir)
        {
            if (rect == null) return Vector3.zero;
            if (dir != Vector2.zero) dir /= Math.Max(Math.Abs(dir.x), Math.Abs(dir.y));
            Rect r = rect.rect;
            return r.center + Vector2.Scale(r.size, dir * 0.5f);
        }

        Selectable FindOn(Selectable explicitTarget, Navigation.Mode axis, Vector3 dir)
        {
            if (navigation.mode == Navigation.Mode.Explicit) return explicitTarget;
            return (navigation.mode & axis) != 0 ? FindSelectable(transform.rotation * dir) : null;
        }

        public virtual Selectable FindSelectableOnLeft() { return FindOn(navigation.selectOnLeft, Navigation.Mode.Horizontal, Vector3.left); }
        public virtual Selectable FindSelectableOnRight() { return FindOn(navigation.selectOnRight, Navigation.Mode.Horizontal, Vector3.right); }
        public virtual Selectable FindSelectableOnUp() { return FindOn(navigation.selectOnUp, Navigation.Mode.Vertical, Vector3.up); }
        public virtual Selectable FindSelectableOnDown() { return FindOn(navigation.selectOnDown, Navigation.Mode.Vertical, Vector3.down); }

        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = null;
            switch (eventData.moveDir)
            {
                case MoveDirection.Left: next = FindSelectableOnLeft(); break;
                case MoveDirection.Right: next = FindSelectableOnRight(); break;
                case MoveDirection.Up: next = FindSelectableOnUp(); break;
                case MoveDirection.Down: next = FindSelectableOnDown(); break;
            }
            if (next != null && next.IsActive()) eventData.selectedObject = next.gameObject;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }

        /// <summary>
        /// These handlers do nothing here, and spriteState is never applied; in Unity they drive
        /// the color or sprite transition on targetGraphic.
        /// </summary>
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); } }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    // A horizontal left-to-right slider; a press or drag sets the value from the pointer's place
    // along its rect.
    public class Slider : Selectable, IDragHandler
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue, m_MaxValue = 1f, m_Value;
        [SerializeField] bool m_WholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        /// <summary>
        /// minValue and maxValue are write-only here, unlike Unity's readable properties, and each
        /// write re-clamps the current value and may raise onValueChanged.
        /// </summary>
        public float minValue { set { m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { set { m_MaxValue = value; Set(m_Value, true); } }
        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }

        public float normalizedValue
        {
            set { this.value = m_MinValue + (m_MaxValue - m_MinValue) * value; }
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback && onValueChanged != null) onValueChanged.Invoke(v);
        }

        bool MayDrag(PointerEventData e) { return IsActive() && IsInteractable() && e.button == PointerEventData.InputButton.Left; }

        void UpdateDrag(PointerEventData e)
        {
            RectTransform rt = transform as RectTransform;
            if (rt == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, e.position, Canvas.EventCameraFor(transform), out Vector2 local)) return;
            Rect r = rt.rect;
            if (r.width > 0f) normalizedValue = Mathf.Clamp01((local.x - r.x) / r.width);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            base.OnPointerDown(eventData);
            UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData) { if (MayDrag(eventData)) UpdateDrag(eventData); }

        // With automatic navigation left/right step the value instead of moving the selection.
        public override Selectable FindSelectableOnLeft() { return navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnLeft(); }
        public override Selectable FindSelectableOnRight() { return navigation.mode == Navigation.Mode.Automatic ? null : base.FindSelectableOnRight(); }

        public override void OnMove(AxisEventData eventData)
        {
            float step = m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f;
            bool left = eventData.moveDir == MoveDirection.Left, right = eventData.moveDir == MoveDirection.Right;
            if (IsActive() && IsInteractable() && (left && FindSelectableOnLeft() == null || right && FindSelectableOnRight() == null))
                Set(value + (left ? -step : step), true);
            else base.OnMove(eventData);
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public bool ignoreLayout;
        public float minWidth = -1f, minHeight = -1f, preferredWidth = -1f, preferredHeight = -1f, flexibleWidth = -1f, flexibleHeight = -1f;
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit, verticalFit;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public TextAnchor childAlignment;
        [NonSerialized] internal float[] totalMin = new float[2], totalPreferred = new float[2], totalFlexible = new float[2];

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        internal abstract void CalculateLayout();
        internal abstract void SetLayout();

        // Active RectTransform children that take part in layout.
        protected List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> list = new List<RectTransform>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    RectTransform c = transform.GetChild(i) as RectTransform;
                    if (c == null || !c.gameObject.activeSelf) continue;
                    LayoutElement le = c.GetComponent<LayoutElement>();
                    if (le != null && le.enabled && le.ignoreLayout) continue;
                    list.Add(c);
                }
                return list;
            }
        }

        internal void SetTotals(int axis, float min, float preferred, float flexible)
        {
            if (totalMin == null) { totalMin = new float[2]; totalPreferred = new float[2]; totalFlexible = new float[2]; }
            totalMin[axis] = min; totalPreferred[axis] = Math.Max(min, preferred); totalFlexible[axis] = flexible;
        }

        protected float Alignment(int axis) { return axis == 0 ? (int)childAlignment % 3 * 0.5f : (int)childAlignment / 3 * 0.5f; }

        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            Rect r = rectTransform.rect;
            float surplus = (axis == 0 ? r.width : r.height) - required;
            return (axis == 0 ? padding.left : padding.top) + surplus * Alignment(axis);
        }

        protected static void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            rect.SetEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size, true);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true, childForceExpandHeight = true;
        public bool childControlWidth = true, childControlHeight = true;

        protected abstract bool isVertical { get; }

        void ChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
        {
            if (!(axis == 0 ? childControlWidth : childControlHeight))
            {
                min = preferred = child.sizeDelta[axis];
                flexible = 0f;
            }
            else LayoutPass.Sizes(child, axis, out min, out preferred, out flexible);
            if (axis == 0 ? childForceExpandWidth : childForceExpandHeight) flexible = Math.Max(flexible, 1f);
        }

        internal override void CalculateLayout()
        {
            List<RectTransform> kids = rectChildren;
            for (int axis = 0; axis < 2; axis++)
            {
                float pad = axis == 0 ? padding.horizontal : padding.vertical;
                float tMin = pad, tPref = pad, tFlex = 0f;
                bool across = isVertical ^ (axis == 1);
                foreach (RectTransform c in kids)
                {
                    ChildSizes(c, axis, out float min, out float pref, out float flex);
                    if (across) { tMin = Math.Max(min + pad, tMin); tPref = Math.Max(pref + pad, tPref); tFlex = Math.Max(flex, tFlex); }
                    else { tMin += min + spacing; tPref += pref + spacing; tFlex += flex; }
                }
                if (!across && kids.Count > 0) { tMin -= spacing; tPref -= spacing; }
                SetTotals(axis, tMin, tPref, tFlex);
            }
        }

        // Unity's placement: along the main axis children follow each other (sized between min and
        // preferred, surplus shared by flexible ones); across it each is fitted and aligned.
        internal override void SetLayout()
        {
            List<RectTransform> kids = rectChildren;
            Rect r = rectTransform.rect;
            for (int axis = 0; axis < 2; axis++)
            {
                float size = axis == 0 ? r.width : r.height;
                bool control = axis == 0 ? childControlWidth : childControlHeight;
                float align = Alignment(axis);
                if (isVertical ^ (axis == 1))
                {
                    float inner = size - (axis == 0 ? padding.horizontal : padding.vertical);
                    foreach (RectTransform c in kids)
                    {
                        ChildSizes(c, axis, out float min, out float pref, out float flex);
                        float space = Mathf.Clamp(inner, min, flex > 0f ? size : pref);
                        float start = GetStartOffset(axis, space);
                        if (control) SetChildAlongAxis(c, axis, start, space);
                        else SetChildAlongAxis(c, axis, start + (space - c.sizeDelta[axis]) * align, c.sizeDelta[axis]);
                    }
                    continue;
                }
                float pos = axis == 0 ? padding.left : padding.top;
                float multiplier = 0f, surplus = size - totalPreferred[axis];
                if (surplus > 0f)
                {
                    if (totalFlexible[axis] == 0f) pos = GetStartOffset(axis, totalPreferred[axis] - (axis == 0 ? padding.horizontal : padding.vertical));
                    else multiplier = surplus / totalFlexible[axis];
                }
                float lerp = totalMin[axis] == totalPreferred[axis] ? 0f : Mathf.Clamp01((size - totalMin[axis]) / (totalPreferred[axis] - totalMin[axis]));
                foreach (RectTransform c in kids)
                {
                    ChildSizes(c, axis, out float min, out float pref, out float flex);
                    float childSize = min + (pref - min) * lerp + flex * multiplier;
                    if (control) SetChildAlongAxis(c, axis, pos, childSize);
                    else SetChildAlongAxis(c, axis, pos + (childSize - c.sizeDelta[axis]) * align, c.sizeDelta[axis]);
                    pos += childSize + spacing;
                }
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool isVertical { get { return false; } } }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { protected override bool isVertical { get { return true; } } }

    // Cells of cellSize, filled left to right, then top to bottom.
    public class GridLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// Unity's startCorner and startAxis settings are absent, so this grid always fills from
        /// the upper-left corner along rows.
        /// </summary>
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;

        int Columns(int n, float width)
        {
            if (constraint == Constraint.FixedColumnCount) return Math.Max(1, constraintCount);
            if (constraint == Constraint.FixedRowCount) return Math.Max(1, (n + constraintCount - 1) / Math.Max(1, constraintCount));
            float step = cellSize.x + spacing.x;
            return step <= 0f ? Math.Max(1, n) : Math.Max(1, (int)Math.Floor((width - padding.horizontal + spacing.x + 0.001f) / step));
        }

        internal override void CalculateLayout()
        {
            int n = rectChildren.Count;
            int minCols = constraint == Constraint.Flexible ? 1 : Columns(n, 0f);
            int prefCols = constraint == Constraint.Flexible ? Math.Max(1, (int)Math.Ceiling(Math.Sqrt(n))) : minCols;
            SetTotals(0, padding.horizontal + (cellSize.x + spacing.x) * minCols - spacing.x,
                         padding.horizontal + (cellSize.x + spacing.x) * prefCols - spacing.x, 0f);
            int cols = Columns(n, rectTransform.rect.width);
            int rows = constraint == Constraint.FixedRowCount ? Math.Max(1, constraintCount) : (n + cols - 1) / cols;
            float h = padding.vertical + (cellSize.y + spacing.y) * rows - spacing.y;
            SetTotals(1, h, h, 0f);
        }

        internal override void SetLayout()
        {
            List<RectTransform> kids = rectChildren;
            if (kids.Count == 0) return;
            int cols = Math.Min(Columns(kids.Count, rectTransform.rect.width), kids.Count);
            int rows = (kids.Count + cols - 1) / cols;
            float x0 = GetStartOffset(0, cols * cellSize.x + (cols - 1) * spacing.x);
            float y0 = GetStartOffset(1, rows * cellSize.y + (rows - 1) * spacing.y);
            for (int i = 0; i < kids.Count; i++)
            {
                SetChildAlongAxis(kids[i], 0, x0 + (cellSize.x + spacing.x) * (i % cols), cellSize.x);
                SetChildAlongAxis(kids[i], 1, y0 + (cellSize.y + spacing.y) * (i / cols), cellSize.y);
            }
        }
    }

    // The layout pass: sync anchored positions, compute group sizes children first, then fit and
    // place parents first. Run twice so sizes set by fitters feed the groups above them.
    internal static class LayoutPass
    {
        static T Enabled<T>(Transform t) where T : Behaviour
        {
            foreach (T c in t.GetComponents<T>()) if (c.enabled) return c;
            return null;
        }

        internal static void Run(RectTransform root)
        {
            if (root == null) return;
            root.Sync();
            for (int i = 0; i < 2; i++) { Calculate(root); Apply(root); }
        }

        static void Calculate(Transform t)
        {
            for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).gameObject.activeSelf) Calculate(t.GetChild(i));
            LayoutGroup g = Enabled<LayoutGroup>(t);
            if (g != null && t is RectTransform) g.CalculateLayout();
        }

        static void Apply(Transform t)
        {
            if (t is RectTransform rt)
            {
                ContentSizeFitter f = Enabled<ContentSizeFitter>(t);
                if (f != null)
                    for (int axis = 0; axis < 2; axis++)
                    {
                        ContentSizeFitter.FitMode mode = axis == 0 ? f.horizontalFit : f.verticalFit;
                        if (mode == ContentSizeFitter.FitMode.Unconstrained) continue;
                        Sizes(rt, axis, out float min, out float pref, out float flex);
                        rt.SetSizeWithCurrentAnchors((RectTransform.Axis)axis, mode == ContentSizeFitter.FitMode.MinSize ? min : pref);
                    }
                LayoutGroup g = Enabled<LayoutGroup>(t);
                if (g != null) g.SetLayout();
            }
            for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).gameObject.activeSelf) Apply(t.GetChild(i));
        }

        // Min/preferred/flexible size of a rect: a LayoutElement's values where set (>= 0), else its
        // layout group's totals, a Text's estimate, or (with neither nor a LayoutElement) the size
        // code last gave it.
        internal static void Sizes(RectTransform rt, int axis, out float min, out float preferred, out float flexible)
        {
            LayoutGroup g = Enabled<LayoutGroup>(rt);
            // An Image is not consulted here, whereas in Unity an Image with a sprite reports that
            // sprite's size as its preferred size.
            Text text = Enabled<Text>(rt);
            LayoutElement le = Enabled<LayoutElement>(rt);
            float iMin = 0f, iPref = 0f, iFlex = 0f;
            if (g != null && g.totalMin != null) { iMin = g.totalMin[axis]; iPref = g.totalPreferred[axis]; iFlex = g.totalFlexible[axis]; }
            else if (text != null) iPref = axis == 0 ? text.preferredWidth : text.preferredHeight;
            else if (le == null) iPref = rt.naturalSize[axis];
            float leMin = le == null ? -1f : axis == 0 ? le.minWidth : le.minHeight;
            float lePref = le == null ? -1f : axis == 0 ? le.preferredWidth : le.preferredHeight;
            float leFlex = le == null ? -1f : axis == 0 ? le.flexibleWidth : le.flexibleHeight;
            min = leMin >= 0f ? leMin : iMin;
            preferred = Math.Max(min, lePref >= 0f ? lePref : iPref);
            flexible = leFlex >= 0f ? leFlex : iFlex;
        }
    }
}
