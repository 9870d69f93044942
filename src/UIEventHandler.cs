/*
 * Base of the UI logic classes. The UIEventListener it is bound to feeds HandleEvent: the
 * lifecycle events become the hooks ("InitComp" the first time: OnInit then PostInit; "OnEnable":
 * OnShow then PostShow; "OnDisable": PostHide; "OnDestroy": OnTerm then PostTerm; "Update" each
 * frame while shown: OnUpdate then PostUpdate), and every event but "Update" then goes to
 * OnHandleEvent. Visible is true between "OnEnable" and "OnDisable".
 */
using UnityEngine.EventSystems;

public abstract class UIEventHandler : IUIEventListener
{
    bool _inited;
    bool _visible;
    bool _in_init_or_show;

    /// <summary>
    /// Shown: between the "OnEnable" and "OnDisable" events.
    /// </summary>
    public bool Visible { get { return _visible; } }

    /// <summary>
    /// True while OnInit or OnShow runs.
    /// </summary>
    public bool IsInitOrShow { get { return _in_init_or_show; } }

    public void HandleEvent(UIBehaviour sender, string type, UIEventData eventData)
    {
        switch (type)
        {
            case "InitComp":
                if (!_inited)
                {
                    _inited = true;
                    _in_init_or_show = true;
                    OnInit();
                    _in_init_or_show = false;
                    PostInit();
                }
                break;
            case "OnEnable":
                if (_visible) return;
                _visible = true;
                _in_init_or_show = true;
                OnShow();
                _in_init_or_show = false;
                PostShow();
                break;
            case "OnDisable":
                if (!_visible) return;
                _visible = false;
                PostHide();
                break;
            case "OnDestroy":
                if (!_inited) return;
                _inited = false;
                OnTerm();
                PostTerm();
                break;
            case "Update":
                if (_visible)
                {
                    OnUpdate();
                    PostUpdate();
                }
                return;
        }
        OnHandleEvent(sender, type, eventData);
    }

    protected virtual void OnHandleEvent(UIBehaviour sender, string type, UIEventData eventData) { }
    protected virtual void OnInit() { }
    protected virtual void OnShow() { }
    protected virtual void OnUpdate() { }
    protected virtual void OnTerm() { }
    protected virtual void PostInit() { }
    protected virtual void PostShow() { }
    protected virtual void PostHide() { }
    protected virtual void PostUpdate() { }
    protected virtual void PostTerm() { }
}
