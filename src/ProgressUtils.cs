/*
 * Helpers over IProgress.
 */
public static class ProgressUtils
{
    /// <summary>
    /// Loaded over total, from 0 to 1; 0 while the total is not known (0 or less).
    /// </summary>
    public static float GetRate(this IProgress p)
    {
        float total = p.GetTotal();
        if (total <= 0)
            return 0;
        return UnityEngine.Mathf.Clamp01(p.GetLoaded() / total);
    }
}
