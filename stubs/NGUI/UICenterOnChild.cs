// Stand-in for NGUI's UICenterOnChild: after a drag of the scroll view above it, springs the view
// so that the child of this object closest to the view's centre is centred.
using UnityEngine;

/// <summary>
/// Springs the scroll view above it so that the nearest active child, or the one passed to
/// CenterOn, is centred, on start and after each drag while enabled, and reports the choice to
/// onCenter.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;
    public OnCenterCallback onCenter;

    UIScrollView mScrollView;
    GameObject mCenteredObject;

    public GameObject centeredObject { get { return mCenteredObject; } }

    void Start()
    {
        Recenter();
    }

    void OnDragFinished()
    {
        if (enabled) Recenter();
    }

    bool FindScrollView()
    {
        if (mScrollView != null) return true;
        mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (mScrollView == null) return false;
        mScrollView.onDragFinished += OnDragFinished;
        return true;
    }

    Vector3 PanelCenter()
    {
        Vector3[] corners = mScrollView.panel.worldCorners;
        return Vector3.Lerp(corners[0], corners[2], 0.5f);
    }

    /// <summary>
    /// Centres the active child closest to the view's centre.
    /// </summary>
    public void Recenter()
    {
        if (!FindScrollView()) return;
        Transform trans = transform;
        Vector3 center = PanelCenter();
        float best = float.MaxValue;
        Transform closest = null;
        // Unlike NGUI, which can use nextPageThreshold to step to the next child after a long
        // enough drag, this stub only takes the nearest child.
        for (int i = 0; i < trans.childCount; ++i)
        {
            Transform t = trans.GetChild(i);
            if (!t.gameObject.activeInHierarchy) continue;
            float d = (t.position - center).sqrMagnitude;
            if (d < best)
            {
                best = d;
                closest = t;
            }
        }
        CenterOn(closest, center);
    }

    public void CenterOn(Transform target)
    {
        if (!FindScrollView()) return;
        CenterOn(target, PanelCenter());
    }

    void CenterOn(Transform target, Vector3 center)
    {
        if (target != null && mScrollView != null && mScrollView.panel != null)
        {
            Transform panelTrans = mScrollView.panel.cachedTransform;
            mCenteredObject = target.gameObject;
            Vector3 offset = panelTrans.InverseTransformPoint(target.position) - panelTrans.InverseTransformPoint(center);
            if (!mScrollView.canMoveHorizontally) offset.x = 0f;
            if (!mScrollView.canMoveVertically) offset.y = 0f;
            offset.z = 0f;
            SpringPanel.Begin(panelTrans.gameObject, panelTrans.localPosition - offset, springStrength).onFinished = onFinished;
        }
        else
        {
            mCenteredObject = null;
        }
        if (onCenter != null) onCenter(mCenteredObject);
    }
}
