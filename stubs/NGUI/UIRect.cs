// Stand-in for NGUI's UIRect, the base of widgets and panels: cached transform, alpha through the
// parents, corners and anchoring of the four edges to other rectangles. This project's edit lets
// AnchorPoint.hasTarget be set, switching an anchor off while it keeps its target.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative = 0f;
        public int absolute = 0;

        [SerializeField] bool mHasTarget = true;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        /// <summary>
        /// True when the anchor is on and has a target.
        /// </summary>
        public bool hasTarget
        {
            get { return mHasTarget && target != null; }
            set { mHasTarget = value; }
        }

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
        OnStart,
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    protected GameObject mGo;
    protected Transform mTrans;
    protected bool mStarted = false;
    int mAnchorFrame = -1;

    public GameObject cachedGameObject { get { if (mGo == null) mGo = gameObject; return mGo; } }
    public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

    public bool isAnchored
    {
        get { return leftAnchor.hasTarget || rightAnchor.hasTarget || bottomAnchor.hasTarget || topAnchor.hasTarget; }
    }

    /// <summary>
    /// The closest rectangle above this one in the hierarchy.
    /// </summary>
    public UIRect parent
    {
        get
        {
            for (Transform t = cachedTransform.parent; t != null; t = t.parent)
            {
                UIRect r = t.GetComponent<UIRect>();
                if (r != null) return r;
            }
            return null;
        }
    }

    public abstract float alpha { get; set; }

    /// <summary>
    /// Own alpha times the final alpha of the parent rectangle.
    /// </summary>
    public float finalAlpha
    {
        get
        {
            UIRect p = parent;
            return alpha * (p != null ? p.finalAlpha : 1f);
        }
    }

    /// <summary>
    /// Corners in local space: bottom-left, top-left, top-right, bottom-right.
    /// </summary>
    public abstract Vector3[] localCorners { get; }

    public abstract Vector3[] worldCorners { get; }

    /// <summary>
    /// Middles of the left, top, right and bottom edges, in relativeTo's space (world when null).
    /// </summary>
    public virtual Vector3[] GetSides(Transform relativeTo)
    {
        Vector3[] c = worldCorners;
        Vector3[] s = new Vector3[4];
        s[0] = Vector3.Lerp(c[0], c[1], 0.5f);
        s[1] = Vector3.Lerp(c[1], c[2], 0.5f);
        s[2] = Vector3.Lerp(c[2], c[3], 0.5f);
        s[3] = Vector3.Lerp(c[3], c[0], 0.5f);
        if (relativeTo != null)
        {
            for (int i = 0; i < 4; ++i) s[i] = relativeTo.InverseTransformPoint(s[i]);
        }
        return s;
    }

    public virtual void MarkAsChanged() { }

    protected virtual void OnEnable()
    {
        if (mStarted && updateAnchors == AnchorUpdate.OnEnable) UpdateAnchors();
    }

    protected virtual void OnDisable() { }

    protected virtual void OnStart() { }

    protected virtual void OnUpdate() { }

    protected virtual void OnAnchor() { }

    protected void Start()
    {
        mStarted = true;
        OnStart();
        UpdateAnchors();
    }

    protected void Update()
    {
        if (updateAnchors == AnchorUpdate.OnUpdate) UpdateAnchorsOncePerFrame();
        OnUpdate();
    }

    void UpdateAnchorsOncePerFrame()
    {
        if (mAnchorFrame == Time.frameCount) return;
        mAnchorFrame = Time.frameCount;
        UpdateAnchors();
    }

    /// <summary>
    /// Re-reads the anchor targets; they are looked up each time, so this only re-applies them.
    /// </summary>
    public void ResetAnchors()
    {
        UpdateAnchors();
    }

    /// <summary>
    /// Moves and resizes this rectangle to follow its anchors now.
    /// </summary>
    public void UpdateAnchors()
    {
        if (isAnchored) OnAnchor();
    }

    public void SetAnchor(Transform t)
    {
        leftAnchor.target = t;
        rightAnchor.target = t;
        topAnchor.target = t;
        bottomAnchor.target = t;
        leftAnchor.hasTarget = rightAnchor.hasTarget = topAnchor.hasTarget = bottomAnchor.hasTarget = true;
        leftAnchor.relative = 0f;
        rightAnchor.relative = 1f;
        bottomAnchor.relative = 0f;
        topAnchor.relative = 1f;
        UpdateAnchors();
    }

    /// <summary>
    /// Position of an anchored edge in relativeTo's space: horizontal edges read the target's left and
    /// right sides, vertical edges its bottom and top.
    /// </summary>
    protected float GetAnchorValue(AnchorPoint ap, Transform relativeTo, bool horizontal)
    {
        Vector3[] s = GetTargetSides(ap.target, relativeTo);
        float v = horizontal ? Mathf.Lerp(s[0].x, s[2].x, ap.relative) : Mathf.Lerp(s[3].y, s[1].y, ap.relative);
        return v + ap.absolute;
    }

    static Vector3[] GetTargetSides(Transform target, Transform relativeTo)
    {
        UIRect r = target.GetComponent<UIRect>();
        if (r != null) return r.GetSides(relativeTo);
        Camera cam = target.GetComponent<Camera>();
        if (cam != null)
        {
            float dist = 1f;
            if (relativeTo != null) dist = Vector3.Dot(relativeTo.position - cam.transform.position, cam.transform.forward);
            Vector3[] c = new Vector3[4];
            c[0] = cam.ViewportToWorldPoint(new Vector3(0f, 0.5f, dist));
            c[1] = cam.ViewportToWorldPoint(new Vector3(0.5f, 1f, dist));
            c[2] = cam.ViewportToWorldPoint(new Vector3(1f, 0.5f, dist));
            c[3] = cam.ViewportToWorldPoint(new Vector3(0.5f, 0f, dist));
            if (relativeTo != null)
            {
                for (int i = 0; i < 4; ++i) c[i] = relativeTo.InverseTransformPoint(c[i]);
            }
            return c;
        }
        Vector3 p = relativeTo != null ? relativeTo.InverseTransformPoint(target.position) : target.position;
        return new Vector3[] { p, p, p, p };
    }
}
