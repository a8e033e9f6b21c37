// Stand-in for UnityEngine.ParticleSystem: keeps its timing and play state; no particles are simulated.

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float duration { get; set; } = 5f;
        public float startLifetime { get; set; } = 5f;
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
