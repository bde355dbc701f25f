// Stand-in for NGUI's NGUITools: child creation, activation and look-up helpers used by the UI code.
using UnityEngine;

public static class NGUITools
{
    /// <summary>
    /// A new empty child of parent, at its origin and on its layer.
    /// </summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        Attach(parent, go);
        return go;
    }

    /// <summary>
    /// A copy of prefab placed under parent, at its origin and on its layer.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        Attach(parent, go);
        return go;
    }

    static void Attach(GameObject parent, GameObject go)
    {
        if (go == null || parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null && go.activeSelf != state) go.SetActive(state);
    }

    public static void SetActive(GameObject go, bool state, bool compatibilityMode)
    {
        SetActive(go, state);
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    public static bool GetActive(Behaviour mb)
    {
        return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go != null ? FindInParents<T>(go.transform) : null;
    }

    /// <summary>
    /// The first T on trans or one of its parents, active or not.
    /// </summary>
    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (Transform t = trans; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    /// <summary>
    /// The enabled camera that draws the given layer, the main camera first.
    /// </summary>
    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        Camera cam = Camera.main;
        if (cam != null && cam.enabled && (cam.cullingMask & mask) != 0) return cam;
        for (int i = 0; i < UICamera.list.Count; ++i)
        {
            Camera c = UICamera.list[i].cachedCamera;
            if (c != null && c.enabled && (c.cullingMask & mask) != 0) return c;
        }
        Camera[] cams = Object.FindObjectsOfType<Camera>();
        for (int i = 0; i < cams.Length; ++i)
        {
            if (cams[i].enabled && (cams[i].cullingMask & mask) != 0) return cams[i];
        }
        return null;
    }

    public static Vector2 screenSize
    {
        get { return new Vector2(Screen.width, Screen.height); }
    }
}
