// Stands in for the engine's physics: rigidbodies, colliders, overlap messages, raycasts and joint data.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);

        private static readonly HashSet<(Collider, Collider)> _ignored = new HashSet<(Collider, Collider)>(PairComparer.Instance);
        private static Dictionary<(Collider, Collider), bool> _contacts = new Dictionary<(Collider, Collider), bool>(PairComparer.Instance);

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hitInfo;
            return Raycast(origin, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit hit in Cast(origin, direction, 0f, maxDistance, layerMask))
            {
                if (!found || hit._distance < hitInfo._distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layermask)
        {
            return Cast(origin, direction, 0f, maxDistance, layermask).ToArray();
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, radius, maxDistance, layerMask).ToArray();
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2)
        {
            IgnoreCollision(collider1, collider2, true);
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            if (ignore)
            {
                _ignored.Add((collider1, collider2));
            }
            else
            {
                _ignored.Remove((collider1, collider2));
            }
        }

        // Stand-in entry called by Engine.Step each fixed step: integrates bodies, then detects overlaps and sends messages.
        public static void Simulate(float dt)
        {
            foreach (Rigidbody body in new List<Rigidbody>(Engine.ActiveComponents<Rigidbody>()))
            {
                body.Integrate(dt);
            }
            Detect();
        }

        private sealed class Entry
        {
            public Collider Collider;
            public Rigidbody Body;
            public Shape Shape;
        }

        private static void Detect()
        {
            var entries = new List<Entry>();
            var live = new HashSet<Collider>(ReferenceEqualityComparer.Instance);
            foreach (Collider collider in Engine.ActiveComponents<Collider>())
            {
                if (!collider.enabled)
                {
                    continue;
                }
                entries.Add(new Entry { Collider = collider, Body = collider.attachedRigidbody, Shape = collider.GetShape() });
                live.Add(collider);
            }
            entries.Sort((p, q) => p.Shape.Min.x.CompareTo(q.Shape.Min.x));

            var now = new Dictionary<(Collider, Collider), bool>(PairComparer.Instance);
            var messages = new List<(GameObject, string, object)>();
            for (int i = 0; i < entries.Count; i++)
            {
                Entry a = entries[i];
                for (int j = i + 1; j < entries.Count && entries[j].Shape.Min.x <= a.Shape.Max.x; j++)
                {
                    Entry b = entries[j];
                    if ((a.Body == null && b.Body == null) || ReferenceEquals(a.Body, b.Body)
                        || (a.Body != null && !a.Body.detectCollisions) || (b.Body != null && !b.Body.detectCollisions)
                        || _ignored.Contains((a.Collider, b.Collider)))
                    {
                        continue;
                    }
                    bool trigger = a.Collider.isTrigger || b.Collider.isTrigger;
                    if (!trigger && !IsDynamic(a.Body) && !IsDynamic(b.Body))
                    {
                        continue;
                    }
                    Vector3 normal, point;
                    float depth;
                    if (!Overlap(a.Shape, b.Shape, out normal, out point, out depth))
                    {
                        continue;
                    }
                    var key = (a.Collider, b.Collider);
                    string phase = _contacts.ContainsKey(key) ? "Stay" : "Enter";
                    now[key] = trigger;
                    if (trigger)
                    {
                        Queue(messages, a.Collider, a.Body, "OnTrigger" + phase, b.Collider);
                        Queue(messages, b.Collider, b.Body, "OnTrigger" + phase, a.Collider);
                    }
                    else
                    {
                        Vector3 va = VelocityOf(a.Body);
                        Vector3 vb = VelocityOf(b.Body);
                        Queue(messages, a.Collider, a.Body, "OnCollision" + phase, new Collision(b.Collider, vb - va, new[] { new ContactPoint(point, normal) }));
                        Queue(messages, b.Collider, b.Body, "OnCollision" + phase, new Collision(a.Collider, va - vb, new[] { new ContactPoint(point, -normal) }));
                        // Contact response here is limited to pushing one dynamic body out of a
                        // body that does not move and removing its velocity into the surface, with
                        // no bounce or friction. When both bodies are dynamic, neither is moved or
                        // slowed, unlike Unity, which separates them and exchanges momentum.
                        if (!IsDynamic(b.Body))
                        {
                            Stop(a.Body, normal, depth);
                            a.Shape = a.Collider.GetShape();
                        }
                        else if (!IsDynamic(a.Body))
                        {
                            Stop(b.Body, -normal, depth);
                            b.Shape = b.Collider.GetShape();
                        }
                    }
                }
            }

            foreach (KeyValuePair<(Collider, Collider), bool> pair in _contacts)
            {
                Collider a = pair.Key.Item1;
                Collider b = pair.Key.Item2;
                if (now.ContainsKey(pair.Key) || !live.Contains(a) || !live.Contains(b))
                {
                    continue;
                }
                Rigidbody ra = a.attachedRigidbody;
                Rigidbody rb = b.attachedRigidbody;
                if (pair.Value)
                {
                    Queue(messages, a, ra, "OnTriggerExit", b);
                    Queue(messages, b, rb, "OnTriggerExit", a);
                }
                else
                {
                    Queue(messages, a, ra, "OnCollisionExit", new Collision(b, VelocityOf(rb) - VelocityOf(ra), new ContactPoint[0]));
                    Queue(messages, b, rb, "OnCollisionExit", new Collision(a, VelocityOf(ra) - VelocityOf(rb), new ContactPoint[0]));
                }
            }
            _contacts = now;

            foreach ((GameObject target, string method, object value) in messages)
            {
                if (target != null)
                {
                    target.SendMessage(method, value);
                }
            }
        }

        // A dynamic body against what does not move: out of the overlap along the normal, and no velocity into it.
        // Its shape is taken again after, so that its next contacts in a corner see where it was moved.
        private static void Stop(Rigidbody body, Vector3 normal, float depth)
        {
            body.transform.position += normal * depth;
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0f)
            {
                body.velocity -= normal * into;
            }
        }

        private static bool IsDynamic(Rigidbody body)
        {
            return body != null && !body.isKinematic;
        }

        private static Vector3 VelocityOf(Rigidbody body)
        {
            return body != null ? body.velocity : Vector3.zero;
        }

        private static void Queue(List<(GameObject, string, object)> messages, Collider collider, Rigidbody body, string method, object value)
        {
            messages.Add((collider.gameObject, method, value));
            if (body != null && body.gameObject != collider.gameObject)
            {
                messages.Add((body.gameObject, method, value));
            }
        }

        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            float length = direction.magnitude;
            if (length <= 0f)
            {
                return hits;
            }
            Vector3 dir = direction / length;
            foreach (Collider collider in Engine.ActiveComponents<Collider>())
            {
                if (!collider.enabled || ((1 << collider.gameObject.layer) & layerMask) == 0)
                {
                    continue;
                }
                float distance;
                Vector3 normal;
                if (!collider.GetShape().Intersect(origin, dir, radius, out distance, out normal) || distance > maxDistance)
                {
                    continue;
                }
                if (distance >= 0f)
                {
                    hits.Add(new RaycastHit(collider, origin + dir * distance - normal * radius, normal, distance));
                }
                else if (radius > 0f)
                {
                    // A sphere cast that already overlaps a collider at its start reports the
                    // cast's origin as the hit point in this stub, while Unity reports the zero
                    // vector there; the zero distance and the normal opposite the sweep match
                    // Unity.
                    hits.Add(new RaycastHit(collider, origin, -dir, 0f));
                }
            }
            return hits;
        }

        // Overlap of two shapes; normal points from b towards a, point is on b's surface or in the shared region,
        // depth is how far a must move along the normal to leave b.
        private static bool Overlap(Shape a, Shape b, out Vector3 normal, out Vector3 point, out float depth)
        {
            if (!a.IsBox && !b.IsBox)
            {
                Vector3 d = a.Center - b.Center;
                float distance = d.magnitude;
                normal = distance > 1e-6f ? d / distance : Vector3.up;
                point = b.Center + normal * b.Radius;
                depth = a.Radius + b.Radius - distance;
                return depth > 0f;
            }
            if (!a.IsBox)
            {
                return SphereBox(a, b, out normal, out point, out depth);
            }
            if (!b.IsBox)
            {
                bool hit = SphereBox(b, a, out normal, out point, out depth);
                normal = -normal;
                return hit;
            }
            float best = float.PositiveInfinity;
            int axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float overlap = Math.Min(Get(a.Max, i), Get(b.Max, i)) - Math.Max(Get(a.Min, i), Get(b.Min, i));
                if (overlap < best)
                {
                    best = overlap;
                    axis = i;
                }
            }
            normal = Axis(axis) * (Get(a.Center, axis) < Get(b.Center, axis) ? -1f : 1f);
            point = new Vector3(Math.Max(a.Min.x, b.Min.x) + Math.Min(a.Max.x, b.Max.x),
                Math.Max(a.Min.y, b.Min.y) + Math.Min(a.Max.y, b.Max.y),
                Math.Max(a.Min.z, b.Min.z) + Math.Min(a.Max.z, b.Max.z)) / 2f;
            depth = best;
            return best > 0f;
        }

        // Sphere s against box b; normal points from the box towards the sphere.
        private static bool SphereBox(Shape s, Shape b, out Vector3 normal, out Vector3 point, out float depth)
        {
            Vector3 local = Quaternion.Inverse(b.Rotation) * (s.Center - b.Center);
            Vector3 closest = new Vector3(Clamp(local.x, b.Half.x), Clamp(local.y, b.Half.y), Clamp(local.z, b.Half.z));
            Vector3 d = local - closest;
            float distance = d.magnitude;
            Vector3 n = distance > 1e-6f ? d / distance : Vector3.up;
            depth = s.Radius - distance;
            if (distance <= 1e-6f)
            {
                int axis = 0;
                for (int i = 1; i < 3; i++)
                {
                    if (Get(b.Half, i) - Math.Abs(Get(local, i)) < Get(b.Half, axis) - Math.Abs(Get(local, axis)))
                    {
                        axis = i;
                    }
                }
                n = Axis(axis) * (Get(local, axis) < 0f ? -1f : 1f);
                depth = s.Radius + Get(b.Half, axis) - Math.Abs(Get(local, axis));
            }
            normal = b.Rotation * n;
            point = b.Center + b.Rotation * closest;
            return distance < s.Radius;
        }

        private static float Clamp(float value, float half)
        {
            return Math.Max(-half, Math.Min(half, value));
        }

        internal static float Get(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        internal static Vector3 Axis(int i)
        {
            return i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward;
        }

        private sealed class PairComparer : IEqualityComparer<(Collider, Collider)>
        {
            public static readonly PairComparer Instance = new PairComparer();

            public bool Equals((Collider, Collider) p, (Collider, Collider) q)
            {
                return (ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2))
                    || (ReferenceEquals(p.Item1, q.Item2) && ReferenceEquals(p.Item2, q.Item1));
            }

            public int GetHashCode((Collider, Collider) p)
            {
                return RuntimeHelpers.GetHashCode(p.Item1) ^ RuntimeHelpers.GetHashCode(p.Item2);
            }
        }
    }

    // A collider's world shape: a sphere (Center, Radius) or an oriented box (Center, Half, Rotation), with its world AABB.
    internal struct Shape
    {
        public bool IsBox;
        public Vector3 Center;
        public float Radius;
        public Vector3 Half;
        public Quaternion Rotation;
        public Vector3 Min;
        public Vector3 Max;

        public static Shape Sphere(Vector3 center, float radius)
        {
            Vector3 extent = new Vector3(radius, radius, radius);
            return new Shape { Center = center, Radius = radius, Rotation = Quaternion.identity, Min = center - extent, Max = center + extent };
        }

        public static Shape Box(Vector3 center, Vector3 half, Quaternion rotation)
        {
            Vector3 ax = rotation * Vector3.right * half.x;
            Vector3 ay = rotation * Vector3.up * half.y;
            Vector3 az = rotation * Vector3.forward * half.z;
            Vector3 extent = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Shape { IsBox = true, Center = center, Half = half, Rotation = rotation, Min = center - extent, Max = center + extent };
        }

        // Ray (unit dir) against this shape grown by radius: entry distance (negative when the origin is inside) and entry normal.
        public bool Intersect(Vector3 origin, Vector3 dir, float radius, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (!IsBox)
            {
                float r = Radius + radius;
                Vector3 oc = origin - Center;
                float b = Vector3.Dot(oc, dir);
                float disc = b * b - (Vector3.Dot(oc, oc) - r * r);
                if (disc < 0f || -b + (float)Math.Sqrt(disc) < 0f)
                {
                    return false;
                }
                distance = -b - (float)Math.Sqrt(disc);
                normal = (origin + dir * distance - Center) / r;
                return true;
            }
            Quaternion inverse = Quaternion.Inverse(Rotation);
            Vector3 o = inverse * (origin - Center);
            Vector3 d = inverse * dir;
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float h = Physics.Get(Half, i) + radius;
                float oi = Physics.Get(o, i);
                float di = Physics.Get(d, i);
                if (Math.Abs(di) < 1e-8f)
                {
                    if (Math.Abs(oi) > h)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h - oi) / di;
                float t2 = (h - oi) / di;
                float sign = -1f;
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                    sign = 1f;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    normal = Rotation * Physics.Axis(i) * sign;
                }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            distance = tMin;
            return tMax >= 0f;
        }
    }

    public sealed class Rigidbody : Component
    {
        private const float MaxAngularVelocity = 7f;

        private Vector3 _acceleration;
        private Vector3 _velocityChange;
        private Vector3 _angularAcceleration;
        private Vector3 _angularChange;
        private Quaternion? _pendingRotation;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyInterpolation interpolation { get; set; }
        public bool detectCollisions { get; set; } = true;

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            Add(ref _acceleration, ref _velocityChange, force, mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode)
        {
            AddForce(transform.rotation * force, mode);
        }

        public void AddTorque(Vector3 torque)
        {
            AddTorque(torque, ForceMode.Force);
        }

        // Torques treat the inertia as the mass on every axis.
        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            Add(ref _angularAcceleration, ref _angularChange, torque, mode);
        }

        public void AddTorque(float x, float y, float z)
        {
            AddTorque(new Vector3(x, y, z), ForceMode.Force);
        }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode)
        {
            AddTorque(transform.rotation * new Vector3(x, y, z), mode);
        }

        // The rotation is applied at the next fixed step.
        public void MoveRotation(Quaternion rot)
        {
            _pendingRotation = rot;
        }

        private void Add(ref Vector3 perSecond, ref Vector3 instant, Vector3 value, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    perSecond += value / mass;
                    break;
                case ForceMode.Acceleration:
                    perSecond += value;
                    break;
                case ForceMode.Impulse:
                    instant += value / mass;
                    break;
                default:
                    instant += value;
                    break;
            }
        }

        // One semi-implicit Euler step: forces, gravity and drag change the velocities, which then move the transform.
        internal void Integrate(float dt)
        {
            Transform t = transform;
            if (_pendingRotation.HasValue)
            {
                t.rotation = _pendingRotation.Value;
                _pendingRotation = null;
            }
            if (!isKinematic)
            {
                Vector3 acceleration = useGravity ? _acceleration + Physics.gravity : _acceleration;
                velocity = (velocity + acceleration * dt + _velocityChange) / (1f + drag * dt);
                Vector3 w = (angularVelocity + _angularAcceleration * dt + _angularChange) / (1f + angularDrag * dt);
                if (w.magnitude > MaxAngularVelocity)
                {
                    w = w.normalized * MaxAngularVelocity;
                }
                angularVelocity = w;
                t.position = t.position + velocity * dt;
                float angle = w.magnitude * dt;
                if (angle > 0f)
                {
                    Vector3 axis = w.normalized * (float)Math.Sin(angle / 2f);
                    t.rotation = new Quaternion(axis.x, axis.y, axis.z, (float)Math.Cos(angle / 2f)) * t.rotation;
                }
            }
            _acceleration = _velocityChange = _angularAcceleration = _angularChange = Vector3.zero;
        }
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        public Bounds bounds
        {
            get
            {
                Shape shape = GetShape();
                return new Bounds((shape.Min + shape.Max) / 2f, shape.Max - shape.Min);
            }
        }

        internal abstract Shape GetShape();

        // Places a local point by the transform's position, rotation and lossy scale.
        internal Vector3 WorldPoint(Vector3 local, Vector3 scale)
        {
            return transform.position + transform.rotation * new Vector3(local.x * scale.x, local.y * scale.y, local.z * scale.z);
        }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Shape GetShape()
        {
            Vector3 scale = transform.lossyScale;
            float factor = Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            return Shape.Sphere(WorldPoint(center, scale), radius * factor);
        }
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);

        internal override Shape GetShape()
        {
            Vector3 scale = transform.lossyScale;
            Vector3 half = new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), Math.Abs(size.z * scale.z)) / 2f;
            return Shape.Box(WorldPoint(center, scale), half, transform.rotation);
        }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    /// <summary>
    /// This stub carries only the other collider, its contacts and the relative velocity, unlike
    /// Unity's Collision, which also exposes the other object's gameObject, rigidbody and
    /// transform.
    /// </summary>
    public class Collision
    {
        internal Collision(Collider collider, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts;
        }

        public Collider collider { get; }
        public ContactPoint[] contacts { get; }
        public Vector3 relativeVelocity { get; }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// The hit distance is internal here and is not exposed as a public property, unlike
        /// Unity's RaycastHit, where callers can read distance.
        /// </summary>
        internal float _distance;
        private Collider _collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            _collider = collider;
            _distance = distance;
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider collider
        {
            get { return _collider; }
        }
        public Rigidbody rigidbody
        {
            get { return _collider != null ? _collider.attachedRigidbody : null; }
        }
    }

    /// <summary>
    /// These joints only store their settings and have no method of their own that pulls bodies
    /// together, limits a hinge or breaks when a force passes breakForce, unlike Unity, where the
    /// physics engine enforces joints.
    /// </summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public Vector3 axis { get; set; } = new Vector3(1f, 0f, 0f);
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
    }

    public sealed class SpringJoint : Joint
    {
        public float spring { get; set; } = 2f;
        public float damper { get; set; } = 0.2f;
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
    }

    public sealed class HingeJoint : Joint
    {
        public JointLimits limits { get; set; }
        public bool useLimits { get; set; }
    }

    public sealed class CharacterJoint : Joint
    {
    }

    public struct JointLimits
    {
        public float min { get; set; }
        public float max { get; set; }
    }
}
