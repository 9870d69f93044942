/*
 * Stand-in for the engine UI library's event system (UnityEngine.EventSystems) as this project
 * customised it: UIBehaviour with the added `state`, the EventSystem with the added HitTest and
 * raycast filter, pointer event data, raycast results and the pointer handler interfaces with
 * ExecuteEvents. Nothing is drawn; a raycast tests the rects of the graphics under each enabled
 * GraphicRaycaster. EventSystem.Click is the host's entry for a touch on a UI object.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }

        /// <summary>
        /// The UIState on this object, added on first use.
        /// </summary>
        public UIState state
        {
            get
            {
                var s = GetComponent<UIState>();
                if (s == null) s = gameObject.AddComponent<UIState>();
                return s;
            }
        }

        /// <summary>
        /// Sends a UI event to the nearest IUIEventListener on this object or its parents.
        /// </summary>
        protected void SendUIEvent(string type, PointerEventData pointer, object item = null)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                var l = t.GetComponent(typeof(IUIEventListener)) as IUIEventListener;
                if (l != null)
                {
                    l.HandleEvent(this, type, new UIEventData { pointerEventData = pointer, item = item });
                    return;
                }
            }
        }
    }

    public enum MoveDirection { Left, Up, Right, Down, None }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public int sortingOrder;
        public int depth;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T>(T handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);

        /// <summary>
        /// Runs the function on every enabled handler of type T on target; true if there was one.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            bool found = false;
            foreach (var c in target.GetComponents<MonoBehaviour>())
            {
                if (!(c is T) || !c.enabled) continue;
                functor((T)(object)c, eventData);
                found = true;
            }
            return found;
        }

        /// <summary>
        /// Executes on the first object from root upwards that has a handler; returns that object.
        /// </summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root.transform; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            }
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        /// <summary>
        /// Called with every raycast result list before it is used; handlers remove results in place.
        /// </summary>
        public static event Action<List<RaycastResult>> filterRaycastHandler;

        protected override void OnEnable()
        {
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this) current = null;
        }

        /// <summary>
        /// Raycasts all enabled GraphicRaycasters; the topmost result comes first.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var r in GraphicRaycaster.s_active)
                if (r.IsActive()) r.Raycast(eventData, raycastResults);
            raycastResults.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
            if (filterRaycastHandler != null) filterRaycastHandler(raycastResults);
        }

        /// <summary>
        /// The topmost object under the screen position, or null.
        /// </summary>
        public GameObject HitTest(Vector2 pos)
        {
            var list = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this) { position = pos }, list);
            return list.Count > 0 ? list[0].gameObject : null;
        }

        /// <summary>
        /// A touch on go: pointer down, up and click go to the handlers on go or its nearest
        /// parent that has them. Nothing happens while the event system is disabled or when the
        /// raycast filter drops go. Returns whether the touch was delivered.
        /// </summary>
        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            if (current != null && !current.enabled) return false;
            var list = new List<RaycastResult> { new RaycastResult { gameObject = go } };
            if (filterRaycastHandler != null) filterRaycastHandler(list);
            if (list.Count == 0) return false;

            var ev = new PointerEventData(current) { pointerEnter = go, pointerPress = go };
            var rt = go.transform as RectTransform;
            if (rt != null)
                ev.position = RectTransformUtility.WorldToScreenPoint(null, rt.localToWorldMatrix.MultiplyPoint3x4(rt.rect.center));
            ExecuteEvents.ExecuteHierarchy(go, ev, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.ExecuteHierarchy(go, ev, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(go, ev, ExecuteEvents.pointerClickHandler);
            return true;
        }
    }
}
