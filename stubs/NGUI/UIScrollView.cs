// Stand-in for NGUI's UIScrollView, with this project's GetDragAmount: drags the content of a
// clipped panel with the touch that UICamera reports (through UIDragScrollView), keeps momentum
// after release, and springs the content back within the clip region.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom,
    }

    public enum DragEffect
    {
        None,
        Momentum,
        MomentumAndSpring,
    }

    public delegate void OnDragNotification();

    public static List<UIScrollView> list = new List<UIScrollView>();

    public Movement movement = Movement.Horizontal;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    public bool restrictWithinPanel = true;
    public bool disableDragIfFits = false;
    public float momentumAmount = 35f;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

    public OnDragNotification onDragStarted;
    public OnDragNotification onDragFinished;
    public OnDragNotification onMomentumMove;
    public OnDragNotification onStoppedMoving;

    Transform mTrans;
    UIPanel mPanel;
    Plane mPlane;
    Vector3 mLastPos;
    Vector3 mMomentum = Vector3.zero;
    bool mPressed = false;
    bool mDragStarted = false;
    bool mMoving = false;
    int mDragID = -10;

    public UIPanel panel
    {
        get { Cache(); return mPanel; }
    }

    public bool isDragging { get { return mPressed && mDragStarted; } }

    public Vector3 currentMomentum
    {
        get { return mMomentum; }
        set { mMomentum = value; mMoving = true; }
    }

    /// <summary>
    /// Bounds of the content's widgets in the scroll view's local space.
    /// </summary>
    public Bounds bounds
    {
        get { Cache(); return NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans); }
    }

    public bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
    }

    public bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
    }

    /// <summary>
    /// Whether the content is larger than the view on an axis it can move along.
    /// </summary>
    public bool shouldMove
    {
        get
        {
            Bounds b = bounds;
            Vector4 clip = panel.finalClipRegion;
            return (canMoveHorizontally && b.size.x > clip.z) || (canMoveVertically && b.size.y > clip.w);
        }
    }

    void Cache()
    {
        if (mTrans != null) return;
        mTrans = transform;
        mPanel = GetComponent<UIPanel>();
        if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
        if (mPanel.clipping == UIDrawCall.Clipping.None) mPanel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
    }

    void Awake()
    {
        Cache();
    }

    void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
        mPressed = false;
    }

    void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null) sp.enabled = false;
    }

    bool springing
    {
        get
        {
            SpringPanel sp = GetComponent<SpringPanel>();
            return sp != null && sp.enabled;
        }
    }

    /// <summary>
    /// Keeps the content within the clip region; content smaller than the region is placed by the
    /// content pivot. Springs there unless instant or the drag effect has no spring.
    /// </summary>
    public bool RestrictWithinBounds(bool instant)
    {
        return RestrictWithinBounds(instant, true, true);
    }

    public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
    {
        Cache();
        Bounds b = bounds;
        if (b.size.x == 0f && b.size.y == 0f) return false;
        Vector3 constraint = mPanel.CalculateConstrainOffset(b.min, b.max);

        Vector4 clip = mPanel.finalClipRegion;
        Vector2 soft = mPanel.clipping == UIDrawCall.Clipping.SoftClip ? mPanel.clipSoftness : Vector2.zero;
        Vector2 po = NGUIMath.GetPivotOffset(contentPivot);
        float areaW = clip.z - soft.x * 2f, areaH = clip.w - soft.y * 2f;
        if (b.size.x < areaW) constraint.x = clip.x - clip.z * 0.5f + soft.x + (areaW - b.size.x) * po.x - b.min.x;
        if (b.size.y < areaH) constraint.y = clip.y - clip.w * 0.5f + soft.y + (areaH - b.size.y) * po.y - b.min.y;

        if (!horizontal) constraint.x = 0f;
        if (!vertical) constraint.y = 0f;
        constraint.z = 0f;
        if (constraint.sqrMagnitude <= 0.1f) return false;

        if (!instant && dragEffect == DragEffect.MomentumAndSpring)
        {
            Vector3 pos = mTrans.localPosition + constraint;
            pos.x = Mathf.Round(pos.x);
            pos.y = Mathf.Round(pos.y);
            SpringPanel.Begin(mPanel.gameObject, pos, 8f);
            mMoving = true;
        }
        else
        {
            MoveRelative(constraint);
        }
        mMomentum = Vector3.zero;
        return true;
    }

    /// <summary>
    /// Moves the content by a local offset, moving the clip offset back so the view stays put.
    /// </summary>
    public virtual void MoveRelative(Vector3 relative)
    {
        Cache();
        mTrans.localPosition += relative;
        Vector2 co = mPanel.clipOffset;
        co.x -= relative.x;
        co.y -= relative.y;
        mPanel.clipOffset = co;
    }

    /// <summary>
    /// Moves the content by a world-space offset.
    /// </summary>
    public void MoveAbsolute(Vector3 absolute)
    {
        Cache();
        Vector3 a = mTrans.InverseTransformPoint(absolute);
        Vector3 b = mTrans.InverseTransformPoint(Vector3.zero);
        MoveRelative(a - b);
    }

    // The view centres at which the content's left, right, top and bottom edges meet the view's.
    void DragRange(out Vector4 clip, out float left, out float right, out float top, out float bottom)
    {
        Bounds b = bounds;
        clip = mPanel.finalClipRegion;
        Vector2 soft = mPanel.clipping == UIDrawCall.Clipping.SoftClip ? mPanel.clipSoftness : Vector2.zero;
        float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
        left = b.min.x + hx - soft.x;
        right = b.max.x - hx + soft.x;
        bottom = b.min.y + hy - soft.y;
        top = b.max.y - hy + soft.y;
    }

    /// <summary>
    /// Scrolls the content: x 0 shows its left edge and 1 its right edge, y 0 its top and 1 its bottom.
    /// </summary>
    public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        Cache();
        Bounds b = bounds;
        if (b.min.x == b.max.x || b.min.y == b.max.y) return;
        Vector4 clip;
        float left, right, top, bottom;
        DragRange(out clip, out left, out right, out top, out bottom);
        float dx = canMoveHorizontally ? Mathf.Lerp(left, right, x) - clip.x : 0f;
        float dy = canMoveVertically ? Mathf.Lerp(top, bottom, y) - clip.y : 0f;
        MoveRelative(new Vector3(-dx, -dy, 0f));
    }

    /// <summary>
    /// This project's edit: the current scroll position as SetDragAmount takes it (not clamped).
    /// </summary>
    public void GetDragAmount(out float x, out float y)
    {
        Cache();
        Vector4 clip;
        float left, right, top, bottom;
        DragRange(out clip, out left, out right, out top, out bottom);
        x = right != left ? (clip.x - left) / (right - left) : 0f;
        y = bottom != top ? (clip.y - top) / (bottom - top) : 0f;
    }

    /// <summary>
    /// Stops any motion and shows the content at its content pivot.
    /// </summary>
    public void ResetPosition()
    {
        mMomentum = Vector3.zero;
        DisableSpring();
        Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
        SetDragAmount(pv.x, 1f - pv.y, false);
    }

    /// <summary>
    /// A touch on the content went down or up (sent by UIDragScrollView).
    /// </summary>
    public void Press(bool pressed)
    {
        Cache();
        if (!enabled || !gameObject.activeInHierarchy) return;
        if (pressed)
        {
            if (disableDragIfFits && !shouldMove) return;
            mMomentum = Vector3.zero;
            mPressed = true;
            mDragStarted = false;
            DisableSpring();
            mLastPos = UICamera.lastWorldPosition;
            mPlane = new Plane(mTrans.rotation * Vector3.back, mLastPos);
            mDragID = UICamera.currentTouchID;
        }
        else if (mPressed && mDragID == UICamera.currentTouchID)
        {
            mPressed = false;
            if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None)
                RestrictWithinBounds(dragEffect == DragEffect.None, canMoveHorizontally, canMoveVertically);
            if (mDragStarted)
            {
                mDragStarted = false;
                if (onDragFinished != null) onDragFinished();
            }
        }
    }

    /// <summary>
    /// The pressed touch moved: follow it on the drag plane along the allowed axes.
    /// </summary>
    public void Drag()
    {
        if (!mPressed || !enabled || !gameObject.activeInHierarchy || mDragID != UICamera.currentTouchID) return;
        Camera cam = UICamera.currentCamera;
        if (cam == null || UICamera.currentTouch == null) return;
        Ray ray = cam.ScreenPointToRay(UICamera.currentTouch.pos);
        float dist;
        if (!mPlane.Raycast(ray, out dist)) return;
        Vector3 currentPos = ray.GetPoint(dist);
        Vector3 offset = currentPos - mLastPos;
        mLastPos = currentPos;

        if (!mDragStarted)
        {
            mDragStarted = true;
            mMoving = true;
            if (onDragStarted != null) onDragStarted();
        }

        offset = mTrans.InverseTransformDirection(offset);
        if (movement == Movement.Horizontal) { offset.y = 0f; offset.z = 0f; }
        else if (movement == Movement.Vertical) { offset.x = 0f; offset.z = 0f; }
        else if (movement == Movement.Unrestricted) offset.z = 0f;
        else offset = new Vector3(offset.x * customMovement.x, offset.y * customMovement.y, 0f);
        offset = mTrans.TransformDirection(offset);

        mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);

        bool clipped = restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None;
        if (clipped && dragEffect == DragEffect.MomentumAndSpring && OutOfBounds())
        {
            // Dragging past the edge moves at half speed.
            MoveAbsolute(offset * 0.5f);
            mMomentum *= 0.5f;
        }
        else
        {
            MoveAbsolute(offset);
        }
        if (clipped && dragEffect != DragEffect.MomentumAndSpring) RestrictWithinBounds(true, canMoveHorizontally, canMoveVertically);
    }

    bool OutOfBounds()
    {
        Bounds b = bounds;
        Vector3 c = mPanel.CalculateConstrainOffset(b.min, b.max);
        if (!canMoveHorizontally) c.x = 0f;
        if (!canMoveVertically) c.y = 0f;
        return c.magnitude > 1f;
    }

    /// <summary>
    /// After release the content glides on its momentum, which fades; onStoppedMoving follows the
    /// end of all motion (momentum and spring).
    /// </summary>
    void LateUpdate()
    {
        if (mPanel == null) return;
        float delta = Time.unscaledDeltaTime;
        float fade = Mathf.Exp(-9f * delta);
        if (mPressed)
        {
            mMomentum *= fade;
            return;
        }
        if (mMomentum.magnitude > 0.0001f && dragEffect != DragEffect.None)
        {
            MoveAbsolute(mMomentum * (delta * 60f));
            mMomentum *= fade;
            if (onMomentumMove != null) onMomentumMove();
            if (restrictWithinPanel && mPanel.clipping != UIDrawCall.Clipping.None && OutOfBounds())
            {
                mMomentum = Vector3.zero;
                RestrictWithinBounds(false, canMoveHorizontally, canMoveVertically);
            }
            if (mMomentum.magnitude <= 0.0001f) mMomentum = Vector3.zero;
            return;
        }
        mMomentum = Vector3.zero;
        if (mMoving && !springing)
        {
            mMoving = false;
            if (onStoppedMoving != null) onStoppedMoving();
        }
    }
}
