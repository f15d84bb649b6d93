// Stand-in for UnityEngine.Video.VideoPlayer and VideoClip: plays for the clip's length in real time, nothing shown.
using System;

namespace UnityEngine.Video
{
    // Host: new VideoClip { length = seconds }.
    public sealed class VideoClip : Object
    {
        public double length { get; set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public VideoClip clip;
        public bool isLooping, playOnAwake = true;
        [NonSerialized] double position;

        public event EventHandler loopPointReached;

        static VideoPlayer() { EngineLoop.AnimationStep += dt => { foreach (VideoPlayer v in EngineLoop.ActiveComponents<VideoPlayer>()) v.Advance(Time.unscaledDeltaTime); }; }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip != null && isActiveAndEnabled) isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
            position = 0;
        }

        internal override void EngineEnable() { if (playOnAwake) Play(); }
        internal override void EngineDisable() => Stop();

        void Advance(float dt)
        {
            if (!isPlaying) return;
            position += dt;
            if (position < clip.length) return;
            if (isLooping && clip.length > 0) position %= clip.length;
            else isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}
