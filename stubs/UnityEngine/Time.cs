// Stand-in for Unity's UnityEngine.Time (engine not available here): advances with Host's frames only, never the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static double sTime;
        static double sUnscaledTime;
        static float sDeltaTime = Host.FrameTime;
        static float sTimeScale = 1f;

        public static float deltaTime
        {
            get { return Host.sInFixed ? 0.02f : sDeltaTime; }
        }

        public static float unscaledDeltaTime
        {
            get { return Host.FrameTime; }
        }

        public static float time
        {
            get { return (float)sTime; }
        }

        public static float unscaledTime
        {
            get { return (float)sUnscaledTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)sUnscaledTime; }
        }

        public static int frameCount
        {
            get { return Host.frameCount; }
        }

        public static float timeScale
        {
            get { return sTimeScale; }
            set { sTimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance()
        {
            sDeltaTime = Host.FrameTime * sTimeScale;
            sTime += sDeltaTime;
            sUnscaledTime += Host.FrameTime;
        }

        internal static void Reset()
        {
            sTime = 0;
            sUnscaledTime = 0;
            sTimeScale = 1f;
            sDeltaTime = Host.FrameTime;
        }
    }
}
