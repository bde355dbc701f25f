// Stand-in for NGUI's UIDragDropItem: an item that follows the dragging touch; subclasses hook the
// start and end of the drag and the release.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    protected bool mDragging = false;

    protected virtual void OnDragStart()
    {
        if (enabled) mDragging = true;
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (!mDragging || !enabled) return;
        Vector3 move = (Vector3)delta * UIRoot.GetPixelSizeAdjustment(gameObject);
        transform.localPosition += move;
    }

    protected virtual void OnDragEnd()
    {
        if (!mDragging) return;
        mDragging = false;
        OnDragDropRelease(UICamera.currentTouch != null ? UICamera.currentTouch.current : null);
    }

    /// <summary>
    /// The item was dropped on surface (null: on nothing).
    /// </summary>
    protected virtual void OnDragDropRelease(GameObject surface) { }
}
