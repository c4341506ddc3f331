// Stand-in for the CaptureAndSave screenshot plugin: src/ only imports its namespace and asks for the
// device's RAM, which here is this machine's total memory (MemTotal of /proc/meminfo, else what the runtime reports).
using System;
using System.IO;

namespace CaptureAndSave
{
    internal static class Namespace { }
}

namespace CaptureAndSaveLib
{
    public static class RamMemoryUtil
    {
        /// <summary>Total RAM in bytes.</summary>
        public static long TotalRamMemory
        {
            get
            {
                try
                {
                    foreach (string line in File.ReadLines("/proc/meminfo"))
                        if (line.StartsWith("MemTotal:"))
                            return long.Parse(line.Substring(9).Trim().Split(' ')[0]) * 1024;
                }
                catch (Exception) { }
                return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
            }
        }
    }
}
