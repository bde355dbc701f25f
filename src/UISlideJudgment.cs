using UnityEngine;

// Swipe check: while one finger (or the mouse) is down, every checkInterval seconds it compares
// the pointer with where it was at the last check; a move of at least triggerValue pixels on a
// watched axis calls onSlide with the direction, once per touch.
public class UISlideJudgment : MonoBehaviour
{
    public delegate void OnSlide(EDirectionType direction);

    public OnSlide onSlide;
    public EMovementType movementType = EMovementType.MT_BOTH;
    public float triggerValue = 50f;
    public float checkInterval = 0.1f;

    bool m_bTracking;
    bool m_bFired;
    float m_fElapsed;
    Vector2 m_kLastPos;

    void Update()
    {
        Vector2 pos;
        if (!GetPointer(out pos))
        {
            m_bTracking = false;
            return;
        }
        if (!m_bTracking)
        {
            m_bTracking = true;
            m_bFired = false;
            m_fElapsed = 0f;
            m_kLastPos = pos;
            return;
        }
        m_fElapsed += Time.deltaTime;
        if (m_bFired || m_fElapsed < checkInterval)
        {
            return;
        }
        m_fElapsed = 0f;
        Vector2 d = pos - m_kLastPos;
        m_kLastPos = pos;
        bool horizontal = Mathf.Abs(d.x) >= Mathf.Abs(d.y);
        if (horizontal ? movementType == EMovementType.MT_VERTICAL : movementType == EMovementType.MT_HORIZONTAL)
        {
            return;
        }
        if ((horizontal ? Mathf.Abs(d.x) : Mathf.Abs(d.y)) < triggerValue)
        {
            return;
        }
        m_bFired = true;
        if (onSlide != null)
        {
            onSlide(horizontal ? (d.x < 0 ? EDirectionType.DT_LEFT : EDirectionType.DT_RIGHT)
                               : (d.y < 0 ? EDirectionType.DT_DOWN : EDirectionType.DT_UP));
        }
    }

    static bool GetPointer(out Vector2 pos)
    {
        if (Input.touchCount == 1)
        {
            pos = Input.GetTouch(0).position;
            return true;
        }
        pos = Input.mousePosition;
        return Input.touchCount == 0 && Input.GetMouseButton(0);
    }
}
