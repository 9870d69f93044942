/*
 * Stand-in for the engine's Screen: the size of the display, 1280x720.
 */
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
    }
}
