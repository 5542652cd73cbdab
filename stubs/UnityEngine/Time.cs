// Stands in for UnityEngine.Time: a virtual clock that moves 1/30 s each frame.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 30f;
        static double now;
        static readonly System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();

        public static float time
        {
            get { return (float)now; }
        }

        public static double timeAsDouble
        {
            get { return now; }
        }

        public static float deltaTime
        {
            get { return FrameStep * timeScale; }
        }

        public static float unscaledDeltaTime
        {
            get { return FrameStep; }
        }

        public static float unscaledTime
        {
            get { return (float)now; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)now; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(now - levelLoadTime); }
        }

        internal static double levelLoadTime;

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            now += FrameStep;
        }
    }
}
