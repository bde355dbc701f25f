/*
 * Each frame stores the box that UnityTools.CalFrustumIntersectPlaneBox returns for the main
 * camera with 0. The scene view draws that box in blue, and any bounds other code adds to the
 * shared static list in red.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrossServerBattleDebug : MonoBehaviour {

    public static List<Bounds> tiledDebugBound = new List<Bounds>();

    public Bounds bound;
	
	// Update is called once per frame
	public void Update () {
		
        if(Camera.main == null)
        {
            return;
        }

        bound = UnityTools.CalFrustumIntersectPlaneBox(Camera.main, 0);
	}

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawWireCube(bound.center,bound.size);

        Gizmos.color = Color.red;
        foreach(var item in tiledDebugBound)
        {
            Gizmos.DrawWireCube(item.center, item.size);
        }
    }
}
