// Stand-in for UnityEngine.Time (Unity engine API, not available here): the clocks that EngineLoop.RunFrame advances.
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        /// <summary>
        /// Unity has no such reset; this puts every clock, the fixed step and the time scale back
        /// to their startup values.
        /// </summary>
        internal static void Reset()
        {
            time = deltaTime = smoothDeltaTime = fixedTime = realtimeSinceStartup = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            s_TimeScale = 1f;
        }
    }
}
