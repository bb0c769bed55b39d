// Stand-in for Unity's physics (UnityEngine): layers, ray/sphere queries against simple shapes,
// colliders, rigidbodies moved by their velocity, the character controller, wheels and joints as
// data. Contacts are not simulated: the host builds Collision, ContactPoint and
// ControllerColliderHit and delivers them. Written from the game's callers; not Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> builtIn = new Dictionary<string, int>
            { ["Default"] = 0, ["TransparentFX"] = 1, ["Ignore Raycast"] = 2, ["Water"] = 4, ["UI"] = 5 };
        static readonly Dictionary<string, int> user = new Dictionary<string, int>();
        static LayerMask() => Host.Resets += user.Clear;

        public int value { get; set; }
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };

        /// <summary>
        /// An unknown name is given the next free user layer from 8 upward, up to 24 of them, and
        /// keeps it until the host resets; Unity instead returns -1 for any name not defined in the
        /// project's layer settings.
        /// </summary>
        public static int NameToLayer(string name)
        {
            if (name == null) return -1;
            if (builtIn.TryGetValue(name, out int l) || user.TryGetValue(name, out l)) return l;
            if (user.Count >= 24) return -1;
            return user[name] = 8 + user.Count;
        }
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        static Physics() => Host.Resets += ignored.Clear;

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            var key = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
            if (ignore) ignored.Add(key); else ignored.Remove(key);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignored.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, 0f, maxDistance, out hitInfo, c => Passes(c, layerMask, queryTriggerInteraction));

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, direction, radius, maxDistance, out hitInfo, c => Passes(c, layerMask, queryTriggerInteraction));

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var list = new List<Collider>();
            foreach (Collider c in Colliders())
                if (Passes(c, layerMask, queryTriggerInteraction) && c.Distance(position) <= radius) list.Add(c);
            return list.ToArray();
        }

        static bool Passes(Collider c, int mask, QueryTriggerInteraction q) =>
            (mask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && q == QueryTriggerInteraction.Ignore);

        static IEnumerable<Collider> Colliders()
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>()) if (c.enabled) yield return c;
        }

        // The nearest collider that a sphere of the given radius (0 for a ray) meets along the way.
        internal static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit, Func<Collider, bool> accept)
        {
            hit = default;
            if (direction.sqrMagnitude < 1e-12f) return false;
            Vector3 d = direction.normalized;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                if (!accept(c) || !c.Ray(origin, d, radius, out float t, out Vector3 n) || t > maxDistance || (found && t >= hit.distance)) continue;
                hit = new RaycastHit { point = origin + d * t - n * radius, normal = n, distance = t, collider = c };
                found = true;
            }
            return found;
        }

        // Ray against a sphere; no hit when the ray starts inside it.
        internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 centre, float r, out float t, out Vector3 n)
        {
            t = 0; n = Vector3.zero;
            Vector3 oc = o - centre;
            float b = Vector3.Dot(oc, d), c = oc.sqrMagnitude - r * r;
            if (c < 0f) return false;
            float disc = b * b - c;
            if (disc < 0f) return false;
            t = -b - MathF.Sqrt(disc);
            if (t < 0f) return false;
            n = (o + d * t - centre) / r;
            return true;
        }

    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();

        // Shape tests in world space: the entry distance of a ray grown by `inflate`, and the distance
        // from a point (0 inside). A bare Collider has no shape.
        internal virtual bool Ray(Vector3 o, Vector3 d, float inflate, out float t, out Vector3 n) { t = 0; n = Vector3.zero; return false; }
        internal virtual float Distance(Vector3 p) => float.PositiveInfinity;

        internal bool IsPartOf(Transform t)
        {
            for (Transform x = transform; x != null; x = x.parent) if (x == t) return true;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        Vector3 Half()
        {
            Vector3 s = Vector3.Scale(size, transform.lossyScale);
            return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)) * 0.5f;
        }

        internal override bool Ray(Vector3 o, Vector3 d, float inflate, out float t, out Vector3 n)
        {
            t = 0; n = Vector3.zero;
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            Vector3 lo = inv * (o - transform.TransformPoint(center)), ld = inv * d;
            // A sphere cast is tested against the box grown by the radius on every side, a box
            // with sharp corners, so near edges and corners it hits sooner than Unity's sphere
            // cast, which meets a rounded shape.
            Vector3 h = Half() + Vector3.one * inflate;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, di = i == 0 ? ld.x : i == 1 ? ld.y : ld.z, hi = i == 0 ? h.x : i == 1 ? h.y : h.z;
                if (Mathf.Abs(di) < 1e-9f) { if (oi < -hi || oi > hi) return false; continue; }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
                if (near > tmin) { tmin = near; axis = i; sign = di > 0 ? -1f : 1f; }
                tmax = Math.Min(tmax, far);
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f) return false;
            t = tmin;
            n = transform.rotation * new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
            return true;
        }

        internal override float Distance(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.TransformPoint(center)), h = Half();
            Vector3 q = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return (l - q).magnitude;
        }
    }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; }
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }

        float Radius() { Vector3 s = transform.lossyScale; return radius * Math.Max(Mathf.Abs(s.x), Mathf.Abs(s.z)); }
        float HalfHeight() => Math.Max(height * Mathf.Abs(transform.lossyScale.y) * 0.5f, Radius());
        void Segment(out Vector3 a, out Vector3 b)
        {
            Vector3 c = transform.TransformPoint(center), up = transform.up * (HalfHeight() - Radius());
            a = c - up; b = c + up;
        }

        internal override bool Ray(Vector3 o, Vector3 d, float inflate, out float t, out Vector3 n)
        {
            t = float.PositiveInfinity; n = Vector3.zero;
            float r = Radius() + inflate;
            Segment(out Vector3 a, out Vector3 b);
            if (SegmentDistance(o, a, b) < r) return false;
            if (Physics.RaySphere(o, d, a, r, out float ta, out Vector3 na)) { t = ta; n = na; }
            if (Physics.RaySphere(o, d, b, r, out float tb, out Vector3 nb) && tb < t) { t = tb; n = nb; }
            Vector3 axis = b - a; float len = axis.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = axis / len, oc = o - a;
                Vector3 dp = d - u * Vector3.Dot(d, u), op = oc - u * Vector3.Dot(oc, u);
                float qa = dp.sqrMagnitude, qb = Vector3.Dot(op, dp), qc = op.sqrMagnitude - r * r, disc = qb * qb - qa * qc;
                if (qa > 1e-9f && disc >= 0f)
                {
                    float tc = (-qb - MathF.Sqrt(disc)) / qa, y = Vector3.Dot(oc + d * tc, u);
                    if (tc >= 0f && y >= 0f && y <= len && tc < t) { t = tc; n = (op + dp * tc) / r; }
                }
            }
            return !float.IsPositiveInfinity(t);
        }

        internal override float Distance(Vector3 p)
        {
            Segment(out Vector3 a, out Vector3 b);
            return Math.Max(0f, SegmentDistance(p, a, b) - Radius());
        }

        static float SegmentDistance(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float k = ab.sqrMagnitude < 1e-12f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
            return (p - (a + ab * k)).magnitude;
        }

        /// <summary>
        /// Only the ground below is handled: the controller moves the full motion through walls and
        /// ceilings and is lifted onto the surface under it, with no sliding, step offset or slope
        /// limit, and Sides and Above are never returned, all of which Unity's controller handles.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled) return CollisionFlags.None;
            Vector3 start = transform.position;
            transform.position = start + motion;
            isGrounded = false;
            float drop = Math.Max(0f, -motion.y), half = HalfHeight();
            Vector3 from = transform.TransformPoint(center) + Vector3.up * drop;
            int layer = gameObject.layer;
            if (motion.y <= 0f && Physics.Cast(from, Vector3.down, 0f, drop + half + 0.01f, out RaycastHit hit,
                    c => !c.isTrigger && !c.IsPartOf(transform) && !Physics.GetIgnoreLayerCollision(layer, c.gameObject.layer)))
            {
                float bottom = from.y - drop - half;
                if (bottom <= hit.point.y + 1e-3f)
                {
                    transform.position += Vector3.up * (hit.point.y - bottom);
                    isGrounded = true;
                }
            }
            velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public class WheelCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }

        float Radius() { Vector3 s = transform.lossyScale; return radius * Math.Max(Mathf.Abs(s.x), Math.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
        Quaternion WheelRotation() => transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);

        /// <summary>
        /// Derived here from the attached body's speed along the steered wheel's forward direction,
        /// for example 2π m/s on a wheel of radius 1 gives 60 rpm; Unity simulates the wheel's
        /// spin, so there motorTorque and brakeTorque, which nothing here reads, change its rpm.
        /// </summary>
        public float rpm
        {
            get
            {
                Rigidbody body = attachedRigidbody;
                if (body == null || Radius() <= 0f) return 0f;
                return Vector3.Dot(body.velocity, WheelRotation() * Vector3.forward) / (2f * Mathf.PI * Radius()) * 60f;
            }
        }

        public bool isGrounded
        {
            get
            {
                Rigidbody body = attachedRigidbody;
                return Physics.Cast(transform.position, -transform.up, 0f, Radius() + 0.1f, out RaycastHit _,
                    c => c != this && !c.isTrigger && c.gameObject != gameObject && (body == null || c.attachedRigidbody != body));
            }
        }

        /// <summary>
        /// The pose is the transform's position plus steering only, with no suspension travel or
        /// rolling spin, both of which Unity's pose includes.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat) { pos = transform.position; quat = WheelRotation(); }

        internal override bool Ray(Vector3 o, Vector3 d, float inflate, out float t, out Vector3 n) => Physics.RaySphere(o, d, transform.position, Radius() + inflate, out t, out n);
        internal override float Distance(Vector3 p) => Math.Max(0f, (p - transform.position).magnitude - Radius());
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public class Rigidbody : Component
    {
        const float MaxAngularVelocity = 7f;
        Vector3 _velocity, _angularVelocity;
        bool sleeping;

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 velocity { get => _velocity; set { _velocity = value; WakeUp(); } }
        public Vector3 angularVelocity { get => _angularVelocity; set { _angularVelocity = Vector3.ClampMagnitude(value, MaxAngularVelocity); WakeUp(); } }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        public void WakeUp() => sleeping = false;
        public void Sleep() { sleeping = true; _velocity = _angularVelocity = Vector3.zero; }
        public bool IsSleeping() => sleeping;

        Vector3 Change(Vector3 f, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: return f / m * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / m;
                default: return f;
            }
        }

        /// <summary>
        /// The velocity changes at once, so reading velocity right after the call already shows the
        /// change, while Unity gathers forces and applies them at the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic || force == Vector3.zero) return;
            velocity = _velocity + Change(force, mode);
        }

        /// <summary>
        /// Torque is divided by mass here, whereas Unity divides it by the body's inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic || torque == Vector3.zero) return;
            angularVelocity = _angularVelocity + Change(torque, mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 away = position - explosionPosition;
            float dist = away.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 dir = position - (explosionPosition - Vector3.up * upwardsModifier);
            dir = dir.sqrMagnitude > 1e-12f ? dir.normalized : Vector3.up;
            AddForce(dir * (explosionForce * scale), mode);
        }

        /// <summary>
        /// No gravity is added although useGravity is stored, and interpolation and
        /// collisionDetectionMode are never read, while Unity applies gravity every physics step to
        /// a body that uses it.
        /// </summary>
        internal override void EngineFixedUpdate(float dt)
        {
            if (isKinematic || sleeping) return;
            _velocity *= Math.Max(0f, 1f - drag * dt);
            _angularVelocity *= Math.Max(0f, 1f - angularDrag * dt);
            if (_velocity == Vector3.zero && _angularVelocity == Vector3.zero) return;
            // Moving this body must not drag the free bodies below it: they keep their world pose and move by their own velocity.
            var free = new List<(Transform t, Vector3 p, Quaternion r)>();
            foreach (Rigidbody b in GetComponentsInChildren<Rigidbody>())
                if (b != this && !b.isKinematic && !b.sleeping) free.Add((b.transform, b.transform.position, b.transform.rotation));
            transform.position += _velocity * dt;
            float w = _angularVelocity.magnitude;
            if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, _angularVelocity / w) * transform.rotation;
            foreach (var f in free) { f.t.position = f.p; f.t.rotation = f.r; }
        }
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; set; }
        public Collider collider { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public enum ConfigurableJointMotion { Locked, Limited, Free }

    public struct JointDrive
    {
        public float positionSpring { get; set; }
        public float positionDamper { get; set; }
        public float maximumForce { get; set; }
    }

    public struct SoftJointLimit
    {
        public float limit { get; set; }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public bool enableCollision { get; set; }
    }

    public class ConfigurableJoint : Joint
    {
        public Vector3 secondaryAxis { get; set; } = Vector3.up;
        public Quaternion targetRotation { get; set; } = Quaternion.identity;
        public JointDrive angularXDrive { get; set; } = new JointDrive { maximumForce = float.MaxValue };
        public JointDrive angularYZDrive { get; set; } = new JointDrive { maximumForce = float.MaxValue };
        public ConfigurableJointMotion angularXMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularYMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion angularZMotion { get; set; } = ConfigurableJointMotion.Free;
        public SoftJointLimit lowAngularXLimit { get; set; }
        public SoftJointLimit highAngularXLimit { get; set; }
        public SoftJointLimit angularYLimit { get; set; }
        public SoftJointLimit angularZLimit { get; set; }
    }
}
