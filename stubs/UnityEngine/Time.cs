// Stand-in for UnityEngine.Time: game and real time advanced by Engine.RunFrame in fixed steps (deterministic).
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }
}
