/*
 * Call ResizeItemCount first: it finds the scroll view through Cache, builds the clone pool and
 * sets mItemLoaded, and until then LateUpdate does nothing. After that, LateUpdate watches the
 * first visible row and calls Refresh only when it changes. Refresh lays the pool out over the
 * rows from that first row and records in mShown which item each clone shows. The click, press and
 * long-press listeners read mShown at event time, so they report the item a clone currently shows.
 * ResetPosition and MoveTo (when isInit) call Refresh themselves so the pool matches at once.
 */
using System.Collections.Generic;
using UnityEngine;

// Recycled-item list under a UIScrollView: rows of mColumns cells (mItemWidth x mItemHeight, row 0
// centred on this object's origin, rows going down, or right when the view scrolls horizontally).
// Only the rows the view can show exist, as clones of mCloneItem that are moved and reused as it
// scrolls; onUpdateItem(go, realIndex) tells which item a clone now shows. With mUpdateOnce only
// the clones that changed item are updated when the view passes a row, otherwise all of them.
// With mDefaultItemBG, every cell of the view without an item shows a clone of it.
public class UT_UIScrollView : MonoBehaviour
{
    public delegate void ItemDelegate(GameObject go, int realIndex);
    public delegate void PressDelegate(GameObject go, bool isPressed, int realIndex);
    public delegate void DestroyDelegate(GameObject go);

    /// <summary>
    /// Static, so this setting is shared by every list.
    /// </summary>
    public static bool mUpdateOnce = true;

    public GameObject mCloneItem;
    public GameObject mDefaultItemBG;
    public int mColumns = 1;
    public int mItemWidth = 100;
    public int mItemHeight = 100;
    /// <summary>
    /// Set only by ResizeItemCount, and it gates LateUpdate.
    /// </summary>
    [System.NonSerialized] public bool mItemLoaded;

    public ItemDelegate onUpdateItem;
    public DestroyDelegate onDestoryGo;
    public ItemDelegate onClickItem;
    public PressDelegate onPressItem;
    public ItemDelegate onLongPressItem;

    UIScrollView mScroll;
    UIPanel mPanel;
    UIWidget mBounds;
    bool mHorizontal;
    int mItemCount;
    int mFirstRow = -1;
    List<GameObject> mItems = new List<GameObject>();
    List<GameObject> mBGs = new List<GameObject>();
    /// <summary>
    /// Parallel to mItems: the item index each clone shows, or -1 when it is hidden.
    /// </summary>
    List<int> mShown = new List<int>();

    /// <summary>
    /// Ceiling division: 7 items in 3 columns give (7 + 2) / 3 = 3 rows.
    /// </summary>
    int totalRows { get { return (mItemCount + mColumns - 1) / mColumns; } }
    float cellAlong { get { return mHorizontal ? mItemWidth : mItemHeight; } }

    /// <summary>
    /// Runs once; mScroll being set marks it done. The Bounds widget's top-left corner sits half a
    /// cell up and left of the origin, on the outer corner of cell (0,0). ResizeItemCount sizes it
    /// to the whole list, so the scroll view's content extent covers every row, not just the
    /// clones.
    /// </summary>
    void Cache()
    {
        if (mScroll != null)
        {
            return;
        }
        mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
        mPanel = mScroll.panel;
        mHorizontal = mScroll.movement == UIScrollView.Movement.Horizontal;
        GameObject b = NGUITools.AddChild(gameObject);
        b.name = "Bounds";
        b.transform.localPosition = new Vector3(-mItemWidth * 0.5f, mItemHeight * 0.5f, 0f);
        mBounds = b.AddComponent<UIWidget>();
        mBounds.pivot = UIWidget.Pivot.TopLeft;
    }

    // The view's first row (fractional) and its length in rows.
    float ViewStart(out float rows)
    {
        Vector3[] c = mPanel.worldCorners;
        Vector3 bl = transform.InverseTransformPoint(c[0]);
        Vector3 tr = transform.InverseTransformPoint(c[2]);
        float cell = cellAlong;
        if (mHorizontal)
        {
            rows = (tr.x - bl.x) / cell;
            return (bl.x + cell * 0.5f) / cell;
        }
        rows = (tr.y - bl.y) / cell;
        // Row 0's top edge is at +cell/2 and rows go down. With a cell of 100, a view top at local
        // y 50 gives 0, and at -150 gives 2.
        return (cell * 0.5f - tr.y) / cell;
    }

    Vector3 CellPos(int row, int col)
    {
        return mHorizontal ? new Vector3(row * mItemWidth, -col * mItemHeight, 0f) : new Vector3(col * mItemWidth, -row * mItemHeight, 0f);
    }

    GameObject AddClone(GameObject proto, List<GameObject> list)
    {
        GameObject go = NGUITools.AddChild(gameObject, proto);
        list.Add(go);
        return go;
    }

    /// <summary>
    /// The pool holds the rows the view can span plus one, because a partly scrolled view shows
    /// parts of two extra rows. The 0.001 keeps a view exactly 4.0 rows tall at 5 pool rows. A view
    /// 4.3 rows tall gets 6. Without a background prototype the pool is capped at the item's row
    /// count.
    /// </summary>
    public void ResizeItemCount(int count)
    {
        Cache();
        mItemCount = Mathf.Max(0, count);
        float viewRows;
        ViewStart(out viewRows);
        int rows = Mathf.CeilToInt(viewRows - 0.001f) + 1;
        if (mDefaultItemBG == null)
        {
            rows = Mathf.Min(rows, totalRows);
        }
        int cells = rows * mColumns;
        // Removes the clone and its mShown entry together, from the end, so the two lists stay
        // aligned.
        while (mItems.Count > cells)
        {
            GameObject go = mItems[mItems.Count - 1];
            mItems.RemoveAt(mItems.Count - 1);
            mShown.RemoveAt(mShown.Count - 1);
            if (onDestoryGo != null)
            {
                onDestoryGo(go);
            }
            Destroy(go);
        }
        while (mItems.Count < cells)
        {
            // slot is a fresh local in each loop pass, so each closure keeps its own clone's
            // position.
            int slot = mItems.Count;
            GameObject go = AddClone(mCloneItem, mItems);
            mShown.Add(-1);
            UIEventListener listener = UIEventListener.Get(go);
            listener.onClick += delegate(GameObject o) { if (onClickItem != null) onClickItem(o, mShown[slot]); };
            listener.onPress += delegate(GameObject o, bool pressed) { if (onPressItem != null) onPressItem(o, pressed, mShown[slot]); };
            listener.onLongPress += delegate(GameObject o) { if (onLongPressItem != null) onLongPressItem(o, mShown[slot]); };
        }
        while (mDefaultItemBG != null && mBGs.Count < cells)
        {
            AddClone(mDefaultItemBG, mBGs);
        }
        // At least one line, so the bounds never collapse when the list is empty.
        int lines = Mathf.Max(1, totalRows);
        mBounds.width = (mHorizontal ? lines : mColumns) * mItemWidth;
        mBounds.height = (mHorizontal ? mColumns : lines) * mItemHeight;
        mItemLoaded = true;
        Refresh(true);
    }

    public void ResetPosition()
    {
        Cache();
        mScroll.ResetPosition();
        Refresh(false);
    }

    public void UpdateAllItems()
    {
        Refresh(true);
    }

    public GameObject FindItem(int row, int col)
    {
        return FindRealItem(row * mColumns + col);
    }

    public GameObject FindRealItem(int realIndex)
    {
        // -1 marks hidden clones in mShown, so looking up a negative index would return a hidden
        // clone.
        int i = realIndex < 0 ? -1 : mShown.IndexOf(realIndex);
        return i >= 0 ? mItems[i] : null;
    }

    // Scrolls so that row is the first in view: at once when isInit, else springing there.
    public void MoveTo(int row, bool isInit)
    {
        Cache();
        float viewRows;
        float start = ViewStart(out viewRows);
        // The highest row is the row count minus the whole rows in view. With 10 rows and a view
        // 4.5 rows tall, that is 6, so the last page is not left half empty.
        row = Mathf.Clamp(row, 0, Mathf.Max(0, totalRows - Mathf.FloorToInt(viewRows)));
        float d = (row - start) * cellAlong;
        // Content moves up by d, or left when horizontal, to bring a later row to the view's
        // start.
        Vector3 move = mHorizontal ? new Vector3(-d, 0f, 0f) : new Vector3(0f, d, 0f);
        if (isInit)
        {
            mScroll.MoveRelative(move);
            Refresh(false);
        }
        else
        {
            // A spring moves over several frames, and LateUpdate refreshes as rows change on the
            // way.
            SpringPanel.Begin(mScroll.gameObject, mScroll.transform.localPosition + move, 8f);
        }
    }

    void LateUpdate()
    {
        if (mItemLoaded && FirstRow() != mFirstRow)
        {
            Refresh(false);
        }
    }

    int FirstRow()
    {
        float viewRows;
        int poolRows = mItems.Count / Mathf.Max(1, mColumns);
        // The first row is clamped so the pool never runs past the last row. With 10 rows and a
        // 5-row pool it ends at 5. A pool bigger than the list stays at 0.
        return Mathf.Clamp(Mathf.FloorToInt(ViewStart(out viewRows)), 0, Mathf.Max(0, Mathf.Max(totalRows, poolRows) - poolRows));
    }

    // Row r of the view lives in the clones of pool row r % poolRows.
    void Refresh(bool force)
    {
        if (mScroll == null || mItems.Count == 0)
        {
            return;
        }
        int poolRows = mItems.Count / mColumns;
        int first = FirstRow();
        mFirstRow = first;
        for (int i = 0; i < mItems.Count; i++)
        {
            int col = i % mColumns;
            // Pool row p shows the first row at or after first whose row modulo poolRows equals p.
            // With poolRows 5 and first 7, p 2 shows row 7, p 0 shows 10 and p 1 shows 11.
            // Scrolling by one row moves only one pool row, which mUpdateOnce relies on.
            int row = first + ((i / mColumns - first % poolRows) + poolRows) % poolRows;
            int index = row * mColumns + col;
            bool show = index < mItemCount;
            GameObject go = mItems[i];
            go.transform.localPosition = CellPos(row, col);
            NGUITools.SetActive(go, show);
            if (i < mBGs.Count)
            {
                mBGs[i].transform.localPosition = go.transform.localPosition;
                NGUITools.SetActive(mBGs[i], !show);
            }
            // Compared before mShown is overwritten, so it reflects the item this clone showed
            // last time.
            bool changed = mShown[i] != index;
            mShown[i] = show ? index : -1;
            if (show && (force || changed || !mUpdateOnce) && onUpdateItem != null)
            {
                onUpdateItem(go, index);
            }
        }
    }

    void OnDestroy()
    {
        // Only the callback is called here; the clones are children of this object and are
        // destroyed with it.
        for (int i = 0; onDestoryGo != null && i < mItems.Count; i++)
        {
            onDestoryGo(mItems[i]);
        }
    }
}
