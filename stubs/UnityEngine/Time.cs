/*
 * Stand-in for the engine's Time: the frame clocks that PlayerLoop.Step advances, and the real
 * time since start-up.
 */
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch s_Watch = Stopwatch.StartNew();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        public static float realtimeSinceStartup { get { return (float)s_Watch.Elapsed.TotalSeconds; } }

        /// <summary>
        /// Unity caps deltaTime at Time.maximumDeltaTime; this stub passes dt through uncapped,
        /// scaled only by timeScale.
        /// </summary>
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
    }
}
