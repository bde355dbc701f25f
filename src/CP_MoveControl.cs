/*
 * Moves the object from m_start toward m_target and plays one named animation when it comes within
 * m_fStopDis of the target. SetData sets up the move and faces the object along the path. In
 * normal mode the position is interpolated over m_fTotalTime. In jump mode the object steps at a
 * fixed speed per frame and may teleport once at the halfway point. Both modes stop through
 * m_bStop, which SetStop can also set.
 */
using UnityEngine;

public class CP_MoveControl : MonoBehaviour
{

    float m_fStopDis = 0.5f;
    public float m_fMoveSpeed = 0.2f;
    public string m_strAnimation;
    bool m_bAnimationMode = true;

    Vector3 m_target;
    Vector3 m_start;
    float m_fTime;
    float m_fTotalTime;
    bool m_bStop;
    bool m_bJump;
    int m_nModeType;

    /// <summary>
    /// Resets the elapsed time, the stop flag and the jump flag. fTime can start the move part-way
    /// through, because progress is fTime divided by fTotalTime.
    /// </summary>
    public void SetData(Vector3 target, Vector3 start, float fTime, float fTotalTime, float fdis, string strAnim, int nModeType, bool bAnimationMode)
    {
        m_target = target;
        m_start = start;
        m_fTotalTime = fTotalTime;
        m_fTime = fTime;
        m_bStop = false;
        m_bJump = false;
        m_strAnimation = strAnim;
        m_fStopDis = fdis;
        m_nModeType = nModeType;
        m_bAnimationMode = bAnimationMode;

        if (transform != null)
        {
            Vector3 normal = m_target - m_start;
            transform.rotation = Quaternion.LookRotation(normal.normalized);
        }


    }

    public void SetStop(bool bStop)
    {
        m_bStop = bStop;
    }

    void Update()
    {
        // Any mode value other than eMME_Jump uses normal mode.
        if (m_nModeType == (int)MoveModeEnum.eMME_Jump)
        {
            _UpdateJumpMode();
        }
        else
        {
            _UpdateNormalMode();
        }

    }

    void _UpdateNormalMode()
    {
        if (m_bStop)
        {
            return;
        }

        m_fTime += Time.deltaTime;
        // Progress is clamped to the range 0 to 1 so the lerp never overshoots either end.
        float fPercent = m_fTime / m_fTotalTime;
        if (fPercent >= 1.0f)
        {
            fPercent = 1.0f;
        }
        else if (fPercent <= 0f)
        {
            fPercent = 0;
        }

        if (transform != null)
        {
            transform.position = Vector3.Lerp(m_start, m_target, fPercent);

            float fDis = Vector3.Distance(m_target, transform.position);
            // Example: start (0,0,0), target (10,0,0), m_fStopDis 0.5 and 2 seconds total. Once
            // the lerp reaches x 9.5 or more (from 1.9 s on), the object is snapped to x 9.5 and
            // stops.
            if (fDis <= m_fStopDis)
            {
                // Places the object m_fStopDis short of the target on the straight line from
                // start, not at the lerp point.
                Vector3 vP = m_start + (m_target - m_start).normalized * (Vector3.Distance(m_target, m_start) - m_fStopDis);

                transform.position = vP;
                m_bStop = true;

                PlayAnimation();
            }
        }
    }

    void _UpdateJumpMode()
    {
        if (m_bStop)
        {
            return;
        }

        if (transform == null)
        {
            return;
        }

        m_fTime += Time.deltaTime;
        float fPercent = m_fTime / m_fTotalTime;

        // The jump happens only once, on the first frame when progress reaches one half. On that
        // frame the object does not also take a speed step.
        if (!m_bJump && fPercent >= 0.5f)
        {

            Vector3 vP = Vector3.Lerp(m_start, m_target, fPercent);
            float fDisTarget2Lerp = Vector3.Distance(m_target, vP);
            if (fDisTarget2Lerp <= m_fStopDis)
            {
                // This moves from the target toward vP by at most m_fStopDis. Because vP is
                // already that close, the result is vP itself.
                transform.position = Vector3.MoveTowards(m_target, vP, m_fStopDis);
            }
            else
            {
                // Otherwise the jump goes to a point at most 15 units from the target toward the
                // lerp point. It is taken only if it brings the object closer to the target than
                // it already is.
                vP = Vector3.MoveTowards(m_target, vP, 15.0f);
                float fDisTarget2Self = Vector3.Distance(m_target, transform.position);
                float fDisTarget2EndPos = Vector3.Distance(m_target, vP);
                if (fDisTarget2EndPos < fDisTarget2Self)
                {
                    transform.position = vP;
                }
            }

            m_bJump = true;
        }
        else
        {
            // Moves m_fMoveSpeed units per frame, not per second, so the speed depends on the
            // frame rate.
            transform.position = Vector3.MoveTowards(transform.position, m_target, m_fMoveSpeed);
        }

        float fDis = Vector3.Distance(m_target, transform.position);
        if (fDis <= m_fStopDis)
        {
            m_bStop = true;
            PlayAnimation();
        }
    }

    void PlayAnimation()
    {
        if (m_bAnimationMode)
        {
            // Uses the legacy Animation component or the Animator, depending on m_bAnimationMode.
            // Either is searched for in this object and its children.
            Animation anim = transform.GetComponentInChildren<Animation>();
            if (anim)
            {
                anim.Play(m_strAnimation);
            }
        }
        else
        {
            Animator anim = transform.GetComponentInChildren<Animator>();
            if (anim)
            {
                // Layer -1 with normalized time 0 restarts the state from its beginning on the
                // Animator's default layer.
                anim.Play(m_strAnimation, -1, 0);
            }


        }
    }
}

enum MoveModeEnum
{
    eMME_Normal,
    eMME_Jump,
}
