/*
 * Recycles objects by name. Warrior objects go to one free list per name and are parked inactive
 * under a ResourcePool root. Other resources go to a separate free list and are loaded through
 * ResourceMgr when none is free. Objects are always taken from the front of a list.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleResourcePool
{
    public struct PairInfo
    {
        public string name;
        public Object obj;
        public PairInfo(string name, Object obj)
        {
            this.name = name;
            this.obj = obj;
        }
    }

    private Dictionary<string, List<Object>> mFreeObjects = new Dictionary<string, List<Object>>();       //特效等等
    private Dictionary<string, List<GameObject>> mFreeWarriors = new Dictionary<string, List<GameObject>>();   //部队

    /// <summary>
    /// This object is created along with the pool, so constructing a pool adds it to the scene.
    /// </summary>
    private GameObject mResourceRoot = new GameObject("ResourcePool");

    public GameObject get_warrior_from_pool(string name)
    {
        if (mFreeWarriors.ContainsKey(name))
        {
            List<GameObject> freeList = mFreeWarriors[name];
            if (freeList.Count > 0)
            {
                GameObject go = freeList[0];
                go.SetActive(true);
                freeList.RemoveAt(0);
                return go;
            }
        }
        // A miss returns null, and the caller must then create the warrior itself.
        return null;
    }

    public void return_warrior_to_pool(string name, GameObject go)
    {
        if (!mFreeWarriors.ContainsKey(name))
        {
            mFreeWarriors.Add(name, new List<GameObject>());
        }
        mFreeWarriors[name].Add(go);
        go.SetActive(false);
        go.transform.parent = mResourceRoot.transform;
    }

    public T get_res_from_pool<T>(string res_name, bool instantiate = true) where T : Object
    {
        if (mFreeObjects.ContainsKey(res_name))
        {
            List<Object> freeList = mFreeObjects[res_name];
            if (freeList.Count > 0)
            {
                // The cast throws if the object pooled under this name has another type.
                T obj = (T)freeList[0];
                freeList.RemoveAt(0);
                // This is an exact type test, so only plain GameObjects are reactivated.
                if (obj.GetType() == typeof(GameObject))
                {
                    (obj as GameObject).SetActive(true);
                }
                return obj;
            }
        }

        
        // A miss loads the resource synchronously instead of returning null.
        return ResourceMgr.SyncLoadResource<T>(res_name, instantiate, false);
    }

    public void return_res_to_pool(PairInfo p)
    {
        if (!mFreeObjects.ContainsKey(p.name))
        {
            mFreeObjects.Add(p.name, new List<Object>());
        }

        mFreeObjects[p.name].Add(p.obj);
        // Only GameObjects are deactivated, and unlike warriors they are not reparented.
        if (p.obj.GetType() == typeof(GameObject))
        {
            GameObject go = p.obj as GameObject;
            go.SetActive(false);
        }   
    }
}
