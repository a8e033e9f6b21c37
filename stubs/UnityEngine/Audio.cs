// Stand-in for UnityEngine.AudioSource and AudioClip: a source keeps its clip, settings and play state and logs each play, stop, pause and resume; no sound is made.

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>Paused by Pause and not yet resumed (the stand-in's own state, for the host and tests).</summary>
        public bool paused { get; private set; }

        public void Play()
        {
            isPlaying = true;
            paused = false;
            Log("Play" + Clip(clip) + (loop ? " loop" : "") + " volume " + volume);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            isPlaying = true;
            Log("PlayOneShot" + Clip(clip) + " volume " + volume * volumeScale);
        }

        public void Stop()
        {
            if (!isPlaying && !paused) return;
            isPlaying = paused = false;
            Log("Stop" + Clip(clip));
        }

        public void Pause()
        {
            if (!isPlaying) return;
            isPlaying = false;
            paused = true;
            Log("Pause" + Clip(clip));
        }

        public void UnPause()
        {
            if (!paused) return;
            isPlaying = true;
            paused = false;
            Log("UnPause" + Clip(clip));
        }

        static string Clip(AudioClip c) => c ? " " + c.name : "";
        void Log(string what) => Debug.Log("AudioSource " + name + ": " + what + (mute ? " (muted)" : ""));
    }
}
