/*
 * Per-object UI state: data and tips the code attaches, the pool bookkeeping of list items
 * (creator and prototype id), how the rect is sized (useContentSize, ignoreLayout), and the
 * temporary objects (badges and the like) that are removed before the object is pooled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIState : MonoBehaviour
{
    public object data;
    public object tips;
    /// <summary>
    /// Who made the object: a list's id, the item pool, or a UI cache key.
    /// </summary>
    public string creator;
    public string proto_id;
    public UseContentSize useContentSize;
    /// <summary>
    /// Kept out of the parent's layout.
    /// </summary>
    public bool ignoreLayout;
    bool _is_tmp;
    bool _has_init;

    public RectTransform rectTransform { get { return transform as RectTransform; } }

    public bool HasInit { get { return _has_init; } }

    /// <summary>
    /// Prepares the object once: sizes it to its content.
    /// </summary>
    public void CheckInit()
    {
        if (_has_init) return;
        _has_init = true;
        RebuildSelfLayout(false);
    }

    /// <summary>
    /// With Both, sets the rect to the bounds of the active children (and their children when
    /// asked), or to the graphic's own size when there are none.
    /// </summary>
    public void RebuildSelfLayout(bool with_children)
    {
        var rt = rectTransform;
        if (rt == null || useContentSize != UseContentSize.Both) return;
        var size = Vector2.zero;
        for (int i = 0; i < rt.childCount; i++)
        {
            var c = rt.GetChild(i) as RectTransform;
            if (c == null || !c.gameObject.activeSelf) continue;
            var s = c.GetComponent<UIState>();
            if (s != null && (s.ignoreLayout || s.useContentSize == UseContentSize.Tmp)) continue;
            if (with_children && s != null) s.RebuildSelfLayout(true);
            var b = ugui_ext.CalculateRelativeRectTransformBounds(rt, c);
            size = new Vector2(Mathf.Max(size.x, b.max.x - rt.rect.xMin), Mathf.Max(size.y, b.max.y - rt.rect.yMin));
        }
        if (size == Vector2.zero)
        {
            var g = GetComponent<Graphic>();
            if (g != null) g.SetNativeSize();
            return;
        }
        rt.sizeDelta += size - rt.rect.size;
    }

    /// <summary>
    /// Marks go (which must be this object or below it) as temporary.
    /// </summary>
    public void AddTmpGo(GameObject go)
    {
        var s = go.GetComponent<UIState>();
        if (s == null) s = go.AddComponent<UIState>();
        s._is_tmp = true;
    }

    /// <summary>
    /// Destroys the temporary objects below go.
    /// </summary>
    public static void ClearTmpGo(GameObject go)
    {
        var list = new List<UIState>();
        go.GetComponentsInChildren(true, list);
        foreach (var s in list)
            if (s != null && s._is_tmp && s.gameObject != go) DestroyImmediate(s.gameObject);
    }
}
