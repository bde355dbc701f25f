// Stand-in for the SuperSplines plug-in's SplineMesh (a mesh bent along a spline), with the
// project's additions (endBaseMesh, connectivity). Meshes are not built here: UpdateMesh keeps
// the settings only.
using UnityEngine;

public class SplineMesh : MonoBehaviour
{
    public enum UVMode
    {
        DontInterpolate,
    }

    public enum UpdateMode
    {
        DontUpdate,
    }

    public enum SplitMode
    {
        BySplineParameter,
    }

    public Spline spline;
    public int segmentCount = 50;
    public UVMode uvMode;
    public UpdateMode updateMode;
    public SplitMode splitMode;
    public Vector2 xyScale = Vector2.one;
    public float segmentStart = 0f;
    public float segmentEnd = 1f;
    public float connectivity = 1f;
    public Mesh baseMesh;
    public Mesh endBaseMesh;

    public void UpdateMesh()
    {
    }
}
