// Stand-in for NGUI's UIWrapContent as this project modified it: an endless list of reused children
// under a scroll view. The project's edit lays itemCount items on each line (itemCrossSize apart
// across the line) and adds FindChildIndex, UpdateAllItems, ReInitialze and a public
// ResetChildPositions. Lines are itemSize apart along the scroll axis; a line that leaves the view on
// one side moves to the other, and onInitializeItem(go, wrapIndex, realIndex) tells which line it
// now shows (realIndex: x / itemSize when horizontal, y / itemSize, so 0, -1, -2..., when vertical).
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    public bool cullContent = true;
    public int minIndex = 0;
    public int maxIndex = 0;
    public bool hideInactive = false;

    /// <summary>
    /// This project's edit: items on each line, and their spacing across the line.
    /// </summary>
    public int itemCount = 1;
    public int itemCrossSize = 100;

    public OnInitializeItem onInitializeItem;

    Transform mTrans;
    UIPanel mPanel;
    UIScrollView mScroll;
    bool mHorizontal = false;
    List<Transform> mChildren = new List<Transform>();

    int perLine { get { return Mathf.Max(1, itemCount); } }
    int lineCount { get { return (mChildren.Count + perLine - 1) / perLine; } }

    protected virtual void Start()
    {
        SortBasedOnScrollMovement();
        WrapContent();
        if (mPanel != null) mPanel.onClipMove = OnMove;
    }

    protected virtual void OnMove(UIPanel panel)
    {
        WrapContent();
    }

    bool CacheScrollView()
    {
        mTrans = transform;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        mScroll = mPanel != null ? mPanel.GetComponent<UIScrollView>() : null;
        if (mScroll == null) return false;
        mHorizontal = mScroll.movement == UIScrollView.Movement.Horizontal;
        return true;
    }

    void CollectChildren()
    {
        if (mTrans == null) CacheScrollView();
        mChildren.Clear();
        for (int i = 0; i < mTrans.childCount; ++i)
        {
            Transform t = mTrans.GetChild(i);
            if (hideInactive && !t.gameObject.activeInHierarchy) continue;
            mChildren.Add(t);
        }
    }

    void CheckChildren()
    {
        if (mTrans == null) CacheScrollView();
        int count = 0;
        for (int i = 0; i < mTrans.childCount; ++i)
        {
            if (!hideInactive || mTrans.GetChild(i).gameObject.activeInHierarchy) ++count;
        }
        bool stale = count != mChildren.Count;
        for (int i = 0; !stale && i < mChildren.Count; ++i) stale = mChildren[i] == null || mChildren[i].parent != mTrans;
        if (stale) CollectChildren();
    }

    /// <summary>
    /// Orders the children by their place along the scroll axis, then across it, and lays them
    /// out again from the start.
    /// </summary>
    public void SortBasedOnScrollMovement()
    {
        if (!CacheScrollView()) return;
        CollectChildren();
        List<Transform> copy = new List<Transform>(mChildren);
        bool horizontal = mHorizontal;
        mChildren.Sort((a, b) =>
        {
            Vector3 pa = a.localPosition, pb = b.localPosition;
            int c = horizontal ? pa.x.CompareTo(pb.x) : pb.y.CompareTo(pa.y);
            if (c == 0) c = horizontal ? pb.y.CompareTo(pa.y) : pa.x.CompareTo(pb.x);
            return c != 0 ? c : copy.IndexOf(a).CompareTo(copy.IndexOf(b));
        });
        ResetChildPositions();
    }

    /// <summary>
    /// Puts child i on line i / itemCount, place i % itemCount, and initializes every item.
    /// </summary>
    public void ResetChildPositions()
    {
        CheckChildren();
        for (int i = 0; i < mChildren.Count; ++i)
        {
            int line = i / perLine, col = i % perLine;
            mChildren[i].localPosition = mHorizontal
                ? new Vector3(line * itemSize, -col * itemCrossSize, 0f)
                : new Vector3(col * itemCrossSize, -line * itemSize, 0f);
            UpdateItem(mChildren[i], i);
        }
    }

    /// <summary>
    /// Moves the lines that left the view to the other end, within minIndex..maxIndex (no limit
    /// when they are equal), and hides the lines outside the view when cullContent is on.
    /// </summary>
    public void WrapContent()
    {
        if (mPanel == null && !CacheScrollView()) return;
        if (mPanel == null) return;
        CheckChildren();
        int lines = lineCount;
        if (lines == 0) return;
        float extents = itemSize * lines * 0.5f;
        Vector3[] corners = mPanel.worldCorners;
        for (int i = 0; i < 4; ++i) corners[i] = mTrans.InverseTransformPoint(corners[i]);
        Vector3 center = Vector3.Lerp(corners[0], corners[2], 0.5f);
        bool allWithinRange = true;

        for (int line = 0; line < lines; ++line)
        {
            int first = line * perLine;
            Transform t = mChildren[first];
            float pos = mHorizontal ? t.localPosition.x : t.localPosition.y;
            float distance = pos - (mHorizontal ? center.x : center.y);
            float shift = 0f;
            if (distance < -extents) shift = extents * 2f;
            else if (distance > extents) shift = -extents * 2f;
            if (shift != 0f)
            {
                int realIndex = Mathf.RoundToInt((pos + shift) / itemSize);
                if (minIndex == maxIndex || (minIndex <= realIndex && realIndex <= maxIndex))
                {
                    for (int k = first; k < first + perLine && k < mChildren.Count; ++k)
                    {
                        Vector3 p = mChildren[k].localPosition;
                        if (mHorizontal) p.x += shift; else p.y += shift;
                        mChildren[k].localPosition = p;
                        UpdateItem(mChildren[k], k);
                    }
                    pos += shift;
                }
                else
                {
                    allWithinRange = false;
                }
            }
            if (cullContent)
            {
                float min = (mHorizontal ? corners[0].x : corners[0].y) - itemSize;
                float max = (mHorizontal ? corners[2].x : corners[2].y) + itemSize;
                bool show = pos > min && pos < max;
                for (int k = first; k < first + perLine && k < mChildren.Count; ++k)
                {
                    if (!UICamera.IsPressed(mChildren[k].gameObject)) NGUITools.SetActive(mChildren[k].gameObject, show);
                }
            }
        }
        if (mScroll != null) mScroll.restrictWithinPanel = !allWithinRange;
    }

    protected virtual void UpdateItem(Transform item, int index)
    {
        if (onInitializeItem == null) return;
        int realIndex = mHorizontal
            ? Mathf.RoundToInt(item.localPosition.x / itemSize)
            : Mathf.RoundToInt(item.localPosition.y / itemSize);
        onInitializeItem(item.gameObject, index, realIndex);
    }

    /// <summary>
    /// This project's edit: the line (its realIndex) and the place on the line of a child.
    /// </summary>
    public void FindChildIndex(GameObject go, out int row, out int col)
    {
        row = -1;
        col = -1;
        if (go == null) return;
        CheckChildren();
        int i = mChildren.IndexOf(go.transform);
        if (i < 0) return;
        Transform first = mChildren[(i / perLine) * perLine];
        row = mHorizontal
            ? Mathf.RoundToInt(first.localPosition.x / itemSize)
            : Mathf.RoundToInt(first.localPosition.y / itemSize);
        col = i % perLine;
    }

    /// <summary>
    /// This project's edit: initializes every item again where it is.
    /// </summary>
    public void UpdateAllItems()
    {
        CheckChildren();
        for (int i = 0; i < mChildren.Count; ++i) UpdateItem(mChildren[i], i);
    }

    /// <summary>
    /// This project's edit: lays the items out from the start again and scrolls back to it.
    /// </summary>
    public void ReInitialze()
    {
        CacheScrollView();
        CollectChildren();
        for (int i = 0; i < mChildren.Count; ++i) NGUITools.SetActive(mChildren[i].gameObject, true);
        ResetChildPositions();
        if (mScroll != null) mScroll.ResetPosition();
        WrapContent();
    }
}
