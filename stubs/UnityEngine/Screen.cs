/*
 * Stand-in for the engine's Screen: the size of the display, which the host sets.
 */
namespace UnityEngine
{
    public static partial class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
