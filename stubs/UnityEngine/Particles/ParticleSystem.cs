// Stand-in for UnityEngine.ParticleSystem: emits for its duration (again if looping), then its particles live out their lifetime; nothing drawn.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        float duration = 5f, startLifetime = 5f;
        bool loop = true, playOnAwake = true;
        [NonSerialized] bool emitting, alive;
        [NonSerialized] float time, lifeLeft;

        static ParticleSystem() { EngineLoop.AnimationStep += dt => { foreach (ParticleSystem p in EngineLoop.ActiveComponents<ParticleSystem>()) p.Advance(dt); }; }

        // Play, Stop and IsAlive act on this system and the ones below it, as Unity's withChildren default does.
        public void Play()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
            {
                if (!p.emitting) p.time = 0f;
                p.emitting = p.alive = true;
            }
        }

        public void Stop()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.StopEmitting();
        }

        public bool IsAlive()
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p.alive) return true;
            return false;
        }

        internal override void EngineAwake() { if (playOnAwake) Play(); }

        void StopEmitting()
        {
            if (!emitting) return;
            emitting = false;
            lifeLeft = startLifetime;
        }

        void Advance(float dt)
        {
            if (emitting)
            {
                time += dt;
                if (time < duration) return;
                if (loop && duration > 0f) time %= duration;
                else StopEmitting();
            }
            else if (alive && (lifeLeft -= dt) <= 0f) alive = false;
        }
    }
}
