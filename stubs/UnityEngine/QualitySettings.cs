/*
 * Stand-in for the engine's QualitySettings: the current level among the stock six quality levels
 * (0 Fastest to 5 Fantastic). It starts at 1, the level the project's settings give its builds
 * (QualityControl holds it there and reports any other).
 */

namespace UnityEngine
{
    public static class QualitySettings
    {
        static int s_Level = 1;

        public static int GetQualityLevel() { return s_Level; }

        public static void SetQualityLevel(int index) { s_Level = Mathf.Clamp(index, 0, 5); }
    }
}
