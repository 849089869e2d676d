// Stand-in for Unity's UnityEngine.Time (engine not available here): advances with Host's frames only, never the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        internal static double sTime;
        static float sDeltaTime = Host.FrameTime;
        static float sTimeScale = 1f;

        public static float deltaTime
        {
            get { return Host.sInFixed ? 0.02f : sDeltaTime; }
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
        }

        internal static void Reset()
        {
            sTime = 0;
            sTimeScale = 1f;
            sDeltaTime = Host.FrameTime;
        }
    }
}
