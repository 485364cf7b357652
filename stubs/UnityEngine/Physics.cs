// Stand-in for the Unity engine: box colliders, ray and sphere queries against them, and a plain Rigidbody.
using System.Collections.Generic;

namespace UnityEngine
{
    // Every collider is the unit cube (-0.5..0.5) of its transform.
    public class Collider : Component
    {
        private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Bounds bounds { get { return Renderer.WorldBounds(transform); } }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }
        public Transform transform { get { return Object.IsNull(m_Collider) ? null : m_Collider.transform; } }
    }

    /// <summary>
    /// Only holds values: no physics step here moves the body or applies gravity, as Unity's does.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 velocity { get; set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Candidates(layerMask))
            {
                Matrix4x4 toLocal = c.transform.worldToLocalMatrix;
                Vector3 lo = toLocal.MultiplyPoint3x4(origin);
                Vector3 ld = toLocal.MultiplyVector(dir);
                float t; int axis;
                if (!Slab(lo, ld, out t, out axis) || t > best || (found && t == best)) continue;
                found = true;
                best = t;
                Vector3 normal;
                // A ray that starts inside a box hits it at distance 0, with the normal facing
                // back along the ray, because axis stays -1 when no entry plane lies ahead;
                // Unity's Raycast does not report colliders that contain its origin.
                if (axis < 0) normal = -dir;
                else
                {
                    // The face normal goes to world space with the inverse transpose: row `axis` of worldToLocal.
                    float s = Axis(ld, axis) > 0f ? -1f : 1f;
                    normal = (new Vector3(toLocal[axis, 0], toLocal[axis, 1], toLocal[axis, 2]) * s).normalized;
                }
                hitInfo = new RaycastHit
                {
                    m_Collider = c,
                    m_Point = c.transform.localToWorldMatrix.MultiplyPoint3x4(lo + ld * t),
                    m_Normal = normal,
                    m_Distance = t,
                };
            }
            return found;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var list = new List<Collider>();
            foreach (Collider c in Candidates(layerMask))
                if (Touches(c, position, radius)) list.Add(c);
            return list.ToArray();
        }

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider c in Candidates(layerMask))
                if (Touches(c, position, radius)) return true;
            return false;
        }

        private static IEnumerable<Collider> Candidates(int layerMask)
        {
            foreach (Object o in Engine.FindAll(typeof(Collider), false))
            {
                var c = (Collider)o;
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 s = c.transform.lossyScale;
                if (s.x == 0f || s.y == 0f || s.z == 0f) continue;
                yield return c;
            }
        }

        // Ray p + d*t against the unit cube; t is the ray parameter, which is world distance since the world direction is unit length.
        private static bool Slab(Vector3 p, Vector3 d, out float tHit, out int axis)
        {
            float tMin = 0f, tMax = float.PositiveInfinity;
            axis = -1;
            tHit = 0f;
            for (int i = 0; i < 3; i++)
            {
                float pi = Axis(p, i), di = Axis(d, i);
                if (Mathf.Abs(di) < 1e-12f)
                {
                    if (pi < -0.5f || pi > 0.5f) return false;
                    continue;
                }
                float t1 = (-0.5f - pi) / di, t2 = (0.5f - pi) / di;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tMin) { tMin = t1; axis = i; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            tHit = tMin;
            return true;
        }

        private static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

        private static bool Touches(Collider c, Vector3 position, float radius)
        {
            Vector3 local = c.transform.worldToLocalMatrix.MultiplyPoint3x4(position);
            var clamped = new Vector3(Mathf.Clamp(local.x, -0.5f, 0.5f), Mathf.Clamp(local.y, -0.5f, 0.5f), Mathf.Clamp(local.z, -0.5f, 0.5f));
            Vector3 closest = c.transform.localToWorldMatrix.MultiplyPoint3x4(clamped);
            return (closest - position).sqrMagnitude <= radius * radius;
        }
    }
}
