// Stand-in for NGUI's UISlider: a progress bar whose value follows the touch that presses or drags
// its collider, along its background (or foreground) widget.
using UnityEngine;

public class UISlider : UIProgressBar
{
    void OnPress(bool pressed)
    {
        if (pressed && enabled && UICamera.currentTouch != null) value = ScreenToValue(UICamera.currentTouch.pos);
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && UICamera.currentTouch != null) value = ScreenToValue(UICamera.currentTouch.pos);
    }

    float ScreenToValue(Vector2 screenPos)
    {
        UIWidget track = mBG != null ? mBG : mFG;
        Camera cam = UICamera.currentCamera;
        if (track == null || cam == null) return value;
        Transform t = track.cachedTransform;
        Plane plane = new Plane(t.rotation * Vector3.back, t.position);
        Ray ray = cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
        float dist;
        if (!plane.Raycast(ray, out dist)) return value;
        Vector3 p = t.InverseTransformPoint(ray.GetPoint(dist));
        Vector3[] c = track.localCorners;
        float v = isHorizontal
            ? (p.x - c[0].x) / Mathf.Max(c[2].x - c[0].x, 1f)
            : (p.y - c[0].y) / Mathf.Max(c[1].y - c[0].y, 1f);
        return isInverted ? 1f - v : v;
    }
}
