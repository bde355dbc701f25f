// Stand-in for NGUI's UIToggle: a check box (or, with a group, a radio button) switched by clicks;
// its active sprite shows the state and onChange runs with UIToggle.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public static List<UIToggle> list = new List<UIToggle>();
    public static UIToggle current;

    public int group = 0;
    public UIWidget activeSprite;
    public bool startsActive = false;
    public bool optionCanBeNone = false;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mIsActive = false;
    bool mStarted = false;

    /// <summary>
    /// The state; in a group, clicking the active toggle does not switch it off.
    /// </summary>
    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value || optionCanBeNone) Set(value);
        }
    }

    void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    void Start()
    {
        mStarted = true;
        mIsActive = startsActive;
        if (activeSprite != null) activeSprite.alpha = mIsActive ? 1f : 0f;
    }

    void OnClick()
    {
        if (enabled) value = !value;
    }

    /// <summary>
    /// Sets the state, switching off the others of the group, and runs onChange when it changed.
    /// </summary>
    public void Set(bool state)
    {
        if (!mStarted)
        {
            startsActive = state;
            return;
        }
        if (mIsActive == state) return;
        if (group != 0 && state)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                UIToggle t = list[i];
                if (t != this && t != null && t.group == group) t.Set(false);
            }
        }
        mIsActive = state;
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
        UIToggle before = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = before;
    }
}
