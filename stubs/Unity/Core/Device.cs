// Stand-in for UnityEngine.Screen, SystemInfo and QualitySettings (a 1920x1080 landscape phone by default).
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        internal static void Reset() { width = 1920; height = 1080; }
    }

    public static class SystemInfo
    {
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>Whether the device has a vibrator; a host may set it (back to true on Engine.Reset).</summary>
        public static bool supportsVibration { get; set; } = true;

        static SystemInfo() { Engine.AfterReset += () => supportsVibration = true; }
    }

    public static class QualitySettings
    {
        /// <summary>0 = full resolution textures, 1 = half, ...</summary>
        public static int masterTextureLimit { get; set; }
    }
}
