/*
 * Stand-in for the engine's Caching, the engine's own download cache. The stand-in keeps no such
 * cache (the project caches files itself), so nothing is occupied.
 */
namespace UnityEngine
{
    public static class Caching
    {
        public static long spaceOccupied { get { return 0; } }
        public static long maximumAvailableDiskSpace { get; set; } = 4L << 30;
    }
}
