// Stand-in for NGUI's SpringPanel: springs a panel's transform to a target local position over the
// following frames, moving the clip offset the other way so that the clip region stays in place.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public static SpringPanel current;

    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    protected virtual void Update()
    {
        AdvanceTowardsPosition();
    }

    protected virtual void AdvanceTowardsPosition()
    {
        Transform t = transform;
        UIPanel panel = GetComponent<UIPanel>();
        Vector3 before = t.localPosition;
        Vector3 after = NGUIMath.SpringLerp(before, target, strength, Time.unscaledDeltaTime);
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done)
        {
            after = target;
            enabled = false;
        }
        t.localPosition = after;
        Vector3 offset = after - before;
        if (panel != null)
        {
            Vector2 co = panel.clipOffset;
            co.x -= offset.x;
            co.y -= offset.y;
            panel.clipOffset = co;
        }
        if (done && onFinished != null)
        {
            current = this;
            onFinished();
            current = null;
        }
    }

    /// <summary>
    /// Starts (or retargets) the spring on go.
    /// </summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
