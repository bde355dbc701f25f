/*
 * Defers destruction: while both static flags are true, Add keeps objects in a shared static list,
 * otherwise it destroys them. Destroying any instance of this component destroys every cached
 * object still alive and clears the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestroyObjectCollecter : MonoBehaviour {
	
	public static bool Usable = true;
	public static bool AddToCache = true;
	static List<Object> cacheObjects = new List<Object>();
	
	public static void Add(Object o)
	{
		if(AddToCache && Usable)
			cacheObjects.Add(o);
		else
			Destroy(o);
	}
	
	void OnDestroy()
	{
		if(cacheObjects.Count > 0)
		{		
			for(int i = 0;i<cacheObjects.Count;i++)
			{
				if(cacheObjects[i] != null)
				{
					Destroy(cacheObjects[i]);
				}
				else if(Application.isEditor)
				{
					Debug.LogError("DestroyObjectCollecter null object.");
				}
			}
			
			cacheObjects.Clear();
		}
	}
}
