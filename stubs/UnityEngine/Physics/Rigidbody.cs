// Stand-in for UnityEngine.Rigidbody: a body moved each fixed step by gravity, forces and velocity, pushed out of solid colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Forces and torques add to pending accelerations or velocity changes, which PhysicsWorld's
    /// Step integrates once per fixed step before contacts are resolved.
    /// </summary>
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum CollisionDetectionMode { Discrete = 0, ContinuousDynamic = 2, ContinuousSpeculative = 3 }

    public class Rigidbody : Component
    {
        static Rigidbody() => PhysicsWorld.Init();

        public float mass { get; set; } = 1f;
        /// <summary>
        /// Fixed at Unity's default; Unity exposes it as angularDrag.
        /// </summary>
        const float AngularDrag = 0.05f;
        public bool useGravity { get; set; } = true;
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public float maxAngularVelocity { get; set; } = 7f;
        /// <summary>
        /// Stored only: every body moves by discrete steps, and the enum lacks Unity's Continuous =
        /// 1.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;

        [NonSerialized] Vector3 v, w, accel, dv, angAccel, dw;
        [NonSerialized] bool sleeping;

        public Vector3 velocity { get => v; set { v = value; sleeping = false; } }
        public Vector3 angularVelocity { get => w; set { w = value; sleeping = false; } }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void Sleep() { sleeping = true; v = w = accel = dv = angAccel = dw = Vector3.zero; }
        public void WakeUp() => sleeping = false;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: accel += force / mass; break;
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: dv += force / mass; break;
                default: dv += force; break;
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            sleeping = false;
            bool byInertia = mode == ForceMode.Force || mode == ForceMode.Impulse;
            if (byInertia)
            {
                Quaternion toLocal = Quaternion.Inverse(rotation * inertiaTensorRotation);
                Vector3 l = toLocal * torque, i = inertiaTensor;
                torque = Quaternion.Inverse(toLocal) * new Vector3(i.x > 0f ? l.x / i.x : 0f, i.y > 0f ? l.y / i.y : 0f, i.z > 0f ? l.z / i.z : 0f);
            }
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) angAccel += torque; else dw += torque;
        }

        // One fixed step: moves, then pushes the body out of the solid colliders it went into (no bounce, plain friction).
        internal void Step(float dt, List<Collider> solids)
        {
            if (isKinematic || sleeping) { accel = dv = angAccel = dw = Vector3.zero; return; }
            v += dv + (accel + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
            w += dw + angAccel * dt;
            accel = dv = angAccel = dw = Vector3.zero;
            v *= Math.Max(0f, 1f - drag * dt);
            w *= Math.Max(0f, 1f - AngularDrag * dt);
            if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
            transform.position += v * dt;
            if (w.sqrMagnitude > 0f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
            if (!detectCollisions) return;
            foreach (Collider own in GetComponentsInChildren<Collider>())
            {
                if (!own.Live || own.isTrigger || own.attachedRigidbody != this) continue;
                foreach (Collider other in solids)
                {
                    if (other.isTrigger || !other.Live || other.attachedRigidbody == this || !PhysicsWorld.Collides(own, other)) continue;
                    if (!Shape.Penetration(own.WorldShape(), other.WorldShape(), 0f, out Vector3 n, out float depth) || depth <= 0f) continue;
                    // Each body corrects only itself against the other, without weighing masses as
                    // Unity's solver does; friction uses Unity's default 0.6 and ignores physic
                    // materials, with no bounce.
                    transform.position += n * depth;
                    Rigidbody orb = other.attachedRigidbody;
                    Vector3 rel = v - (orb != null ? orb.v : Vector3.zero);
                    float into = Vector3.Dot(rel, n);
                    if (into >= 0f) continue;
                    Vector3 tangent = rel - n * into;
                    float slip = tangent.magnitude, friction = Math.Min(slip, 0.6f * -into);
                    v -= n * into + (slip > 0f ? tangent * (friction / slip) : Vector3.zero);
                }
            }
        }
    }
}
