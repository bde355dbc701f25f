// Stand-in for NGUI's UIDragScrollView: hands the presses and drags that its object receives to a
// scroll view (the one set, or the closest one above).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    UIScrollView target
    {
        get
        {
            if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
            return scrollView;
        }
    }

    void OnPress(bool pressed)
    {
        UIScrollView sv = target;
        if (sv != null && enabled && gameObject.activeInHierarchy) sv.Press(pressed);
    }

    void OnDrag(Vector2 delta)
    {
        UIScrollView sv = target;
        if (sv != null && enabled && gameObject.activeInHierarchy) sv.Drag();
    }
}
