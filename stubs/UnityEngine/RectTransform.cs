/*
 * Stand-in for the engine's RectTransform: a Transform laid out by anchors, pivot, size delta and
 * anchored position inside the parent's rectangle. A RectTransform with no RectTransform parent is
 * sized by its size delta alone.
 */
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchoredPosition = Vector2.zero;
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal override void TakeOver(Transform old)
        {
            base.TakeOver(old);
            m_AnchoredPosition = new Vector2(old.m_LocalPosition.x, old.m_LocalPosition.y);
            m_LocalPosition = new Vector3(0, 0, old.m_LocalPosition.z);
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }

        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }

        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

        public Vector3 anchoredPosition3D
        {
            get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z); }
            set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; }
        }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        private RectTransform ParentRect { get { return m_Parent as RectTransform; } }

        private Vector2 ParentSize { get { var p = ParentRect; return p != null ? p.rect.size : Vector2.zero; } }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                var d = value - offsetMin;
                m_SizeDelta -= d;
                m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                var d = value - offsetMax;
                m_SizeDelta += d;
                m_AnchoredPosition += Vector2.Scale(d, m_Pivot);
            }
        }

        /// <summary>The rectangle in local space, relative to the pivot.</summary>
        public Rect rect
        {
            get
            {
                var size = Vector2.Scale(m_AnchorMax - m_AnchorMin, ParentSize) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                var p = ParentRect;
                if (p == null) return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z);
                var pr = p.rect;
                float x = pr.x + pr.width * Mathf.Lerp(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x) + m_AnchoredPosition.x;
                float y = pr.y + pr.height * Mathf.Lerp(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y) + m_AnchoredPosition.y;
                return new Vector3(x, y, m_LocalPosition.z);
            }
            set
            {
                var cur = localPosition;
                m_AnchoredPosition += new Vector2(value.x - cur.x, value.y - cur.y);
                m_LocalPosition.z = value.z;
            }
        }
    }
}
