/*
 * Builds a one-unit square mesh lying in the XZ plane from the origin to (1, 0, 1), with UVs
 * matching its corners. CreateQuadObject wraps that mesh in a new GameObject with the given
 * material, which may be null.
 */
using UnityEngine;
namespace Geometries
{
    class Quad
    {
        public static GameObject CreateQuadObject(Material mtl = null)
        {
            GameObject go = new GameObject();
            Mesh quadMesh = CreateQuadMesh();
            go.AddComponent<MeshFilter>().mesh = quadMesh;
            MeshRenderer mr = go.AddComponent<MeshRenderer>();
            mr.sharedMaterial = mtl;
            return go;
        }

        public static Mesh CreateQuadMesh()
        {
            Mesh newMesh = new Mesh(); //新建一个网格
            //创建三角形顶点
            Vector3[] vertices = new Vector3[4];

            // 四边形顶点
            vertices[0] = Vector3.zero;
            vertices[1] = new Vector3(1, 0, 0);
            vertices[2] = new Vector3(1, 0, 1);
            vertices[3] = new Vector3(0, 0, 1);

            Vector2[] uvs = new Vector2[4];
            uvs[0] = Vector2.zero;
            uvs[1] = new Vector2(1, 0);
            uvs[2] = Vector2.one;
            uvs[3] = new Vector2(0, 1);
            //shader默认是左下右手
            int[] triangles = new int[6];
            // Both triangles wind clockwise when seen from above, which Unity treats as the front
            // face, so the quad faces +Y.
            triangles[0] = 0;
            triangles[1] = 3;
            triangles[2] = 2;

            triangles[3] = 0;
            triangles[4] = 2;
            triangles[5] = 1;
            

            newMesh.vertices = vertices;
            newMesh.uv = uvs;
            newMesh.triangles = triangles;

            return newMesh;
        }
    }
}
