// Stand-in for the SuperSplines plug-in's SplineNode: a control point, at its object's position.
using UnityEngine;

public class SplineNode : MonoBehaviour
{
    public Vector3 Position
    {
        get { return transform.position; }
        set { transform.position = value; }
    }
}
