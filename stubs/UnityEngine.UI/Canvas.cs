/*
 * Stand-in for the engine's canvas types that belong with the UI library (namespace UnityEngine):
 * Canvas, CanvasGroup, CanvasRenderer, RectTransformUtility, UIVertex and Sprites.DataUtility.
 * Nothing is drawn: the renderer keeps its alpha, the group its alpha, and the canvases are
 * screen-space overlays, so a world position on the UI is a screen position and the camera
 * arguments are not used.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Component
    {
        float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public class CanvasRenderer : Component
    {
        float m_Alpha = 1f;
        public void SetAlpha(float alpha) { m_Alpha = alpha; }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
        public static UIVertex simpleVert = new UIVertex { color = new Color32(255, 255, 255, 255), normal = new Vector3(0, 0, -1) };
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return new Vector2(worldPoint.x, worldPoint.y);
        }

        /// <summary>
        /// The screen point in rect's local space (rotation on the UI is not modelled).
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 l = WorldToLocal(rect, screenPoint);
            localPoint = new Vector2(l.x, l.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 p;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out p);
            Rect r = rect.rect;
            return p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax;
        }

        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            return RelativeBounds(root, child, true);
        }

        internal static Vector3 WorldToLocal(Transform t, Vector3 world)
        {
            Vector3 d = world - t.position, s = t.lossyScale;
            return new Vector3(s.x != 0 ? d.x / s.x : 0, s.y != 0 ? d.y / s.y : 0, s.z != 0 ? d.z / s.z : 0);
        }

        /// <summary>
        /// Bounds, in root's local space, of child's rect (and of the rects below it if asked).
        /// </summary>
        internal static Bounds RelativeBounds(Transform root, Transform child, bool with_children)
        {
            var list = new List<RectTransform>();
            if (with_children) child.GetComponentsInChildren(false, list);
            else if (child is RectTransform) list.Add((RectTransform)child);
            if (list.Count == 0) return new Bounds(Vector3.zero, Vector3.zero);
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            foreach (var rt in list)
            {
                Rect r = rt.rect;
                for (int i = 0; i < 4; i++)
                {
                    var corner = new Vector3(i < 2 ? r.xMin : r.xMax, i % 2 == 0 ? r.yMin : r.yMax, 0);
                    var p = WorldToLocal(root, rt.localToWorldMatrix.MultiplyPoint3x4(corner));
                    min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                    max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                }
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        /// <summary>
        /// The sprite's rect in its texture as normalized (xMin, yMin, xMax, yMax).
        /// </summary>
        public static Vector4 GetOuterUV(Sprite sprite)
        {
            Texture t = sprite.texture;
            Rect r = sprite.rect;
            if (t == null || t.width == 0 || t.height == 0) return new Vector4(0, 0, 1, 1);
            return new Vector4(r.xMin / t.width, r.yMin / t.height, r.xMax / t.width, r.yMax / t.height);
        }
    }
}
