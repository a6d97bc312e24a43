// Stand-in for UnityEngine.EventSystems: UIBehaviour, pointer events and handlers, EventSystem.current, and the host's pointer.
using System;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    /// <summary>
    /// The scene's event system. Its static Click and Pointer methods are the host's pointer over the UI. A Canvas
    /// is a screen-space overlay: a RectTransform's world position is in screen pixels and its rect (sizeDelta
    /// around the pivot) is scaled by the parents. The topmost object is the last one in depth-first scene order.
    /// Handlers are called only on active and enabled behaviours.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        /// <summary>Exists without a scene object, as the scene's event system would.</summary>
        public static EventSystem current => s_Current ??= new EventSystem();

        /// <summary>True when the pointer is over an active, enabled UI Button or Toggle.</summary>
        public bool IsPointerOverGameObject() => SelectableAt(Input.mousePosition) != null;

        public bool IsPointerOverGameObject(int pointerId) => IsPointerOverGameObject();

        static GameObject s_Press, s_Drag;
        static bool s_Dragging, s_EligibleForClick;
        static PointerEventData s_Data;

        /// <summary>Clicks the object: pointer down, up and click handlers on it (a Button fires onClick when active
        /// and interactable, a Toggle flips). False when the object is inactive or has no usable Button or Toggle.</summary>
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            bool usable = false;
            foreach (var s in go.GetComponents<Selectable>())
                if ((s is Button || s is Toggle) && s.IsActive() && s.interactable) usable = true;
            var data = new PointerEventData { position = Center(go) };
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            return usable;
        }

        /// <summary>Presses at a screen point: the topmost UI object there with a pointer or drag handler gets it.</summary>
        public static void PointerDown(Vector2 screenPos)
        {
            if (s_Data != null) PointerUp(s_Data.position);
            s_Data = new PointerEventData { position = screenPos };
            var hit = HandlerAt(screenPos);
            s_Press = Handler<IPointerDownHandler>(hit) ?? Handler<IPointerClickHandler>(hit);
            s_Drag = Handler<IDragHandler>(hit);
            s_Dragging = false;
            s_EligibleForClick = s_Press != null;
            if (s_Press != null) Send<IPointerDownHandler>(s_Press, h => h.OnPointerDown(s_Data));
        }

        /// <summary>Moves the pressed pointer: begins the drag on the first movement, then sends OnDrag with this step's delta.</summary>
        public static void PointerMove(Vector2 screenPos)
        {
            if (s_Data == null) return;
            var d = new Vector2(screenPos.x - s_Data.position.x, screenPos.y - s_Data.position.y);
            s_Data.position = screenPos;
            s_Data.delta = d;
            if (s_Drag == null || (d.x == 0f && d.y == 0f)) return;
            if (!s_Dragging)
            {
                s_Dragging = true;
                if (s_Press != null && s_Press != s_Drag)
                {
                    Send<IPointerUpHandler>(s_Press, h => h.OnPointerUp(s_Data));
                    s_Press = null;
                }
                s_EligibleForClick = false;
                Send<IBeginDragHandler>(s_Drag, h => h.OnBeginDrag(s_Data));
            }
            Send<IDragHandler>(s_Drag, h => h.OnDrag(s_Data));
        }

        /// <summary>Releases the pointer: pointer up, a click when it did not drag, and the end of a drag.</summary>
        public static void PointerUp(Vector2 screenPos)
        {
            if (s_Data == null) return;
            PointerMove(screenPos);
            var data = s_Data;
            s_Data = null;
            if (s_Press != null) Send<IPointerUpHandler>(s_Press, h => h.OnPointerUp(data));
            if (s_EligibleForClick && s_Press != null && Handler<IPointerClickHandler>(HandlerAt(screenPos)) == s_Press)
                Send<IPointerClickHandler>(s_Press, h => h.OnPointerClick(data));
            if (s_Dragging && s_Drag != null) Send<IEndDragHandler>(s_Drag, h => h.OnEndDrag(data));
            s_Press = s_Drag = null;
            s_Dragging = false;
        }

        /// <summary>The topmost active UI Button or Toggle under the screen point, or null.</summary>
        internal static Selectable SelectableAt(Vector3 screenPos)
        {
            Selectable top = null;
            Walk(screenPos, go =>
            {
                foreach (var s in go.GetComponents<Selectable>())
                    if ((s is Button || s is Toggle) && s.IsActive()) { top = s; break; }
            });
            return top;
        }

        static GameObject HandlerAt(Vector2 screenPos)
        {
            GameObject top = null;
            Walk(screenPos, go =>
            {
                foreach (var b in go.GetComponents<Behaviour>())
                    if (b is IEventSystemHandler && b.isActiveAndEnabled) { top = go; break; }
            });
            return top;
        }

        /// <summary>Visits, in depth-first scene order, the active objects under a Canvas whose rect holds the point.</summary>
        static void Walk(Vector2 p, Action<GameObject> visit)
        {
            foreach (var root in Transform.s_Roots.ToArray()) Walk(root, false, p, visit);
        }

        static void Walk(Transform t, bool inCanvas, Vector2 p, Action<GameObject> visit)
        {
            var go = t.gameObject;
            if (go == null || !go.activeSelf) return;
            inCanvas |= go.GetComponent<Canvas>() != null;
            if (inCanvas && t is RectTransform rt && Contains(rt, p)) visit(go);
            foreach (var c in t.m_Children.ToArray()) Walk(c, inCanvas, p, visit);
        }

        static bool Contains(RectTransform rt, Vector2 p)
        {
            var r = rt.rect;
            Vector3 a = rt.TransformPoint(new Vector3(r.x, r.y, 0f)), b = rt.TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            return p.x >= Math.Min(a.x, b.x) && p.x <= Math.Max(a.x, b.x) && p.y >= Math.Min(a.y, b.y) && p.y <= Math.Max(a.y, b.y);
        }

        static Vector2 Center(GameObject go)
        {
            if (!(go.transform is RectTransform rt)) return Vector2.zero;
            var r = rt.rect;
            var c = rt.TransformPoint(new Vector3(r.x + r.width / 2f, r.y + r.height / 2f, 0f));
            return new Vector2(c.x, c.y);
        }

        /// <summary>The object itself or its nearest parent with an active and enabled handler of type T.</summary>
        static GameObject Handler<T>(GameObject go)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                foreach (var b in t.gameObject.GetComponents<Behaviour>())
                    if (b is T && b.isActiveAndEnabled) return t.gameObject;
            return null;
        }

        /// <summary>Calls the handlers of type T on the object; an exception in one is logged, as the event system does.</summary>
        static void Send<T>(GameObject go, Action<T> call)
        {
            foreach (var b in go.GetComponents<Behaviour>())
            {
                if (!(b is T h) || !b.isActiveAndEnabled) continue;
                try { call(h); }
                catch (Exception e) { Debug.LogError(e.ToString()); }
            }
        }
    }
}
