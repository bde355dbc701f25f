// Stand-in for NGUI's UIButtonScale, with this project's isSelected: scales its target up while
// hovered or pressed; a selected button keeps its pressed scale.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
    public float duration = 0.2f;

    Vector3 mScale;
    bool mStarted = false;
    bool mSelected = false;

    /// <summary>
    /// This project's edit: a selected button rests at its pressed scale.
    /// </summary>
    public bool isSelected
    {
        get { return mSelected; }
        set
        {
            mSelected = value;
            if (enabled) To(RestScale);
        }
    }

    Vector3 RestScale
    {
        get { Init(); return mSelected ? Vector3.Scale(mScale, pressed) : mScale; }
    }

    void Init()
    {
        if (mStarted) return;
        mStarted = true;
        if (tweenTarget == null) tweenTarget = transform;
        mScale = tweenTarget.localScale;
    }

    void Start()
    {
        Init();
    }

    void OnDisable()
    {
        if (!mStarted || tweenTarget == null) return;
        TweenScale tc = tweenTarget.GetComponent<TweenScale>();
        if (tc != null) tc.enabled = false;
        tweenTarget.localScale = RestScale;
    }

    void To(Vector3 scale)
    {
        Init();
        TweenScale.Begin(tweenTarget.gameObject, duration, scale).method = UITweener.Method.EaseInOut;
    }

    void OnPress(bool isPressed)
    {
        if (enabled) To(isPressed ? Vector3.Scale(RestScale, pressed) : RestScale);
    }

    void OnHover(bool isOver)
    {
        if (enabled) To(isOver ? Vector3.Scale(RestScale, hover) : RestScale);
    }
}
