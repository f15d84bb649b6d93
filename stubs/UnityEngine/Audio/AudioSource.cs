// Stand-in for UnityEngine.AudioSource and AudioClip: playback position and state in simulated real time, nothing heard.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Only the sample count and rate are kept, so Create drops the channels and stream
        /// arguments, which Unity stores on the clip.
        /// </summary>
        int sampleCount = 44100, rate = 44100;

        AudioClip() { }

        public float length => (float)sampleCount / rate;

        // Host: a clip of lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, sampleCount = lengthSamples, rate = frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, maxDistance = 500f, dopplerLevel = 1f;
        public bool loop, playOnAwake = true, ignoreListenerPause;
        public AudioMixerGroup outputAudioMixerGroup;

        [NonSerialized] bool playing, paused, seeked;
        [NonSerialized] float position, delay;
        [NonSerialized] readonly List<float> oneShots = new List<float>();

        static AudioSource() { EngineLoop.AnimationStep += dt => { foreach (AudioSource s in EngineLoop.ActiveComponents<AudioSource>()) s.Advance(Time.unscaledDeltaTime); }; }

        public bool isPlaying => !paused && (playing || oneShots.Count > 0);

        public float time
        {
            get => position;
            set { position = Math.Max(0f, value); seeked = true; }
        }

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            if (!CanPlay()) return;
            if (clip == null) return;
            if (playing && !paused && !seeked) position = 0f;
            seeked = false;
            playing = true;
            paused = false;
            this.delay = delay;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            if (CanPlay()) oneShots.Add(clip.length);
        }

        public void Stop()
        {
            playing = paused = false;
            position = delay = 0f;
            oneShots.Clear();
        }

        public void Pause() => paused = playing || oneShots.Count > 0;
        public void UnPause() => paused = false;

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        internal override void EngineEnable() { if (playOnAwake) Play(); }
        internal override void EngineDisable() => Stop();

        void Advance(float dt)
        {
            if (paused) return;
            // A negative pitch still moves the position forward here; Unity plays the clip in
            // reverse.
            float step = dt * Math.Abs(pitch);
            for (int i = oneShots.Count - 1; i >= 0; i--)
                if ((oneShots[i] -= step) <= 0f) oneShots.RemoveAt(i);
            if (!playing) return;
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f) return;
                step = -delay * Math.Abs(pitch);
                delay = 0f;
            }
            float len = clip != null ? clip.length : 0f;
            position += step;
            if (position < len) return;
            if (loop && len > 0f) position %= len;
            else { playing = false; position = 0f; }
        }
    }
}
