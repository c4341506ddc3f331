// Stand-in for UnityEngine.Time. Time is simulated: Engine.Step advances it; unscaledTime is the unscaled sum.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time, s_DeltaTime, s_UnscaledTime, s_UnscaledDeltaTime, s_FixedTime;
        internal static bool s_InFixed;
        static float s_FixedDelta = 0.02f, s_TimeScale = 1f;

        public static float time => s_InFixed ? s_FixedTime : s_Time;
        /// <summary>Inside FixedUpdate this is fixedDeltaTime, as in Unity.</summary>
        public static float deltaTime => s_InFixed ? s_FixedDelta : s_DeltaTime;
        public static float unscaledTime => s_UnscaledTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float fixedDeltaTime { get { return s_FixedDelta; } set { s_FixedDelta = value; } }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0 ? 0 : value; } }
        public static int frameCount { get; private set; }
        public static float timeSinceLevelLoad => s_Time - Engine.s_LevelLoadTime;

        internal static void BeginFrame(float seconds)
        {
            frameCount++;
            s_UnscaledDeltaTime = seconds;
            s_UnscaledTime += seconds;
            // Unity caps a frame's deltaTime at Time.maximumDeltaTime; here the whole step length,
            // scaled by timeScale, is added with no cap.
            s_DeltaTime = seconds * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static void Reset()
        {
            s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = s_FixedTime = 0;
            s_InFixed = false; s_FixedDelta = 0.02f; s_TimeScale = 1f; frameCount = 0;
        }
    }
}
