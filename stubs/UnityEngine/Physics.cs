// Stand-in for Unity's physics, on world axis-aligned boxes: colliders (BoxCollider,
// CharacterController), queries (Raycast, SphereCast, OverlapSphere, OverlapCapsule, CheckSphere)
// with layer masks and trigger filtering, Rigidbody steps with push-out, and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public struct Bounds
    {
        public Vector3 min, max;

        /// <summary>Strictly inside, by more than a contact offset.</summary>
        public bool Contains(Vector3 p) =>
            p.x > min.x + Skin && p.x < max.x - Skin && p.y > min.y + Skin && p.y < max.y - Skin && p.z > min.z + Skin && p.z < max.z - Skin;

        /// <summary>
        /// Unity's Bounds.Contains counts a point on a face as inside. This Contains needs the
        /// point more than this distance within every face, so a point on a face, or just inside
        /// one, is outside here.
        /// </summary>
        const float Skin = 1e-4f;

        public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));

        internal Bounds Expanded(float r) => new Bounds { min = min - Vector3.one * r, max = max + Vector3.one * r };

        /// <summary>
        /// The tests are strict, so boxes that only share a face do not intersect here, while
        /// Unity's Bounds.Intersects counts touching boxes as intersecting.
        /// </summary>
        public bool Intersects(Bounds o) =>
            min.x < o.max.x && max.x > o.min.x && min.y < o.max.y && max.y > o.min.y && min.z < o.max.z && max.z > o.min.z;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;

        protected abstract Vector3 LocalCenter { get; }
        protected abstract Vector3 LocalSize { get; }

        /// <summary>The world axis-aligned box around the transformed shape.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 c = LocalCenter, h = LocalSize * 0.5f;
                Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3(c.x + ((i & 1) == 0 ? -h.x : h.x), c.y + ((i & 2) == 0 ? -h.y : h.y), c.z + ((i & 4) == 0 ? -h.z : h.z));
                    Vector3 w = transform.TransformPoint(corner);
                    min = Vector3.Min(min, w);
                    max = Vector3.Max(max, w);
                }
                return new Bounds { min = min, max = max };
            }
        }

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);

        internal bool Takes => enabled && !destroyed && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        protected override Vector3 LocalCenter => center;
        protected override Vector3 LocalSize => size;
    }

    public class CharacterController : Collider
    {
        public float height = 2f, radius = 0.5f, stepOffset = 0.3f;
        public Vector3 center;
        [NonSerialized] bool grounded;

        public bool isGrounded => grounded;
        protected override Vector3 LocalCenter => center;
        /// <summary>
        /// The controller is treated here as a box, radius*2 wide and height tall (at least
        /// radius*2), where Unity uses a capsule with rounded ends.
        /// </summary>
        protected override Vector3 LocalSize => new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f);

        /// <summary>
        /// Moves by the whole motion and is then pushed out of any solid box it overlaps. Unlike
        /// Unity's Move, it does not sweep, slide along walls or climb up to stepOffset, and
        /// isGrounded is true only when the push-out has an upward part.
        /// </summary>
        public void Move(Vector3 motion)
        {
            transform.position += motion;
            Vector3 push = Physics.PushOut(new[] { this }, null);
            transform.position += push;
            grounded = push.y > 0f;
        }
    }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public Vector3 linearVelocity;
        public float linearDamping;
        public bool useGravity = true, isKinematic, freezeRotation, detectCollisions = true;
        [NonSerialized] internal Vector3 pendingVelocityChange, pendingAcceleration;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force: pendingAcceleration += force / mass; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: pendingVelocityChange += force / mass; break;
                case ForceMode.VelocityChange: pendingVelocityChange += force; break;
            }
        }

        internal Collider[] OwnColliders() =>
            GetComponentsInChildren<Collider>().Where(c => c.attachedRigidbody == this && !c.isTrigger && c.Takes).ToArray();
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>
        /// A read-only field here, while in Unity gravity is a static property that can be set.
        /// </summary>
        public static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Clear() => touching.Clear();

        static IEnumerable<Collider> All() =>
            EngineLoop.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.Takes).ToList();

        static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction triggers) =>
            (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && triggers == QueryTriggerInteraction.Ignore);

        // ---- Queries ----

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) =>
            Raycast(origin, direction, out _, maxDistance);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        /// <summary>A ray against each box grown by the radius; boxes that hold the start are not hit.</summary>
        static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = float.MaxValue;
            foreach (Collider c in All())
            {
                if (!Accepts(c, layerMask, triggers)) continue;
                Bounds b = c.bounds.Expanded(radius);
                if (b.Contains(origin) || !RayBox(origin, dir, b, out float distance, out Vector3 normal)) continue;
                if (distance > maxDistance || distance >= best) continue;
                best = distance;
                hitInfo = new RaycastHit { distance = distance, normal = normal, collider = c, point = origin + dir * distance - normal * radius };
            }
            return hitInfo.collider != null;
        }

        static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float distance, out Vector3 normal)
        {
            float near = float.MinValue, far = float.MaxValue;
            normal = Vector3.zero;
            distance = 0f;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { b.min.x, b.min.y, b.min.z }, maxs = { b.max.x, b.max.y, b.max.z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(ds[axis]) < 1e-8f)
                {
                    if (os[axis] < mins[axis] || os[axis] > maxs[axis]) return false;
                    continue;
                }
                float t1 = (mins[axis] - os[axis]) / ds[axis], t2 = (maxs[axis] - os[axis]) / ds[axis];
                float sign = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); sign = 1f; }
                if (t1 > near)
                {
                    near = t1;
                    normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
                }
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            if (near < 0f) return false;
            distance = near;
            return true;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            All().Where(c => Accepts(c, layerMask, queryTriggerInteraction) && (c.bounds.ClosestPoint(position) - position).sqrMagnitude < radius * radius).ToArray();

        public static bool CheckSphere(Vector3 position, float radius,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            OverlapSphere(position, radius, layerMask, queryTriggerInteraction).Length > 0;

        /// <summary>The segment against each box grown by the radius.</summary>
        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 along = point1 - point0;
            return All().Where(c =>
            {
                if (!Accepts(c, layerMask, queryTriggerInteraction)) return false;
                Bounds b = c.bounds.Expanded(radius);
                if (b.Contains(point0) || b.Contains(point1)) return true;
                return RayBox(point0, along.normalized, b, out float d, out _) && d <= along.magnitude;
            }).ToArray();
        }

        // ---- Steps ----

        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in EngineLoop.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>().ToList())
            {
                Vector3 velocityChange = rb.pendingVelocityChange, acceleration = rb.pendingAcceleration;
                rb.pendingVelocityChange = rb.pendingAcceleration = Vector3.zero;
                if (rb.isKinematic || rb.destroyed) continue;
                Vector3 v = rb.linearVelocity + velocityChange + acceleration * dt;
                if (rb.useGravity) v += gravity * dt;
                v *= 1f / (1f + dt * rb.linearDamping);
                rb.transform.position += v * dt;
                if (rb.detectCollisions)
                {
                    // Contacts are handled only by this push-out and by zeroing the velocity part
                    // that points against it, with no friction or bounce, unlike Unity's solver.
                    // Rotation never changes, so freezeRotation has no effect.
                    Vector3 push = PushOut(rb.OwnColliders(), rb);
                    rb.transform.position += push;
                    for (int axis = 0; axis < 3; axis++)
                    {
                        float p = axis == 0 ? push.x : axis == 1 ? push.y : push.z;
                        if (p > 0f && Get(v, axis) < 0f || p < 0f && Get(v, axis) > 0f) v = Set(v, axis, 0f);
                    }
                }
                rb.linearVelocity = v;
            }
            SendTriggers();
        }

        static float Get(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        static Vector3 Set(Vector3 v, int axis, float value) =>
            new Vector3(axis == 0 ? value : v.x, axis == 1 ? value : v.y, axis == 2 ? value : v.z);

        /// <summary>The total move that takes the given colliders out of every solid box, each along its shallowest axis.</summary>
        internal static Vector3 PushOut(Collider[] own, Rigidbody body)
        {
            Vector3 total = Vector3.zero;
            if (own.Length == 0) return total;
            var solids = All().Where(c => !c.isTrigger && !own.Contains(c) && (body == null || c.attachedRigidbody != body)).ToList();
            foreach (Collider mine in own)
                foreach (Collider other in solids)
                {
                    Bounds a = mine.bounds, b = other.bounds;
                    a.min += total; a.max += total;
                    if (!a.Intersects(b)) continue;
                    Vector3 best = Vector3.zero;
                    float bestDepth = float.MaxValue;
                    for (int axis = 0; axis < 3; axis++)
                    {
                        float up = Get(b.max, axis) - Get(a.min, axis), down = Get(a.max, axis) - Get(b.min, axis);
                        if (up < bestDepth) { bestDepth = up; best = Set(Vector3.zero, axis, up); }
                        if (down < bestDepth) { bestDepth = down; best = Set(Vector3.zero, axis, -down); }
                    }
                    total += best;
                }
            return total;
        }

        /// <summary>
        /// Only OnTriggerEnter and OnTriggerExit are sent. Unity also sends OnTriggerStay on each
        /// physics step and OnCollision messages for solid contacts, which this stub never sends.
        /// </summary>
        static void SendTriggers()
        {
            var colliders = All().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null || ra != null && ra == rb) continue;
                    if (ra != null && !ra.detectCollisions || rb != null && !rb.detectCollisions) continue;
                    if (a.bounds.Intersects(b.bounds)) now.Add(a.instanceId < b.instanceId ? (a, b) : (b, a));
                }
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
            {
                EngineLoop.SendToAll(pair.Item1.gameObject, "OnTriggerEnter", pair.Item2);
                EngineLoop.SendToAll(pair.Item2.gameObject, "OnTriggerEnter", pair.Item1);
            }
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1 && p.Item2).ToList())
            {
                EngineLoop.SendToAll(pair.Item1.gameObject, "OnTriggerExit", pair.Item2);
                EngineLoop.SendToAll(pair.Item2.gameObject, "OnTriggerExit", pair.Item1);
            }
            touching = now;
        }
    }
}
