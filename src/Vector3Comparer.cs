/*
 * Orders vectors by their length, so shorter vectors sort first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Vector3Comparer : IComparer<Vector3>
{
    public int Compare(Vector3 x, Vector3 y)
    {
        return x.magnitude.CompareTo(y.magnitude);
    }
}
