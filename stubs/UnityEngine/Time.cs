// Stand-in for UnityEngine.Time: fixed game time, each frame advancing time by 1/60 s.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_time;

        public static float time
        {
            get { return s_time; }
            internal set { s_time = value; }
        }

        public static float deltaTime
        {
            get { return 1f / 60f; }
        }

        public static float fixedDeltaTime
        {
            get { return 0.02f; }
        }
    }
}
