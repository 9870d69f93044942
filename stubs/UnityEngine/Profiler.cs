/*
 * Stand-in for the engine's Profiler (old generation, in UnityEngine): the memory figures come
 * from this process's managed heap and working set, and an object's runtime size from the data it
 * holds.
 */
using System;

namespace UnityEngine
{
    public static class Profiler
    {
        /// <summary>No profiler is attached to a player here unless the host turns this on.</summary>
        public static bool enabled { get; set; }

        public static uint usedHeapSize { get { return ToUInt(GC.GetTotalMemory(false)); } }

        public static uint GetMonoHeapSize() { return ToUInt(GC.GetGCMemoryInfo().HeapSizeBytes); }

        public static uint GetMonoUsedSize() { return usedHeapSize; }

        public static uint GetTotalAllocatedMemory() { return usedHeapSize; }

        public static uint GetTotalReservedMemory() { return ToUInt(Math.Max(Environment.WorkingSet, GC.GetTotalMemory(false))); }

        public static uint GetTotalUnusedReservedMemory()
        {
            long used = GC.GetTotalMemory(false);
            return ToUInt(Math.Max(Environment.WorkingSet, used) - used);
        }

        /// <summary>Bytes of pixel, sample or vertex data the object holds; 0 for other objects.</summary>
        public static int GetRuntimeMemorySize(Object o)
        {
            if (o is Texture) return ((Texture)o).width * ((Texture)o).height * 4;
            if (o is AudioClip) return ((AudioClip)o).dataSize;
            if (o is Mesh) return ((Mesh)o).dataSize;
            return 0;
        }

        static uint ToUInt(long v) { return (uint)Math.Min(v, uint.MaxValue); }
    }
}
