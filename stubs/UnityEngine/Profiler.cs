// Stand-in for UnityEngine.Profiling.Profiler (engine not available here): memory figures from the .NET runtime unless the host sets them.
using System;

namespace UnityEngine.Profiling;

public static class Profiler
{
    // Host-set figures in bytes; null means "ask the runtime".
    public static long? MonoUsedSize, TotalReservedMemory, TotalAllocatedMemory, TotalUnusedReservedMemory;

    public static long GetMonoUsedSize() => MonoUsedSize ?? GC.GetTotalMemory(false);
    public static long GetTotalReservedMemory() => TotalReservedMemory ?? Environment.WorkingSet;
    public static long GetTotalAllocatedMemory() => TotalAllocatedMemory ?? GC.GetTotalMemory(false);
    public static long GetTotalUnusedReservedMemory() => TotalUnusedReservedMemory ?? Math.Max(0, GetTotalReservedMemory() - GetTotalAllocatedMemory());

    internal static void ResetState() => MonoUsedSize = TotalReservedMemory = TotalAllocatedMemory = TotalUnusedReservedMemory = null;
}
