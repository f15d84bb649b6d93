// Stand-in for UnityEngine.AI.NavMeshAgent: walks its path's straight legs at its speed each frame, waits at off-mesh links.
using System;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        static NavMeshAgent() => EngineLoop.AnimationStep += dt => { foreach (NavMeshAgent a in EngineLoop.ActiveComponents<NavMeshAgent>()) a.Step(dt); };

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float baseOffset { get; set; }
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;

        [NonSerialized] Vector3 pos, vel, desired;
        [NonSerialized] NavMeshPath path;
        [NonSerialized] int next;
        [NonSerialized] bool stopped;
        [NonSerialized] OffMeshLinkData onLink;

        Vector3 Offset => Vector3.up * baseOffset;
        bool HasPath => path != null && next < path.points.Length;

        /// <summary>
        /// True whenever the component is live, while Unity also requires the agent to be placed on
        /// a NavMesh.
        /// </summary>
        public bool isOnNavMesh => live;
        /// <summary>
        /// Always false because paths are built at once here, while Unity reports true during an
        /// asynchronous path calculation.
        /// </summary>
        public bool pathPending => false;
        public NavMeshPathStatus pathStatus => path != null ? path.state : NavMeshPathStatus.PathComplete;
        public bool isStopped { get => stopped; set => stopped = value; }
        public Vector3 velocity { get => vel; set => vel = value; }
        public Vector3 desiredVelocity => desired;
        public Vector3 nextPosition { get => pos + Offset; set => pos = value - Offset; }
        public bool isOnOffMeshLink => onLink.valid;
        public OffMeshLinkData currentOffMeshLinkData => onLink;

        public OffMeshLinkData nextOffMeshLinkData
        {
            get
            {
                if (!onLink.valid && HasPath)
                    for (int i = next; i < path.points.Length; i++)
                        if (path.links[i] != null) return LinkAt(i);
                return default;
            }
        }

        public float remainingDistance
        {
            get
            {
                if (!HasPath) return 0f;
                float d = 0f;
                Vector3 at = pos;
                for (int i = next; i < path.points.Length; i++) { d += (path.points[i] - at).magnitude; at = path.points[i]; }
                return d;
            }
        }

        internal override void EngineEnable() => pos = transform.position - Offset;
        internal override void EngineDisable() { path = null; onLink = default; vel = desired = Vector3.zero; }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (updatePosition) pos = transform.position - Offset;
            NavMeshPath p = NavMesh.Build(pos, targetPosition, areaMask);
            path.points = p.points;
            path.links = p.links;
            path.state = p.state;
            // Returns true whatever state the built path has, while Unity returns false when
            // neither a complete nor a partial path is found.
            return true;
        }

        public bool SetPath(NavMeshPath path)
        {
            if (path.state == NavMeshPathStatus.PathInvalid) return false;
            this.path = new NavMeshPath { points = path.points, links = path.links, state = path.state };
            next = 1;
            onLink = default;
            return true;
        }

        public bool Warp(Vector3 newPosition)
        {
            pos = newPosition;
            transform.position = newPosition + Offset;
            path = null;
            onLink = default;
            vel = desired = Vector3.zero;
            // Always true, while Unity's Warp fails when the position is not near a NavMesh.
            return true;
        }

        public void CompleteOffMeshLink()
        {
            if (!onLink.valid) return;
            pos = onLink.endPos;
            onLink = default;
            next++;
        }

        OffMeshLinkData LinkAt(int i) => new OffMeshLinkData
        {
            valid = true, offMeshLink = path.links[i], startPos = path.points[i], endPos = path.points[i + 1]
        };

        void Step(float dt)
        {
            if (updatePosition) pos = transform.position - Offset;
            desired = Vector3.zero;
            if (onLink.valid)
            {
                vel = Vector3.zero;
                if (autoTraverseOffMeshLink)
                {
                    Vector3 was = pos;
                    pos = Vector3.MoveTowards(pos, onLink.endPos, speed * dt);
                    if (dt > 0f) vel = (pos - was) / dt;
                    if ((pos - onLink.endPos).sqrMagnitude < 1e-8f) CompleteOffMeshLink();
                }
            }
            else if (!HasPath || stopped) vel = Vector3.zero;
            else
            {
                float left = remainingDistance - stoppingDistance;
                if (left > 1e-5f)
                {
                    // Speeds up toward speed but never brakes before the end and does no steering
                    // or avoidance, unlike Unity's agent with autoBraking and obstacle avoidance.
                    float v = Math.Min(speed, vel.magnitude + acceleration * dt), step = Math.Min(v * dt, left);
                    Vector3 was = pos;
                    while (step > 0f && next < path.points.Length)
                    {
                        float leg = (path.points[next] - pos).magnitude;
                        if (leg > step) { pos += (path.points[next] - pos) * (step / leg); break; }
                        pos = path.points[next];
                        step -= leg;
                        if (path.links[next] != null) { onLink = LinkAt(next); break; }
                        if (next < path.points.Length - 1) next++; else break;
                    }
                    vel = dt > 0f ? (pos - was) / dt : Vector3.zero;
                    desired = (pos - was).normalized * speed;
                }
                else vel = Vector3.zero;
            }
            Vector3 flat = new Vector3(vel.x, 0f, vel.z);
            if (updateRotation && flat.sqrMagnitude > 1e-6f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
            if (updatePosition) transform.position = pos + Offset;
        }
    }
}
