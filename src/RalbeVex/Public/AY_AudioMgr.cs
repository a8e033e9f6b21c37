/*
 * All state is static and shared: a persisted sound switch, read once on first use, a list of mute
 * tags, and two AudioSources created together on the first play. Sounds must pass both the switch
 * and the tag list, while music follows only the tags, through the source's mute flag. So
 * switching sound off stops and blocks sounds but leaves music playing.
 */
using System.Collections.Generic;
using UnityEngine;
using RalbeVex.Private;

namespace RalbeVex.Public
{
    /// <summary>
    /// Background music and sound effects, by clip name (a path under Resources, e.g. "OnClickCB/2").
    /// The sound switch is kept in AY_Data "sys"/"sound_mute"; SetAudioMute silences everything while
    /// any tag holds it (e.g. during a native share). On Android, PlaySound goes to the native sound
    /// pool; every other sound is Unity audio.
    /// </summary>
    public class AY_AudioMgr
    {
        private const string logTag = "audio";
        private const string KEY_SOUND_MUTE = "sound_mute";

        private static bool initialized = false;
        /// <summary>
        /// Cached copy of the stored switch, valid only once initialized is true, which is why
        /// every read goes through soundMute.
        /// </summary>
        private static bool isSoundMute = false;
        /// <summary>
        /// Works as a set: each tag is added at most once, so a single unmute call clears a tag
        /// however many times it was muted.
        /// </summary>
        private static List<string> muteTags = new List<string>();
        private static AudioSource musicSource;
        private static AudioSource soundSource;
        private static float musicVol = 1f;

        /// <summary>
        /// Read on each PlaySoundByUnity call and applied per clip, so a change affects the next
        /// sound only; it is not passed to AY_Android.PlaySound.
        /// </summary>
        public static float soundVolume = 1f;

        public static float musicVolume {
            get {
                return musicVol;
            }
            set {
                musicVol = value;
                if (musicSource != null) {
                    musicSource.volume = value;
                }
            }
        }

        public static void Init()
        {
            // False is the default, so a fresh install starts with sound on.
            isSoundMute = AY_Data.GetBool("sys", KEY_SOUND_MUTE, false);
            initialized = true;
        }

        public static bool soundMute {
            get {
                if (!initialized) {
                    Init();
                }
                return isSoundMute;
            }
            set {
                isSoundMute = value;
                initialized = true;
                // Saved at once, so the choice outlives the process.
                AY_Data.SetBool("sys", KEY_SOUND_MUTE, value, true);
                if (value) {
                    // Only Unity one-shots on soundSource are cut; a sound already handed to
                    // AY_Android is not stopped here.
                    StopSound();
                }
            }
        }

        public static void SetAudioMute(string tag, bool mute)
        {
            if (mute) {
                if (!muteTags.Contains(tag)) {
                    muteTags.Add(tag);
                }
            } else {
                muteTags.Remove(tag);
            }
            // CreateSources makes both sources at once, so a non-null musicSource means
            // soundSource exists too; before that, CreateSource applies the current tag state to
            // new sources.
            if (musicSource != null) {
                musicSource.mute = IsAudioMuted();
                soundSource.mute = IsAudioMuted();
            }
        }

        // The music and sound sources live on objects of their own that outlast the scenes.
        private static void CreateSources()
        {
            if (musicSource != null) {
                return;
            }
            musicSource = CreateSource("AY_Music");
            soundSource = CreateSource("AY_Sound");
        }

        private static AudioSource CreateSource(string name)
        {
            GameObject go = new GameObject(name);
            // Without this the next scene load would destroy the object, leaving the static fields
            // pointing at a destroyed source.
            Object.DontDestroyOnLoad(go);
            AudioSource source = go.AddComponent<AudioSource>();
            source.mute = IsAudioMuted();
            return source;
        }

        private static bool IsAudioMuted()
        {
            return muteTags.Count > 0;
        }

        #region Music
        public static void PlayMusic(string musicName, bool loop)
        {
            AY_DebugForAY.LogFormat(logTag, "PlayMusic {0} loop:{1} volume:{2} muted:{3}", musicName, loop, musicVolume, IsAudioMuted());
            CreateSources();
            // Each call replaces the current clip; a missing path loads null and the source then
            // plays nothing.
            musicSource.clip = Resources.Load<AudioClip>(musicName);
            musicSource.loop = loop;
            musicSource.volume = musicVolume;
            musicSource.Play();
        }

        public static void StopMusic()
        {
            if (musicSource != null) {
                musicSource.Stop();
            }
        }

        public static void PauseMusic()
        {
            if (musicSource != null) {
                musicSource.Pause();
            }
        }

        public static void ResumeMusic()
        {
            if (musicSource != null) {
                musicSource.UnPause();
            }
        }
        #endregion

        #region Sound
        public static void PlaySound(string soundName)
        {
            // The gate runs before the platform split, so native sounds also obey the switch and
            // the mute tags.
            if (!CanPlaySound(soundName)) {
                return;
            }
            if (Application.platform == RuntimePlatform.Android) {
                AY_Android.PlaySound(soundName);
            } else {
                PlaySoundByUnity(soundName);
            }
        }

        /// <summary>
        /// Goes straight to the Unity path even on Android, so the clip plays on soundSource and
        /// StopSound can cut it.
        /// </summary>
        public static void PlayLongSound(string soundName)
        {
            PlaySoundByUnity(soundName);
        }

        public static void PlaySoundByUnity(string soundName)
        {
            if (!CanPlaySound(soundName)) {
                return;
            }
            CreateSources();
            soundSource.PlayOneShot(Resources.Load<AudioClip>(soundName), soundVolume);
        }

        public static void StopSound()
        {
            if (soundSource != null) {
                soundSource.Stop();
            }
        }

        private static bool CanPlaySound(string soundName)
        {
            // Reading soundMute runs Init the first time, so the stored switch is loaded before
            // the first sound plays.
            return !string.IsNullOrEmpty(soundName) && !soundMute && !IsAudioMuted();
        }
        #endregion
    }
}
