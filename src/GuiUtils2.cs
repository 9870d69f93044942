/*
 * Places pop-up menus so they fit inside the screen or their UI layer, creates or hides named
 * temporary children under a UI object, and writes a transform chain's layout values to the log.
 * Both menu-placement entry points hand the final fitting to RectUtils.CalculateMenuPos, each with
 * its own rectangle, anchor box and option string. SetMenuPos rebuilds the panel layout before it
 * measures anything, so the panel size it uses is current.
 */
using System.Text;
using mygui2;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// GUI frequently-used functions
/// </summary>
public static class GuiUtils2 {
    /// <summary>
    /// 计算菜单位置（自动根据当前契机位置和屏幕大小计算出最合适的菜单位置）
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="size"></param>
    static public Vector2 CalculateMenuPos(Vector2 pos, Vector2 size) {
        // The trigger point is treated as a 20 by 20 box at pos inside the full screen rectangle,
        // in screen pixels.
        return RectUtils.CalculateMenuPos(new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height),
        pos.x, pos.y, 20, 20, size.x, size.y, "aept");
    }

    /// <summary>
    /// 输出transform
    /// </summary>
    /// <param name="title"></param>
    /// <param name="t"></param>
    [System.Diagnostics.Conditional("UNITY_IPHONE")]
    static public void DumpTransform(string title, Transform t, bool dump_parent) {
        var sb = new System.Text.StringBuilder();
        DumpTransform(title, t, sb, dump_parent);
        Log.LogInfo(sb.ToString());
    }
    /// <summary>
    /// Appends a header with the frame count, then each transform's local and world position,
    /// rotation and scale, plus layout values when it is a RectTransform. With dump_parent false
    /// only t is written, otherwise it walks up to the root.
    /// </summary>
    static public void DumpTransform(string title, Transform t, StringBuilder sb, bool dump_parent) {
        sb.AppendFormat("{0}, fc:{1}\n", title, Time.frameCount);
        while (t != null) {
            sb.AppendFormat("t:{0}\n", t.name);

            sb.AppendFormat("  pos:{0}, {1}\n", t.localPosition, t.position);
            sb.AppendFormat("  rot:{0}, {1}\n", t.localRotation, t.rotation);
            sb.AppendFormat("  scale:{0}, {1}\n", t.localScale, t.lossyScale);

            var rt = t as RectTransform;
            if (rt != null) {
                sb.AppendFormat("  apos:{0}\n", rt.anchoredPosition3D);
                sb.AppendFormat("  anchor:{0} {1}\n", rt.anchorMin, rt.anchorMax);
                sb.AppendFormat("  offset:{0} {1}\n", rt.offsetMin, rt.offsetMax);
                sb.AppendFormat("  pivot:{0}\n", rt.pivot);
                sb.AppendFormat("  rect:{0}\n", rt.rect);
                sb.AppendFormat("  size:{0}\n", rt.sizeDelta);
                sb.AppendFormat("  in-screen:{0}\n", UIManager.GetPosInScreen(rt, null, false));
            }

            if (!dump_parent) return;

            t = t.parent;
        }

    }

    /// <summary>
    /// 在指定的go下创建一个临时对象， 特定场合，例如拖拽时。
    /// 当bShow为false时，隐藏该子对象。
    /// </summary>
    /// <param name="go">父go</param>
    /// <param name="name">临时go的名字，作为父go的子对象的名字。</param>
    /// <param name="bShow"></param>
    /// <param name="anchor"></param>
    /// <param name="pos"></param>
    /// <param name="sprite_id"></param>
    static public GameObject AddTempGo(GameObject go, string name, bool bShow, Vector2 anchor, Vector2 pos, string sprite_id) {
        var go_rt = go.transform as RectTransform;
        // The child is found by its name, so a later call with the same name reuses the object an
        // earlier call created.
        var rt = go_rt.FindChild(name) as RectTransform;
        // Hiding deactivates the child but never destroys it, and it always returns null, even if
        // the child exists.
        if (!bShow) {
            if (rt != null) {
                mygui_ext.SetActiveIfNeed(rt.gameObject, false);
            }
            return null;
        } else {
            if (rt == null) {
                // Anchor, position and sprite are applied only when the child is created, so later
                // calls with different values leave an existing child unchanged.
                var go2 = new GameObject(name, typeof(RectTransform));
                rt = go2.transform as RectTransform;
                rt.SetParent(go_rt, false);
                rt.anchorMin = rt.anchorMax = anchor;
                rt.anchoredPosition = pos;
                var state = go2.AddComponent<UIState>();
                state.ignoreLayout = true;
                state.useContentSize = UseContentSize.Tmp;
                state.AddTmpGo(go2);
                if (sprite_id != null) {
                    var img = go2.AddComponent<Image>();
                    img.sprite = UIResPool.instance.SpriteFromId(img, sprite_id);
                    img.raycastType = RaycastType.Sprite;
                }
            }
            mygui_ext.SetActiveIfNeed(rt.gameObject, true);
            return rt.gameObject;
        }
    }

    /// <summary>
    /// 根据对齐对象位置和panel自身大小，面板参数设置菜单合适的位置。
    /// 面板会根据需要进行调整，将菜单显示在合适的位置上。
    /// </summary>
    /// <param name="panel"></param>
    /// <param name="align_go"></param>
    /// <param name="align_rc"></param>
    static public void SetMenuPos(MyPanel2 panel, GameObject align_go, Rect align_rc) {
        var go = panel.gameObject;
        var panel_state = go.GetComponent<UIState>();
        // Rebuilding first makes panel_rt.rect reflect the current content before its width and
        // height are read.
        panel_state.RebuildSelfLayout(true);
        var panel_rt = panel_state.rectTransform;
        var panel_rc = panel_rt.rect;
        var layer = panel_rt.parent as RectTransform;
        var layer_rc = layer.rect;

        Vector2 menu_pos;
        Vector2 menu_size;
        if (align_go != null) {
            // The bounds of align_go are measured in the layer's local space, the same space as
            // layer_rc and the final anchoredPosition.
            var bounds = UnityEngine.ugui_ext.CalculateRelativeRectTransformBounds(layer, align_go.transform);
            menu_pos = bounds.min;
            menu_size = bounds.size;
        } else {
            // Without align_go, align_rc is a screen rectangle, so both corners are converted into
            // layer space through the root camera and the size is their difference.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(layer, align_rc.min, UIManager.RootCamera, out menu_pos);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(layer, align_rc.max, UIManager.RootCamera, out menu_size);
            menu_size -= menu_pos;
        }
        var pos = RectUtils.CalculateMenuPos(layer_rc, menu_pos.x, menu_pos.y, menu_size.x, menu_size.y, panel_rc.width, panel_rc.height, "crbdqs");
        // A bottom-left pivot makes the computed position mark the panel's lower-left corner.
        panel_rt.pivot = new Vector2(0, 0);
        panel_rt.anchoredPosition = pos;
    }
}
