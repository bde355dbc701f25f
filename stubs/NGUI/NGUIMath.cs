// Stand-in for NGUI's NGUIMath: pivot offsets, spring interpolation and widget bounds, as the UI code
// of this project calls them.
using UnityEngine;

public static class NGUIMath
{
    /// <summary>
    /// The pivot as a fraction of the widget's size, measured from its bottom-left corner.
    /// </summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = Vector2.zero;
        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        return v;
    }

    /// <summary>
    /// The fraction of the remaining distance that a spring of the given strength covers in deltaTime.
    /// </summary>
    public static float SpringLerp(float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        return 1f - Mathf.Exp(-strength * deltaTime);
    }

    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        return CalculateRelativeWidgetBounds(trans, trans);
    }

    /// <summary>
    /// Bounds of the enabled widgets under content (content included), in relativeTo's local space.
    /// </summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        if (content == null) return b;
        bool any = false;
        UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < widgets.Length; ++i)
        {
            if (!widgets[i].enabled) continue;
            Vector3[] corners = widgets[i].worldCorners;
            for (int j = 0; j < 4; ++j)
            {
                Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(corners[j]) : corners[j];
                if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
                else b.Encapsulate(p);
            }
        }
        return b;
    }

    /// <summary>
    /// Bounds of the enabled widgets under trans (trans included), in world space.
    /// </summary>
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        return CalculateRelativeWidgetBounds(null, trans);
    }
}
