/*
 * Binds a UI object to its handler. SetHandler retires the old handler ("OnDisable" if it was
 * shown, then "OnDestroy") and starts the new one: "InitComp" from the listener, "InitComp" from
 * each control below that reports here (a ToggleGroup before other controls on one object), and
 * "OnEnable" when the object is active. The engine's OnEnable/OnDisable/OnDestroy messages send
 * those events, Update sends "Update" while shown, and the events of the controls below are
 * passed on to the handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIEventListener : UIBehaviour, IUIEventListener
{
    IUIEventListener _handler;
    bool _shown;

    public IUIEventListener GetHandler()
    {
        return _handler;
    }

    public void SetHandler(IUIEventListener handler)
    {
        if (_handler == handler) return;
        var old = _handler;
        _handler = null;
        if (old != null)
        {
            if (_shown) old.HandleEvent(this, "OnDisable", null);
            old.HandleEvent(this, "OnDestroy", null);
        }
        _shown = false;
        _handler = handler;
        if (handler == null) return;

        handler.HandleEvent(this, "InitComp", null);
        var senders = new Dictionary<GameObject, UIBehaviour>();
        var comps = new List<UIBehaviour>();
        GetComponentsInChildren(true, comps);
        foreach (var c in comps)
        {
            if (!(c is Selectable || c is ToggleGroup) || !ReportsHere(c)) continue;
            if (!senders.ContainsKey(c.gameObject) || c is ToggleGroup) senders[c.gameObject] = c;
        }
        foreach (var c in senders.Values)
            if (_handler == handler) handler.HandleEvent(c, "InitComp", null);
        if (_handler == handler && IsActive()) OnEnable();
    }

    bool ReportsHere(UIBehaviour c)
    {
        for (Transform t = c.transform; t != null; t = t.parent)
        {
            var l = t.GetComponent(typeof(IUIEventListener)) as IUIEventListener;
            if (l != null) return l == (IUIEventListener)this;
        }
        return false;
    }

    public void HandleEvent(UIBehaviour sender, string type, UIEventData eventData)
    {
        if (_handler != null) _handler.HandleEvent(sender, type, eventData);
    }

    protected override void OnEnable()
    {
        if (_handler == null || _shown) return;
        _shown = true;
        _handler.HandleEvent(this, "OnEnable", null);
    }

    protected override void OnDisable()
    {
        if (_handler == null || !_shown) return;
        _shown = false;
        _handler.HandleEvent(this, "OnDisable", null);
    }

    protected override void OnDestroy()
    {
        SetHandler(null);
    }

    void Update()
    {
        if (_shown) _handler.HandleEvent(this, "Update", null);
    }
}
