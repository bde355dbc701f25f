// Stand-in for UnityEngine.Physics, Collider (Box, Sphere, Capsule, Mesh), Rigidbody and the
// collider side of RaycastHit: real ray tests against the enabled colliders (a mesh collider against
// its triangles' front faces), layer masks and distances; trigger messages (OnTriggerEnter/Exit)
// when the world bounds of a trigger pair start or stop overlapping, checked each fixed step, for
// pairs where one collider is a trigger and one has a Rigidbody. Bodies are not simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public partial struct RaycastHit
    {
        public Collider collider { get { return m_Collider as Collider; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> s_Active = new List<Collider>();

        internal bool m_Enabled = true;
        bool m_IsTrigger;

        internal override bool SelfEnabled { get { return m_Enabled; } }

        void OnEnable() { s_Active.Add(this); }
        void OnDisable() { s_Active.Remove(this); }

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if ((object)m_GameObject != null) EngineLoop.UpdateActivation(this);
            }
        }

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        // Distance along the (normalized) ray to the entry point, and the normal there.
        internal virtual bool Intersect(Ray ray, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            return false;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float t;
            Vector3 n;
            if (!Intersect(ray, out t, out n) || t > maxDistance) return false;
            hitInfo.m_Point = ray.GetPoint(t);
            hitInfo.m_Normal = n;
            hitInfo.m_Distance = t;
            hitInfo.m_Collider = this;
            return true;
        }

        // The ray taken into the collider's local space (t stays the world distance).
        internal void LocalRay(Ray ray, out Vector3 origin, out Vector3 dir, out Matrix4x4 toLocal)
        {
            toLocal = transform.worldToLocalMatrix;
            origin = toLocal.MultiplyPoint3x4(ray.origin);
            dir = toLocal.MultiplyVector(ray.direction);
        }

        internal static Vector3 NormalToWorld(Matrix4x4 toLocal, Vector3 n) { return toLocal.transpose.MultiplyVector(n).normalized; }

        internal static bool RaySphere(Ray ray, Vector3 c, float r, out float t, out Vector3 normal)
        {
            Vector3 m = ray.origin - c;
            float b = Vector3.Dot(m, ray.direction), cc = Vector3.Dot(m, m) - r * r;
            float disc = b * b - cc;
            t = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
            normal = Vector3.zero;
            if (cc <= 0f || b > 0f || disc < 0f) return false;
            normal = (ray.GetPoint(t) - c).normalized;
            return true;
        }

        internal float MaxScale(Vector3 s, int skipAxis)
        {
            float m = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (i != skipAxis) m = Mathf.Max(m, Mathf.Abs(s[i]));
            }
            return m;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds WorldBounds() { return Renderer.LocalToWorld(new Bounds(center, size), transform.localToWorldMatrix); }

        // Slab test in local space.
        internal override bool Intersect(Ray ray, out float t, out Vector3 normal)
        {
            Matrix4x4 toLocal;
            Vector3 ro, rd;
            LocalRay(ray, out ro, out rd, out toLocal);
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int axis = -1;
            t = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float o = ro[i], d = rd[i];
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (o < min[i] || o > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                if (t1 > t2)
                {
                    float x = t1;
                    t1 = t2;
                    t2 = x;
                }
                if (t1 > tNear)
                {
                    tNear = t1;
                    axis = i;
                }
                tFar = Mathf.Min(tFar, t2);
                if (tNear > tFar) return false;
            }
            if (axis < 0 || tNear < 0f) return false;
            Vector3 n = Vector3.zero;
            n[axis] = rd[axis] > 0f ? -1f : 1f;
            t = tNear;
            normal = NormalToWorld(toLocal, n);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        float WorldRadius { get { return radius * MaxScale(transform.lossyScale, -1); } }

        internal override Bounds WorldBounds()
        {
            float r = WorldRadius;
            return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
        }

        internal override bool Intersect(Ray ray, out float t, out Vector3 normal)
        {
            return RaySphere(ray, transform.TransformPoint(center), WorldRadius, out t, out normal);
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        // The world segment between the two cap centres, and the world radius.
        void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            r = radius * MaxScale(s, direction);
            Vector3 axis = Vector3.zero;
            axis[direction] = 1f;
            float half = Mathf.Max(height * Mathf.Abs(s[direction]) * 0.5f - r, 0f);
            Vector3 c = transform.TransformPoint(center), dir = transform.TransformDirection(axis).normalized;
            a = c - dir * half;
            b = c + dir * half;
        }

        internal override Bounds WorldBounds()
        {
            Vector3 a, b;
            float r;
            Segment(out a, out b, out r);
            Bounds bounds = new Bounds(a, new Vector3(r, r, r) * 2f);
            bounds.Encapsulate(new Bounds(b, new Vector3(r, r, r) * 2f));
            return bounds;
        }

        internal override bool Intersect(Ray ray, out float t, out Vector3 normal)
        {
            Vector3 a, b;
            float r;
            Segment(out a, out b, out r);
            t = float.PositiveInfinity;
            normal = Vector3.zero;
            float ts;
            Vector3 ns;
            if (RaySphere(ray, a, r, out ts, out ns) && ts < t)
            {
                t = ts;
                normal = ns;
            }
            if (RaySphere(ray, b, r, out ts, out ns) && ts < t)
            {
                t = ts;
                normal = ns;
            }
            Vector3 ab = b - a;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 ax = ab / len, m = ray.origin - a;
                Vector3 dp = ray.direction - ax * Vector3.Dot(ray.direction, ax), mp = m - ax * Vector3.Dot(m, ax);
                float qa = Vector3.Dot(dp, dp), qb = 2f * Vector3.Dot(mp, dp), qc = Vector3.Dot(mp, mp) - r * r;
                float disc = qb * qb - 4f * qa * qc;
                if (qa > 1e-9f && disc >= 0f && qc > 0f)
                {
                    float tc = (-qb - Mathf.Sqrt(disc)) / (2f * qa);
                    Vector3 p = ray.GetPoint(tc);
                    float s = Vector3.Dot(p - a, ax);
                    if (tc >= 0f && s >= 0f && s <= len && tc < t)
                    {
                        t = tc;
                        normal = (p - (a + ax * s)).normalized;
                    }
                }
            }
            return !float.IsPositiveInfinity(t);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Stored only: Intersect always tests the triangles, whereas Unity tests the convex hull
        /// when convex is set.
        /// </summary>
        public bool convex { get; set; }

        internal override Bounds WorldBounds()
        {
            return sharedMesh != null ? Renderer.LocalToWorld(sharedMesh.bounds, transform.localToWorldMatrix) : base.WorldBounds();
        }

        // Nearest front-facing triangle (Moller-Trumbore in local space).
        internal override bool Intersect(Ray ray, out float t, out Vector3 normal)
        {
            t = float.PositiveInfinity;
            normal = Vector3.zero;
            if (sharedMesh == null) return false;
            Matrix4x4 toLocal;
            Vector3 ro, rd;
            LocalRay(ray, out ro, out rd, out toLocal);
            Vector3[] v = sharedMesh.vertices;
            int[] tri = sharedMesh.triangles;
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 v0 = v[tri[i]], e1 = v[tri[i + 1]] - v0, e2 = v[tri[i + 2]] - v0;
                Vector3 n = Vector3.Cross(e1, e2);
                if (Vector3.Dot(n, rd) >= 0f) continue;
                Vector3 p = Vector3.Cross(rd, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-12f) continue;
                Vector3 s = ro - v0;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0f || u > 1f) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(rd, q) / det;
                if (w < 0f || u + w > 1f) continue;
                float th = Vector3.Dot(e2, q) / det;
                if (th >= 0f && th < t)
                {
                    t = th;
                    normal = NormalToWorld(toLocal, n);
                }
            }
            return !float.IsPositiveInfinity(t);
        }
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> s_Active = new List<Rigidbody>();

        void OnEnable() { s_Active.Add(this); }
        void OnDisable() { s_Active.Remove(this); }

        /// <summary>
        /// Plain stored values: nothing moves the body, so velocity and useGravity have no effect,
        /// unlike Unity's simulated Rigidbody.
        /// </summary>
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
    }

    public class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        static readonly Dictionary<long, KeyValuePair<Collider, Collider>> s_Touching = new Dictionary<long, KeyValuePair<Collider, Collider>>();

        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Ray ray) { return Raycast(ray, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, float maxDistance) { return Raycast(ray, maxDistance, DefaultRaycastLayers); }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray, out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        // The nearest hit within maxDistance on the mask's layers.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit h in Hits(ray, maxDistance, layerMask, queryTriggerInteraction))
            {
                if (!found || h.distance < hitInfo.distance) hitInfo = h;
                found = true;
            }
            return found;
        }

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return RaycastAll(ray, maxDistance, DefaultRaycastLayers); }

        // Every hit, in no particular order (as Unity).
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return Hits(ray, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal).ToArray();
        }

        static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Collider.s_Active.ToArray())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !triggers)) continue;
                RaycastHit h;
                if (c.Raycast(ray, out h, maxDistance)) hits.Add(h);
            }
            return hits;
        }

        // After each FixedUpdate step: OnTriggerEnter/OnTriggerExit for pairs whose bounds began or
        // stopped overlapping; a pair with a collider gone inactive is dropped without a message.
        internal static void Step()
        {
            HashSet<long> now = new HashSet<long>();
            if (Rigidbody.s_Active.Count > 0)
            {
                Collider[] all = Collider.s_Active.ToArray();
                Rigidbody[] bodies = new Rigidbody[all.Length];
                for (int i = 0; i < all.Length; i++) bodies[i] = all[i].attachedRigidbody;
                for (int i = 0; i < all.Length; i++)
                {
                    if (bodies[i] == null) continue;
                    Bounds bi = all[i].bounds;
                    for (int j = 0; j < all.Length; j++)
                    {
                        Collider a = all[i], b = all[j];
                        if (j == i || (bodies[j] != null && (j < i || bodies[j] == bodies[i])) || (!a.isTrigger && !b.isTrigger)) continue;
                        // Overlap is judged on axis-aligned world bounds, not on the collider
                        // shapes as in Unity. A sphere and a box can therefore trigger while their
                        // corners only touch bounds.
                        if (!bi.Intersects(b.bounds)) continue;
                        long key = Key(a, b);
                        now.Add(key);
                        if (s_Touching.ContainsKey(key)) continue;
                        s_Touching[key] = new KeyValuePair<Collider, Collider>(a, b);
                        // Only enter and exit messages are sent. Unlike Unity, there is no
                        // OnTriggerStay each step and no OnCollision messages for non-trigger
                        // pairs.
                        Send(a, b, "OnTriggerEnter");
                    }
                }
            }
            if (s_Touching.Count == 0) return;
            foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> p in new List<KeyValuePair<long, KeyValuePair<Collider, Collider>>>(s_Touching))
            {
                if (now.Contains(p.Key)) continue;
                s_Touching.Remove(p.Key);
                Collider a = p.Value.Key, b = p.Value.Value;
                if (a.m_On && b.m_On && !a.m_Destroyed && !b.m_Destroyed) Send(a, b, "OnTriggerExit");
            }
        }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        static void Send(Collider a, Collider b, string message)
        {
            a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            if (b.m_On && !b.m_Destroyed) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
        }

        internal static void Reset() { s_Touching.Clear(); }
    }
}
