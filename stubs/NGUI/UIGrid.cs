// Stand-in for NGUI's UIGrid: lays its children out in cells of a fixed size, row by row or column
// by column, when it starts and on the update after it is enabled again.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
        CellSnap,
    }

    public enum Sorting
    {
        None,
        Alphabetic,
        Horizontal,
        Vertical,
        Custom,
    }

    public delegate void OnReposition();

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = false;
    public OnReposition onReposition;
    public System.Comparison<Transform> onCustomSort;

    /// <summary>
    /// Setting it to true repositions the children on the next update.
    /// </summary>
    public bool repositionNow
    {
        set
        {
            if (value) enabled = true;
        }
    }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        Reposition();
        enabled = false;
    }

    /// <summary>
    /// The children taking part in the layout, in layout order.
    /// </summary>
    public List<Transform> GetChildList()
    {
        Transform myTrans = transform;
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        if (sorting == Sorting.Alphabetic) Sort(list, (a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) Sort(list, (a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) Sort(list, (a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        else if (sorting == Sorting.Custom && onCustomSort != null) Sort(list, onCustomSort);
        return list;
    }

    static void Sort(List<Transform> list, System.Comparison<Transform> cmp)
    {
        // Stable: equal items keep their sibling order.
        List<Transform> copy = new List<Transform>(list);
        list.Sort((a, b) =>
        {
            int c = cmp(a, b);
            return c != 0 ? c : copy.IndexOf(a).CompareTo(copy.IndexOf(b));
        });
    }

    /// <summary>
    /// Places the children: Horizontal fills rows left to right, Vertical fills columns top to
    /// bottom, maxPerLine items a line (0: one line); CellSnap rounds each child to its nearest
    /// cell. The pivot says which point of the laid-out block sits at the grid's origin.
    /// </summary>
    public virtual void Reposition()
    {
        List<Transform> list = GetChildList();
        int x = 0, y = 0, maxX = 0, maxY = 0;
        for (int i = 0; i < list.Count; ++i)
        {
            Transform t = list[i];
            Vector3 pos = t.localPosition;
            float z = pos.z;
            if (arrangement == Arrangement.CellSnap)
            {
                if (cellWidth > 0f) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
                if (cellHeight > 0f) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
            }
            else if (arrangement == Arrangement.Horizontal)
            {
                pos = new Vector3(cellWidth * x, -cellHeight * y, z);
            }
            else
            {
                pos = new Vector3(cellWidth * y, -cellHeight * x, z);
            }
            t.localPosition = pos;
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }

        if (pivot != UIWidget.Pivot.TopLeft && arrangement != Arrangement.CellSnap)
        {
            Vector2 po = NGUIMath.GetPivotOffset(pivot);
            int cols = arrangement == Arrangement.Horizontal ? maxX : maxY;
            int rows = arrangement == Arrangement.Horizontal ? maxY : maxX;
            float fx = Mathf.Lerp(0f, cols * cellWidth, po.x);
            float fy = Mathf.Lerp(-rows * cellHeight, 0f, po.y);
            for (int i = 0; i < list.Count; ++i)
            {
                Vector3 pos = list[i].localPosition;
                pos.x -= fx;
                pos.y -= fy;
                list[i].localPosition = pos;
            }
        }

        if (onReposition != null) onReposition();
    }
}
