/*
 * Scales this transform by the ratio of the UIRoot design height to its active height, and
 * reapplies the ratio whenever UICamera reports a screen resize.
 */
using UnityEngine;
using System.Collections;

public class UT_UIScaleAdapter : BS_MonoBehaviourBase
{
    public UIRoot uiRoot;
    Vector3 _mBaseScale;
    /// <summary>
    /// Both properties fall back to 0.003125, which is 2/640, so their ratio is 1 while no root is
    /// set.
    /// </summary>
    public float activeScale { get { return uiRoot != null ? 2f / uiRoot.activeHeight : 0.003125f; } }
    public float baseScale { get { return uiRoot != null ? 2f / uiRoot.manualHeight : 0.003125f; } }

    void Awake()
    {
        OnAwake();
        // The scale captured here is the base that every later ratio multiplies, so repeated
        // resizes never compound.
        _mBaseScale = _mTrans.localScale;
        HandleEvents(true);
    }

    void Start()
    {
        StartCoroutine(Delay());
    }

    /// <summary>
    /// Waits two frames before looking up the parent UIRoot and applying the first scale. Resizes
    /// before then do nothing, because no root is set yet.
    /// </summary>
    private IEnumerator Delay()
    {
        yield return null;
        yield return null;

        if (uiRoot == null) uiRoot = NGUITools.FindInParents<UIRoot>(_mGo);

        OnResolutionChanged();
    }
    /// <summary>
    /// add or remove events
    /// </summary>
    private void HandleEvents(bool toAdd)
    {
        if (toAdd)
        {
            UICamera.onScreenResize += OnResolutionChanged;
        }
        else
        {
            UICamera.onScreenResize -= OnResolutionChanged;
        }
    }
    void OnDestroy()
    {
        HandleEvents(false);
    }
    private void OnResolutionChanged()
    {
        if (uiRoot != null)
        {
            // With a design height of 720 and an active height of 1080, the ratio is
            // (2/1080)/(2/720) = 0.667, which shrinks the base scale to two thirds.
            float scale = activeScale / baseScale;
            _mTrans.localScale = _mBaseScale * scale;
        }
    }
}
