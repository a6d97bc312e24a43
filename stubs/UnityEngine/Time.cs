// Stand-in for UnityEngine.Time: a fixed frame step (PlayerLoop.Step) scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_FixedTime;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f;

        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0f ? 0f : value; }
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : PlayerLoop.Step * s_TimeScale;
        public static float unscaledDeltaTime => PlayerLoop.Step;
        public static float fixedDeltaTime { get; set; } = PlayerLoop.Step;
        public static float time => (float)(s_InFixedStep ? s_FixedTime : s_Time);
        public static float unscaledTime => (float)s_Unscaled;
        public static int frameCount => PlayerLoop.FrameCount;

        /// <summary>Advances the clocks by one frame; returns how many fixed steps this frame runs.</summary>
        internal static int BeginFrame()
        {
            s_Time += PlayerLoop.Step * (double)s_TimeScale;
            s_Unscaled += PlayerLoop.Step;
            if (fixedDeltaTime <= 0f) return 0;
            int steps = (int)((s_Time - s_FixedTime + 1e-7) / fixedDeltaTime);
            if (steps > 8) { steps = 8; s_FixedTime = s_Time - steps * (double)fixedDeltaTime; }
            return steps;
        }

        /// <summary>Enters (advancing the fixed clock) or leaves one fixed step.</summary>
        internal static void FixedStep(bool enter)
        {
            if (enter) s_FixedTime += fixedDeltaTime;
            s_InFixedStep = enter;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_FixedTime = 0;
            s_TimeScale = 1f;
            fixedDeltaTime = PlayerLoop.Step;
        }
    }
}
