// Stand-in for the Unity engine: UnityEngine.Time. Each frame lasts a fixed 1/60 s, so delays are deterministic.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameSeconds = 1f / 60f;

        private static double s_Time;
        private static double s_UnscaledTime;
        private static float s_TimeScale = 1f;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static double timeAsDouble => s_Time;

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = FrameSeconds;
            deltaTime = FrameSeconds * s_TimeScale;
            s_UnscaledTime += FrameSeconds;
            s_Time += deltaTime;
        }

        internal static void ResetState()
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            s_TimeScale = 1f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            frameCount = 0;
        }
    }
}
