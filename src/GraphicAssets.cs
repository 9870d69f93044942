/*
 * Shared materials of the UI graphics; the screenshot backdrop draws with
 * backgroundGraphicMaterial (null draws with the default material).
 */
using UnityEngine;

public static class GraphicAssets
{
    public static Material backgroundGraphicMaterial;
}
