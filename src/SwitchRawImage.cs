/*
 * Switches a RawImage to a new dynamic texture only once it has loaded, so the old picture stays
 * until then.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SwitchRawImage : MonoBehaviour
{
    IDynTexture _pending;
    Action _apply;

    public void SwitchTexture<T>(IDynTexture tex) where T : RawImage
    {
        if (_pending != null) _pending.RemoveListener(_apply);
        _pending = tex;
        _apply = () =>
        {
            if (tex.Texture == null || _pending != tex) return;
            tex.RemoveListener(_apply);
            _pending = null;
            GetComponent<T>().DynTexture = tex;
        };
        tex.AddListener(_apply);
        _apply();
    }
}
