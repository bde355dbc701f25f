// Stand-in for NGUI's UIWidget, with this project's Greyed flag: size, pivot, depth, colour and alpha
// of a UI element, its panel, its corners and its anchoring. Nothing is drawn; drawingColor is the
// colour the element would be drawn with.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;
    [SerializeField] protected bool mGreyed = false;

    /// <summary>
    /// Keeps a BoxCollider on this object sized to the widget.
    /// </summary>
    public bool autoResizeBoxCollider = false;

    [System.NonSerialized] public UIDrawCall drawCall;

    UIPanel mPanel;

    /// <summary>
    /// The panel that manages this widget (the closest one above it).
    /// </summary>
    public UIPanel panel
    {
        get
        {
            if (mPanel == null) CreatePanel();
            return mPanel != null ? mPanel : UIPanel.Find(cachedTransform);
        }
        set { mPanel = value; }
    }

    public Color color
    {
        get { return mColor; }
        set { if (mColor != value) { mColor = value; MarkAsChanged(); } }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { if (mColor.a != value) { mColor.a = value; MarkAsChanged(); } }
    }

    /// <summary>
    /// This project's edit: a greyed widget is drawn in the grey of its colour's luminance.
    /// </summary>
    public bool Greyed
    {
        get { return mGreyed; }
        set { if (mGreyed != value) { mGreyed = value; MarkAsChanged(); } }
    }

    /// <summary>
    /// The colour the widget is drawn with: grey when Greyed, with the final alpha.
    /// </summary>
    public Color drawingColor
    {
        get
        {
            Color c = mColor;
            if (mGreyed)
            {
                float g = c.r * 0.299f + c.g * 0.587f + c.b * 0.114f;
                c = new Color(g, g, g, c.a);
            }
            c.a = finalAlpha;
            return c;
        }
    }

    public virtual int minWidth { get { return 2; } }
    public virtual int minHeight { get { return 2; } }

    public int width
    {
        get { return mWidth; }
        set
        {
            value = Mathf.Max(value, minWidth);
            if (mWidth != value) { mWidth = value; MarkAsChanged(); }
        }
    }

    public int height
    {
        get { return mHeight; }
        set
        {
            value = Mathf.Max(value, minHeight);
            if (mHeight != value) { mHeight = value; MarkAsChanged(); }
        }
    }

    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    public int depth
    {
        get { return mDepth; }
        set
        {
            if (mDepth != value)
            {
                mDepth = value;
                if (mPanel != null) mPanel.SetDirty();
            }
        }
    }

    /// <summary>
    /// Changing the pivot of a started widget keeps it where it is on screen by moving its
    /// transform (before Start, as when a prefab is loaded, only the pivot changes).
    /// </summary>
    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot == value) return;
            if (!mStarted)
            {
                mPivot = value;
                MarkAsChanged();
                return;
            }
            Vector3 before = worldCorners[0];
            mPivot = value;
            Vector3 after = worldCorners[0];
            Transform t = cachedTransform;
            Vector3 pos = t.position;
            pos.x += before.x - after.x;
            pos.y += before.y - after.y;
            t.position = pos;
            MarkAsChanged();
        }
    }

    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

    public override Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * mWidth;
            float y0 = -po.y * mHeight;
            float x1 = x0 + mWidth;
            float y1 = y0 + mHeight;
            return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            Transform t = cachedTransform;
            for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
            return c;
        }
    }

    public virtual Material material { get { return null; } set { } }
    public virtual Texture mainTexture { get { Material m = material; return m != null ? m.mainTexture : null; } set { } }
    public virtual Shader shader { get { Material m = material; return m != null ? m.shader : null; } set { } }

    /// <summary>
    /// Enabled, active, not fully transparent and inside its panel's clipping.
    /// </summary>
    public bool isVisible
    {
        get
        {
            if (!enabled || !cachedGameObject.activeInHierarchy || finalAlpha < 0.001f) return false;
            UIPanel p = panel;
            return p == null || p.IsVisible(this);
        }
    }

    public override void MarkAsChanged()
    {
        if (mPanel != null) mPanel.SetDirty();
        ResizeCollider();
    }

    /// <summary>
    /// Rounds the position to whole pixels and the scale to one.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
        Transform t = cachedTransform;
        Vector3 pos = t.localPosition;
        t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
        Vector3 ls = t.localScale;
        t.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
    }

    public UIPanel CreatePanel()
    {
        if (mPanel == null && enabled && cachedGameObject.activeInHierarchy)
        {
            mPanel = UIPanel.Find(cachedTransform);
            if (mPanel != null) mPanel.AddWidget(this);
        }
        return mPanel;
    }

    public void RemoveFromPanel()
    {
        if (mPanel != null)
        {
            mPanel.RemoveWidget(this);
            mPanel = null;
        }
        drawCall = null;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        CreatePanel();
        ResizeCollider();
    }

    protected override void OnDisable()
    {
        RemoveFromPanel();
        base.OnDisable();
    }

    protected virtual void OnDestroy()
    {
        RemoveFromPanel();
    }

    protected override void OnUpdate()
    {
        // Follow a change of parent to another panel.
        if (mPanel != null && mPanel != UIPanel.Find(cachedTransform)) RemoveFromPanel();
        if (mPanel == null) CreatePanel();
        ResizeCollider();
    }

    void ResizeCollider()
    {
        if (!autoResizeBoxCollider) return;
        BoxCollider bc = GetComponent<BoxCollider>();
        if (bc == null) return;
        Vector3[] c = localCorners;
        bc.center = Vector3.Lerp(c[0], c[2], 0.5f);
        bc.size = new Vector3(mWidth, mHeight, 0f);
    }

    /// <summary>
    /// Moves and resizes the widget so that its anchored edges follow their targets; an edge without
    /// a target keeps the size on its axis.
    /// </summary>
    protected override void OnAnchor()
    {
        Transform t = cachedTransform;
        Transform parentT = t.parent;
        Vector3 pos = t.localPosition;
        Vector2 po = pivotOffset;

        float lt = pos.x - po.x * mWidth;
        float rt = lt + mWidth;
        float bt = pos.y - po.y * mHeight;
        float tt = bt + mHeight;

        bool l = leftAnchor.hasTarget, r = rightAnchor.hasTarget;
        bool b = bottomAnchor.hasTarget, tp = topAnchor.hasTarget;
        if (l) lt = GetAnchorValue(leftAnchor, parentT, true);
        if (r) rt = GetAnchorValue(rightAnchor, parentT, true);
        if (l && !r) rt = lt + mWidth;
        if (r && !l) lt = rt - mWidth;
        if (b) bt = GetAnchorValue(bottomAnchor, parentT, false);
        if (tp) tt = GetAnchorValue(topAnchor, parentT, false);
        if (b && !tp) tt = bt + mHeight;
        if (tp && !b) bt = tt - mHeight;

        int w = Mathf.Max(Mathf.RoundToInt(rt - lt), minWidth);
        int h = Mathf.Max(Mathf.RoundToInt(tt - bt), minHeight);
        Vector3 newPos = new Vector3(lt + po.x * w, bt + po.y * h, pos.z);
        if (newPos != pos) t.localPosition = newPos;
        if (w != mWidth || h != mHeight)
        {
            mWidth = w;
            mHeight = h;
            MarkAsChanged();
        }
    }
}
