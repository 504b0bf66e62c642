// Stand-in for Unity's UnityEngine API: Time, advanced one frame at a time by Host.
namespace UnityEngine
{
    public static class Time
    {
        private static double gameTime;
        private static double realTime;

        public static float time => (float)gameTime;
        public static float deltaTime => frameDelta * timeScale;
        public static float unscaledTime => (float)realTime;
        public static int frameCount { get; private set; }
        /// <summary>
        /// Fixed at 1 with no setter, unlike Unity, where timeScale can be set.
        /// </summary>
        public static float timeScale { get; } = 1f;
        internal static float frameDelta = 1f / 30f;

        internal static void Advance()
        {
            frameCount++;
            gameTime += (double)frameDelta * timeScale;
            realTime += frameDelta;
        }

        internal static void Reset()
        {
            gameTime = 0;
            realTime = 0;
            frameCount = 0;
        }
    }
}
