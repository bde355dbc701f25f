using UnityEngine;

namespace MathUtility
{
    // One anchor of a BezierSpline with its back and forward handles.
    public class BezierPoint
    {
        public Vector3 pos;
        public Vector3 back;
        public Vector3 forw;
    }
}
