// Stand-in for the physics engine's geometry: a collider as a segment swept by a radius or an oriented box; distances, overlaps, sweeps.
using System;

namespace UnityEngine
{
    internal struct Shape
    {
        internal bool box;
        internal Vector3 a, b, h;   // segment ends (a == b: a sphere); a box: center a, half extents h
        internal float r;
        internal Quaternion q;

        internal static Shape Segment(Vector3 a, Vector3 b, float r) => new Shape { a = a, b = b, r = r, q = Quaternion.identity };
        internal static Shape Box(Vector3 c, Quaternion q, Vector3 h) => new Shape { box = true, a = c, b = c, q = q, h = h };

        internal Shape Moved(Vector3 d) { Shape s = this; s.a += d; s.b += d; return s; }
        internal Vector3 Center => (a + b) * 0.5f;

        internal Bounds Bounds
        {
            get
            {
                if (box)
                    return new Bounds(a, 2f * (Abs(q * new Vector3(h.x, 0f, 0f)) + Abs(q * new Vector3(0f, h.y, 0f)) + Abs(q * new Vector3(0f, 0f, h.z))));
                var bb = new Bounds(a, Vector3.zero);
                bb.Encapsulate(b);
                bb.Expand(2f * r);
                return bb;
            }
        }

        static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));

        // The point of the core (segment, or the solid box) nearest to p.
        internal Vector3 CoreClosest(Vector3 p)
        {
            if (box)
            {
                Vector3 l = Quaternion.Inverse(q) * (p - a);
                if (Math.Abs(l.x) <= h.x && Math.Abs(l.y) <= h.y && Math.Abs(l.z) <= h.z) return p;
                return a + q * new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            }
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            return len2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        // The point of the solid shape nearest to p (p itself when inside).
        internal Vector3 Closest(Vector3 p)
        {
            Vector3 c = CoreClosest(p), d = p - c;
            float m = d.magnitude;
            return m <= r ? p : c + d * (r / m);
        }

        // Outward normal of the box face nearest to p, with how deep p is below it.
        internal Vector3 FaceNormal(Vector3 p, out float depth)
        {
            Vector3 l = Quaternion.Inverse(q) * (p - a);
            int axis = 0;
            float best = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float gap = h[i] - Math.Abs(l[i]);
                if (gap < best) { best = gap; axis = i; }
            }
            depth = best;
            Vector3 n = Vector3.zero;
            n[axis] = l[axis] < 0f ? -1f : 1f;
            return q * n;
        }

        // Distance between the cores of two shapes (not both boxes) and their nearest points.
        // Along a segment the distance to a convex core is convex, so a golden-section search finds its least value.
        internal static float CoreDistance(Shape s, Shape o, out Vector3 ps, out Vector3 po)
        {
            if (s.box) return CoreDistance(o, s, out po, out ps);
            float at = 0f;
            if ((s.b - s.a).sqrMagnitude > 1e-12f)
            {
                float x = 0f, y = 1f, c = y - Golden, d = Golden, fc = Gap(s, o, c), fd = Gap(s, o, d);
                for (int i = 0; i < 24; i++)
                {
                    if (fc <= fd) { y = d; d = c; fd = fc; c = y - Golden * (y - x); fc = Gap(s, o, c); }
                    else { x = c; c = d; fc = fd; d = x + Golden * (y - x); fd = Gap(s, o, d); }
                }
                at = (x + y) * 0.5f;
            }
            ps = Vector3.LerpUnclamped(s.a, s.b, at);
            po = o.CoreClosest(ps);
            return (ps - po).magnitude;
        }

        const float Golden = 0.618034f;

        static float Gap(Shape s, Shape o, float at)
        {
            Vector3 p = Vector3.LerpUnclamped(s.a, s.b, at);
            return (p - o.CoreClosest(p)).sqrMagnitude;
        }

        // Whether a and b overlap (within tol); n points from b to a, depth is how far a must move along n to part.
        internal static bool Penetration(Shape a, Shape b, float tol, out Vector3 n, out float depth)
        {
            if (a.box && b.box) return Boxes(a, b, tol, out n, out depth);
            float d = CoreDistance(a, b, out Vector3 pa, out Vector3 pb);
            depth = a.r + b.r - d;
            if (d > 1e-5f) n = (pa - pb) / d;
            else if (b.box) { n = b.FaceNormal(pa, out float inner); depth = a.r + inner; }
            else if (a.box) { n = -a.FaceNormal(pb, out float inner); depth = b.r + inner; }
            else n = Vector3.up;
            return depth >= -tol;
        }

        // Separating axis test of two oriented boxes.
        static bool Boxes(Shape a, Shape b, float tol, out Vector3 n, out float depth)
        {
            Vector3[] ax = { a.q * Vector3.right, a.q * Vector3.up, a.q * Vector3.forward, b.q * Vector3.right, b.q * Vector3.up, b.q * Vector3.forward };
            Vector3 d = a.a - b.a;
            n = Vector3.up;
            depth = float.MaxValue;
            for (int i = 0; i < 15; i++)
            {
                Vector3 l = i < 6 ? ax[i] : Vector3.Cross(ax[(i - 6) / 3], ax[3 + (i - 6) % 3]);
                if (l.sqrMagnitude < 1e-8f) continue;
                l = l.normalized;
                float ra = 0f, rb = 0f;
                for (int k = 0; k < 3; k++)
                {
                    ra += Math.Abs(Vector3.Dot(ax[k], l)) * a.h[k];
                    rb += Math.Abs(Vector3.Dot(ax[3 + k], l)) * b.h[k];
                }
                float dl = Vector3.Dot(d, l), overlap = ra + rb - Math.Abs(dl);
                if (overlap < -tol) { depth = overlap; return false; }
                if (overlap < depth) { depth = overlap; n = dl < 0f ? -l : l; }
            }
            return true;
        }

        // First distance t in [0, max] at which s, moved along unit dir, comes within gap of o (0: touching, -1: never);
        // the distance is convex in t: golden-section search finds its least value, bisection the first touch before it.
        internal static float Sweep(Shape s, Vector3 dir, float max, Shape o, float gap)
        {
            Bounds sb = s.Bounds, ob = o.Bounds;
            Vector3 ext = ob.extents + sb.extents + Vector3.one * gap, from = sb.center - ob.center;
            float lo = 0f, hi = max;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-9f)
                {
                    if (Math.Abs(from[i]) > ext[i]) return -1f;
                    continue;
                }
                float t1 = (-ext[i] - from[i]) / dir[i], t2 = (ext[i] - from[i]) / dir[i];
                lo = Math.Max(lo, Math.Min(t1, t2));
                hi = Math.Min(hi, Math.Max(t1, t2));
            }
            if (lo > hi) return -1f;
            float reach = s.r + o.r + gap + 1e-5f;
            float F(float t) => CoreDistance(s.Moved(dir * t), o, out _, out _) - reach;
            if (F(0f) <= 0f) return 0f;
            float a = lo, b = hi, c = b - Golden * (b - a), d = a + Golden * (b - a), fc = F(c), fd = F(d);
            for (int i = 0; i < 36 && fc > 0f && fd > 0f; i++)
            {
                if (fc <= fd) { b = d; d = c; fd = fc; c = b - Golden * (b - a); fc = F(c); }
                else { a = c; c = d; fc = fd; d = a + Golden * (b - a); fd = F(d); }
            }
            float tmin = fc <= 0f ? c : fd <= 0f ? d : (a + b) * 0.5f;
            if (F(tmin) > 0f) return -1f;
            a = lo; b = tmin;
            for (int i = 0; i < 30; i++)
            {
                float m = (a + b) * 0.5f;
                if (F(m) > 0f) a = m; else b = m;
            }
            return a;
        }

        // Whether moving s along dir brings it nearer to o (a touch it slides along or leaves is no hit).
        internal static bool Approaching(Shape s, Vector3 dir, Shape o)
            => CoreDistance(s.Moved(dir * 1e-3f), o, out _, out _) < CoreDistance(s, o, out _, out _) - 1e-6f;

        // Normal and point of contact when s touches o after a sweep.
        internal static void Contact(Shape s, Shape o, out Vector3 normal, out Vector3 point)
        {
            float d = CoreDistance(s, o, out Vector3 ps, out Vector3 po);
            if (d > 1e-4f) normal = (ps - po) / d;
            else normal = o.box ? o.FaceNormal(po, out _) : (s.Center - o.Center).normalized;
            point = po + normal * o.r;
        }
    }
}
