/*
 * Once at Start, makes descendant widget depths relative to this object's widget by adding the
 * root's depth to each of them, so a child at 2 under a root at 10 ends at 12. Widgets added later
 * are left untouched.
 */
using UnityEngine;

class UIWidgetDepthAdapter : MonoBehaviour
{
    int mBaseDepth = 0;

    void Start()
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget == null)
        {
            return;
        }
        
        mBaseDepth = widget.depth;
        UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < widgets.Length; ++i)
        {
            if (widgets[i] == widget)
            {
                continue;
            }

            widgets[i].depth = mBaseDepth + widgets[i].depth;
        }
    }
}
