// Stand-in for the Unity engine (UnityEngine.Profiling): Profiler memory figures, from the .NET runtime (the old uint signatures the code assigns).
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        private static uint Clamp(long v) { return (uint)Math.Min(v, uint.MaxValue); }

        public static uint usedHeapSize { get { return Clamp(GC.GetTotalMemory(false)); } }
        public static uint GetTotalAllocatedMemory() { return Clamp(GC.GetTotalMemory(false)); }
        public static uint GetTotalReservedMemory() { return Clamp(GC.GetGCMemoryInfo().HeapSizeBytes); }
        public static uint GetMonoUsedSize() { return Clamp(GC.GetTotalMemory(false)); }
        public static uint GetMonoHeapSize() { return Clamp(GC.GetGCMemoryInfo().HeapSizeBytes); }
    }
}
