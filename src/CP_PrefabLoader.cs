/*
 * Loads the prefabs listed in m_resources as children of this object, placing each with its stored
 * position, rotation and scale. Without m_delay_load, all of them load in Start. With it, Update
 * loads one per frame.
 */
using UnityEngine;
using System;

[Serializable]
public class PrefabResouce
{
    public GameObject PrefabResource = null;
    public Vector3 Position = Vector3.zero;
    public Vector3 Rotation = Vector3.zero;
    public Vector3 Scale = Vector3.one;
    [HideInInspector]
    public string PrefabPath = string.Empty;
    public bool LocalSpace = true;
}
public class CP_PrefabLoader : MonoBehaviour
{
    public PrefabResouce[] m_resources = new PrefabResouce[0];
    public bool m_delay_load = false;

    bool m_loaded = false;
    int m_load_count = 0;

    void Start()
    {
        if (m_delay_load)
        {
            return;
        }

        // Loads everything at once and marks the work done, so Update has nothing left to do.
        for (int i = 0, len = m_resources.Length; i < len; ++i)
        {
            LoadItem(m_resources[i]);
        }

        m_loaded = true;
        m_load_count = m_resources.Length;
    }

    void Update()
    {
        if (m_loaded)
        {
            return;
        }

        // Delayed mode loads one entry per frame. Example: with 3 entries, frames 1 to 3 each load
        // one, and frame 4 marks the loading done.
        if (m_load_count < m_resources.Length)
        {
            LoadItem(m_resources[m_load_count++]);
        }
        else
        {
            m_loaded = true;
        }
    }

    void LoadItem(PrefabResouce pr)
    {
        GameObject go = ResourceMgr.LoadResource<GameObject>(pr.PrefabPath);
        // The parent is set first so the local values that follow are measured relative to this
        // object.
        go.transform.parent = transform;
        if (pr.LocalSpace)
        {
            go.transform.localPosition = pr.Position;
            go.transform.localRotation = Quaternion.Euler(pr.Rotation);

            go.transform.localScale = pr.Scale;
        }
        else
        {
            go.transform.position = pr.Position;
            go.transform.rotation = Quaternion.Euler(pr.Rotation);

            Vector3 parentScale = transform.lossyScale;
            // World-space entries divide by this object's lossyScale so the child's resulting
            // world scale is close to the stored Scale.
            go.transform.localScale = new Vector3(pr.Scale.x / parentScale.x, pr.Scale.y / parentScale.y, pr.Scale.z / parentScale.z);
        }
    }
}
