/*
 * Runs an NGUI page carousel. SetCount clones mProto into child pages, and UIGrid lays them out.
 * SpringPanel scrolls to a page by moving to -index times cellWidth. Page changes can come from
 * clicks on CP_PointView, from CP_ArrowView arrows, from horizontal drags on a page or on a
 * generated drag area, or from a repeating timer. All of these end in OnTargetIndexClicked, which
 * updates the dot view, the spring target, the edge callbacks and currentIndex. When
 * mResetCycleMode is ResetWhenTouch, any user interaction restarts the auto-advance timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CP_PageView : BS_MonoBehaviourBase 
{
	void Awake () 
    {
        // Missing references are filled from this same GameObject. The grid is added if it is
        // absent, and the prototype parent defaults to this object.
        OnAwake();
        if (mPointView == null) mPointView = _mGo.GetComponent<CP_PointView>();
        if (mArrowView == null) mArrowView = _mGo.GetComponent<CP_ArrowView>();
        if (mSpringPanel == null) mSpringPanel = _mGo.GetComponent<SpringPanel>();
        if (mGrid == null) mGrid = _mGo.GetComponent<UIGrid>();
        if (mGrid == null) mGrid = _mGo.AddComponent<UIGrid>();
        if (mProtoParent == null) mProtoParent = _mGo;
    }

    void Start()
    {
        // The spring stays off until a page is chosen, so it does not pull the panel on its own at
        // startup.
        mSpringPanel.enabled = false;
        _SetDragArea();
        HandleEvents(true);
        // Marks startup as done. SetCount checks this to decide whether it must call Awake itself,
        // and OnValidate checks it before applying inspector changes.
        _mStarted = true;
    }

    void OnDestroy()
    {
        // Unsubscribes from the point and arrow views so they stop calling into this component
        // after it is destroyed.
        HandleEvents(false);
    }

    void HandleEvents(bool toAdd)
    {
        if (toAdd)
        {
            if (mPointView != null)
            {
                mPointView.OnIndexClicked += OnIndexClicked;
            }

            if (mArrowView != null)
            {
                mArrowView.switchDir += OnSwitchDir;
            }

        }
        else
        {
            if (mPointView != null)
            {
                mPointView.OnIndexClicked -= OnIndexClicked;
            }

            if (mArrowView != null)
            {
                mArrowView.switchDir -= OnSwitchDir;
            }
        
        }
    }

    void OnIndexClicked(int index)
    {
        ResetCycleCD();
        OnTargetIndexClicked(index);
    }

    void OnTargetIndexClicked(int index)
    {
        
        // The dot view is told about every request, and it does its own range and repeat checks.
        if (mPointView != null)
        {
            mPointView.OnIndexClickedCallback(index);
        }

        // Scrolling happens only for an index inside the created pages that differs from the
        // current one. Example: index 2 with cellWidth 200 sets the spring target to (-400,0,0).
        if (_mChildren.Count > index && index >= 0 && currentIndex != index)
        {

            if (mGrid != null)
            {
                mSpringPanel.target = new Vector3(-index * mGrid.cellWidth, 0, 0);
                mSpringPanel.enabled = true;
            }
                

        }

        // The edge callback and currentIndex update run even when no scroll happened.
        ControlEdge(index);
        currentIndex = index;
    
    }

    void OnDragCallBack(GameObject go, Vector2 delta)
    {
        ResetCycleCD();
        // Keeps only the dominant direction of the latest drag delta. It is acted on when the drag
        // ends.
        _mCurrentDir = GetOffsetDir(delta.x, delta.y);
    }

    void OnDragEndCallBack(GameObject go)
    {
        // A rightward drag goes to the next page and a leftward drag to the previous one. Vertical
        // drags do nothing.
        if (_mCurrentDir == EDir.Right)
        {
            SwitchDir(true);
        }
        else if (_mCurrentDir == EDir.Left)
        {
            SwitchDir(false);
        }
    
    }

    public bool HasProto()
    {
        return mProto != null;
    }

    public void SetCount(int count)
    {
        // Lets SetCount be called before Start by running Awake first.
        if (!_mStarted)
        {
            Awake();
        }
        // Restarts auto-advance with a zero delay.
        ReSetCycle(0);

        _mActualChildrenCount = count;

        if (mPointView != null)
        {
            mPointView.SetCount(count);
        }

        if (mProto != null && mProtoParent != null)
        {
            // Pages are only ever added, never destroyed. Example: with 5 pages created and a
            // count of 3, nothing is added, and pages 3 and 4 are hidden by ControlPageDisplay.
            int gap = count - _mChildren.Count;
            if (gap > 0)
            {
                AddChildren(gap);
            }

            ControlPageDisplay();
        }
    }

    public void AddChildren(int gap)
    {
        if (mProto == null && _mChildren != null)
        {
            return;
        }

        // The prototype is hidden before cloning, so it does not show as a page of its own.
        mProto.SetActive(false);
        for (int i = 0; i < gap; ++i)
        {
            GameObject go = T_GameObjectHelper.AddChild(_mTrans, mProto);
            if (go != null)
            {
                // Each clone is named after its index in _mChildren and reported to mRefreshOne
                // with that same index.
                go.name = _mChildren.Count.ToString();
                _mChildren.Add(go);

                _AddListener(go);

                if (mRefreshOne != null)
                {
                    mRefreshOne(go, _mChildren.Count - 1);
                }
            }
        }
    }

    void ControlPageDisplay()
    {
        for (int i = 0, lenth = _mChildren.Count; i < lenth; ++i)
        {
           
           // Only the first _mActualChildrenCount pages are active. The grid then lays out the
           // active pages again.
           _mChildren[i].SetActive(i < _mActualChildrenCount);
            
        }

        if (mGrid != null)
        {
            mGrid.Reposition();
        }
    }

    void SwitchByInvoke()
    {
        // Auto-advance follows _lastDir. In Loop mode it is always true, so pages keep moving
        // forward. In PingPong mode it flips at each end.
        SwitchDir(_lastDir);
    }

    bool _lastDir = true;
    void OnSwitchDir(bool toRight)
    {
        ResetCycleCD();
        SwitchDir(toRight);
    }

    void SwitchDir(bool toRight)
    {
        int index = 0;
        if (toRight)
        {
            index = GetNextIndex();
        }
        else
        {
            index = GetPrevIndex();
        }
        OnTargetIndexClicked(index);
    }

    public int GetNextIndex()
    {
        // In any cycle mode other than Loop or PingPong, the next index is 0.
        int index = 0;
        if (mCycleMode == ECycleMode.Loop)
        {
            // Loop wraps around. Example: with 3 pages, current index 2 goes to 0, and the initial
            // -1 goes to 0.
            if (currentIndex < _mActualChildrenCount - 1)
            {
                index = currentIndex + 1;
            }
            else
            {
                index = 0;
            }
            _lastDir = true;
        }
        else if (mCycleMode == ECycleMode.PingPong)
        {
            // PingPong bounces back at the last page. Example: with 3 pages, current index 2 goes
            // to 1, and _lastDir turns false so the timer keeps going back.
            if (currentIndex >= _mActualChildrenCount - 1)
            {
                index = currentIndex - 1;
                _lastDir = false;
            }
            else
            {
                index = currentIndex + 1;
                _lastDir = true;
            }
        }

        return index;
    }

    int GetPrevIndex()
    {
        int index = 0;
        if (mCycleMode == ECycleMode.Loop)
        {
            if (currentIndex <= 0)
            {
                // Loop wraps from the first page to the last. _lastDir stays true even when moving
                // back.
                index = _mActualChildrenCount - 1;
            }
            else
            {
                index = currentIndex - 1;
            }
            _lastDir = true;
        }
        else if (mCycleMode == ECycleMode.PingPong)
        {
            // PingPong bounces forward at the first page and sets _lastDir true again.
            if (currentIndex <= 0)
            {
                index = currentIndex + 1;
                _lastDir = true;
            }
            else
            {
                index = currentIndex - 1;
                _lastDir = false;
            }
        }

        return index;
    }

    void ControlEdge(int index)
    {
        Debug.LogError(index);

        // Reports Left for the first page or below, Right for the last page or beyond, and Normal
        // otherwise. With a single page, index 0 reports Left because the first check wins.
        if (index <= 0)
        {
            if (OnTriggerEdge != null)
            {
                OnTriggerEdge(EDir.Left);
            }
        }
        else if (index >= _mActualChildrenCount - 1)
        {
            if (OnTriggerEdge != null)
            {
                OnTriggerEdge(EDir.Right);
            }
        }
        else
        {
            if (OnTriggerEdge != null)
            {
                OnTriggerEdge(EDir.Normal);
            }
        }
    }

    /// <summary>
    /// The inspector keeps this between 0.5 and 9999 seconds.
    /// </summary>
    [Range(0.5f, 9999f)]
    public float autoJumpTimeGap = 2f;
    void StopCycle()
    {
        CancelInvoke("SwitchByInvoke");
    }

    void ReSetCycle(float delayTime = 1f)
    {
        StopCycle();
        // With cycle mode None, the repeat period becomes 99999 seconds. A first call still fires
        // after delayTime.
        float gap = mCycleMode != ECycleMode.None ? autoJumpTimeGap : 99999;
        InvokeRepeating("SwitchByInvoke", delayTime, gap);
    }

    void ResetCycleCD()
    {
        // Only in ResetWhenTouch mode does user input push the next auto switch back. It uses the
        // default one-second delay.
        if (mResetCycleMode == EResetCycleMode.ResetWhenTouch)
        {
            ReSetCycle();
        }
    
    }

    void _AddListener(GameObject go)
    {
        if (go != null)
        {
            UIEventListener.Get(go).onDrag += OnDragCallBack;
            UIEventListener.Get(go).onDragEnd += OnDragEndCallBack;
        }
    
    }

    void _SetDragArea()
    {
        if (_mDragGo == null)
        {
            // Creates a 100 by 100 widget with a collider as a sibling of this panel, at the
            // panel's local position, and listens for drags on it.
            _mDragGo = new GameObject("DragArea");
            UIWidget dragWgt = _mDragGo.AddComponent<UIWidget>();
            dragWgt.width = 100;
            dragWgt.height = 100;
            _mDragGo.AddComponent<BoxCollider>();

            T_GameObjectHelper.SetPosition(_mDragGo.transform, _mTrans.localPosition);
            T_GameObjectHelper.SetParent(_mDragGo.transform, _mTrans.parent);
            _AddListener(_mDragGo);
        }

        UIPanel panel = _mTrans.GetComponent<UIPanel>();
        if (_mDragGo != null && panel != null)
        {
            BoxCollider boxCollider = _mDragGo.GetComponent<BoxCollider>();
            if (boxCollider != null)
            {
                Debug.Log(panel.baseClipRegion);
                // NGUI's baseClipRegion holds the clip width in z and the height in w, so the
                // collider covers the panel's clipped area.
                boxCollider.size = new Vector3(panel.baseClipRegion.z,panel.baseClipRegion.w,0);
            }
            
        }
    }

    void OnValidate()
    {
        // Inspector changes while playing restart the cycle timer and resize the drag area.
        if (_mStarted)
        {
            ReSetCycle();
            _SetDragArea();
        }
    }
    
#region static func

    /// <summary>
    /// Picks the axis with the larger magnitude, and ties go to the horizontal axis. Zero offsets
    /// give Right. Example: (3,-5) gives Down.
    /// </summary>
    public static EDir GetOffsetDir(float offsetX, float offsetY)
    {
        float absOffsetX = Mathf.Abs(offsetX);
        float absOffsetY = Mathf.Abs(offsetY);
        EDir dir = EDir.Right;
        if (absOffsetX >= absOffsetY)
        {
            if (offsetX >= 0)
            {
                dir = EDir.Right;
            }
            else
            {
                dir = EDir.Left;
            }
        }
        else
        {
            if (offsetY >= 0)
            {
                dir = EDir.Up;
            }
            else
            {
                dir = EDir.Down;
            }
        }

        return dir;
    }
    #endregion

    #region Delegate

    public delegate void RefreshOne(GameObject go, int index);
    public delegate void TriggerEdge(EDir dirEdge);
    #endregion

    #region public field

    public EDisplayMode mDisplayMode;
    public ECycleMode mCycleMode = ECycleMode.Loop;
    public EResetCycleMode mResetCycleMode = EResetCycleMode.ResetWhenTouch;
    public EEdgeDragMode mEEdgeDragMode = EEdgeDragMode.DragSpring;
    public TriggerEdge OnTriggerEdge;
    public RefreshOne mRefreshOne;
    public CP_PointView mPointView;
    public CP_ArrowView mArrowView;
    public SpringPanel mSpringPanel;
    public UIGrid mGrid;
    public GameObject mProtoParent;
    public GameObject mProto;
    #endregion

    #region enum

    public enum EResetCycleMode
    {
        None,
        ResetWhenTouch,
    }

    #endregion

    #region Field

    EDir _mCurrentDir = EDir.Right;
    List<GameObject> _mChildren = new List<GameObject>();
    GameObject _mDragGo;
    int _mActualChildrenCount;
    /// <summary>
    /// -1 means no page is selected yet, so the first request for page 0 is not treated as a
    /// repeat.
    /// </summary>
    int currentIndex = -1;

    #endregion
    
}
