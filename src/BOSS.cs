/*
 * Runs a boss unit through a finite state machine driven by flags on its warrior group. The
 * constructor registers the boss states, with idle as the default. Every state that overrides
 * CheckTransitions hands off to BOSS.CheckFSMTransitions, so a single priority list decides all
 * switches. The assault state steers by setting target position and velocity, and UpdateMove turns
 * those into a world-space step each frame. Move and assault lock the warrior's formation in Enter
 * and unlock it in Exit, so each of those pairs must stay balanced.
 */
using UnityEngine;

public class BOSS : Unit {

	public BOSS(GameObject kGo, Warrior kGroup, int nIndex, EMILITYPE miliType): base(kGo, kGroup, nIndex, miliType, true)
	{
		// Each state gets this boss as its control, which is why the states can cast m_kControl
		// back to BOSS.
		BOSSFSMStateIdle idleState = new BOSSFSMStateIdle(StateID.UNIT_SID_IDLE, this);
		m_kMachine.AddState(idleState);

		m_kMachine.SetDefaultState(idleState);
		m_kMachine.AddState(new BOSSFSMStateMove(StateID.UNIT_SID_MOVE, this));
		m_kMachine.AddState(new BOSSFSMStateAttack(StateID.UNIT_SID_ATTACK, this));
		m_kMachine.AddState(new BOSSFSMStateAttackLongDistance(StateID.UNIT_SID_ATTACK_LONGDISTANCE, this));
		m_kMachine.AddState(new BOSSFSMStateDeath(StateID.UNIT_SID_DEATH, this));
		m_kMachine.AddState(new BOSSFSMStateWin(StateID.UNIT_SID_WIN, this));
		m_kMachine.AddState(new BOSSFSMStateAssault(StateID.UNIT_SID_ASSAULT, this));
		m_kMachine.AddState(new BOSSFSMStateCasting(StateID.UNIT_SID_CASTING, this));
	}
	
	/// <summary>
	/// Checks run in a fixed priority order: death, win, moving, melee, shooting, assault, casting,
	/// then idle or dizzy. The first true check wins, so a warrior that reports both moving and
	/// melee goes to MOVE. Dizzy reuses the idle state. If no check holds, the caller's own ID
	/// comes back and no switch happens.
	/// </summary>
	public StateID CheckFSMTransitions(StateID curStateId)
	{
		if (GetWarrior().IsDead())
			return StateID.UNIT_SID_DEATH;

		if (GetWarrior().IsWin())
			return StateID.UNIT_SID_WIN;

		if (GetWarrior().IsMoving())
			return StateID.UNIT_SID_MOVE;

		if (GetWarrior().IsHand2HandAttacking())
			return StateID.UNIT_SID_ATTACK;

		if (GetWarrior().IsShotting())
			return StateID.UNIT_SID_ATTACK_LONGDISTANCE;

		if (GetWarrior().IsAssaulting())
			return StateID.UNIT_SID_ASSAULT;

		if (GetWarrior().IsCasting())
			return StateID.UNIT_SID_CASTING;

		if (GetWarrior().IsIdle() || GetWarrior().IsDizzy())
			return StateID.UNIT_SID_IDLE;

		return curStateId;
	}
	
	/// <summary>
	/// The step toward the target is capped at speed times fDelta, so it never overshoots. With the
	/// target 10 away, speed 5 and fDelta 0.1 the step is 0.5; with the target 0.2 away the step is
	/// 0.2. On target, the normalized direction is zero and nothing moves.
	/// </summary>
	public override void UpdateMove(float fDelta)
	{
		Vector3 v3Move = GetTargetPos()-GetPos();
		Vector3 delta = Mathf.Min(v3Move.magnitude,GetVel().magnitude*fDelta)*v3Move.normalized;
		m_kTransform.Translate(delta, Space.World);
	}
}
/// <summary>
/// Charges at the assault target warrior over the warrior's assault time, easing across x and z
/// with a spring curve and stopping m_fOffset short of the target.
/// </summary>
public class BOSSFSMStateAssault:UnitFSMStateMove 
{
	private float m_fElapsedTime;
	private float m_fTotalTime;
	private Warrior m_kTarget = null;
	private Vector3 m_kStart;
	private float m_fOffset;
	private float m_fLastAnimScale;

	public BOSSFSMStateAssault (StateID eID, FSMControl kControl) : base (eID, kControl)
	{
	}

	public override StateID CheckTransitions ()
	{
		BOSS kBOSS = (BOSS)m_kControl;
		return kBOSS.CheckFSMTransitions(m_eID);
	}

	public override void Update (float fDelta)
	{
		base.Update (fDelta);
		
		m_fElapsedTime += fDelta; 

		BOSS kBOSS = (BOSS)m_kControl;

		// Once the elapsed time reaches the total, no new target or velocity is set until the
		// warrior leaves assault.
		if (m_fElapsedTime < m_fTotalTime)
		{
			Vector3 v3Tar = m_kTarget.GetPos();

			Vector3 v3Dir = v3Tar - kBOSS.GetPos();
			// The remaining gap keeps m_fOffset from the target. For example, 12 apart with an
			// offset of 2 leaves 10, and the adjusted target lies 10 along the line toward the
			// target warrior.
			float fDist = (v3Tar - kBOSS.GetPos()).magnitude - m_fOffset;
			if ( fDist > 0 )
			{
				v3Tar = kBOSS.GetPos() + v3Dir.normalized*fDist;
				// The fraction elapsed/total runs from 0 to 1 and picks the point on the spring
				// ease between m_kStart and the adjusted target. Y is pinned to 0.
				Vector3 v3NextPos = new Vector3(
					MathUtils.ease(m_kStart.x, v3Tar.x, m_fElapsedTime / m_fTotalTime, MathUtils.EaseType.spring), 
					0,
					MathUtils.ease(m_kStart.z, v3Tar.z, m_fElapsedTime / m_fTotalTime, MathUtils.EaseType.spring));
				// Velocity is set so that speed times fDelta equals the gap to v3NextPos, which
				// lets UpdateMove cover exactly that gap this frame.
				kBOSS.SetVel((v3NextPos - kBOSS.GetPos())/fDelta);
				kBOSS.SetTargetPos(v3NextPos);
			}
			else
			{
				// Inside the offset, the target becomes the current position, so UpdateMove makes
				// no step.
				kBOSS.SetTargetPos(kBOSS.GetPos());
			}

			kBOSS.GetWarrior().UpdateFormationPosition(true);
		}
	}

	public override void Enter ()
	{
		Debug.Log("---Enter BOSSFSMStateAssault:" + Time.realtimeSinceStartup);
		BOSS kBOSS = (BOSS)m_kControl;

		// The fields are filled before base.Enter. The formation lock taken here is released in
		// Exit.
		kBOSS.GetWarrior().LockFormation();
		kBOSS.PlayAnim("run", false, false, false, false);
		m_fTotalTime = kBOSS.GetWarrior().GetAssaultTime();
		m_fElapsedTime = 0; 
		m_kTarget = Game.Instance().GetBattlefield().GetWarriors().GetWarriorByGlobalID(kBOSS.GetWarrior().GetAssaultTargetId());
		m_kStart = kBOSS.GetWarrior().GetPos();
		m_fOffset = kBOSS.GetWarrior().GetAssualtOffset();
		m_fLastAnimScale = kBOSS.GetAnimScale();
		// Triples animation speed for the charge. The old scale was saved just above so Exit can
		// restore it.
		kBOSS.SetAnimScale(3);

		base.Enter ();
	}

	public override void Exit ()
	{
		Debug.Log("---Exit BOSSFSMStateAssault:" + Time.realtimeSinceStartup);
		BOSS kBOSS = (BOSS)m_kControl;

		kBOSS.GetWarrior().UnLockFormation();
		kBOSS.SetAnimScale(m_fLastAnimScale);
		kBOSS.GetWarrior().ResetVelAfterAssault();
		
		base.Exit ();
	}
}
public class BOSSFSMStateAttack : UnitFSMStateAttack {

	public BOSSFSMStateAttack(StateID eID, FSMControl kControl):base(eID, kControl)
	{
	}

	public override StateID CheckTransitions ()
	{
		BOSS kBOSS = (BOSS)m_kControl;
		return kBOSS.CheckFSMTransitions(m_eID);
	}

    public override void Enter()
    {
        base.Enter();

        // Every formation on the battlefield is refreshed both on entering and on leaving melee.
        Game.Instance().GetBattlefield().RefreshAllFormation();
    }

    public override void Update(float fDelta)
	{
        BOSS unit = (BOSS)m_kControl;

        // GetTargetWarriorPos writes straight into m_kCurAttackPos. The boss turns only when that
        // point differs from the last one it faced, so the forced rotation is not reapplied every
        // frame.
        if (unit.GetWarrior().GetTargetWarriorPos(out unit.m_kCurAttackPos))
        {
            if (unit.m_kCurAttackPos != unit.m_kLastAttackPos)
            {
                unit.ForceRot((unit.m_kCurAttackPos - unit.GetPos()));
                unit.m_kLastAttackPos = unit.m_kCurAttackPos;
            }
        }

        base.Update(fDelta);
	}

    public override void Exit()
    {
        Game.Instance().GetBattlefield().RefreshAllFormation();

        base.Exit();
    }
}
public class BOSSFSMStateAttackLongDistance : FSMState {

	public BOSSFSMStateAttackLongDistance(StateID eID, FSMControl kControl):base(eID, kControl)
	{
	}

	public override StateID CheckTransitions ()
	{
        BOSS kBOSS = (BOSS)m_kControl;
		return kBOSS.CheckFSMTransitions(m_eID);
	}

	public override void Enter()
	{
        Unit unit = (Unit)m_kControl;
        unit.PlayAnim("longdist_attack", false, false, true, false);
	}

	public override void Update (float fDelta)
	{
        BOSS unit = (BOSS)m_kControl;

        // Copies the warrior's attack point and turns toward it only when it changes.
        // m_kLastAttackPos is kept in step with it.
        if (unit.m_kCurAttackPos != unit.GetWarrior().m_kAttackPos)
        {
            unit.m_kCurAttackPos = unit.GetWarrior().m_kAttackPos;
            unit.m_kLastAttackPos = unit.m_kCurAttackPos;
            unit.ForceRot((unit.m_kCurAttackPos - unit.GetPos()));
        } 
        	
        base.Update(fDelta);
    } 
}
/// <summary>
/// Reuses the idle state's behaviour for casting, but leaves it through the boss priority list.
/// </summary>
public class BOSSFSMStateCasting : UnitFSMStateIdle {

    public BOSSFSMStateCasting(StateID eID, FSMControl kControl):base(eID, kControl)
	{
	}

	public override StateID CheckTransitions ()
	{
        BOSS kBOSS = (BOSS)m_kControl;
		return kBOSS.CheckFSMTransitions(m_eID);
	}
}
public class BOSSFSMStateDeath : UnitFSMStateDeath {
    private float m_fReleaseTime;

    public BOSSFSMStateDeath(StateID eID, FSMControl kControl):base(eID, kControl)
	{
	}

	public override void Enter()
    {
        base.Enter();

        m_fReleaseTime = 0;

        BOSS unit = (BOSS)m_kControl;
        // The death message carrying the warrior's global ID is broadcast only outside
        // multiplayer.
        if (!Game.Instance().GetBattlefield().IsMultiPlayer())
            MessageHelper.Broadcast<int, int>(MessageName.MN_SoldireDead, unit.GetWarrior().GlobalID, 0);
    }

    /// <summary>
    /// base.Update is not called here. After more than 5 seconds, ReadyReleaseResource is called on
    /// every following update.
    /// </summary>
    public override void Update(float fDelta)
    {
        m_fReleaseTime += fDelta;
        if (m_fReleaseTime > 5f)
        {
            Unit unit = (Unit)m_kControl;
            unit.GetWarrior().ReadyReleaseResource();
        }
    }
}
public class BOSSFSMStateIdle : UnitFSMStateIdle {

	public BOSSFSMStateIdle(StateID eID, FSMControl kControl):base(eID, kControl)
	{
	}

	public override StateID CheckTransitions ()
    {
        BOSS kBOSS = (BOSS)m_kControl;
        return kBOSS.CheckFSMTransitions(m_eID);
    }

	public override void Update (float fDelta)
	{
        base.Update(fDelta);
        BOSS kBOSS = (BOSS)m_kControl;
        kBOSS.GetWarrior().UpdateFormationPosition(false);
    }
}
public class BOSSFSMStateMove : UnitFSMStateMove {
    public BOSSFSMStateMove(StateID eID, FSMControl kControl)
        : base(eID, kControl)
    {
    }

    public override StateID CheckTransitions()
    {
        BOSS kBOSS = (BOSS)m_kControl;
        return kBOSS.CheckFSMTransitions(m_eID);
    }

    public override void Update(float fDelta)
    {
        base.Update(fDelta);

        BOSS kBOSS = (BOSS)m_kControl;
        kBOSS.GetWarrior().UpdateFormationPosition(false);

        // Picks the run or running-attack animation from the warrior's second action. It plays one
        // only when the current animation differs, so a playing animation is not restarted each
        // frame.
        if (kBOSS.GetWarrior().GetSecondAction() == WarriorGroupAction.GA_MOVE && kBOSS.GetAnimationName() != "run")
            kBOSS.PlayAnim("run", false, false, false, false);
        else if (kBOSS.GetWarrior().GetSecondAction() == WarriorGroupAction.GA_GONGBING_SHEJI && kBOSS.GetAnimationName() != "run_attack")
            kBOSS.PlayAnim("run_attack", false, false, true, false);
    }

    public override void Enter()
    {
        BOSS kBOSS = (BOSS)m_kControl;
        kBOSS.GetWarrior().RestoreFormation();
        kBOSS.GetWarrior().LockFormation();
        base.Enter();
    }

    public override void Exit()
    {
        BOSS kBOSS = (BOSS)m_kControl;
        // When the move ends before arrival, the boss is snapped to its target and the warrior is
        // told it has arrived. This way, leaving the move state never leaves it short of its spot.
        if (!kBOSS.ArriveTarget())
        {
            kBOSS.GetTransform().position = kBOSS.GetTargetPos();
            kBOSS.GetWarrior().ForceArrive();
        }

        kBOSS.GetWarrior().UnLockFormation();
        base.Exit();
    }
}
public class BOSSFSMStateWin : UnitFSMStateWin {

	public BOSSFSMStateWin(StateID eID, FSMControl kControl):base(eID, kControl)
	{
	}

    public override void Enter()
	{
        Unit unit = (Unit)m_kControl;
        // Puts the unit into idle before the base win behaviour runs.
        unit.Idle();

        base.Enter();
	}
}
