/*
 * Keeps an interface effect in place only while its panel's canvas is enabled and its nearest
 * RectTransform ancestor fits inside every Mask above it; otherwise LateUpdate parks it at
 * UIManager.HidePos each frame. Bind caches those ancestors and must run first, and Unbind clears
 * them so the effect stays hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using mygui2;

public class UIEffectBehaviour : MonoBehaviour
{
    private Transform _t;
    private RectTransform _rt;
    private Canvas _canvas;
    const float ERROR_RATE=0.25f;
    private List<Mask> _filters;
    /// <summary>
    /// Walks up from the parent, collecting every Mask and the first RectTransform, and stops at
    /// the first PanelInfoBehaviour; without one the canvas stays null and the effect is always
    /// hidden.
    /// </summary>
    public void Bind()
    {
        _t = transform;
        _rt = null;
        _canvas = null;
        _filters = new List<Mask>();
        Transform t = _t.parent;
        while (t != null)
        {
            Mask filter =t.GetComponent(typeof(Mask)) as Mask;
            if (filter != null)
                _filters.Add(filter);
            if (_rt == null)
                _rt = t as RectTransform;
            PanelInfoBehaviour info = t.GetComponent<PanelInfoBehaviour>();
            if (info != null)
            {
                _canvas = info.info.canvas;
                return;
            }
            t = t.parent;
        }
    }
    public void Unbind()
    {
        _canvas = null;
        _rt = null;
        _filters = null;
    }
    public bool DumpReason=false;
    bool CalculateVisible()
    {
        if (_canvas == null || !_canvas.enabled)
        {
            if (DumpReason)
                Log.LogError("CalculateDistance, canvas:{0},  enabled:{1}", _canvas, _canvas != null ? _canvas.enabled : false);
            return false;
        }
        if (_filters.Count > 0 && _rt != null)
        {
            foreach(Mask f in _filters)
            {
                // ERROR_RATE is passed as the allowance for every Mask check.
                if (!f.Contains(_rt, ERROR_RATE))
                {
                    if (DumpReason)
                        Log.LogError("CalculateDistance, filter not contains! f:{0}, rt:{1}", f, _rt);
                    return false;
                }
            }
        }
        return true;
    }
    void LateUpdate()
    {
        bool is_visible = CalculateVisible();
        if (is_visible)
            _t.localPosition = Vector3.zero;
        else
            _t.position = UIManager.HidePos;
    }
}
