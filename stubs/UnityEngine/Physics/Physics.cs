// Stand-in for UnityEngine.Physics: ray, sphere and shape queries over the live colliders, gravity, the layer collision matrix.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        Collider hitCollider;

        internal RaycastHit(Collider c, Vector3 point, Vector3 normal, float distance)
        {
            hitCollider = c;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => hitCollider;

        public Transform transform
        {
            get
            {
                if (hitCollider == null) return null;
                Rigidbody rb = hitCollider.attachedRigidbody;
                return rb != null ? rb.transform : hitCollider.transform;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1;
        /// <summary>
        /// The array is private, and nothing in this class sets a bit in it, so
        /// GetIgnoreLayerCollision always returns false here. Unity reads the matrix from the
        /// project's physics settings and from Physics.IgnoreLayerCollision.
        /// </summary>
        static readonly int[] ignored = new int[32];

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (ignored[layer1] & (1 << layer2)) != 0;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(Cast(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<RaycastHit> hits = Cast(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction, true);
            int n = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, n);
            return n;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Overlap(Shape.Segment(position, position, radius), layerMask, queryTriggerInteraction, false).ToArray();

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            List<Collider> found = Overlap(Shape.Segment(position, position, radius), layerMask, queryTriggerInteraction, false);
            int n = Math.Min(found.Count, results.Length);
            found.CopyTo(0, results, 0, n);
            return n;
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Overlap(Shape.Segment(position, position, radius), layerMask, queryTriggerInteraction, true).Count > 0;

        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Overlap(Shape.Segment(start, end, radius), layerMask, queryTriggerInteraction, true).Count > 0;

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            if (orientation.x == 0f && orientation.y == 0f && orientation.z == 0f && orientation.w == 0f) orientation = Quaternion.identity;
            return Overlap(Shape.Box(center, orientation, halfExtents), layerMask, queryTriggerInteraction, true).Count > 0;
        }

        static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (Collider c in EngineLoop.ActiveComponents<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger)) yield return c;
        }

        static List<Collider> Overlap(Shape s, int layerMask, QueryTriggerInteraction q, bool first)
        {
            var found = new List<Collider>();
            Bounds sb = s.Bounds;
            foreach (Collider c in Candidates(layerMask, q))
            {
                Shape o = c.WorldShape();
                if (!o.Bounds.Intersects(sb) || !Shape.Penetration(s, o, 0f, out _, out _)) continue;
                found.Add(c);
                if (first) break;
            }
            return found;
        }

        // Hits along the ray or sphere sweep. A collider the cast starts inside is skipped, except by the
        // all-hits sphere casts, which report it at distance 0 with the normal against the sweep.
        static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, bool all)
        {
            var hits = new List<RaycastHit>();
            float len = direction.magnitude;
            if (len < 1e-12f) return hits;
            Vector3 dir = direction / len;
            Shape s = Shape.Segment(origin, origin, radius);
            foreach (Collider c in Candidates(layerMask, q))
            {
                Shape o = c.WorldShape();
                float t = Shape.Sweep(s, dir, maxDistance, o, 0f);
                if (t < 0f) continue;
                if (t == 0f)
                {
                    if (all && radius > 0f) hits.Add(new RaycastHit(c, Vector3.zero, -dir, 0f));
                    continue;
                }
                Shape.Contact(s.Moved(dir * t), o, out Vector3 n, out Vector3 p);
                hits.Add(new RaycastHit(c, radius > 0f ? p : origin + dir * t, n, t));
            }
            return hits;
        }

        static bool Nearest(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = default;
            if (hits.Count == 0) return false;
            hit = hits[0];
            foreach (RaycastHit h in hits) if (h.distance < hit.distance) hit = h;
            return true;
        }
    }
}
