/*
 * Small numeric helpers: plain distance between two points and a progress rate.
 */
using UnityEngine;

public static class MathUtils
{
    /// <summary>
    /// Euclidean distance, e.g. (0,0) to (3,4) gives 5.
    /// </summary>
    public static float DistanceReal(float x1, float y1, float x2, float y2)
    {
        float dx = x2 - x1, dy = y2 - y1;
        return Mathf.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// a of b as a rate clamped to 0..1; a total of 0 or less gives 0.
    /// </summary>
    public static float GetRate(float a, float b)
    {
        return b > 0 ? Mathf.Clamp01(a / b) : 0;
    }
}
