// Stand-in for UnityEngine.Time: simulated clock advanced by EngineLoop frames (no wall clock).
namespace UnityEngine
{
    public static class Time
    {
        internal static double scaled, unscaled, fixedT, levelLoad;
        internal static bool inFixed;
        static float dt, udt, smooth, scale = 1f;
        static int frames;

        public static float time => (float)(inFixed ? fixedT : scaled);
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float unscaledDeltaTime => udt;
        /// <summary>
        /// Sums the simulated frame times, so it holds still within a frame. Unity reads a real
        /// clock instead, which keeps moving mid-frame and while time is scaled to zero.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaled;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float smoothDeltaTime => smooth;
        public static int frameCount => frames;
        public static float timeSinceLevelLoad => (float)(scaled - levelLoad);

        public static float timeScale
        {
            get => scale;
            set => scale = value < 0f ? 0f : value;
        }

        internal static void BeginFrame(float frameTime)
        {
            frames++;
            udt = frameTime;
            dt = frameTime * scale;
            unscaled += frameTime;
            scaled += dt;
            smooth = frames == 1 ? dt : smooth + (dt - smooth) * 0.2f;
        }

        internal static bool FixedStepDue()
        {
            if (fixedT + fixedDeltaTime > scaled + 1e-7) return false;
            fixedT += fixedDeltaTime;
            return true;
        }

        internal static void Reset()
        {
            scaled = unscaled = fixedT = levelLoad = 0;
            inFixed = false;
            dt = udt = smooth = 0f;
            scale = 1f;
            frames = 0;
            fixedDeltaTime = 0.02f;
        }
    }
}
