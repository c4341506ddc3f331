// Stand-in for UnityEngine.Screen, SystemInfo and QualitySettings (a 1920x1080 landscape phone by default).
using System;

namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi { get; set; } = 326f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }

        internal static void Reset() { width = 1920; height = 1080; dpi = 326f; orientation = ScreenOrientation.LandscapeLeft; fullScreen = true; }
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
