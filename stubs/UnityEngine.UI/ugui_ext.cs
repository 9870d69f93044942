/*
 * Stand-in for the project's additions to the UI library (UnityEngine.ugui_ext) as static helpers
 * and extension methods: rect bounds and pointer tests, grey-out, simulated clicks, scrolling a
 * target into view, and whether a transform is active in the hierarchy. It sits with the UI
 * library's stand-in because it calls members only that stand-in has
 * (RectTransformUtility.RelativeBounds, EventSystem.Click).
 */
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class ugui_ext
    {
        const float GRAY = 0.5f;
        /// <summary>
        /// Colour of each greyed graphic before it was greyed.
        /// </summary>
        static readonly ConditionalWeakTable<Graphic, object> s_gray = new ConditionalWeakTable<Graphic, object>();

        /// <summary>
        /// Bounds of child's own rect in root's local space.
        /// </summary>
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            return RectTransformUtility.RelativeBounds(root, child, false);
        }

        /// <summary>
        /// Whether the pointer lies inside rt; true when there is no pointer.
        /// </summary>
        public static bool IsInRect(PointerEventData data, RectTransform rt)
        {
            return data == null || RectTransformUtility.RectangleContainsScreenPoint(rt, data.position, null);
        }

        /// <summary>
        /// Greys the graphic out (multiplies its colour by grey) or restores it.
        /// </summary>
        public static void SetGray(Graphic g, bool value)
        {
            object before;
            bool is_gray = s_gray.TryGetValue(g, out before);
            if (value == is_gray) return;
            if (value)
            {
                s_gray.Add(g, g.color);
                var c = g.color;
                g.color = new Color(c.r * GRAY, c.g * GRAY, c.b * GRAY, c.a);
            }
            else
            {
                s_gray.Remove(g);
                g.color = (Color)before;
            }
        }

        /// <summary>
        /// Clicks the control as a touch on it would.
        /// </summary>
        public static void MakeClick(this Selectable s)
        {
            EventSystem.Click(s.gameObject);
        }

        /// <summary>
        /// Moves the content so that target's centre is at the centre of the scroll view.
        /// </summary>
        public static void MoveToTarget(this ScrollRect sr, GameObject target)
        {
            var content = sr.content;
            if (content == null || target == null) return;
            var b = RectTransformUtility.RelativeBounds(sr.transform, target.transform, false);
            var view = (sr.transform as RectTransform).rect.center;
            content.anchoredPosition += new Vector2(view.x - b.center.x, view.y - b.center.y);
        }

        public static bool IsActive(this Transform t)
        {
            return t != null && t.gameObject.activeInHierarchy;
        }
    }
}
