// Stand-in for Unity's 2D physics, plain: box colliders as axis-aligned boxes, Rigidbody2D bodies
// moved each fixed step (gravity, forces, stopped at solid colliders), trigger enter/exit and
// collision enter messages, and the overlap and ray queries the scripts call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D rb) return rb;
                return null;
            }
        }
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                // The box size is scaled but not rotated here, so these bounds ignore the
                // transform's rotation; in Unity the bounds enclose the rotated box.
                return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        RigidbodyType2D type = RigidbodyType2D.Dynamic;
        /// <summary>A body made Static loses its velocity, as Box2D's SetType does.</summary>
        public RigidbodyType2D bodyType
        {
            get => type;
            set { type = value; if (value == RigidbodyType2D.Static) { velocity = Vector2.zero; angularVelocity = 0; } }
        }
        [NonSerialized] internal Vector2 force;
        [NonSerialized] internal float torque;

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
        }
        public void AddTorque(float t) { if (bodyType == RigidbodyType2D.Dynamic) torque += t; }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts;
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> triggerPairs = new HashSet<(Collider2D, Collider2D)>();
        static HashSet<(Collider2D, Collider2D)> touchPairs = new HashSet<(Collider2D, Collider2D)>();
        const float touch = 0.005f;

        internal static void Reset() { triggerPairs.Clear(); touchPairs.Clear(); }

        static List<Collider2D> Colliders() => Host.Live().Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();

        static bool InMask(Collider2D c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

        /// <summary>One fixed step: moves bodies, then sends the contact and trigger messages.</summary>
        internal static void Step(float dt)
        {
            List<Collider2D> all = Colliders();
            var touching = new HashSet<(Collider2D, Collider2D)>();
            var contacts = new Dictionary<(Collider2D, Collider2D), Vector2>();
            foreach (Rigidbody2D rb in all.Select(c => c.attachedRigidbody).Where(r => r != null).Distinct().ToList())
            {
                if (rb.bodyType == RigidbodyType2D.Static) continue;
                if (rb.bodyType == RigidbodyType2D.Dynamic)
                {
                    // Velocity is integrated with no linear or angular drag, and torque is divided
                    // by mass rather than by rotational inertia as in Unity.
                    rb.velocity += (gravity * rb.gravityScale + rb.force / rb.mass) * dt;
                    rb.angularVelocity += rb.torque / rb.mass * dt * Mathf.Rad2Deg;
                }
                rb.force = Vector2.zero; rb.torque = 0;
                if (rb.angularVelocity != 0) rb.transform.Rotate(0, 0, rb.angularVelocity * dt);
                List<Collider2D> own = all.Where(c => c.attachedRigidbody == rb && !c.isTrigger).ToList();
                List<Collider2D> solid = all.Where(c => !c.isTrigger && c.attachedRigidbody != rb).ToList();
                Vector2 move = rb.velocity * dt;
                for (int axis = 0; axis < 2; axis++)
                {
                    float d = axis == 0 ? move.x : move.y;
                    if (rb.bodyType == RigidbodyType2D.Dynamic)
                        foreach (Collider2D mine in own)
                            foreach (Collider2D other in solid)
                                d = Clamp(mine.bounds, other.bounds, axis, d, mine, other, touching, contacts);
                    // A blocked axis loses all of its velocity here, with no bounce or friction,
                    // whereas Unity's solver applies the physics material's bounciness and
                    // friction.
                    if (d != (axis == 0 ? move.x : move.y))
                        rb.velocity = axis == 0 ? new Vector2(0, rb.velocity.y) : new Vector2(rb.velocity.x, 0);
                    rb.transform.position += axis == 0 ? new Vector3(d, 0) : new Vector3(0, d);
                }
            }
            // Only OnCollisionEnter2D is sent; this stub never sends OnCollisionStay2D or
            // OnCollisionExit2D, which Unity does.
            foreach (var pair in touching.Where(p => !touchPairs.Contains(p)))
            {
                Vector2 normal = contacts[pair];
                Bounds b = pair.Item1.bounds;
                Vector2 point = (Vector2)b.center - new Vector2(normal.x * b.extents.x, normal.y * b.extents.y);
                Send(pair.Item1, "OnCollisionEnter2D", Contact(pair.Item2, pair.Item1, point, normal));
                Send(pair.Item2, "OnCollisionEnter2D", Contact(pair.Item1, pair.Item2, point, -normal));
            }
            touchPairs = touching;

            all = Colliders();
            var overlaps = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (!(a.isTrigger || b.isTrigger) || (ra == null && rb == null) || ra == rb) continue;
                    if (Overlap(a.bounds, b.bounds)) overlaps.Add((a, b));
                }
            // Only enter and exit trigger messages are sent; OnTriggerStay2D, which Unity sends
            // each step while colliders overlap, is never sent here.
            foreach (var p in overlaps.Where(p => !triggerPairs.Contains(p)).ToList())
            {
                Send(p.Item1, "OnTriggerEnter2D", p.Item2);
                Send(p.Item2, "OnTriggerEnter2D", p.Item1);
            }
            foreach (var p in triggerPairs.Where(p => !overlaps.Contains(p)).ToList())
            {
                Send(p.Item1, "OnTriggerExit2D", p.Item2);
                Send(p.Item2, "OnTriggerExit2D", p.Item1);
            }
            triggerPairs = overlaps;
        }

        static Collision2D Contact(Collider2D other, Collider2D self, Vector2 point, Vector2 normal) =>
            new Collision2D { collider = other, contacts = new[] { new ContactPoint2D { point = point, normal = normal } } };

        static void Send(Collider2D to, string message, object arg)
        {
            if (to.destroyed || !to.gameObject.activeInHierarchy) return;
            foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (b.awoken && !b.destroyed) Host.Call(b, message, arg);
        }

        /// <summary>Shortens a move of a along one axis so it stops at b; records the touch.</summary>
        static float Clamp(Bounds a, Bounds b, int axis, float d, Collider2D mine, Collider2D other,
            HashSet<(Collider2D, Collider2D)> touching, Dictionary<(Collider2D, Collider2D), Vector2> contacts)
        {
            int cross = 1 - axis;
            if (Get(a.max, cross) <= Get(b.min, cross) + touch || Get(a.min, cross) >= Get(b.max, cross) - touch) return d;
            // Already inside b (b was moved onto it, or a grew): touching, and pushed out along the
            // axis of least overlap, as the solver separates overlapping bodies.
            float inside = Math.Min(Get(a.max, axis) - Get(b.min, axis), Get(b.max, axis) - Get(a.min, axis));
            if (inside > touch && inside <= Math.Min(Get(a.max, cross) - Get(b.min, cross), Get(b.max, cross) - Get(a.min, cross)))
            {
                float sign = Get(a.center, axis) < Get(b.center, axis) ? -1 : 1;
                Touch(mine, other, axis, sign, touching, contacts);
                return sign < 0 ? Math.Min(d, -inside) : Math.Max(d, inside);
            }
            if (Get(a.max, axis) <= Get(b.min, axis) + touch && d >= 0)
            {
                float gap = Get(b.min, axis) - Get(a.max, axis);
                if (d >= gap - touch) { Touch(mine, other, axis, -1, touching, contacts); return Math.Max(0, Math.Min(d, gap)); }
            }
            else if (Get(a.min, axis) >= Get(b.max, axis) - touch && d <= 0)
            {
                float gap = Get(b.max, axis) - Get(a.min, axis);
                if (d <= gap + touch) { Touch(mine, other, axis, 1, touching, contacts); return Math.Min(0, Math.Max(d, gap)); }
            }
            return d;
        }

        static void Touch(Collider2D mine, Collider2D other, int axis, float sign,
            HashSet<(Collider2D, Collider2D)> touching, Dictionary<(Collider2D, Collider2D), Vector2> contacts)
        {
            touching.Add((mine, other));
            contacts[(mine, other)] = axis == 0 ? new Vector2(sign, 0) : new Vector2(0, sign);
        }

        static float Get(Vector3 v, int axis) => axis == 0 ? v.x : v.y;

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1) =>
            Colliders().FirstOrDefault(c => InMask(c, layerMask) && Distance(c.bounds, point) <= radius);

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = -1,
            float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            // The angle argument is ignored and the box stays axis-aligned, whereas Unity rotates
            // the box by that angle.
            var box = new Bounds(point, size);
            return Colliders().FirstOrDefault(c => InMask(c, layerMask) && Overlap(c.bounds, box)
                && c.transform.position.z >= minDepth && c.transform.position.z <= maxDepth);
        }

        static float Distance(Bounds b, Vector2 p)
        {
            float dx = Math.Max(0, Math.Max(b.min.x - p.x, p.x - b.max.x));
            float dy = Math.Max(0, Math.Max(b.min.y - p.y, p.y - b.max.y));
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>The nearest collider on the mask that the ray meets within distance.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            direction = direction.normalized;
            foreach (Collider2D c in Colliders().Where(c => InMask(c, layerMask)))
            {
                Bounds b = c.bounds;
                float near = 0, far = distance;
                bool miss = false;
                for (int axis = 0; axis < 2 && !miss; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, dir = axis == 0 ? direction.x : direction.y;
                    float lo = Get(b.min, axis), hi = Get(b.max, axis);
                    if (Math.Abs(dir) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    near = Math.Max(near, t1);
                    far = Math.Min(far, t2);
                    miss = near > far;
                }
                if (!miss && near < best.distance)
                    best = new RaycastHit2D { collider = c, distance = near };
            }
            return best.collider == null ? default : best;
        }
    }
}
