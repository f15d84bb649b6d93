// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider: plain shapes placed by the transform.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        static Collider() => PhysicsWorld.Init();

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => go.GetComponentInParent<Rigidbody>();
        public Bounds bounds => Live ? WorldShape().Bounds : new Bounds();

        internal bool Live => enabled && !destroyed && go.activeInHier;
        internal abstract Shape WorldShape();

        internal static float MaxAbs(float a, float b) => Math.Max(Math.Abs(a), Math.Abs(b));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Shape WorldShape()
        {
            Vector3 s = Vector3.Scale(transform.lossyScale, size) * 0.5f;
            return Shape.Box(transform.TransformPoint(center), transform.rotation, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape WorldShape()
        {
            Vector3 s = transform.lossyScale, c = transform.TransformPoint(center);
            return Shape.Segment(c, c, radius * MaxAbs(MaxAbs(s.x, s.y), s.z));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override Shape WorldShape()
        {
            Vector3 s = transform.lossyScale, axis = Vector3.zero;
            axis[direction] = 1f;
            float r = radius * MaxAbs(s[(direction + 1) % 3], s[(direction + 2) % 3]);
            float half = Math.Max(0f, height * Math.Abs(s[direction]) * 0.5f - r);
            Vector3 c = transform.TransformPoint(center), d = transform.rotation * axis * half;
            return Shape.Segment(c - d, c + d, r);
        }
    }

    // No mesh data here: the collider is the unit box of its transform (scale the transform to size it).
    public class MeshCollider : Collider
    {
        internal override Shape WorldShape()
        {
            Vector3 s = transform.lossyScale * 0.5f;
            return Shape.Box(transform.position, transform.rotation, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
        }
    }
}
