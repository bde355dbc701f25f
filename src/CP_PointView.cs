/*
 * Builds the row of CP_Point dots for a paged view. It clones the template dot mOnePoint once per
 * page, reports each dot's click through OnIndexClicked with the dot's index, and marks one dot as
 * selected while returning the previous one to normal. SetCount only grows the list and hides dots
 * beyond the requested count. UIGrid then lays out the visible dots.
 */
using System.Collections.Generic;
using UnityEngine;

public class CP_PointView : BS_MonoBehaviourBase 
{

    public delegate void IndexClicked(int index);

    public UIGrid mGrid;
    public CP_Point mOnePoint;
    List<CP_Point> _mPoints = new List<CP_Point>();
    int _mActualPointsCount;

    CP_Point _mLastPoint;
    int currentIndex = -1;
    public IndexClicked OnIndexClicked;

	void Awake () 
    {
        OnAwake();
        HandleEvents(true);

        if (mGrid == null) mGrid = _mGo.GetComponent<UIGrid>();
        if (mGrid == null) mGrid = _mGo.AddComponent<UIGrid>();
        // The template defaults to the first CP_Point found in this object or its children.
        if (mOnePoint == null) mOnePoint = _mGo.GetComponentInChildren<CP_Point>();

        _mPoints.Clear();
    }

    void Start()
    {
        if (mOnePoint != null)
        {
            mOnePoint.Refresh(CP_Point.EPointState.OnNormal);
        }
        _mStarted = true;
    }

    void OnDestroy()
    {
        HandleEvents(false);
    }

    void HandleEvents(bool toAdd)
    {
    
    }

    void AddPoints(int count)
    {
        if (mOnePoint == null)
        {
            return;
        }

        // The template is hidden so that only the clones appear as dots.
        mOnePoint.gameObject.SetActive(false);
        for (int i = 0; i < count; ++i)
        {
            GameObject go = T_GameObjectHelper.AddChild(_mTrans, mOnePoint.gameObject);
            if (go != null)
            {
                go.name = _mPoints.Count.ToString();

                CP_Point p = go.GetComponent<CP_Point>();
                if (p == null) p = go.AddComponent<CP_Point>();
                if (p != null)
                {
                    _mPoints.Add(p);
                }

                // Declared inside the loop, so each click closure keeps its own index instead of
                // sharing the last one.
                int index = _mPoints.Count - 1;
                UIEventListener.Get(go).onClick += delegate
                {

                    if (OnIndexClicked != null)
                    {
                        OnIndexClicked(index);
                    }

                    
                };
            }
        }
    }

    public void OnIndexClickedCallback(int index)
    {
        
        // Ignores indexes outside the created dots and a repeat of the current index. Example:
        // calling with 1 twice leaves the second call with no effect.
        if (_mPoints.Count > index && index >= 0 && currentIndex != index)
        {
            CP_Point p = _mPoints[index];

            currentIndex = index;

            if (_mLastPoint != null)
            {
                _mLastPoint.Refresh(CP_Point.EPointState.OnNormal);
            }

            if (p != null)
            {
                p.Refresh(CP_Point.EPointState.OnSelect);
                _mLastPoint = p;
            }
            

        }
    
    }

    public void SetCount(int count)
    {
        // Lets SetCount be used before Awake has run.
        if (_mGo == null)
        {
            Awake();
        }
        _mActualPointsCount = count;

        // Example: with 4 dots created and a count of 6, two are cloned. With a count of 2, none
        // are added and dots 2 and 3 are hidden.
        int gap = count - _mPoints.Count;
        if (gap > 0)
        {
            AddPoints(gap);
        }

        ControlPointDisplay();

    }

    void ControlPointDisplay()
    {
        CP_Point p = null;

        for (int i = 0, lenth = _mPoints.Count; i < lenth; ++i)
        {
            p = _mPoints[i];
            if (p != null)
            {
                p.SetDisplay(i < _mActualPointsCount);
            }
            
        }

        if (mGrid != null)
        {
            mGrid.Reposition();
        }
    }
}
