// Stand-in for NGUI's UIProgressBar, with this project's ForceSetValue: a value from 0 to 1
// (optionally in steps) shown by the foreground widget (its fill amount when it is a Filled sprite,
// else its length) and the thumb position; onChange runs with UIProgressBar.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public enum FillDirection
    {
        LeftToRight,
        RightToLeft,
        BottomToTop,
        TopToBottom,
    }

    public static UIProgressBar current;

    public Transform thumb;
    public int numberOfSteps = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected UIWidget mBG;
    [SerializeField] protected UIWidget mFG;
    [SerializeField] protected float mValue = 1f;
    [SerializeField] protected FillDirection mFill = FillDirection.LeftToRight;

    Vector2 mFullSize = new Vector2(-1f, -1f);

    public UIWidget foregroundWidget
    {
        get { return mFG; }
        set { mFG = value; mFullSize = new Vector2(-1f, -1f); ForceUpdate(); }
    }

    public UIWidget backgroundWidget
    {
        get { return mBG; }
        set { mBG = value; }
    }

    public FillDirection fillDirection
    {
        get { return mFill; }
        set { if (mFill != value) { mFill = value; ForceUpdate(); } }
    }

    protected bool isHorizontal
    {
        get { return mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft; }
    }

    protected bool isInverted
    {
        get { return mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom; }
    }

    /// <summary>
    /// The value, rounded to the nearest step when numberOfSteps is above 1.
    /// </summary>
    public float value
    {
        get
        {
            if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return mValue;
        }
        set { Set(value, true); }
    }

    protected void Set(float val, bool notify)
    {
        val = Mathf.Clamp01(val);
        if (mValue == val) return;
        float before = value;
        mValue = val;
        if (before == value) return;
        ForceUpdate();
        if (notify && gameObject.activeInHierarchy) Notify();
    }

    /// <summary>
    /// This project's edit: sets the value and runs onChange even when it does not change.
    /// </summary>
    public void ForceSetValue(float val)
    {
        mValue = Mathf.Clamp01(val);
        ForceUpdate();
        Notify();
    }

    void Notify()
    {
        UIProgressBar before = current;
        current = this;
        EventDelegate.Execute(onChange);
        current = before;
    }

    protected virtual void Start()
    {
        ForceUpdate();
    }

    /// <summary>
    /// Shows the value on the foreground widget and the thumb.
    /// </summary>
    public virtual void ForceUpdate()
    {
        float v = value;
        if (mFG != null)
        {
            UIBasicSprite sprite = mFG as UIBasicSprite;
            if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
            {
                sprite.fillDirection = isHorizontal ? UIBasicSprite.FillDirection.Horizontal : UIBasicSprite.FillDirection.Vertical;
                sprite.invert = isInverted;
                sprite.fillAmount = v;
            }
            else
            {
                if (mFullSize.x < 0f) mFullSize = new Vector2(mFG.width, mFG.height);
                if (isHorizontal) mFG.width = Mathf.RoundToInt(mFullSize.x * v);
                else mFG.height = Mathf.RoundToInt(mFullSize.y * v);
            }
        }
        UIWidget track = mBG != null ? mBG : mFG;
        if (thumb != null && track != null)
        {
            Vector3[] c = track.worldCorners;
            Vector3 from = isHorizontal ? Vector3.Lerp(c[0], c[1], 0.5f) : Vector3.Lerp(c[0], c[3], 0.5f);
            Vector3 to = isHorizontal ? Vector3.Lerp(c[2], c[3], 0.5f) : Vector3.Lerp(c[1], c[2], 0.5f);
            thumb.position = isInverted ? Vector3.Lerp(to, from, v) : Vector3.Lerp(from, to, v);
        }
    }
}
