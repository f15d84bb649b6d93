// Stand-in for UnityEngine.CharacterController: an upright capsule that Move pushes out of solid colliders it overlaps, then slides along them (up, side, down passes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        const float Gap = 0.01f;

        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        /// <summary>
        /// Move and Pass never read skinWidth, and the distance kept from solids is the fixed Gap.
        /// Unity's controller uses the skin width as the depth to which other colliders may
        /// penetrate it.
        /// </summary>
        public float skinWidth { get; set; } = 0.08f;
        public float minMoveDistance { get; set; } = 0.001f;

        [NonSerialized] CollisionFlags flags;

        public bool isGrounded => (flags & CollisionFlags.Below) != 0;

        internal override Shape WorldShape() => ShapeAt(transform.position);

        Shape ShapeAt(Vector3 pos)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * MaxAbs(s.x, s.z), half = Math.Max(0f, height * Math.Abs(s.y) * 0.5f - r);
            Vector3 c = pos + (transform.TransformPoint(center) - transform.position);
            return Shape.Segment(c - Vector3.up * half, c + Vector3.up * half, r);
        }

        public CollisionFlags Move(Vector3 motion)
        {
            if (!Live)
            {
                Debug.LogError("CharacterController.Move called on inactive controller");
                return CollisionFlags.None;
            }
            if (motion.magnitude < minMoveDistance) return flags;
            Vector3 pos = transform.position;
            Shape s0 = ShapeAt(pos);
            Bounds reach = s0.Bounds;
            reach.Expand(2f * (motion.magnitude + stepOffset + Gap));
            var solids = new List<KeyValuePair<Collider, Shape>>();
            foreach (Collider c in EngineLoop.ActiveComponents<Collider>())
            {
                if (c == this || !c.Live || c.isTrigger || !PhysicsWorld.Collides(this, c)) continue;
                Shape o = c.WorldShape();
                if (o.Bounds.Intersects(reach)) solids.Add(new KeyValuePair<Collider, Shape>(c, o));
            }
            foreach (var o in solids) // overlap recovery: out of a solid it overlaps (a carriage rising into it)
                if (Shape.Penetration(ShapeAt(pos), o.Value, 0f, out Vector3 n, out float depth) && depth > 0f) pos += n * (depth + Gap);
            var hits = new List<ControllerColliderHit>();
            bool wasGrounded = isGrounded;
            CollisionFlags f = CollisionFlags.None;
            Vector3 side = new Vector3(motion.x, 0f, motion.z);
            if (motion.y > 0f) f |= Pass(ref pos, Vector3.up * motion.y, 0, solids, hits);
            float lift = 0f;
            if (side.sqrMagnitude > 0f)
            {
                if (wasGrounded && stepOffset > 0f)
                {
                    Vector3 before = pos;
                    Pass(ref pos, Vector3.up * stepOffset, 0, solids, null);
                    lift = pos.y - before.y;
                }
                f |= Pass(ref pos, side, 1, solids, hits);
            }
            float down = Math.Max(0f, -motion.y) + lift;
            if (down > 0f)
            {
                CollisionFlags d = Pass(ref pos, Vector3.down * down, 2, solids, hits);
                if (motion.y < 0f || (d & CollisionFlags.Below) != 0) f |= d;
            }
            flags = f;
            transform.position = pos;
            foreach (ControllerColliderHit h in hits) MessageDispatch.Send(this, "OnControllerColliderHit", h);
            return f;
        }

        // One pass: mode 0 stops at the first contact, 1 slides along it (no climbing past the slope limit),
        // 2 (downward) stops on walkable ground and slides down steeper ground.
        CollisionFlags Pass(ref Vector3 pos, Vector3 move, int mode, List<KeyValuePair<Collider, Shape>> solids, List<ControllerColliderHit> hits)
        {
            CollisionFlags f = CollisionFlags.None;
            float walkable = (float)Math.Cos(slopeLimit * Mathf.Deg2Rad);
            for (int i = 0; i < 4; i++)
            {
                float dist = move.magnitude;
                if (dist < 1e-6f) break;
                Vector3 dir = move / dist;
                Shape s = ShapeAt(pos);
                float best = float.MaxValue;
                int hit = -1;
                for (int k = 0; k < solids.Count; k++)
                {
                    float t = Shape.Sweep(s, dir, dist, solids[k].Value, Gap);
                    if (t >= 0f && t < best && (t > 0f || Shape.Approaching(s, dir, solids[k].Value))) { best = t; hit = k; }
                }
                if (hit < 0) { pos += move; break; }
                pos += dir * best;
                s = ShapeAt(pos);
                Shape.Contact(s, solids[hit].Value, out Vector3 n, out Vector3 point);
                CollisionFlags kind = n.y > 1e-3f && point.y <= s.a.y + 1e-3f ? CollisionFlags.Below
                    : n.y < -1e-3f && point.y >= s.b.y - 1e-3f ? CollisionFlags.Above : CollisionFlags.Sides;
                f |= kind;
                if (hits != null && !hits.Exists(h => h.collider == solids[hit].Key))
                    hits.Add(new ControllerColliderHit(solids[hit].Key, n));
                move = dir * (dist - best);
                if (mode == 0 || (mode == 2 && n.y >= walkable)) break;
                float into = Vector3.Dot(move, n);
                if (into < 0f) move -= n * into;
                if (mode == 1 && n.y < walkable && move.y > 0f)
                {
                    move.y = 0f;
                    Vector3 wall = new Vector3(n.x, 0f, n.z).normalized;
                    into = Vector3.Dot(move, wall);
                    if (into < 0f) move -= wall * into;
                }
            }
            return f;
        }
    }

    /// <summary>
    /// Only the collider and the contact normal are carried. Unity's hit also reports the point,
    /// the move direction and length, the controller, and the hit object's rigidbody, transform and
    /// GameObject.
    /// </summary>
    public class ControllerColliderHit
    {
        internal ControllerColliderHit(Collider collider, Vector3 normal)
        {
            this.collider = collider;
            this.normal = normal;
        }

        public Collider collider { get; }
        public Vector3 normal { get; }
    }
}
