/*
 * Holds the texture for one resource id at a time, loads it through a SingleBundle, and raises its
 * listeners each time a load completes. Load can be called again with another id. Completions from
 * a bundle it has since moved away from are ignored.
 */
using UnityEngine;
using System;
using resource;

public class DynTexture : IDynTexture
{
    string _res_id;
    SingleBundle _bundle;
    Texture _tex;
    event Action _event;
    public override string ToString()
    {
        return string.Format("DynTexture, res_id:{0}, tex:{1}", _res_id, _tex);
    }

    public DynTexture()
    {
    }

    public DynTexture(string res_id)
    {
        Load(res_id, false);
    }

    public void Load(string res_id, bool is_fastest)
    {
        // Same id: nothing is reloaded. If the bundle is already loaded, the listeners are raised
        // again; otherwise the pending callback will raise them.
        if (_res_id == res_id)
        {
            if (_bundle != null && _bundle.IsDone)
            {
                OnLoadComplete(_bundle.item);
            }
            return;
        }

        _res_id = res_id;
        _bundle = BundleManager.GetBundle<SingleBundle>(res_id, is_fastest);
        // Cleared so that Texture returns null until the new bundle finishes, or when it failed,
        // instead of the previous id's texture.
        _tex = null;

        if (_bundle.IsDone)
        {
            OnLoadComplete(_bundle.item);
            return;
        }

        _bundle.item.SetCallback(OnLoadComplete);
    }

    void OnLoadComplete(DownloadItem item)
    {
        // Drops a late completion from an earlier bundle after Load has switched ids.
        if (_bundle != null && _bundle.item != item)
        {
            return;
        }

        if (!item.HasError)
        {
            if (item.IsDynamicAdded)
            {
                _tex = item.DynamicTexture;
            }
            else
            {
                _tex = item.MainObj as Texture;
            }
        }
        // Listeners fire even on error. Texture then keeps its previous value, which is null after
        // a Load of a new id.
        if (_event != null)
        {
            _event();
        }
    }

    public string res_id
    {
        get
        {
            return _res_id;
        }
    }

    public Texture Texture
    {
        get
        {
            return _tex;
        }
    }

    public void AddListener(Action callback)
    {
        _event += callback;
    }

    public void RemoveListener(Action callback)
    {
        _event -= callback;
    }

    public bool IsDone
    {
        get
        {
            return _bundle != null && _bundle.IsDone;
        }
    }
}
