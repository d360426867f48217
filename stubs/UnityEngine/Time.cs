// Stand-in for Unity's Time: game time advanced by Host.Frame (scaled by timeScale) and the fixed step.
namespace UnityEngine
{
    public static class Time
    {
        static float frameTime, scaledDelta;
        internal static float unscaledTimeNow, fixedTime;
        internal static bool inFixedStep;

        public static float time => inFixedStep ? fixedTime : frameTime;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : scaledDelta;
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float delta)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            unscaledTimeNow += delta;
            // No limit applies here, while Unity caps deltaTime at maximumDeltaTime, a third of a
            // second by default.
            scaledDelta = delta * timeScale;
            frameTime += scaledDelta;
        }

        internal static void Reset()
        {
            frameTime = scaledDelta = unscaledTimeNow = fixedTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            inFixedStep = false;
        }
    }
}
