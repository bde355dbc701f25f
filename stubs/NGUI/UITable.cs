// Stand-in for NGUI's UITable: lays its children out in a table whose columns and rows take the
// size of their largest child, when it starts and on the update after repositionNow.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reposition takes the children from GetChildList, which skips inactive ones when hideInactive is
/// set and can sort them by ordinal name, keeping child order on ties. It puts each child's left
/// and top edge (bottom edge going Up) at the summed sizes of the earlier columns and rows plus
/// padding, and calls onReposition even when there are no children.
/// </summary>
public class UITable : MonoBehaviour
{
    public enum Direction
    {
        Down,
        Up,
    }

    public enum Sorting
    {
        None,
        Alphabetic,
    }

    public delegate void OnReposition();

    public int columns = 0;
    public Direction direction = Direction.Down;
    public Sorting sorting = Sorting.None;
    public bool hideInactive = true;
    public Vector2 padding = Vector2.zero;
    public OnReposition onReposition;

    public bool repositionNow
    {
        set { if (value) enabled = true; }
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

    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform myTrans = transform;
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        if (sorting == Sorting.Alphabetic)
        {
            List<Transform> copy = new List<Transform>(list);
            list.Sort((a, b) =>
            {
                int c = string.CompareOrdinal(a.name, b.name);
                return c != 0 ? c : copy.IndexOf(a).CompareTo(copy.IndexOf(b));
            });
        }
        return list;
    }

    /// <summary>
    /// Fills rows of `columns` children (0: a single row), each cell padded on every side.
    /// </summary>
    public virtual void Reposition()
    {
        List<Transform> list = GetChildList();
        if (list.Count == 0) { if (onReposition != null) onReposition(); return; }
        int cols = columns > 0 ? columns : list.Count;
        int rows = (list.Count + cols - 1) / cols;
        Bounds[] bounds = new Bounds[list.Count];
        float[] colWidth = new float[cols];
        float[] rowHeight = new float[rows];
        for (int i = 0; i < list.Count; ++i)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
        }
        for (int i = 0; i < list.Count; ++i)
        {
            int c = i % cols, r = i / cols;
            float x = padding.x, y = padding.y;
            for (int k = 0; k < c; ++k) x += colWidth[k] + padding.x * 2f;
            for (int k = 0; k < r; ++k) y += rowHeight[k] + padding.y * 2f;
            Bounds b = bounds[i];
            Vector3 pos = list[i].localPosition;
            pos.x = x - b.min.x;
            pos.y = direction == Direction.Down ? -y - b.max.y : y - b.min.y;
            list[i].localPosition = pos;
        }
        if (onReposition != null) onReposition();
    }
}
