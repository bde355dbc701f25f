// Stand-in for UnityEngine.Mesh, BoneWeight and CombineInstance: mesh data with real bounds,
// normals and combining (nothing is drawn). Arrays are copied in and out, as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }

    public struct BoneWeight
    {
        public float weight0 { get; set; }
        public float weight1 { get; set; }
        public float weight2 { get; set; }
        public float weight3 { get; set; }
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
        Color[] m_Colors = new Color[0];
        BoneWeight[] m_BoneWeights = new BoneWeight[0];
        Matrix4x4[] m_Bindposes = new Matrix4x4[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        List<MeshTopology> m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };
        Bounds m_Bounds;
        internal Object m_Owner;      // the MeshFilter whose own copy this is

        public Mesh() { }

        internal override Object CloneAsset()
        {
            Mesh m = new Mesh();
            m.m_Name = m_Name;
            m.m_Vertices = m_Vertices;
            m.m_Normals = m_Normals;
            m.m_UV = m_UV;
            m.m_Colors = m_Colors;
            m.m_BoneWeights = m_BoneWeights;
            m.m_Bindposes = m_Bindposes;
            m.m_SubMeshes = new List<int[]>(m_SubMeshes);
            m.m_Topologies = new List<MeshTopology>(m_Topologies);
            m.m_Bounds = m_Bounds;
            return m;
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        // Setting vertices recalculates the bounds, as Unity does.
        public Vector3[] vertices
        {
            get { return Copy(m_Vertices); }
            set
            {
                m_Vertices = Copy(value);
                RecalculateBounds();
            }
        }

        public int vertexCount { get { return m_Vertices.Length; } }
        /// <summary>
        /// Arrays of any length are accepted for normals, uv and colors. Unity rejects an array
        /// whose length differs from vertexCount and logs an error.
        /// </summary>
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }

        public BoneWeight[] boneWeights { get { return Copy(m_BoneWeights); } set { m_BoneWeights = Copy(value); } }
        public Matrix4x4[] bindposes { get { return Copy(m_Bindposes); } set { m_Bindposes = Copy(value); } }
        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                while (m_SubMeshes.Count < value)
                {
                    m_SubMeshes.Add(new int[0]);
                    m_Topologies.Add(MeshTopology.Triangles);
                }
                if (value >= 1 && m_SubMeshes.Count > value)
                {
                    m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
                    m_Topologies.RemoveRange(value, m_Topologies.Count - value);
                }
            }
        }

        // All submeshes' indices together.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                foreach (int[] s in m_SubMeshes) all.AddRange(s);
                return all.ToArray();
            }
            set
            {
                // Indices are not checked against vertexCount, and the bounds are left as they
                // were. Unity reports out-of-range indices and recalculates the bounds on this
                // assignment.
                m_SubMeshes = new List<int[]> { Copy(value) };
                m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };
            }
        }

        public int[] GetIndices(int submesh) { return Copy(m_SubMeshes[submesh]); }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            // A submesh index past the end raises the count here. Unity reports an out-of-bounds
            // submesh index instead.
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            m_SubMeshes[submesh] = Copy(indices);
            m_Topologies[submesh] = topology;
        }

        public void Clear() { Clear(true); }

        /// <summary>
        /// keepVertexLayout is ignored. In Unity it only decides whether the vertex attribute
        /// layout survives, and the data is cleared either way, as here.
        /// </summary>
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_UV = new Vector2[0];
            m_Colors = new Color[0];
            m_BoneWeights = new BoneWeight[0];
            m_SubMeshes = new List<int[]> { new int[0] };
            m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds();
                return;
            }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (Vector3 v in m_Vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Area-weighted face normals summed at each vertex.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int s = 0; s < m_SubMeshes.Count; s++)
            {
                if (m_Topologies[s] != MeshTopology.Triangles) continue;
                int[] t = m_SubMeshes[s];
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 a = m_Vertices[t[i]], b = m_Vertices[t[i + 1]], c = m_Vertices[t[i + 2]];
                    Vector3 f = Vector3.Cross(b - a, c - a);
                    n[t[i]] += f;
                    n[t[i + 1]] += f;
                    n[t[i + 2]] += f;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }


        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }

        // Appends the meshes (transformed by their matrices when useMatrices) into one or one submesh each.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> verts = new List<Vector3>(), norms = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<Color> cols = new List<Color>();
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int baseIndex = verts.Count;
                Matrix4x4 mat = useMatrices ? ci.transform : Matrix4x4.identity;
                foreach (Vector3 v in m.m_Vertices) verts.Add(mat.MultiplyPoint3x4(v));
                if (m.m_Normals.Length == m.m_Vertices.Length)
                {
                    foreach (Vector3 v in m.m_Normals) norms.Add(mat.MultiplyVector(v).normalized);
                }
                if (m.m_UV.Length == m.m_Vertices.Length) uvs.AddRange(m.m_UV);
                if (m.m_Colors.Length == m.m_Vertices.Length) cols.AddRange(m.m_Colors);
                int[] src = m.m_SubMeshes[Mathf.Clamp(ci.subMeshIndex, 0, m.m_SubMeshes.Count - 1)];
                int[] idx = new int[src.Length];
                for (int i = 0; i < src.Length; i++) idx[i] = src[i] + baseIndex;
                if (mergeSubMeshes) merged.AddRange(idx);
                else subs.Add(idx);
            }
            Clear();
            m_Vertices = verts.ToArray();
            if (norms.Count == verts.Count) m_Normals = norms.ToArray();
            if (uvs.Count == verts.Count) m_UV = uvs.ToArray();
            if (cols.Count == verts.Count) m_Colors = cols.ToArray();
            if (mergeSubMeshes) subs.Add(merged.ToArray());
            m_SubMeshes = subs.Count > 0 ? subs : new List<int[]> { new int[0] };
            m_Topologies = new List<MeshTopology>();
            foreach (int[] s in m_SubMeshes) m_Topologies.Add(MeshTopology.Triangles);
            RecalculateBounds();
        }
    }
}
