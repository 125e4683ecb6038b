// Stands in for Unity's Time (UnityEngine): the frame clock that EngineHost advances, 1/60 s a frame.
namespace UnityEngine
{
    public static class Time
    {
        // Scaled time as a double, so long runs compare WaitForSeconds ends exactly enough.
        internal static double now;
        internal static float frameDelta;

        /// <summary>The scaled length of this frame; 0.02 (fixedDeltaTime) inside FixedUpdate and the physics step.</summary>
        public static float deltaTime => EngineHost.inFixedStep ? fixedDeltaTime : frameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time => (float)now;
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }
}
