// Stand-in for UnityEngine.AI.NavMesh, NavMeshPath, NavMeshHit, OffMeshLink: the walkable world is open space; paths are straight lines through off-mesh links.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] points = new Vector3[0];
        internal OffMeshLink[] links = new OffMeshLink[0];   // per corner: the link entered at that corner
        internal NavMeshPathStatus state = NavMeshPathStatus.PathInvalid;
        public NavMeshPathStatus status => state;
    }

    public struct OffMeshLinkData
    {
        public bool valid { get; internal set; }
        public Vector3 startPos { get; internal set; }
        public Vector3 endPos { get; internal set; }
        public OffMeshLink offMeshLink { get; internal set; }
    }

    // A link between two points (a door, a ledge); a straight path that crosses the line between them within
    // Reach of its middle goes through it, and stops short of it when the link is off or its area is masked out.
    public class OffMeshLink : Behaviour
    {
        internal const float Reach = 1.5f;

        public Transform startTransform { get; set; }
        public Transform endTransform { get; set; }
        public bool activated { get; set; } = true;
        public bool biDirectional { get; set; } = true;
        public int area { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        static readonly string[] areas = { "Walkable", "Not Walkable", "Jump", "Door" };

        public static int GetAreaFromName(string areaName) => System.Array.IndexOf(areas, areaName);

        /// <summary>
        /// Unlike Unity, which looks for the nearest point on the NavMesh within maxDistance and
        /// areaMask and returns false when none is found, this stub ignores both arguments and
        /// always returns true with the source position itself.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        internal static NavMeshPath Build(Vector3 from, Vector3 to, int areaMask)
        {
            var crossings = new List<KeyValuePair<float, OffMeshLink>>();
            foreach (OffMeshLink link in EngineLoop.ActiveComponents<OffMeshLink>())
            {
                if (link.startTransform == null || link.endTransform == null) continue;
                Vector3 s = link.startTransform.position, e = link.endTransform.position, m = (s + e) * 0.5f, d = e - s;
                float a = Vector3.Dot(from - m, d), b = Vector3.Dot(to - m, d);
                if (d.sqrMagnitude < 1e-8f || !(a < 0f && b > 0f || link.biDirectional && a > 0f && b < 0f)) continue;
                float t = a / (a - b);
                if ((Vector3.LerpUnclamped(from, to, t) - m).magnitude <= OffMeshLink.Reach) crossings.Add(new KeyValuePair<float, OffMeshLink>(t, link));
            }
            crossings.Sort((x, y) => x.Key.CompareTo(y.Key));
            var pts = new List<Vector3> { from };
            var links = new List<OffMeshLink> { null };
            var path = new NavMeshPath { state = NavMeshPathStatus.PathComplete };
            foreach (var c in crossings)
            {
                OffMeshLink link = c.Value;
                Vector3 s = link.startTransform.position, e = link.endTransform.position;
                bool forward = Vector3.Dot(to - from, e - s) > 0f;
                pts.Add(forward ? s : e);
                if (!link.activated || (areaMask & (1 << link.area)) == 0)
                {
                    links.Add(null);
                    path.state = NavMeshPathStatus.PathPartial;
                    break;
                }
                links.Add(link);
                pts.Add(forward ? e : s);
                links.Add(null);
            }
            if (path.state == NavMeshPathStatus.PathComplete) { pts.Add(to); links.Add(null); }
            path.points = pts.ToArray();
            path.links = links.ToArray();
            return path;
        }
    }
}
