// Stand-in for Unity's Time (UnityEngine): scaled and unscaled frame time, advanced by Host.Step.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            // Unlike Unity, deltaTime here is not capped by Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Clear()
        {
            deltaTime = time = unscaledDeltaTime = unscaledTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
