// Stand-in for the Unity engine: UnityEngine.EventSystems (selection, pointer raycasts and events).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }

    public enum MoveDirection { Left, Up, Right, Down, None }

    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public GameObject selectedObject
        {
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class AxisEventData : BaseEventData
    {
        public MoveDirection moveDir;
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { moveDir = MoveDirection.None; }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// InputButton has only Left here; Unity's enum also has Right and Middle.
        /// </summary>
        public enum InputButton { Left }

        public GameObject pointerEnter, pointerPress, pointerDrag;
        public RaycastResult pointerCurrentRaycast;
        public bool eligibleForClick, dragging;
        public Vector2 position, delta, pressPosition;
        public InputButton button;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    // An EventSystem defers to an input module on its object: a disabled one stops all processing,
    // allowsPointer false stops mouse/touch; Process() runs every frame after the pointer.
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }
        public virtual bool allowsPointer { get { return true; } }
        /// <summary>
        /// Unity declares Process as abstract, so every input module must implement it; this empty
        /// body lets a module leave it out.
        /// </summary>
        public virtual void Process() { }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
        public static readonly EventFunction<ISelectHandler> selectHandler = (h, d) => h.OnSelect(d);
        public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, d) => h.OnDeselect(d);
        public static readonly EventFunction<ISubmitHandler> submitHandler = (h, d) => h.OnSubmit(d);
        public static readonly EventFunction<IMoveHandler> moveHandler = (h, d) => h.OnMove((AxisEventData)d);

        static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
        {
            List<T> list = new List<T>();
            if (go == null) return list;
            foreach (T h in go.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled) list.Add(h);
            return list;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler { return Handlers<T>(go).Count > 0; }

        // Sends to every active handler on the object; true if there was one.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            // An exception thrown by one handler propagates out of this loop and the remaining
            // handlers are skipped, whereas Unity catches each handler's exception and logs it
            // with Debug.LogException.
            foreach (T h in handlers) functor(h, eventData);
            return handlers.Count > 0;
        }

        // The object itself or its nearest ancestor that can handle T.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            if (root == null) return null;
            for (Transform t = root.transform; t != null; t = t.parent)
                if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null) Execute(handler, eventData, functor);
            return handler;
        }
    }

    // EventSystem.current is the last one enabled. Its Update runs the mouse (touches drive the
    // mouse in this stand-in): enter/exit, down, drag, up and click on the topmost raycast graphic.
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        public GameObject firstSelectedGameObject;
        /// <summary>
        /// Nothing in this stub reads sendNavigationEvents or sends move or submit events, while
        /// Unity's standalone input module sends them when it is true.
        /// </summary>
        public bool sendNavigationEvents = true;
        public int pixelDragThreshold = 10;
        [NonSerialized] GameObject m_CurrentSelected;
        [NonSerialized] bool m_Selecting;
        [NonSerialized] PointerEventData m_Pointer;
        [NonSerialized] readonly List<RaycastResult> m_Hits = new List<RaycastResult>();

        public static EventSystem current
        {
            // Unity's current is the first system in its list and has a setter to change it; this
            // stub returns the last one enabled and has no setter.
            get { return s_Systems.Count > 0 ? s_Systems[s_Systems.Count - 1] : null; }
        }

        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }

        protected virtual void OnEnable() { s_Systems.Remove(this); s_Systems.Add(this); }
        protected virtual void OnDisable() { s_Systems.Remove(this); }

        protected virtual void Start()
        {
            if (m_CurrentSelected == null && firstSelectedGameObject != null) SetSelectedGameObject(firstSelectedGameObject);
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == m_CurrentSelected) return;
            m_Selecting = true;
            try
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_Selecting = false; }
        }

        BaseInputModule Module { get { return GetComponent<BaseInputModule>(); } }

        bool PointerAllowed()
        {
            BaseInputModule m = Module;
            return m == null || (m.isActiveAndEnabled && m.allowsPointer);
        }

        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

        // -1 (or a finger that is not down): the mouse position; otherwise that touch's position.
        public bool IsPointerOverGameObject(int pointerId)
        {
            // Unity answers by asking the current input module and gives false when there is none;
            // this stub raycasts on its own, even with no module.
            if (!PointerAllowed()) return false;
            Vector2 pos = Input.mousePosition;
            for (int i = 0; i < Input.touchCount; i++)
                if (Input.GetTouch(i).fingerId == pointerId) pos = Input.GetTouch(i).position;
            List<RaycastResult> hits = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = pos }, hits);
            return hits.Count > 0;
        }

        // Graphics with raycastTarget under the point, on canvases with an enabled GraphicRaycaster
        // and not blocked by a CanvasGroup; topmost first (overlay over camera canvases, higher
        // sortingOrder, then later in hierarchy order).
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Only UI graphics are collected here; Unity's RaycastAll also includes physics
            // raycasters.
            raycastResults.Clear();
            List<KeyValuePair<long, RaycastResult>> hits = new List<KeyValuePair<long, RaycastResult>>();
            int depth = 0;
            List<Canvas> roots = Canvas.RootsInOrder();
            for (int rank = 0; rank < roots.Count; rank++)
            {
                Canvas root = roots[rank];
                root.Place();
                Walk(root.transform, root.eventCamera, rank, root.sortingOrder, true, false, eventData.position, ref depth, hits);
            }
            hits.Sort((a, b) => b.Key.CompareTo(a.Key));
            foreach (KeyValuePair<long, RaycastResult> h in hits)
            {
                RaycastResult r = h.Value;
                raycastResults.Add(r);
            }
        }

        static void Walk(Transform t, Camera cam, int rank, int order, bool blocks, bool raycaster, Vector2 pos, ref int depth, List<KeyValuePair<long, RaycastResult>> hits)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            if (canvas != null)
            {
                if (!canvas.enabled) return;
                GraphicRaycaster gr = t.GetComponent<GraphicRaycaster>();
                raycaster = gr != null && gr.enabled;
                if (canvas.overrideSorting) order = canvas.sortingOrder;
            }
            foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                if (g.enabled) blocks = g.ignoreParentGroups ? g.blocksRaycasts : blocks && g.blocksRaycasts;
            foreach (Graphic graphic in t.GetComponents<Graphic>())
            {
                depth++;
                if (!graphic.enabled || !graphic.raycastTarget || !blocks || !raycaster || graphic.rectTransform == null) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, pos, cam)) continue;
                long key = ((long)rank << 48) + ((long)(order + 32768) << 32) + depth;
                hits.Add(new KeyValuePair<long, RaycastResult>(key, new RaycastResult { gameObject = graphic.gameObject }));
            }
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).gameObject.activeSelf) Walk(t.GetChild(i), cam, rank, order, blocks, raycaster, pos, ref depth, hits);
        }

        protected virtual void Update()
        {
            // Unity's EventSystem.Update only ticks modules and calls the current module's
            // Process, and the pointer is handled inside the input module; this stub handles the
            // mouse itself before Process.
            if (current != this) return;
            BaseInputModule module = Module;
            if (module != null && !module.isActiveAndEnabled) return;
            if (module == null || module.allowsPointer) ProcessPointer();
            if (module != null) module.Process();
        }

        void ProcessPointer()
        {
            PointerEventData pd = m_Pointer ?? (m_Pointer = new PointerEventData(this));
            Vector2 pos = Input.mousePosition;
            pd.delta = pos - pd.position;
            pd.position = pos;
            RaycastAll(pd, m_Hits);
            pd.pointerCurrentRaycast = m_Hits.Count > 0 ? m_Hits[0] : default(RaycastResult);
            GameObject over = pd.pointerCurrentRaycast.gameObject;
            EnterExit(pd, over);

            if (Input.GetMouseButtonDown(0))
            {
                pd.eligibleForClick = true;
                pd.dragging = false;
                pd.delta = Vector2.zero;
                pd.pressPosition = pos;
                if (ExecuteEvents.GetEventHandler<ISelectHandler>(over) != m_CurrentSelected) SetSelectedGameObject(null, pd);
                GameObject press = ExecuteEvents.ExecuteHierarchy(over, pd, ExecuteEvents.pointerDownHandler);
                pd.pointerPress = press != null ? press : ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                pd.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(over);
            }
            else if (Input.GetMouseButton(0) && pd.pointerDrag != null)
            {
                // Only OnDrag is sent once the threshold is passed; Unity also sends
                // initialize-potential-drag, begin-drag, end-drag and drop events, which this stub
                // does not define.
                if (!pd.dragging && (pos - pd.pressPosition).sqrMagnitude >= pixelDragThreshold * pixelDragThreshold)
                {
                    pd.dragging = true;
                    if (pd.pointerPress != pd.pointerDrag)
                    {
                        ExecuteEvents.Execute(pd.pointerPress, pd, ExecuteEvents.pointerUpHandler);
                        pd.eligibleForClick = false;
                        pd.pointerPress = null;
                    }
                }
                if (pd.dragging && pd.delta != Vector2.zero) ExecuteEvents.Execute(pd.pointerDrag, pd, ExecuteEvents.dragHandler);
            }

            if (Input.GetMouseButtonUp(0))
            {
                ExecuteEvents.Execute(pd.pointerPress, pd, ExecuteEvents.pointerUpHandler);
                GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
                if (pd.pointerPress != null && pd.pointerPress == clickHandler && pd.eligibleForClick)
                    ExecuteEvents.Execute(pd.pointerPress, pd, ExecuteEvents.pointerClickHandler);
                pd.eligibleForClick = pd.dragging = false;
                pd.pointerPress = pd.pointerDrag = null;
                if (Input.touchCount > 0) EnterExit(pd, null);
            }
        }

        // Exit to the old object and its parents, enter to the new one and its parents, up to the
        // first parent they share.
        static void EnterExit(PointerEventData pd, GameObject over)
        {
            if (pd.pointerEnter == over) return;
            Transform common = null;
            if (pd.pointerEnter != null && over != null)
                for (Transform a = pd.pointerEnter.transform; a != null && common == null; a = a.parent)
                    if (over.transform.IsChildOf(a)) common = a;
            if (pd.pointerEnter != null)
                for (Transform t = pd.pointerEnter.transform; t != null && t != common; t = t.parent)
                    ExecuteEvents.Execute(t.gameObject, pd, ExecuteEvents.pointerExitHandler);
            pd.pointerEnter = over;
            if (over != null)
                for (Transform t = over.transform; t != null && t != common; t = t.parent)
                    ExecuteEvents.Execute(t.gameObject, pd, ExecuteEvents.pointerEnterHandler);
        }
    }
}
