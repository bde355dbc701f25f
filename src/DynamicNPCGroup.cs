/*
 * Creates each listed prefab under this object at its local position and Euler rotation. The work
 * runs in a coroutine started from Start, so it is spread over several frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicNPCGroup : MonoBehaviour
{
    [Serializable]
    public class NPCResourceInfo
    {
        public GameObject go;
        public Vector3 position;
        public Vector3 rotation;
    }

    public List<NPCResourceInfo> m_resources = null;

    void Start()
    {
        StartCoroutine(_loadNpc());
	}

    IEnumerator _loadNpc()
    {
        foreach (NPCResourceInfo info in m_resources)
        {
            GameObject go = GameObject.Instantiate(info.go);
            if (go != null)
            {
                go.transform.parent = transform;
                go.transform.localPosition = info.position;
                go.transform.localEulerAngles = info.rotation;
                // Waits one frame after each successful instance. A null instance is skipped
                // without waiting.
                yield return null;
            }
        }
    }
}
