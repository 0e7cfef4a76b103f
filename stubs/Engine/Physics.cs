// Plain stand-in for Unity's physics: sphere casts against MeshCollider triangles in world space, and a
// simple Rigidbody integrator (angular velocity, torque; no gravity) stepped by the core's fixed update.
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only Acceleration is defined here, with Unity's value of 5; Unity's ForceMode also has
    /// Force, Impulse and VelocityChange.
    /// </summary>
    public enum ForceMode { Acceleration = 5 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            bool found = false;
            float best = maxDistance;
            foreach (var c in Engine.LiveComponents().OfType<Collider>().ToList())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var hit = default(RaycastHit);
                if (c.Cast(ray, radius, best, ref hit) && hit.distance <= best)
                {
                    best = hit.distance;
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        // Earliest contact of a sphere moving from o along unit d with triangle abc, within maxT.
        // A sphere already touching the triangle at the start does not count, as in Unity.
        internal static bool SweepTriangle(Vector3 o, Vector3 d, float r, Vector3 a, Vector3 b, Vector3 c, float maxT,
            out float t, out Vector3 point, out Vector3 normal)
        {
            t = 0f; point = normal = Vector3.zero;
            var N = Vector3.Cross(b - a, c - a);
            float len2 = N.sqrMagnitude;
            if (len2 <= 0f) return false;
            var n = N / Mathf.Sqrt(len2);
            float d0 = Vector3.Dot(n, o - a), dn = Vector3.Dot(n, d);
            float s = d0 >= 0f ? 1f : -1f;
            if (s * dn < 0f && Mathf.Abs(d0) >= r)
            {
                float tf = (s * r - d0) / dn;
                var p = o + d * tf - n * (s * r);
                if (tf <= maxT && Inside(p, a, b, c, N, len2))
                {
                    t = tf; point = p; normal = n * s;
                    return true;
                }
            }
            if (r <= 0f) return false;
            bool found = false;
            float best = maxT;
            Vector3 bp = Vector3.zero, bn = Vector3.zero;
            void Try(float tt, Vector3 contact)
            {
                if (tt < 0f || tt > best) return;
                best = tt; found = true; bp = contact; bn = (o + d * tt - contact) / r;
            }
            Try(SweepPoint(o, d, r, a), a);
            Try(SweepPoint(o, d, r, b), b);
            Try(SweepPoint(o, d, r, c), c);
            SweepEdge(o, d, r, a, b, Try);
            SweepEdge(o, d, r, b, c, Try);
            SweepEdge(o, d, r, c, a, Try);
            t = best; point = bp; normal = bn;
            return found;
        }

        static bool Inside(Vector3 p, Vector3 a, Vector3 b, Vector3 c, Vector3 N, float len2)
        {
            float eps = -1e-5f * len2;
            return Vector3.Dot(Vector3.Cross(b - a, p - a), N) >= eps
                && Vector3.Dot(Vector3.Cross(c - b, p - b), N) >= eps
                && Vector3.Dot(Vector3.Cross(a - c, p - c), N) >= eps;
        }

        // Time the sphere surface first touches point v; -1 if never or if it starts inside.
        static float SweepPoint(Vector3 o, Vector3 d, float r, Vector3 v)
        {
            var m = o - v;
            float b = Vector3.Dot(m, d), c = m.sqrMagnitude - r * r;
            if (c <= 0f || b > 0f) return -1f;
            float disc = b * b - c;
            return disc < 0f ? -1f : -b - Mathf.Sqrt(disc);
        }

        static void SweepEdge(Vector3 o, Vector3 d, float r, Vector3 a, Vector3 b, System.Action<float, Vector3> report)
        {
            var ab = b - a;
            float L = ab.magnitude;
            if (L <= 0f) return;
            var e = ab / L;
            var m = o - a;
            var dp = d - e * Vector3.Dot(d, e);
            var mp = m - e * Vector3.Dot(m, e);
            float qa = dp.sqrMagnitude, qb = Vector3.Dot(mp, dp), qc = mp.sqrMagnitude - r * r;
            if (qa < 1e-12f || qc <= 0f) return;
            float disc = qb * qb - qa * qc;
            if (disc < 0f) return;
            float t = (-qb - Mathf.Sqrt(disc)) / qa;
            if (t < 0f) return;
            float along = Vector3.Dot(m + d * t, e);
            if (along >= 0f && along <= L) report(t, a + e * along);
        }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// Fixed in this stub. Unity starts from the same default of 0.05, but there the drag is a
        /// settable property.
        /// </summary>
        const float AngularDrag = 0.05f;
        Vector3 _torque;

        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7f;
        public bool isKinematic;
        public bool useGravity = true;

        /// <summary>
        /// Read-only views of the transform in this stub; in Unity, Rigidbody.position and rotation
        /// can also be set.
        /// </summary>
        public Vector3 position => transform.position;
        public Quaternion rotation => transform.rotation;
        /// <summary>
        /// These change the transform at once; in Unity, MovePosition and MoveRotation take effect
        /// during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion q) => transform.rotation = q;

        // Inertia is taken as 1: the torque acts over the next step.
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) => _torque += transform.rotation * torque;

        internal static void SimulateAll(float dt)
        {
            foreach (var rb in Engine.LiveComponents().OfType<Rigidbody>().ToList())
            {
                if (rb == null || rb.isKinematic) { if (rb != null) rb._torque = Vector3.zero; continue; }
                var w = rb.angularVelocity + rb._torque * dt;
                rb._torque = Vector3.zero;
                w *= 1f / (1f + dt * AngularDrag);
                if (w.magnitude > rb.maxAngularVelocity) w = w.normalized * rb.maxAngularVelocity;
                rb.angularVelocity = w;
                float speed = w.magnitude;
                var tr = rb.transform;
                if (speed > 0f) tr.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * tr.rotation;
            }
        }
    }
}
