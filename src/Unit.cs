/*
 * One body of a troop (Warrior): a soldier, a fixed NPC, a tower, a gate or the troop's commander.
 * It carries the state machine its subclass fills, moves toward a target point at the speed of its
 * velocity, plays its legacy Animation clips and keeps the hit flags the troop raises.
 */
using UnityEngine;

/// <summary>
/// Each unit gets its state machine from FSMControl, and its subclass supplies UpdateMove and may
/// veto turning through _ShouldChangePosRot.
/// </summary>
public class Unit : FSMControl
{
    protected GameObject m_kGameObject;
    protected Transform m_kTransform;
    protected Warrior m_kWarrior;
    protected int m_nIndex;
    protected EMILITYPE m_eMiliType;
    private Animation m_kAnimation;
    private string m_strAnimName = string.Empty;
    private float m_fAnimScale = 1f;

    private Vector3 m_kTargetPos;
    private Vector3 m_kKickBackTarget;
    private Vector3 m_kVel;
    private bool m_bDeath;

    private bool m_bSufferTuji;
    private bool m_bSufferYingji;
    private bool m_bSufferTrap;
    /// <summary>
    /// A single direction serves both the tuji and the trap getters.
    /// </summary>
    private Vector3 m_kSufferDir = Vector3.back;
    private float m_fBackTime = 0.5f;
    private float m_fBackDist;
    private float m_fCastingRotateAngle;
    /// <summary>
    /// Cleared at the start of each Update and set by ForceRot, so a state that turned the unit
    /// during the machine update keeps that facing.
    /// </summary>
    private bool m_bRotForced;

    public Vector3 m_kLastAttackPos;
    public Vector3 m_kCurAttackPos;

    public Unit(GameObject kGo, Warrior kGroup, int nIndex, EMILITYPE miliType, bool initPosRot)
    {
        m_kGameObject = kGo;
        m_kTransform = kGo.transform;
        m_kWarrior = kGroup;
        m_nIndex = nIndex;
        m_eMiliType = miliType;
        m_kAnimation = kGo.GetComponentInChildren<Animation>(true);
        if (initPosRot)
        {
            m_kTransform.position = kGroup.GetSlotPos(nIndex);
            m_kTransform.rotation = kGroup.GetStartRotation();
        }
        // A new unit counts as already at its target.
        m_kTargetPos = m_kTransform.position;
    }

    // A moving unit faces along its velocity unless its state turned it this frame or it is knocked back.
    public void Update(float fDelta)
    {
        Vector3 kLast = m_kTransform.position;
        m_bRotForced = false;
        // The machine runs before the move, and the position is compared against the value from
        // before both.
        m_kMachine.Update(fDelta);
        UpdateMove(fDelta);
        StateID eState = m_kMachine.GetCurrentStateID();
        if (!m_bRotForced && m_kTransform.position != kLast && eState != StateID.UNIT_SID_SUFFER_TUJI && eState != StateID.UNIT_SID_SUFFER_TRAP)
        {
            ForceRot(m_kVel);
        }
    }

    /// <summary>
    /// The base unit never moves; subclasses apply m_kVel here.
    /// </summary>
    public virtual void UpdateMove(float fDelta)
    {
    }

    protected virtual bool _ShouldChangePosRot()
    {
        return true;
    }

    public Warrior GetWarrior() { return m_kWarrior; }
    public GameObject GetGameObject() { return m_kGameObject; }
    public Transform GetTransform() { return m_kTransform; }
    public int GetIndex() { return m_nIndex; }
    public Vector3 GetPos() { return m_kTransform.position; }
    public Vector3 GetTargetPos() { return m_kTargetPos; }
    public void SetTargetPos(Vector3 kPos) { m_kTargetPos = kPos; }
    public Vector3 GetKickBackTarget() { return m_kKickBackTarget; }
    public void SetKickBackTarget(Vector3 kPos) { m_kKickBackTarget = kPos; }
    public Vector3 GetVel() { return m_kVel; }
    public void SetVel(Vector3 kVel) { m_kVel = kVel; }
    public void SetVel(float x, float z) { m_kVel = new Vector3(x, 0, z); }
    public bool GetDeath() { return m_bDeath; }
    public void SetDeath(bool bDeath) { m_bDeath = bDeath; }

    public bool GetSufferTuji() { return m_bSufferTuji; }
    public void SetSufferTuji(bool b) { m_bSufferTuji = b; }
    public bool GetSufferYingji() { return m_bSufferYingji; }
    public void SetSufferYingji(bool b) { m_bSufferYingji = b; }
    public bool GetSufferTrap() { return m_bSufferTrap; }
    public void SetSufferTrap(bool b) { m_bSufferTrap = b; }
    public Vector3 GetSufferTujiDir() { return m_kSufferDir; }
    public Vector3 GetSufferTrapDir() { return m_kSufferDir; }
    public float GetBackTime() { return m_fBackTime; }
    public float GetBackDist() { return m_fBackDist; }

    // Direction (flat, normalised) and, for a trap, time and distance of the next knock-back.
    public void SetSufferParams(Vector3 kDir, float fBackTime, float fBackDist)
    {
        // y is zeroed before normalising, so the knock-back stays horizontal.
        kDir.y = 0;
        m_kSufferDir = kDir.normalized;
        m_fBackTime = fBackTime;
        m_fBackDist = fBackDist;
    }

    public float GetCastingPeriod() { return m_kWarrior.GetCastingPeriod(); }
    public bool IsDancing() { return m_kWarrior.IsDancing(); }
    public float GetCastingRotateAngle() { return m_fCastingRotateAngle; }
    public void SetCastingRotateAngle(float fAngle) { m_fCastingRotateAngle = fAngle; }

    public bool ArriveTarget()
    {
        Vector3 kDist = m_kTargetPos - m_kTransform.position;
        kDist.y = 0;
        // Only horizontal distance counts, so a height difference alone never blocks arrival.
        return kDist.magnitude < 0.1f;
    }

    public bool GetEnemyPos(out Vector3 kPos)
    {
        // Asks the troop for the target of this unit's slot index.
        return m_kWarrior.GetUnitAttackTarget(m_nIndex, out kPos);
    }

    public void ForceRot(Vector3 kDir)
    {
        kDir.y = 0;
        // Set even when the turn is skipped, which still suppresses velocity facing for this
        // frame.
        m_bRotForced = true;
        // Directions shorter than about 0.001 are ignored, because LookRotation cannot face a zero
        // vector.
        if (_ShouldChangePosRot() && kDir.sqrMagnitude > 1e-6f)
        {
            m_kTransform.rotation = Quaternion.LookRotation(kDir);
        }
    }

    public void Idle()
    {
        PlayAnim("idle");
        m_kVel = Vector3.zero;
    }

    public void Hide()
    {
        m_kGameObject.SetActive(false);
    }

    public void PlayAnim(string strName, bool bCrossFade = false, bool bOnce = false, bool bRandomStart = false, bool bRestart = false)
    {
        // Recorded even when the clip is missing, so SetAnimScale and GetAnimationName still refer
        // to it.
        m_strAnimName = strName;
        AnimationState kState = m_kAnimation != null ? m_kAnimation[strName] : null;
        if (kState == null)
        {
            return;
        }
        // ClampForever holds a one-shot clip, such as the death clip, on its last frame.
        kState.wrapMode = bOnce ? WrapMode.ClampForever : WrapMode.Loop;
        kState.speed = m_fAnimScale;
        if (bRestart)
        {
            // Stopping first makes Play or CrossFade start the clip from its beginning.
            m_kAnimation.Stop(strName);
        }
        if (bCrossFade)
        {
            m_kAnimation.CrossFade(strName);
        }
        else
        {
            m_kAnimation.Play(strName);
        }
        if (bRandomStart)
        {
            // Random start points keep units that loop the same clip out of step.
            kState.normalizedTime = Random.value;
        }
    }

    public string GetAnimationName() { return m_strAnimName; }
    public float GetAnimScale() { return m_fAnimScale; }

    public void SetAnimScale(float fScale)
    {
        // Applies to the current clip now, and PlayAnim applies it to later clips.
        m_fAnimScale = fScale;
        AnimationState kState = m_kAnimation != null ? m_kAnimation[m_strAnimName] : null;
        if (kState != null)
        {
            kState.speed = fScale;
        }
    }

    public float GetAnimLength(string strName)
    {
        AnimationState kState = m_kAnimation != null ? m_kAnimation[strName] : null;
        // A missing clip or Animation gives a length of 0.
        return kState != null ? kState.length : 0f;
    }

    public void PauseAnimation(bool bPause)
    {
        if (m_kAnimation != null)
        {
            // Disabling the Animation component freezes the pose without changing any clip state.
            m_kAnimation.enabled = !bPause;
        }
    }
}
