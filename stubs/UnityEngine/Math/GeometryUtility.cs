// Stand-in for UnityEngine.GeometryUtility: frustum planes and box tests.
namespace UnityEngine
{
    public sealed class GeometryUtility
    {
        // Planes of the frustum of a world-to-clip matrix (OpenGL clip space), normals inward:
        // left, right, bottom, top, near, far.
        public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
        {
            Plane[] planes = new Plane[6];
            CalculateFrustumPlanes(worldToProjectionMatrix, planes);
            return planes;
        }

        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
        }

        public static void CalculateFrustumPlanes(Matrix4x4 m, Plane[] planes)
        {
            Vector4 r0 = m.GetRow(0), r1 = m.GetRow(1), r2 = m.GetRow(2), r3 = m.GetRow(3);
            planes[0] = FromRow(r3 + r0);
            planes[1] = FromRow(r3 - r0);
            planes[2] = FromRow(r3 + r1);
            planes[3] = FromRow(r3 - r1);
            planes[4] = FromRow(r3 + r2);
            planes[5] = FromRow(r3 - r2);
        }

        static Plane FromRow(Vector4 r)
        {
            Vector3 n = new Vector3(r.x, r.y, r.z);
            float len = n.magnitude;
            if (len < 1e-12f) return new Plane(Vector3.up, 0f);
            return new Plane(n / len, r.w / len);
        }

        // False when the box lies wholly outside one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal;
                float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (Vector3.Dot(n, c) + p.distance + r < 0f) return false;
            }
            return true;
        }
    }
}
