// Stands in for UnityEngine.Time: a virtual clock that moves 1/30 s each frame.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 30f;
        static double now;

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

        public static float realtimeSinceStartup
        {
            get { return (float)now; }
        }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            // Adds a full step whatever timeScale is; Unity's Time.time slows with timeScale.
            now += FrameStep;
        }
    }
}
