// Stand-in for UnityEngine.Time: the clock EngineLoop advances each frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_Time;
        internal static float s_DeltaTime;
        internal static float s_UnscaledTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_FixedTime;
        internal static float s_LevelLoadTime;
        internal static float s_SmoothDeltaTime;
        internal static int s_FrameCount;
        internal static bool s_InFixedUpdate;
        static float s_TimeScale = 1f;
        static float s_FixedDeltaTime = 0.02f;

        internal static void Reset()
        {
            s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = s_FixedTime = s_LevelLoadTime = s_SmoothDeltaTime = 0f;
            s_FrameCount = 0;
            s_InFixedUpdate = false;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            maximumDeltaTime = 0.3333333f;
        }

        public static float time { get { return s_InFixedUpdate ? s_FixedTime : s_Time; } }
        public static float deltaTime { get { return s_InFixedUpdate ? s_FixedDeltaTime : s_DeltaTime; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        public static float fixedTime { get { return s_FixedTime; } }
        public static float smoothDeltaTime { get { return s_SmoothDeltaTime; } }
        public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
        public static float realtimeSinceStartup { get { return EngineLoop.RealtimeSinceStartup; } }
        public static int frameCount { get { return s_FrameCount; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        public static float timeScale
        {
            get { return s_TimeScale; }
            // Unity accepts only 0 to 100 here and reports an error outside that range; this
            // setter clamps negatives to 0 and takes any larger value.
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime
        {
            get { return s_FixedDeltaTime; }
            set { s_FixedDeltaTime = value > 0.0001f ? value : 0.0001f; }
        }
    }
}
