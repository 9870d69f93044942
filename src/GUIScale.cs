/*
 * Scales pixel sizes of the immediate-mode GUI, laid out for a 720-pixel-high screen, to the
 * current screen height.
 */
using UnityEngine;

public static class GUIScale
{
    public static int Scale(int v)
    {
        return v * Screen.height / 720;
    }
}
