using UnityEngine;

// Hierarchy helpers of the CP_ components.
public static class T_GameObjectHelper
{
    // A copy of proto under parent, at its origin, on its layer, in proto's active state.
    public static GameObject AddChild(Transform parent, GameObject proto)
    {
        return parent != null && proto != null ? NGUITools.AddChild(parent.gameObject, proto) : null;
    }

    public static void SetPosition(Transform trans, Vector3 localPos)
    {
        trans.localPosition = localPos;
    }

    // Keeps the local position, rotation and scale.
    public static void SetParent(Transform trans, Transform parent)
    {
        trans.SetParent(parent, false);
    }

    public static void Show(GameObject go, bool visible)
    {
        NGUITools.SetActive(go, visible);
    }
}
