/*
 * Stand-in for the engine UI library's graphics (UnityEngine.UI) as this project customised it:
 * Graphic, MaskableGraphic, Text, Image, RawImage, Mask, BaseVertexEffect (with the project's
 * VertexBuff signature and `order`), Outline, AspectRatioFitter, GraphicRaycaster and
 * CanvasUpdateRegistry. Nothing is drawn: a graphic keeps its colour, text, sprite or texture,
 * and rebuilding it fills a VertexBuff with its quad and runs its vertex effects over it. The
 * project's additions: Text.SetAllFonts/RegisterFont/SetTextByArgs and the private m_SizeId,
 * Image.raycastType and the private m_Sprite_id, RawImage.DynTexture and load_by_render_handler,
 * Mask.Contains, CanvasUpdateRegistry.TraceUpdate; Text, Image and RawImage reload their ids
 * through IResourceLoader.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class Graphic : UIBehaviour
    {
        protected Color m_Color = Color.white;
        public bool raycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        public virtual Material material { get; set; }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>
        /// The mesh of the last rebuild.
        /// </summary>
        public VertexBuff vertices { get; private set; }

        public virtual void SetVerticesDirty()
        {
            CanvasUpdateRegistry.RegisterGraphicForRebuild(this);
        }

        public virtual void SetNativeSize() { }

        public virtual bool Raycast(Vector2 sp)
        {
            return raycastTarget && RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, null);
        }

        protected override void OnEnable()
        {
            SetVerticesDirty();
        }

        /// <summary>
        /// Fills the mesh with the rect's quad, then lets the vertex effects on this object modify it.
        /// </summary>
        internal void Rebuild()
        {
            var vbo = new VertexBuff();
            var rt = rectTransform;
            if (rt != null)
            {
                Rect r = rt.rect;
                var v = UIVertex.simpleVert;
                v.color = color;
                for (int i = 0; i < 4; i++)
                {
                    v.position = new Vector3(i == 0 || i == 3 ? r.xMin : r.xMax, i < 2 ? r.yMin : r.yMax, 0);
                    v.uv0 = new Vector2(i == 0 || i == 3 ? 0 : 1, i < 2 ? 0 : 1);
                    vbo.Add(ref v);
                }
            }
            var effects = new List<BaseVertexEffect>();
            GetComponentsInChildren(true, effects);
            effects.RemoveAll(e => e.gameObject != gameObject || !e.enabled);
            effects.Sort((a, b) => a.order.CompareTo(b.order));
            foreach (var e in effects) e.ModifyVertices(vbo);
            vertices = vbo;
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic, ITextOwner, IResourceOwner
    {
        static readonly HashSet<Text> s_texts = new HashSet<Text>();
        static readonly HashSet<Font> s_fonts = new HashSet<Font>();

        protected string m_Text = "";
        Font m_Font;
        int m_FontSize = 14;
        int m_ResizeTextMaxSize = 40;
        TextAnchor m_Alignment = TextAnchor.UpperLeft;
        TextSizeId m_SizeId;
        string m_Lang_id;
        string m_Font_id;
        /// <summary>
        /// Format string for SetTextByArgs: the language text, else the text when first formatted.
        /// </summary>
        string m_Format;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; SetVerticesDirty(); } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public int resizeTextMaxSize { get { return m_ResizeTextMaxSize; } set { m_ResizeTextMaxSize = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }

        public void SetTextByArgs(params object[] args)
        {
            if (m_Format == null) m_Format = m_Text;
            text = string.Format(m_Format, args);
        }

        /// <summary>
        /// Makes the font one of the project's own fonts, which SetAllFonts replaces.
        /// </summary>
        public static void RegisterFont(Font font)
        {
            if (font != null) s_fonts.Add(font);
        }

        /// <summary>
        /// Gives every enabled Text that has no font or a registered font the given font.
        /// </summary>
        public static void SetAllFonts(Font font)
        {
            RegisterFont(font);
            foreach (var t in s_texts)
                if (t.m_Font == null || s_fonts.Contains(t.m_Font)) t.m_Font = font;
        }

        public void LoadResource(IResourceLoader loader)
        {
            if (!string.IsNullOrEmpty(m_Lang_id)) text = m_Format = loader.LangFromId(this, m_Lang_id);
            if (m_Font_id != null || m_Font == null) font = loader.FontFromId(this, m_Font_id);
        }

        protected override void OnEnable()
        {
            s_texts.Add(this);
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            s_texts.Remove(this);
        }
    }

    public class Image : MaskableGraphic, IResourceOwner
    {
        Sprite m_Sprite;
        Sprite m_OverrideSprite;
        string m_Sprite_id;
        RaycastType m_RaycastType;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetVerticesDirty(); } }
        public Sprite overrideSprite { get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; } set { m_OverrideSprite = value; SetVerticesDirty(); } }
        public RaycastType raycastType { get { return m_RaycastType; } set { m_RaycastType = value; } }

        /// <summary>
        /// Ignore takes no hits; Sprite takes them only where a sprite is shown.
        /// </summary>
        public override bool Raycast(Vector2 sp)
        {
            if (m_RaycastType == RaycastType.Ignore || (m_RaycastType == RaycastType.Sprite && overrideSprite == null)) return false;
            return base.Raycast(sp);
        }

        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (s != null) rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }

        public void LoadResource(IResourceLoader loader)
        {
            if (!string.IsNullOrEmpty(m_Sprite_id)) sprite = loader.SpriteFromId(this, m_Sprite_id);
        }
    }

    public class RawImage : MaskableGraphic, IResourceOwner
    {
        /// <summary>
        /// Loads a texture id into a RawImage; set by the UI manager.
        /// </summary>
        public static Action<RawImage, string> load_by_render_handler;

        Texture m_Texture;
        string m_Tex_id;
        IDynTexture m_DynTexture;
        Action m_OnDynLoaded;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; SetVerticesDirty(); } }

        /// <summary>
        /// The dynamic texture shown; its texture is taken each time it finishes loading.
        /// </summary>
        public IDynTexture DynTexture
        {
            get { return m_DynTexture; }
            set
            {
                if (m_DynTexture != null) m_DynTexture.RemoveListener(m_OnDynLoaded);
                m_DynTexture = value;
                if (value == null) return;
                m_OnDynLoaded = () => { if (m_DynTexture == value) texture = value.Texture; };
                value.AddListener(m_OnDynLoaded);
                if (value.Texture != null) texture = value.Texture;
            }
        }

        public override void SetNativeSize()
        {
            if (m_Texture != null) rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
        }

        public void LoadResource(IResourceLoader loader)
        {
            if (!string.IsNullOrEmpty(m_Tex_id) && load_by_render_handler != null) load_by_render_handler(this, m_Tex_id);
        }
    }

    public class Mask : UIBehaviour
    {
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>
        /// Whether rt lies inside the mask's rect, allowing error_rate of rt's size on each side.
        /// </summary>
        public bool Contains(RectTransform rt, float error_rate)
        {
            Bounds b = RectTransformUtility.RelativeBounds(transform, rt, false);
            Rect r = rectTransform.rect;
            float ex = b.size.x * error_rate, ey = b.size.y * error_rate;
            return b.min.x >= r.xMin - ex && b.max.x <= r.xMax + ex && b.min.y >= r.yMin - ey && b.max.y <= r.yMax + ey;
        }
    }

    public abstract class BaseVertexEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }

        /// <summary>
        /// Effects run in ascending order.
        /// </summary>
        public virtual int order { get { return 0; } }

        public abstract void ModifyVertices(VertexBuff vbo);

        protected override void OnEnable()
        {
            var g = graphic;
            if (g != null) g.SetVerticesDirty();
        }

        protected override void OnDisable()
        {
            OnEnable();
        }
    }

    public class Outline : BaseVertexEffect
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance = new Vector2(1f, -1f);

        /// <summary>
        /// Adds four copies of the mesh, shifted diagonally by effectDistance, in effectColor.
        /// </summary>
        public override void ModifyVertices(VertexBuff vbo)
        {
            if (!IsActive()) return;
            int n = vbo.Count;
            for (int k = 0; k < 4; k++)
            {
                var d = new Vector3(k < 2 ? effectDistance.x : -effectDistance.x, k % 2 == 0 ? effectDistance.y : -effectDistance.y, 0);
                for (int i = 0; i < n; i++)
                {
                    var v = vbo[i];
                    v.position += d;
                    v.color = effectColor;
                    vbo.Add(ref v);
                }
            }
        }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

        AspectMode m_AspectMode;
        float m_AspectRatio = 1f;

        public AspectMode aspectMode { get { return m_AspectMode; } set { m_AspectMode = value; UpdateRect(); } }
        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; UpdateRect(); } }

        void UpdateRect()
        {
            var rt = transform as RectTransform;
            if (rt == null) return;
            Vector2 size = rt.rect.size, delta = rt.sizeDelta;
            if (m_AspectMode == AspectMode.HeightControlsWidth) rt.sizeDelta = new Vector2(delta.x + size.y * m_AspectRatio - size.x, delta.y);
            else if (m_AspectMode == AspectMode.WidthControlsHeight) rt.sizeDelta = new Vector2(delta.x, delta.y + size.x / m_AspectRatio - size.y);
        }
    }

    public class GraphicRaycaster : UIBehaviour
    {
        internal static readonly List<GraphicRaycaster> s_active = new List<GraphicRaycaster>();

        protected override void OnEnable() { s_active.Add(this); }
        protected override void OnDisable() { s_active.Remove(this); }

        /// <summary>
        /// Adds every active graphic under this raycaster's canvas that takes the hit, in drawing order.
        /// </summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var canvas = GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled) return;
            var graphics = new List<Graphic>();
            GetComponentsInChildren(false, graphics);
            for (int i = 0; i < graphics.Count; i++)
            {
                var g = graphics[i];
                if (g.IsActive() && g.Raycast(eventData.position))
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, depth = i, sortingOrder = canvas != null ? canvas.sortingOrder : 0 });
            }
        }
    }

    public static class CanvasUpdateRegistry
    {
        /// <summary>
        /// Logs every graphic rebuild.
        /// </summary>
        public static bool TraceUpdate;

        public static void RegisterGraphicForRebuild(Graphic g)
        {
            if (TraceUpdate) Debug.Log("CanvasUpdateRegistry, rebuild graphic:" + g.name);
            g.Rebuild();
        }
    }
}
