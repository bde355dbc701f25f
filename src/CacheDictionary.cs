/*
 * Maps string keys to Unity objects tagged with a cache type, the extra Add wrapping both into a
 * CacheObject.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class CacheDictionary : Dictionary<string, CacheObject>
{
    public void Add(string key, UnityEngine.Object o, CacheType type)
    {
        base.Add(key, new CacheObject { CType = type, CObject = o });
    }
}

public class CacheObject
{
    public UnityEngine.Object CObject;
    public CacheType CType;
    public Type OType;
}
