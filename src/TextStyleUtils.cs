/*
 * Colours of the named text styles.
 */
using UnityEngine;

public static class TextStyleUtils
{
    public static Color GetColor(TextStyleId id)
    {
        switch (id)
        {
            case TextStyleId.Title: return new Color(1f, 0.85f, 0.4f, 1f);
            default: return Color.white;
        }
    }
}
