// Stand-in for the engine's physics (UnityEngine): colliders with world bounds, ray and overlap
// queries, trigger enter/exit, rigidbodies integrated in the fixed step (no contacts), joints as
// stored settings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ConfigurableJointMotion { Locked, Limited, Free }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        protected Collider() { Physics.s_colliders.Add(this); }
        internal abstract Bounds LocalBounds { get; }
        internal bool Live => !m_destroyed && enabled && gameObject.activeInHierarchy;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                var b = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(local.center + Vector3.Scale(local.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
                return b;
            }
        }
        public virtual bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            var local = new Ray(toLocal.MultiplyPoint3x4(ray.origin), toLocal.MultiplyVector(ray.direction));
            Bounds b = LocalBounds;
            if (b.Contains(local.origin) || !b.IntersectRay(local, out float d)) return false;
            Vector3 p = transform.TransformPoint(local.GetPoint(d));
            float dist = Vector3.Distance(ray.origin, p);
            if (dist > maxDistance) return false;
            Vector3 lp = local.GetPoint(d) - b.center, n = Vector3.zero;
            int axis = 0; float best = -1;
            for (int i = 0; i < 3; i++)
            {
                float f = b.extents[i] > 0 ? Mathf.Abs(lp[i]) / b.extents[i] : 0;
                if (f > best) { best = f; axis = i; }
            }
            n[axis] = Mathf.Sign(lp[axis]);
            hit = new RaycastHit { point = p, distance = dist, collider = this, normal = NormalToWorld(n) };
            return true;
        }
        Vector3 NormalToWorld(Vector3 n)
        {
            Matrix4x4 inv = transform.worldToLocalMatrix;
            return new Vector3(inv.m00 * n.x + inv.m10 * n.y + inv.m20 * n.z, inv.m01 * n.x + inv.m11 * n.y + inv.m21 * n.z, inv.m02 * n.x + inv.m12 * n.y + inv.m22 * n.z).normalized;
        }
        public Vector3 ClosestPoint(Vector3 position) =>
            transform.TransformPoint(LocalBounds.ClosestPoint(transform.InverseTransformPoint(position)));
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Bounds LocalBounds => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        /// <summary>
        /// Overlap tests and ClosestPoint use the cube around the sphere, so points in the cube's
        /// corners count as touching, unlike Unity, which tests the true sphere; only Raycast below
        /// is spherical.
        /// </summary>
        internal override Bounds LocalBounds => new Bounds(center, Vector3.one * radius * 2);
        public override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            Vector3 c = transform.TransformPoint(center);
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            if (q <= 0 || disc < 0) return false;
            float d = -b - Mathf.Sqrt(disc);
            if (d < 0 || d > maxDistance) return false;
            Vector3 p = ray.GetPoint(d);
            hit = new RaycastHit { point = p, distance = d, collider = this, normal = (p - c).normalized };
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        /// <summary>
        /// The mesh collider acts as the mesh's bounding box for rays, overlaps and triggers,
        /// unlike Unity, which tests the mesh's triangles.
        /// </summary>
        internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : GetComponent<MeshFilter>()?.sharedMesh?.bounds ?? new Bounds(Vector3.zero, Vector3.one);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        Vector3 m_force, m_torque;
        public Rigidbody() { Physics.s_bodies.Add(this); }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_force += force; break;
                case ForceMode.Acceleration: m_force += force * mass; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Torque is divided by mass instead of the inertia tensor, and Acceleration is handled
            // like Force, so mass still scales it, unlike Unity, where Acceleration ignores mass.
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) m_torque += torque;
            else angularVelocity += torque / mass;
        }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }
        internal void Step(float dt)
        {
            if (isKinematic || m_destroyed || !gameObject.activeInHierarchy) { m_force = m_torque = Vector3.zero; return; }
            velocity += (m_force / mass + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
            velocity *= 1f / (1f + drag * dt);
            angularVelocity = Vector3.ClampMagnitude((angularVelocity + m_torque / mass * dt) * (1f / (1f + angularDrag * dt)), maxAngularVelocity);
            m_force = m_torque = Vector3.zero;
            transform.position += velocity * dt;
            float w = angularVelocity.magnitude;
            if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }

    public struct SoftJointLimit
    {
        public float limit { get; set; }
    }

    /// <summary>
    /// Joints in this stub only store their settings and constrain nothing during the step, unlike
    /// Unity, where joints limit how the connected bodies move.
    /// </summary>
    public class Joint : Component
    {
        public Vector3 axis { get; set; } = Vector3.right;
        public Vector3 anchor { get; set; }
    }

    public class ConfigurableJoint : Joint
    {
        public SoftJointLimit linearLimit { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public const int AllLayers = ~0;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        internal static readonly List<Collider> s_colliders = new List<Collider>();
        internal static readonly List<Rigidbody> s_bodies = new List<Rigidbody>();
        static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        internal static void Reset() { s_colliders.Clear(); s_bodies.Clear(); s_touching.Clear(); }

        static IEnumerable<Collider> Live(int mask) =>
            s_colliders.ToArray().Where(c => c.Live && (mask & (1 << c.gameObject.layer)) != 0);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(origin, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            var ray = new Ray(origin, direction);
            bool found = false;
            foreach (Collider c in Live(layerMask))
            {
                if (query == QueryTriggerInteraction.Ignore && c.isTrigger) continue;
                if (c.Raycast(ray, out RaycastHit h, maxDistance) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers) =>
            Live(layerMask).Where(c => (c.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers)
        {
            Collider[] all = OverlapSphere(position, radius, layerMask);
            int n = Math.Min(all.Length, results.Length);
            Array.Copy(all, results, n);
            return n;
        }

        /// <summary>One fixed step: bodies move, then trigger enter/exit is sent for overlaps that began or ended.</summary>
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody rb in s_bodies.ToArray()) rb.Step(dt);
            s_colliders.RemoveAll(c => c.m_destroyed);
            s_bodies.RemoveAll(b => b.m_destroyed);
            Collider[] live = s_colliders.Where(c => c.Live).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            // A pair counts even when neither collider has a Rigidbody, unlike Unity, which sends
            // trigger messages only when at least one of the two has one.
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                    if ((live[i].isTrigger || live[j].isTrigger) && live[i].gameObject != live[j].gameObject && live[i].bounds.Intersects(live[j].bounds))
                        now.Add((live[i], live[j]));
            // Only OnTriggerEnter and OnTriggerExit are sent here, unlike Unity, which also sends
            // OnTriggerStay on each step while the pair still overlaps.
            foreach (var pair in now.Where(p => !s_touching.Contains(p)).ToList()) Notify(pair, "OnTriggerEnter");
            foreach (var pair in s_touching.Where(p => !now.Contains(p)).ToList())
                if (pair.Item1.Live && pair.Item2.Live) Notify(pair, "OnTriggerExit");
            s_touching.Clear();
            s_touching.UnionWith(now);
        }

        static void Notify((Collider a, Collider b) pair, string message)
        {
            foreach (MonoBehaviour mb in pair.a.GetComponents<MonoBehaviour>()) Engine.Send(mb, message, pair.b, true);
            foreach (MonoBehaviour mb in pair.b.GetComponents<MonoBehaviour>()) Engine.Send(mb, message, pair.a, true);
        }
    }
}
