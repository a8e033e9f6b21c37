// Stand-in for UnityEngine.ParticleSystem: keeps its timing; no particles are simulated.

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public float time { get; set; }

        public void Play() { }
        public void Stop() { }
    }
}
