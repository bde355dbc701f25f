// Stand-in for NGUI's UIPanel, with this project's custom widgets (UICustomWidget, 3-D renderers that
// take part in the depth order): depth, alpha, clipping region and offset, the widgets it manages,
// their draw calls and the render queues handed to draw calls and custom widgets. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    public enum RenderQueue
    {
        Automatic,
        StartAt,
        Explicit,
    }

    public delegate void OnClippingMoved(UIPanel panel);

    public static List<UIPanel> list = new List<UIPanel>();

    public OnClippingMoved onClipMove;
    public RenderQueue renderQueue = RenderQueue.Automatic;
    public int startingRenderQueue = 3000;

    [System.NonSerialized] public List<UIWidget> widgets = new List<UIWidget>();
    [System.NonSerialized] public List<UIDrawCall> drawCalls = new List<UIDrawCall>();

    [SerializeField] float mAlpha = 1f;
    [SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField] Vector2 mClipOffset = Vector2.zero;
    [SerializeField] int mDepth = 0;

    List<UICustomWidget> mCustomWidgets = new List<UICustomWidget>();
    Dictionary<UICustomWidget, int> mCustomQueues = new Dictionary<UICustomWidget, int>();
    List<object> mSlots = new List<object>();
    bool mRebuild = true;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public UIDrawCall.Clipping clipping
    {
        get { return mClipping; }
        set { if (mClipping != value) { mClipping = value; SetDirty(); } }
    }

    public bool hasClipping
    {
        get { return mClipping == UIDrawCall.Clipping.SoftClip || mClipping == UIDrawCall.Clipping.TextureMask; }
    }

    /// <summary>
    /// Number of clipping panels from this one up.
    /// </summary>
    public int clipCount
    {
        get
        {
            int count = 0;
            for (UIPanel p = this; p != null; p = p.parentPanel)
            {
                if (p.hasClipping) ++count;
            }
            return count;
        }
    }

    public UIPanel parentPanel
    {
        get
        {
            Transform t = cachedTransform.parent;
            return t != null ? Find(t) : null;
        }
    }

    /// <summary>
    /// Clip region in local space: centre (x, y) and size (z, w), before the clip offset.
    /// </summary>
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    [System.Obsolete("Use baseClipRegion")]
    public Vector4 clipRange
    {
        get { return baseClipRegion; }
        set { baseClipRegion = value; }
    }

    /// <summary>
    /// Offset of the clip region; scroll views move it against the panel's position.
    /// </summary>
    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            if (Mathf.Abs(mClipOffset.x - value.x) > 0.001f || Mathf.Abs(mClipOffset.y - value.y) > 0.001f)
            {
                mClipOffset = value;
                if (onClipMove != null) onClipMove(this);
            }
        }
    }

    public Vector2 clipSoftness
    {
        get { return mClipSoftness; }
        set { mClipSoftness = value; }
    }

    /// <summary>
    /// The region the panel shows in local space: the offset clip region, or the screen without clipping.
    /// </summary>
    public Vector4 finalClipRegion
    {
        get
        {
            if (mClipping != UIDrawCall.Clipping.None)
                return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
            Vector2 size = GetViewSize();
            Vector3 centre = Vector3.zero;
            Camera cam = NGUITools.FindCameraForLayer(cachedGameObject.layer);
            if (cam != null) centre = cachedTransform.InverseTransformPoint(cam.transform.position);
            return new Vector4(centre.x, centre.y, size.x, size.y);
        }
    }

    /// <summary>
    /// Clip centre and half size, as the clipping shaders take it.
    /// </summary>
    public Vector4 drawCallClipRange
    {
        get
        {
            Vector4 cr = finalClipRegion;
            cr.z *= 0.5f;
            cr.w *= 0.5f;
            return cr;
        }
    }

    public Matrix4x4 worldToLocal { get { return cachedTransform.worldToLocalMatrix; } }

    public Vector2 GetViewSize()
    {
        if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);
        Vector2 size = NGUITools.screenSize;
        UIRoot root = NGUITools.FindInParents<UIRoot>(cachedGameObject);
        if (root != null) size *= root.pixelSizeAdjustment;
        return size;
    }

    public override Vector3[] localCorners
    {
        get
        {
            Vector4 cr = finalClipRegion;
            float x0 = cr.x - cr.z * 0.5f, y0 = cr.y - cr.w * 0.5f;
            float x1 = x0 + cr.z, y1 = y0 + cr.w;
            return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < 4; ++i) c[i] = cachedTransform.TransformPoint(c[i]);
            return c;
        }
    }

    /// <summary>
    /// Whether a world position lies inside the clip region.
    /// </summary>
    public bool IsVisible(Vector3 worldPos)
    {
        if (mAlpha < 0.001f) return false;
        if (!hasClipping) return true;
        Vector3 p = cachedTransform.InverseTransformPoint(worldPos);
        Vector4 cr = finalClipRegion;
        return Mathf.Abs(p.x - cr.x) <= cr.z * 0.5f && Mathf.Abs(p.y - cr.y) <= cr.w * 0.5f;
    }

    /// <summary>
    /// Whether the widget shows and overlaps the clip region.
    /// </summary>
    public bool IsVisible(UIWidget w)
    {
        if (mAlpha < 0.001f || w == null || !w.enabled || !w.gameObject.activeInHierarchy || w.alpha < 0.001f) return false;
        if (!hasClipping) return true;
        Vector4 cr = finalClipRegion;
        Vector3[] c = w.worldCorners;
        float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
        for (int i = 0; i < 4; ++i)
        {
            Vector3 p = cachedTransform.InverseTransformPoint(c[i]);
            minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
            minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
        }
        return maxX >= cr.x - cr.z * 0.5f && minX <= cr.x + cr.z * 0.5f && maxY >= cr.y - cr.w * 0.5f && minY <= cr.y + cr.w * 0.5f;
    }

    /// <summary>
    /// The move that keeps content with the given local bounds within the clip region: content
    /// smaller than the region stays inside it, larger content leaves no gap at its edges.
    /// </summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        Vector4 cr = finalClipRegion;
        Vector2 soft = mClipping == UIDrawCall.Clipping.SoftClip ? mClipSoftness : Vector2.zero;
        float ax0 = cr.x - cr.z * 0.5f + soft.x, ax1 = cr.x + cr.z * 0.5f - soft.x;
        float ay0 = cr.y - cr.w * 0.5f + soft.y, ay1 = cr.y + cr.w * 0.5f - soft.y;
        return new Vector3(ConstrainAxis(min.x, max.x, ax0, ax1), ConstrainAxis(min.y, max.y, ay0, ay1), 0f);
    }

    static float ConstrainAxis(float min, float max, float amin, float amax)
    {
        if (max - min > amax - amin)
        {
            if (min > amin) return amin - min;
            if (max < amax) return amax - max;
        }
        else
        {
            if (min < amin) return amin - min;
            if (max > amax) return amax - max;
        }
        return 0f;
    }

    public static UIPanel Find(Transform trans)
    {
        return Find(trans, false, -1);
    }

    /// <summary>
    /// The closest panel at or above trans; with createIfMissing, one is added to the top object.
    /// </summary>
    public static UIPanel Find(Transform trans, bool createIfMissing, int layer)
    {
        Transform t = trans;
        Transform top = trans;
        for (; t != null; t = t.parent)
        {
            UIPanel p = t.GetComponent<UIPanel>();
            if (p != null) return p;
            top = t;
        }
        if (createIfMissing && top != null)
        {
            if (layer >= 0) top.gameObject.layer = layer;
            return top.gameObject.AddComponent<UIPanel>();
        }
        return null;
    }

    public void AddWidget(UIWidget w)
    {
        if (!widgets.Contains(w)) widgets.Add(w);
        SetDirty();
    }

    public void RemoveWidget(UIWidget w)
    {
        if (widgets.Remove(w)) SetDirty();
    }

    /// <summary>
    /// This project's edit: a 3-D renderer group that takes render queues in depth order.
    /// </summary>
    public void AddCustomWidget(UICustomWidget cw)
    {
        if (cw == null || mCustomWidgets.Contains(cw)) return;
        mCustomWidgets.Add(cw);
        mCustomWidgets.Sort(UICustomWidget.CompareCustomWidget);
        SetDirty();
    }

    public void RemoveCustomWidget(UICustomWidget cw)
    {
        mCustomWidgets.Remove(cw);
        mCustomQueues.Remove(cw);
        SetDirty();
    }

    public void SetDirty()
    {
        mRebuild = true;
    }

    /// <summary>
    /// Rebuilds the draw calls and render queues now.
    /// </summary>
    public void Refresh()
    {
        SetDirty();
        UpdateAll();
    }

    /// <summary>
    /// Rebuilds the draw calls of every panel and hands out all render queues again.
    /// </summary>
    public void RebuildAllDrawCalls()
    {
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] == null) continue;
            list[i].mRebuild = true;
            list[i].mCustomQueues.Clear();
        }
    }

    protected override void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
        SetDirty();
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        list.Remove(this);
        base.OnDisable();
    }

    void LateUpdate()
    {
        // The first panel of the list updates them all.
        list.RemoveAll(p => p == null);
        if (list.Count > 0 && list[0] == this) UpdateAll();
    }

    static int ComparePanels(UIPanel a, UIPanel b)
    {
        if (a.mDepth != b.mDepth) return a.mDepth < b.mDepth ? -1 : 1;
        return a.GetInstanceID().CompareTo(b.GetInstanceID());
    }

    /// <summary>
    /// Rebuilds the changed panels and hands out render queues in panel depth order.
    /// </summary>
    static void UpdateAll()
    {
        list.RemoveAll(p => p == null);
        List<UIPanel> sorted = new List<UIPanel>(list);
        sorted.Sort(ComparePanels);
        int rq = 3000;
        for (int i = 0; i < sorted.Count; ++i)
        {
            UIPanel p = sorted[i];
            if (p.mRebuild) p.BuildDrawCalls();
            if (p.renderQueue == RenderQueue.Explicit)
            {
                int q = p.startingRenderQueue;
                p.AssignQueues(ref q, false);
            }
            else
            {
                if (p.renderQueue == RenderQueue.StartAt) rq = p.startingRenderQueue;
                p.AssignQueues(ref rq, true);
            }
        }
    }

    static int CompareWidgets(UIWidget a, UIWidget b)
    {
        if (a.depth != b.depth) return a.depth < b.depth ? -1 : 1;
        return a.GetInstanceID().CompareTo(b.GetInstanceID());
    }

    /// <summary>
    /// Groups the shown widgets, in depth order, into draw calls of one material and texture;
    /// a custom widget between them starts a new one.
    /// </summary>
    void BuildDrawCalls()
    {
        mRebuild = false;
        widgets.RemoveAll(w => w == null);
        mCustomWidgets.RemoveAll(c => c == null);
        List<UIWidget> sorted = new List<UIWidget>(widgets);
        sorted.Sort(CompareWidgets);
        mCustomWidgets.Sort(UICustomWidget.CompareCustomWidget);

        List<UIDrawCall> old = drawCalls;
        drawCalls = new List<UIDrawCall>();
        mSlots.Clear();
        UIDrawCall dc = null;
        int ci = 0;
        for (int i = 0; i < sorted.Count; ++i)
        {
            UIWidget w = sorted[i];
            w.drawCall = null;
            while (ci < mCustomWidgets.Count && mCustomWidgets[ci].depth < w.depth)
            {
                mSlots.Add(mCustomWidgets[ci++]);
                dc = null;
            }
            if (!w.enabled || !w.gameObject.activeInHierarchy || w.GetType() == typeof(UIWidget)) continue;
            if (dc == null || !dc.Matches(w))
            {
                int n = drawCalls.Count;
                dc = n < old.Count && old[n].Matches(w) ? old[n] : new UIDrawCall();
                dc.panel = this;
                dc.baseMaterial = w.material;
                dc.mainTexture = w.mainTexture;
                dc.shader = w.shader;
                dc.widgets.Clear();
                dc.depthStart = w.depth;
                drawCalls.Add(dc);
                mSlots.Add(dc);
            }
            dc.widgets.Add(w);
            dc.depthEnd = w.depth;
            w.drawCall = dc;
        }
        while (ci < mCustomWidgets.Count) mSlots.Add(mCustomWidgets[ci++]);
    }

    void AssignQueues(ref int rq, bool advance)
    {
        for (int i = 0; i < mSlots.Count; ++i)
        {
            UIDrawCall dc = mSlots[i] as UIDrawCall;
            if (dc != null)
            {
                dc.SetRenderQueue(rq);
                if (advance) ++rq;
                continue;
            }
            UICustomWidget cw = mSlots[i] as UICustomWidget;
            if (cw == null) continue;
            int given;
            if (!cw.IsRenderQueueSet() || !mCustomQueues.TryGetValue(cw, out given) || given != rq)
            {
                cw.SetRenderQueue(rq);
                mCustomQueues[cw] = rq;
            }
            if (advance) rq += Mathf.Max(1, cw.GetRenderQueueCount());
        }
    }
}
