/*
 * The chain of shown panels under one UI root. The root (a Canvas object with the UI camera)
 * is made on first use. Each panel gets a root object with its own Canvas, GraphicRaycaster and
 * CanvasGroup; PanelList keeps the shown ones ordered by depth (TopLayer panels above the rest),
 * bottom first. UpdateAlpha works out, from the top down, what each panel hides: a
 * ClearShowOthers panel hides the panels below it, a HideOtherPanel panel fades them by its
 * hideAlpha, HideUI hides every panel that does not ignore it. A panel whose alpha reaches 0 has
 * its canvas turned off. A panel covered by a dialog above it gets no touch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class UIChain
{
    const int TOP_LAYER_DEPTH = 100000;

    public static Camera RootCamera;
    public static RectTransform PanelRoot;
    public static EventSystem EventSystem;
    public static List<PanelInfo> PanelList = new List<PanelInfo>();
    /// <summary>
    /// Where objects are parked out of sight.
    /// </summary>
    public static Vector3 HidePos = new Vector3(-100000f, -100000f, 0f);
    /// <summary>
    /// True while a shown panel covers the scene (HideGlobalUI or Other at full hideAlpha).
    /// </summary>
    public static bool HideScene;
    /// <summary>
    /// Why the last IsTopActive returned false: 1 not shown, 2 canvas off, 3 covered; 0 when true.
    /// </summary>
    public static int IsTopActive_ret;
    public static int Layer = (int)ObjLayer.UI;
    static bool _hide_ui;

    public static bool HideUI
    {
        get { return _hide_ui; }
        set { _hide_ui = value; UpdateAlpha(null); }
    }

    static void InitRoot()
    {
        if (PanelRoot != null) return;
        var root = new GameObject("UIRoot", typeof(RectTransform), typeof(Canvas));
        root.layer = Layer;
        Object.DontDestroyOnLoad(root);
        PanelRoot = root.transform as RectTransform;
        PanelRoot.anchorMin = PanelRoot.anchorMax = PanelRoot.pivot = Vector2.zero;
        PanelRoot.sizeDelta = new Vector2(Screen.width, Screen.height);
        var cam_go = new GameObject("UICamera", typeof(Camera));
        cam_go.transform.SetParent(PanelRoot, false);
        RootCamera = cam_go.GetComponent<Camera>();
        RootCamera.cullingMask = 1 << Layer;
        EventSystem = EventSystem.current;
        if (EventSystem == null)
        {
            var es = new GameObject("EventSystem", typeof(EventSystem));
            Object.DontDestroyOnLoad(es);
            EventSystem = es.GetComponent<EventSystem>();
        }
        EventSystem.filterRaycastHandler += DropCovered;
    }

    /// <summary>
    /// Drops the hits on a panel whose canvas is off or that a panel above covers (see IsTopActive),
    /// so it gets no touch.
    /// </summary>
    static void DropCovered(List<RaycastResult> list)
    {
        list.RemoveAll(r =>
        {
            var b = r.gameObject.GetComponentInParent<PanelInfoBehaviour>();
            return b != null && b.info != null && !IsTopActive(b.info.panel) && IsTopActive_ret >= 2;
        });
    }

    /// <summary>
    /// Makes the panel's root object, inactive until ShowPanel.
    /// </summary>
    public static PanelInfo CreatePanelInfo(string name, IPanel panel)
    {
        InitRoot();
        var go = new GameObject(name, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(CanvasGroup), typeof(PanelInfoBehaviour));
        go.layer = Layer;
        go.SetActive(false);
        var info = new PanelInfo
        {
            go = go,
            rt = go.transform as RectTransform,
            canvas = go.GetComponent<Canvas>(),
            ray = go.GetComponent<GraphicRaycaster>(),
            group = go.GetComponent<CanvasGroup>(),
            panel = panel,
        };
        go.GetComponent<PanelInfoBehaviour>().info = info;
        info.rt.SetParent(PanelRoot, false);
        info.rt.anchorMin = Vector2.zero;
        info.rt.anchorMax = Vector2.one;
        info.rt.offsetMin = info.rt.offsetMax = Vector2.zero;
        return info;
    }

    public static void ShowPanel(PanelInfo info)
    {
        if (!PanelList.Contains(info)) PanelList.Add(info);
        info.go.SetActive(true);
        UpdateOrder(info);
    }

    public static void HidePanel(PanelInfo info, bool destroy)
    {
        if (info == null) return;
        PanelList.Remove(info);
        if (destroy) Object.Destroy(info.go);
        else info.go.SetActive(false);
        UpdateAlpha(null);
    }

    static bool Has(IPanel p, ShowMode m)
    {
        return (p.showMode & m) != 0;
    }

    static int Order(PanelInfo info)
    {
        return info.panel.depth + (Has(info.panel, ShowMode.TopLayer) ? TOP_LAYER_DEPTH : 0);
    }

    /// <summary>
    /// Re-sorts the panels after info's depth changed (or it was shown).
    /// </summary>
    public static void UpdateOrder(PanelInfo info)
    {
        PanelList = PanelList.OrderBy(Order).ToList();
        foreach (var p in PanelList)
        {
            p.canvas.sortingOrder = Order(p);
            p.rt.SetAsLastSibling();
        }
        UpdateAlpha(info);
    }

    /// <summary>
    /// Recomputes what every panel shows (see the file comment); info may be null.
    /// </summary>
    public static void UpdateAlpha(PanelInfo info)
    {
        float other = 1f;
        bool cleared = false, hide_scene = false;
        for (int i = PanelList.Count - 1; i >= 0; i--)
        {
            var p = PanelList[i].panel;
            bool solid = Has(p, ShowMode.SolidAndHideOthers) || Has(p, ShowMode.TopLayer);
            float alpha = p.selfAlpha * (solid ? 1f : other);
            if ((cleared && !solid) || (_hide_ui && !p.ignore_hide_ui)) alpha = 0f;
            PanelList[i].group.alpha = alpha;
            PanelList[i].canvas.enabled = alpha > 0f;
            if (alpha <= 0f) continue;
            if ((p.hideFlag & HideFlag.HideOtherPanel) != 0) other *= 1f - p.hideAlpha;
            if ((p.hideFlag & (HideFlag.HideGlobalUI | HideFlag.Other)) != 0 && p.hideAlpha >= 1f) hide_scene = true;
            if (Has(p, ShowMode.ClearShowOthers)) cleared = true;
        }
        HideScene = hide_scene;
    }

    /// <summary>
    /// Whether p is shown with its canvas on and no panel above it hides it.
    /// </summary>
    public static bool IsTopActive(IPanel p)
    {
        int idx = PanelList.FindIndex(x => x.panel == p);
        IsTopActive_ret = idx < 0 ? 1 : !PanelList[idx].canvas.enabled ? 2 : 0;
        for (int i = idx + 1; IsTopActive_ret == 0 && i < PanelList.Count; i++)
        {
            var q = PanelList[i];
            if (q.canvas.enabled && !Has(q.panel, ShowMode.TopLayer | ShowMode.SolidAndHideOthers)
                && (Has(q.panel, ShowMode.ClearShowOthers | ShowMode.Modal | ShowMode.ModalWindow) || ((q.panel.hideFlag & HideFlag.HideOtherPanel) != 0 && q.panel.hideAlpha >= 1f)))
                IsTopActive_ret = 3;
        }
        return IsTopActive_ret == 0;
    }

    /// <summary>
    /// The topmost shown panel, not counting the overlays (TopLayer and SolidAndHideOthers).
    /// </summary>
    public static IPanel FindTopOnlyActive()
    {
        for (int i = PanelList.Count - 1; i >= 0; i--)
        {
            var q = PanelList[i];
            if (q.canvas.enabled && !Has(q.panel, ShowMode.TopLayer | ShowMode.SolidAndHideOthers)) return q.panel;
        }
        return null;
    }

    /// <summary>
    /// The back key goes to the topmost shown panel that can be closed; false when there is none
    /// or it refuses.
    /// </summary>
    public static bool OnPressBack()
    {
        for (int i = PanelList.Count - 1; i >= 0; i--)
        {
            var q = PanelList[i];
            if (q.canvas.enabled && !Has(q.panel, ShowMode.TopLayer | ShowMode.SolidAndHideOthers | ShowMode.CantClose))
                return q.panel.OnPressBack();
        }
        return false;
    }

    /// <summary>
    /// Lets the layout take touches: a ModalWindow layout's root takes every touch on it.
    /// </summary>
    public static void InitMouseEnabled(GameObject go, ShowMode mode)
    {
        if ((mode & ShowMode.ModalWindow) == 0 || go.GetComponent<Graphic>() != null) return;
        go.AddComponent<Image>().color = Color.clear;
    }
}
