/*
 * A bar that shows Value (0..1) of its full width: its rect is clipped to that part.
 */
using UnityEngine;

public class ClipSlider : MonoBehaviour
{
    float _value;
    float _full_width = -1;

    public float Value
    {
        get { return _value; }
        set
        {
            _value = Mathf.Clamp01(value);
            var rt = transform as RectTransform;
            if (rt == null) return;
            if (_full_width < 0) _full_width = rt.rect.width;
            var size = rt.sizeDelta;
            size.x += _full_width * _value - rt.rect.width;
            rt.sizeDelta = size;
        }
    }
}
