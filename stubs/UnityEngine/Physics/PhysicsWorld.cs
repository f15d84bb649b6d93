// Stand-in for the physics simulation step: bodies moved, then OnTrigger*/OnCollision* messages from the overlapping pairs.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Each physics step lets the active Rigidbody components move and push themselves out. It then
    /// pairs each enabled collider that has a collision-detecting body or is a CharacterController
    /// with the colliders it overlaps. Comparing these pairs with the last step's picks Enter, Stay
    /// or Exit, and the messages go out deepest pair first.
    /// </summary>
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point) { this.point = point; }

        public Vector3 point { get; }
    }

    /// <summary>
    /// A Collision here holds one contact, the point of the other collider nearest this collider's
    /// center; Unity can report several contacts and also gives relativeVelocity and impulse, which
    /// this stub has not.
    /// </summary>
    public class Collision
    {
        readonly ContactPoint[] points;

        internal Collision(Collider other, ContactPoint contact)
        {
            collider = other;
            points = new[] { contact };
        }

        public Collider collider { get; }
        public Rigidbody rigidbody => collider.attachedRigidbody;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
        public GameObject gameObject => transform.gameObject;
        public ContactPoint GetContact(int index) => points[index];
    }

    internal static class PhysicsWorld
    {
        const float ContactOffset = 0.02f;

        sealed class Pair
        {
            internal Collider a, b;
            internal bool trigger;
            internal float depth;
        }

        static bool ready;
        static Dictionary<long, Pair> pairs = new Dictionary<long, Pair>();

        internal static void Init()
        {
            if (ready) return;
            ready = true;
            EngineLoop.PhysicsStep += Step;
            EngineLoop.OnReset += () => pairs.Clear();
        }

        internal static bool Collides(Collider a, Collider b) => !Physics.GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);

        static bool Dynamic(Collider c, Rigidbody rb) => rb != null ? rb.detectCollisions : c is CharacterController;
        static bool Moving(Rigidbody rb) => rb != null && !rb.isKinematic;

        // Unity's rules: a trigger pair needs a body or character controller on one side; a solid pair needs a
        // non-kinematic body on one side. Colliders of one body never pair.
        static void Step(float dt)
        {
            var live = new List<Collider>();
            foreach (Collider c in EngineLoop.ActiveComponents<Collider>()) if (c.enabled) live.Add(c);
            foreach (Rigidbody rb in EngineLoop.ActiveComponents<Rigidbody>()) rb.Step(dt, live);

            int n = live.Count;
            var bodies = new Rigidbody[n];
            var shapes = new Shape[n];
            var boxes = new Bounds[n];
            for (int i = 0; i < n; i++)
            {
                bodies[i] = live[i].attachedRigidbody;
                shapes[i] = live[i].WorldShape();
                boxes[i] = shapes[i].Bounds;
                boxes[i].Expand(2f * ContactOffset);
            }
            var now = new Dictionary<long, Pair>();
            for (int i = 0; i < n; i++)
            {
                Collider d = live[i];
                Rigidbody drb = bodies[i];
                if (!Dynamic(d, drb)) continue;
                for (int j = 0; j < n; j++)
                {
                    Collider o = live[j];
                    Rigidbody orb = bodies[j];
                    if (i == j || (Dynamic(o, orb) && j < i) || (orb != null && (orb == drb || !orb.detectCollisions))) continue;
                    bool trigger = d.isTrigger || o.isTrigger;
                    if ((!trigger && !Moving(drb) && !Moving(orb)) || !boxes[i].Intersects(boxes[j]) || !Collides(d, o)) continue;
                    if (Shape.Penetration(shapes[i], shapes[j], trigger ? 0f : ContactOffset, out _, out float depth))
                        now[Key(d, o)] = new Pair { a = d, b = o, trigger = trigger, depth = depth };
                }
            }
            foreach (var kv in pairs)
                if (!now.TryGetValue(kv.Key, out Pair p) || p.trigger != kv.Value.trigger) Notify(kv.Value, "Exit");
            Dictionary<long, Pair> before = pairs;
            pairs = now;
            // Deepest first: within one step a fast collider went first into what it is deepest in.
            foreach (var kv in now.OrderByDescending(kv => kv.Value.depth))
                Notify(kv.Value, before.TryGetValue(kv.Key, out Pair p) && p.trigger == kv.Value.trigger ? "Stay" : "Enter");
        }

        static long Key(Collider a, Collider b)
        {
            int x = a.instanceId, y = b.instanceId;
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        // Unity sends nothing for a pair whose other side was destroyed.
        static void Notify(Pair p, string phase)
        {
            if (Object.IsNull(p.a) || Object.IsNull(p.b)) return;
            if (p.trigger)
            {
                Send(p.a, "OnTrigger" + phase, p.b);
                Send(p.b, "OnTrigger" + phase, p.a);
                return;
            }
            Send(p.a, "OnCollision" + phase, Describe(p.a, p.b));
            Send(p.b, "OnCollision" + phase, Describe(p.b, p.a));
        }

        static Collision Describe(Collider self, Collider other)
        {
            Shape s = self.WorldShape(), o = other.WorldShape();
            return new Collision(other, new ContactPoint(o.Closest(s.Center)));
        }

        // To the collider's GameObject, and to its body's GameObject when that is another one.
        static void Send(Collider self, string message, object arg)
        {
            if (Object.IsNull(self) || !self.gameObject.activeInHierarchy) return;
            MessageDispatch.Send(self, message, arg);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) MessageDispatch.Send(rb, message, arg);
        }
    }
}
