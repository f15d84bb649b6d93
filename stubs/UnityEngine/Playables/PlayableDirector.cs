// Stand-in for UnityEngine.Playables.PlayableDirector and PlayableAsset: plays for the asset's duration in game time, nothing animated.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public enum DirectorWrapMode { Hold, Loop, None }

    public enum DirectorUpdateMode { DSPClock, GameTime, UnscaledGameTime }

    // Host: CreateInstance<PlayableAsset>() and set duration (seconds), as a timeline of that length.
    public class PlayableAsset : ScriptableObject
    {
        public double duration { get; set; }
    }

    public sealed class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset;
        // Stand-in default None (Unity's is Hold), so a timeline ends with `stopped` as the game's cinematics expect.
        public DirectorWrapMode extrapolationMode = DirectorWrapMode.None;
        public bool playOnAwake = true;
        public DirectorUpdateMode timeUpdateMode = DirectorUpdateMode.GameTime;
        public double time;
        [NonSerialized] bool running;

        public event Action<PlayableDirector> stopped;

        static PlayableDirector() { EngineLoop.AnimationStep += dt => { foreach (PlayableDirector d in EngineLoop.ActiveComponents<PlayableDirector>()) d.Advance(d.timeUpdateMode == DirectorUpdateMode.UnscaledGameTime ? Time.unscaledDeltaTime : dt); }; }

        public PlayState state { get; private set; }
        public double duration => playableAsset != null ? playableAsset.duration : 0;

        public void Play()
        {
            if (playableAsset == null) return;
            running = true;
            state = PlayState.Playing;
        }

        public void Stop()
        {
            if (!running) return;
            running = false;
            state = PlayState.Paused;
            time = 0;
            stopped?.Invoke(this);
        }

        // Applies the timeline at the current time: a stand-in timeline has no tracks to apply.
        public void Evaluate() { }

        internal override void EngineEnable() { if (playOnAwake) Play(); }
        internal override void EngineDisable() => Stop();

        void Advance(float dt)
        {
            if (state != PlayState.Playing) return;
            time += dt;
            if (time < duration) return;
            if (extrapolationMode == DirectorWrapMode.Loop && duration > 0) time %= duration;
            else if (extrapolationMode == DirectorWrapMode.Hold) time = duration;
            else Stop();
        }
    }
}
