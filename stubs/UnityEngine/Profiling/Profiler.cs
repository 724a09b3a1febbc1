// Stand-in for the Unity engine: UnityEngine.Profiling.Profiler, reporting this process's managed memory.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        /// <summary>Bytes of managed memory in use.</summary>
        public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);

        /// <summary>Bytes of memory the process holds for the managed heap.</summary>
        public static long GetTotalReservedMemoryLong() => GC.GetGCMemoryInfo().HeapSizeBytes;
    }
}
