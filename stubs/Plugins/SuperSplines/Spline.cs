// Stand-in for the SuperSplines plug-in's Spline component: its nodes (SplineNode children) and the
// position at a spline parameter in [0, 1], taken along the path through the nodes by length (the
// curve shape of each interpolation mode is not modelled).
using System.Collections.Generic;
using UnityEngine;

public class Spline : MonoBehaviour
{
    public enum InterpolationMode
    {
        Bezier,
        BSpline,
    }

    public InterpolationMode interpolationMode = InterpolationMode.BSpline;
    public List<SplineNode> splineNodesArray = new List<SplineNode>();

    public GameObject AddSplineNode()
    {
        GameObject node = new GameObject("New Node");
        node.transform.parent = transform;
        splineNodesArray.Add(node.AddComponent<SplineNode>());
        return node;
    }

    internal Vector3 GetPositionOnSpline(float param)
    {
        int count = splineNodesArray.Count;
        if (count == 0)
        {
            return transform.position;
        }
        float length = 0f;
        for (int i = 1; i < count; i++)
        {
            length += Vector3.Distance(splineNodesArray[i - 1].Position, splineNodesArray[i].Position);
        }
        float left = Mathf.Clamp01(param) * length;
        for (int i = 1; i < count; i++)
        {
            Vector3 a = splineNodesArray[i - 1].Position;
            Vector3 b = splineNodesArray[i].Position;
            float segment = Vector3.Distance(a, b);
            if (left <= segment && segment > 0f)
            {
                return Vector3.Lerp(a, b, left / segment);
            }
            left -= segment;
        }
        return splineNodesArray[count - 1].Position;
    }
}
