/*
 * Runs a rank-and-file unit that follows its warrior's commander through a finite state machine
 * with fifteen registered states, idle being the default. Most CheckTransitions methods share one
 * shape. Death comes first, then the suffer flags, each cleared as it is read so a hit triggers
 * its reaction once. Assault and casting from the warrior follow, and last a state chosen by
 * mirroring the commander's current state ID. The attack states cycle among approach, prepare,
 * attack and attack-idle, with timed and random exits to escape, while UpdateMove turns the target
 * or knock-back point into a capped per-frame step.
 */
using UnityEngine;
using System;

public class NPC : Unit {
	
	public NPC(GameObject kGo, Warrior kGroup, int nIndex, EMILITYPE miliType): base(kGo, kGroup, nIndex, miliType, true)
	{
		NPCFSMStateIdle idleState = new NPCFSMStateIdle(StateID.UNIT_SID_IDLE, this);
		m_kMachine.AddState(idleState);
		m_kMachine.AddState(new NPCFSMStateFollow(StateID.UNIT_SID_FOLLOW, this));
		m_kMachine.AddState(new NPCFSMStateAttack(StateID.UNIT_SID_ATTACK, this));
		m_kMachine.AddState(new NPCFSMStateAttackApproach(StateID.UNIT_SID_ATTACK_APPROACH, this));
		m_kMachine.AddState(new NPCFSMStateAttackPrepare(StateID.UNIT_SID_ATTACK_PREPARE, this));
		m_kMachine.AddState(new NPCFSMStateEscape(StateID.UNIT_SID_ESCAPE, this));
		m_kMachine.AddState(new NPCFSMStateAttackIdle(StateID.UNIT_SID_ATTACK_IDLE, this));
		m_kMachine.AddState(new UnitFSMStateDeath(StateID.UNIT_SID_DEATH, this));
		m_kMachine.AddState(new NPCFSMStateAttackLongDistance(StateID.UNIT_SID_ATTACK_LONGDISTANCE, this));
		m_kMachine.AddState(new UnitFSMStateWin(StateID.UNIT_SID_WIN, this));
		m_kMachine.AddState(new NPCFSMStateSufferTuji(StateID.UNIT_SID_SUFFER_TUJI, this));
		m_kMachine.AddState(new NPCFSMStateSufferYingji(StateID.UNIT_SID_SUFFER_YINGJI, this));
		m_kMachine.AddState(new NPCFSMStateSufferTrap(StateID.UNIT_SID_SUFFER_TRAP, this));
		m_kMachine.AddState(new NPCFSMStateAssault(StateID.UNIT_SID_ASSAULT, this));
		m_kMachine.AddState(new NPCFSMStateCasting(StateID.UNIT_SID_CASTING, this));

		m_kMachine.SetDefaultState(idleState);
	}
	
	/// <summary>
	/// A dead unit does not move. In the tuji and trap suffer states the unit heads for its
	/// knock-back target instead of its target position. The step is capped at speed times fDelta,
	/// so it stops on the point rather than passing it.
	/// </summary>
	public override void UpdateMove(float fDelta)
	{
		if ( GetDeath() )
			return;

		Vector3 v3Move;
		
		if ( m_kMachine.GetCurrentStateID() == StateID.UNIT_SID_SUFFER_TUJI ||
			m_kMachine.GetCurrentStateID() == StateID.UNIT_SID_SUFFER_TRAP)
			v3Move = GetKickBackTarget()-GetPos();
		else
			v3Move = GetTargetPos()-GetPos();
		
		Vector3 delta = Mathf.Min(v3Move.magnitude,GetVel().magnitude*fDelta)*v3Move.normalized;
		m_kTransform.Translate(delta, Space.World);
	}
}
/// <summary>
/// Runs with the commander during an assault at three times the animation speed, and drops to idle
/// once the warrior stops assaulting.
/// </summary>
public class NPCFSMStateAssault:FSMState 
{
	private float m_fLastAnimScale;

	public NPCFSMStateAssault (StateID eID, FSMControl kControl) : base (eID, kControl)
	{
	}

	public override StateID CheckTransitions ()
	{
		NPC kNPC = (NPC)m_kControl;
		if (kNPC.GetDeath())
			return StateID.UNIT_SID_DEATH;

		if (kNPC.GetWarrior().IsWin())
			return StateID.UNIT_SID_WIN;

		// A set suffer flag is cleared before switching, so the reaction state is entered once per
		// hit. Tuji is checked before yingji, and trap is not checked in this state.
		if (kNPC.GetSufferTuji())
		{
			kNPC.SetSufferTuji(false);
			return StateID.UNIT_SID_SUFFER_TUJI;
		}

		if (kNPC.GetSufferYingji())
		{
			kNPC.SetSufferYingji(false);
			return StateID.UNIT_SID_SUFFER_YINGJI;
		}

		if (kNPC.GetWarrior().IsAssaulting() == false)
		{
			return StateID.UNIT_SID_IDLE;
		}

		return m_eID;
	}

	public override void Enter ()
	{
		NPC kNPC = (NPC)m_kControl;
		kNPC.PlayAnim("run", false, false, false, false);
		m_fLastAnimScale = kNPC.GetAnimScale();
		kNPC.SetAnimScale(3);

		base.Enter ();
	}

	public override void Exit ()
	{
		NPC kNPC = (NPC)m_kControl;
		kNPC.SetAnimScale(m_fLastAnimScale);
		// Pinning the target to the current position stops UpdateMove from carrying on toward the
		// assault point.
		kNPC.SetTargetPos(kNPC.GetPos());
		
		base.Exit ();
	}

	public override void Update (float fDelta)
	{
		base.Update (fDelta);

		NPC kNPC = (NPC)m_kControl;
		// Velocity is copied from the commander on every update so the unit keeps pace with it.
		kNPC.SetVel(kNPC.GetWarrior().GetCommander().GetVel());
	}
}
public class NPCFSMStateAttack : UnitFSMStateAttack {
	/// <summary>
	/// The attack tick and its random limit are both set on Enter. m_fLastEscapeTime spaces out the
	/// random multiplayer exits.
	/// </summary>
	private float m_fAttackTimeTick;
	private float m_fMaxAttackTime ;
	private float m_fLastEscapeTime;

	public NPCFSMStateAttack(StateID eID, FSMControl kControl):base(eID, kControl)
	{
	}

	public override StateID CheckTransitions ()
    {
        // This timeout is tested before anything else. After a limit of 8 to 15 seconds of
        // attacking, the state returns escape whatever the other conditions.
        if (m_fAttackTimeTick > m_fMaxAttackTime)
            return StateID.UNIT_SID_ESCAPE;

		Unit unit = (Unit)m_kControl;

        if (unit.GetDeath())
            return StateID.UNIT_SID_DEATH;

        if (unit.GetSufferTuji())
        {
            unit.SetSufferTuji(false);
            return StateID.UNIT_SID_SUFFER_TUJI;
        }

        if (unit.GetSufferTrap())
        {
            unit.SetSufferTrap(false);
            return StateID.UNIT_SID_SUFFER_TRAP;
        }

        if (unit.GetSufferYingji())
        {
            unit.SetSufferYingji(false);
            return StateID.UNIT_SID_SUFFER_YINGJI;
        }

		if (unit.GetWarrior().IsAssaulting())
			return StateID.UNIT_SID_ASSAULT;

		if (unit.GetWarrior().IsCasting())
			return StateID.UNIT_SID_CASTING;

		// From here the commander decides. Moving or idle sends the unit to follow, ranged attack
		// and win are mirrored, and in any other case the unit approaches until ArriveTarget
		// holds, then keeps attacking.
		StateID curStateId = unit.GetWarrior().GetCommander().GetCurrentStateID();

		if (curStateId == StateID.UNIT_SID_MOVE || curStateId == StateID.UNIT_SID_IDLE)
			return StateID.UNIT_SID_FOLLOW;
        else if (curStateId == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
            return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
        else if (curStateId == StateID.UNIT_SID_WIN)
            return StateID.UNIT_SID_WIN;        
        else
        {
			if (!unit.ArriveTarget())
				return StateID.UNIT_SID_ATTACK_APPROACH; 

        // 在多人战斗中，很有可能会违反攻击距离逃跑，让此台机器小范围乱跑
        if (Game.Instance().GetBattlefield().IsMultiPlayer() && UnityEngine.Random.value < 0.1f &&
			Time.realtimeSinceStartup - m_fLastEscapeTime > 3.0f)
        {
			// The roll passes on about 10% of calls and at most once every 3 seconds of real time;
			// since m_fLastEscapeTime starts at 0, nothing passes in the first 3 seconds. After
			// the time is recorded, about 70% of passes go to escape and the rest to attack-idle.
			m_fLastEscapeTime = Time.realtimeSinceStartup;
            if (UnityEngine.Random.value < 0.7f)
				return StateID.UNIT_SID_ESCAPE;
            else
                return StateID.UNIT_SID_ATTACK_IDLE;
        }
                
        }

        return m_eID;
	}

    public override void Enter()
    {
		m_fAttackTimeTick = 0;
		// A fresh attack duration is rolled on every entry.
		m_fMaxAttackTime = UnityEngine.Random.Range(8f, 15f) ;

        Unit unit = (Unit)m_kControl;
        unit.PlayAnim("attack", false, false, false, false);

        Vector3 v3Pos;
        // In single-player only, the unit faces its enemy. Its velocity becomes the whole vector
        // to that enemy, so the speed equals the distance.
        if (!Game.Instance().GetBattlefield().IsMultiPlayer() && unit.GetEnemyPos(out v3Pos))
        {
            unit.GetTransform().LookAt(v3Pos);
            unit.SetVel(v3Pos - unit.GetPos());
        }
    }

	public override void Update (float fDelta)
	{
        Unit unit = (Unit)m_kControl;
        // In single-player the unit turns toward the attack point only when it changes. In
        // multiplayer it copies the commander's rotation every update.
        if (!Game.Instance().GetBattlefield().IsMultiPlayer())
        {
            if (unit.m_kLastAttackPos != unit.m_kCurAttackPos)
            {
                unit.ForceRot(unit.m_kCurAttackPos - unit.GetPos());
                unit.m_kLastAttackPos = unit.m_kCurAttackPos;
            }
        }
        else
            unit.ForceRot(unit.GetWarrior().GetCommanderRot());

		m_fAttackTimeTick += fDelta;
        base.Update(fDelta);
    }
}
/// <summary>
/// Runs toward the target position; while the commander attacks, arrival hands over to
/// attack-prepare.
/// </summary>
public class NPCFSMStateAttackApproach : FSMState {

	public NPCFSMStateAttackApproach(StateID eID, FSMControl kControl):base(eID, kControl)
	{
	}

	public override StateID CheckTransitions ()
	{
		NPC unit = (NPC)m_kControl;

		if (unit.GetDeath())
			return StateID.UNIT_SID_DEATH;

		if (unit.GetSufferTuji())
		{
			unit.SetSufferTuji(false);
			return StateID.UNIT_SID_SUFFER_TUJI;
		}

		if (unit.GetSufferYingji())
		{
			unit.SetSufferYingji(false);
			return StateID.UNIT_SID_SUFFER_YINGJI;
		}

		if (unit.GetSufferTrap())
		{
			unit.SetSufferTrap(false);
			return StateID.UNIT_SID_SUFFER_TRAP;
		}

		if (unit.GetWarrior().IsAssaulting())
			return StateID.UNIT_SID_ASSAULT;

		if (unit.GetWarrior().IsCasting())
			return StateID.UNIT_SID_CASTING;

		StateID curStateId = unit.GetWarrior().GetCommander().GetCurrentStateID();
		if (curStateId == StateID.UNIT_SID_MOVE || curStateId == StateID.UNIT_SID_IDLE)
			return StateID.UNIT_SID_FOLLOW;
		else
		{
			// While the commander attacks and the unit has not arrived, or while the commander is
			// in any state not listed, the unit keeps approaching.
			if (curStateId == StateID.UNIT_SID_ATTACK)
			{
				if (unit.ArriveTarget())
					return StateID.UNIT_SID_ATTACK_PREPARE;
			}
			else if (curStateId == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
				return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
			else if (curStateId == StateID.UNIT_SID_WIN)
				return StateID.UNIT_SID_WIN; 
		}

		return m_eID;
	}

	public override void Update (float fDelta)
	{
		base.Update (fDelta);

		NPC unit = (NPC)m_kControl;

		Vector3 v3Move = unit.GetTargetPos() -unit.GetPos();
		// Speed is 10 times a factor rerolled on every update between 0.8 and 1.2, which gives 8
		// to 12 along the direction to the target.
		unit.SetVel(10f*UnityEngine.Random.Range(0.8f, 1.2f)*v3Move.normalized);
	}

	public override void Enter ()
	{
		base.Enter ();

		NPC unit = (NPC)m_kControl;
		unit.PlayAnim("run", false, false, false, false);
	}
}
/// <summary>
/// Holds the idle animation for more than 3 seconds before the unit may go back to approaching
/// while the commander still attacks.
/// </summary>
public class NPCFSMStateAttackIdle : FSMState {
	private bool m_bIdleEnd = false;
	private float m_fTimeTick = 0;

	public NPCFSMStateAttackIdle(StateID eID, FSMControl kControl):base(eID, kControl)
	{
	}
	
	public override StateID CheckTransitions ()
	{
		NPC unit = (NPC)m_kControl;

		if (unit.GetDeath())
			return StateID.UNIT_SID_DEATH;

		if (unit.GetSufferTuji())
		{
			unit.SetSufferTuji(false);
			return StateID.UNIT_SID_SUFFER_TUJI;
		}

		if (unit.GetSufferYingji())
		{
			unit.SetSufferYingji(false);
			return StateID.UNIT_SID_SUFFER_YINGJI;
		}

		if (unit.GetSufferTrap())
		{
			unit.SetSufferTrap(false);
			return StateID.UNIT_SID_SUFFER_TRAP;
		}

		if (unit.GetWarrior().IsAssaulting())
			return StateID.UNIT_SID_ASSAULT;

		if (unit.GetWarrior().IsCasting())
			return StateID.UNIT_SID_CASTING;

		StateID curStateId = unit.GetWarrior().GetCommander().GetCurrentStateID();

		if (curStateId == StateID.UNIT_SID_MOVE || curStateId == StateID.UNIT_SID_IDLE)
			return StateID.UNIT_SID_FOLLOW;
		else
		{
			if (curStateId == StateID.UNIT_SID_ATTACK)
			{
				// m_bIdleEnd latches true in Update once the 3 seconds pass and is reset on Enter,
				// so each visit waits the full time.
				if (m_bIdleEnd)
					return StateID.UNIT_SID_ATTACK_APPROACH;
			}
			else if (curStateId == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
				return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
			else if (curStateId == StateID.UNIT_SID_WIN)
				return StateID.UNIT_SID_WIN; 
		}

		return m_eID;
	}

	public override void Enter ()
	{
		m_bIdleEnd = false;
		m_fTimeTick = 0;
		NPC kNPC = (NPC)m_kControl;
		kNPC.PlayAnim("idle", false, false, false, false);

		base.Enter ();
	}

	public override void Update (float fDelta)
	{
		if (m_bIdleEnd)
			return;

		m_fTimeTick += fDelta;
		if (m_fTimeTick > 3f)
			m_bIdleEnd = true;
	}
}
public class NPCFSMStateAttackLongDistance : FSMState {

    public NPCFSMStateAttackLongDistance(StateID eID, FSMControl kControl)
        : base(eID, kControl)
    {
	}

	public override StateID CheckTransitions ()
	{
        NPC unit = (NPC)m_kControl;

        if (unit.GetDeath())
            return StateID.UNIT_SID_DEATH;

        if (unit.GetSufferTuji())
        {
            unit.SetSufferTuji(false);
            return StateID.UNIT_SID_SUFFER_TUJI;
        }

        if (unit.GetSufferYingji())
        {
            unit.SetSufferYingji(false);
            return StateID.UNIT_SID_SUFFER_YINGJI;
        }

        if (unit.GetSufferTrap())
        {
            unit.SetSufferTrap(false);
            return StateID.UNIT_SID_SUFFER_TRAP;
        }

		if (unit.GetWarrior().IsAssaulting())
			return StateID.UNIT_SID_ASSAULT;

		if (unit.GetWarrior().IsCasting())
			return StateID.UNIT_SID_CASTING;

		StateID curStateId = unit.GetWarrior().GetCommander().GetCurrentStateID();

        // A commander at idle sends this state to idle. A moving or chasing commander sends it to
        // follow until ArriveTarget holds, and to idle after that.
        if (curStateId == StateID.UNIT_SID_IDLE)
            return StateID.UNIT_SID_IDLE;
        else if (curStateId == StateID.UNIT_SID_MOVE || curStateId == StateID.UNIT_SID_CHASE)
        {
            if (!unit.ArriveTarget())
                return StateID.UNIT_SID_FOLLOW;
            else
                return StateID.UNIT_SID_IDLE;
        }
        else
        {
            if (curStateId == StateID.UNIT_SID_ATTACK)
                return StateID.UNIT_SID_ATTACK;
            else if (curStateId == StateID.UNIT_SID_WIN)
                return StateID.UNIT_SID_WIN; 
        }

        return m_eID;
	}

	public override void Enter()
    {
		Unit unit = (Unit)m_kControl;
        unit.PlayAnim("longdist_attack", false, false, true, false);

        // Facing is taken from the commander on entry and again on every update, so the ranged
        // attack points the same way as the commander.
        unit.ForceRot(unit.GetWarrior().GetCommanderRot());
	}

    public override void Update(float fDelta)
    {
		Unit unit = (Unit)m_kControl;
		unit.ForceRot(unit.GetWarrior().GetCommanderRot());
        base.Update(fDelta);
    }
}
/// <summary>
/// Decides whether a unit that reached its spot may strike. Only death and assault interrupt it;
/// suffer flags and casting are not checked here.
/// </summary>
internal class NPCFSMStateAttackPrepare : UnitFSMStateAttack {
	
	/// <summary>
	/// Cached on Enter and read by CheckTransitions on each call.
	/// </summary>
	bool m_isMultiPlayer = false;
	
	public NPCFSMStateAttackPrepare(StateID eID, FSMControl kControl):base(eID, kControl) 
	{
	}

	public override StateID CheckTransitions ()
	{
		NPC unit = (NPC)m_kControl;

        if (unit.GetDeath())
			return StateID.UNIT_SID_DEATH;

		if (unit.GetWarrior().IsAssaulting())
			return StateID.UNIT_SID_ASSAULT;

		StateID curStateId = unit.GetWarrior().GetCommander().GetCurrentStateID();

		// A moving commander sends the unit to follow, while an idle commander sends it straight
		// to idle.
		if (curStateId == StateID.UNIT_SID_MOVE)
			return StateID.UNIT_SID_FOLLOW;
		else if (curStateId == StateID.UNIT_SID_IDLE)
			return StateID.UNIT_SID_IDLE;
		else
		{
			if (curStateId == StateID.UNIT_SID_ATTACK)                     
            {
                if (!m_isMultiPlayer)
                { 
                    if (CanAttackEnemy())
						return StateID.UNIT_SID_ATTACK;

                    // FindDeadCompanion runs first and, on success, retargets the unit, and
                    // ArriveTarget is then skipped. If neither condition holds, the unit stays
                    // preparing. In multiplayer it attacks at once without a range check.
                    if (FindDeadCompanion() || !unit.ArriveTarget())
						return StateID.UNIT_SID_ATTACK_APPROACH;
				}
                else
					return StateID.UNIT_SID_ATTACK;
			}
			else if (curStateId == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
				return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
			else if (curStateId == StateID.UNIT_SID_WIN)
				return StateID.UNIT_SID_WIN;
        }

        return m_eID;
	}

    public override void Enter()
    {
		base.Enter ();

        NPC unit = (NPC)m_kControl;
        // Matches the commander's velocity after base.Enter has run.
        unit.SetVel(unit.GetWarrior().GetCommander().GetVel());

        m_isMultiPlayer = Game.Instance().GetBattlefield().IsMultiPlayer();
    }

    /// <summary>
    /// No enemy position returns false. Otherwise the enemy position is stored as the current
    /// attack point even when out of range, then the distance is tested with strict less-than
    /// against ten times ms_fMinAttackDist. If that constant were 1.5, an enemy 14.9 away passes
    /// and one 15 away does not.
    /// </summary>
    private bool CanAttackEnemy()
    {
        NPC unit = (NPC)m_kControl;

        Vector3 v3Pos;
        if (!unit.GetEnemyPos(out v3Pos))
            return false;
        
		unit.m_kCurAttackPos = v3Pos;
		
		Vector3 distance = v3Pos - unit.GetPos();
        float maxAttackDist = SanguoDef.ms_fMinAttackDist * 10f;
        
        if (distance.magnitude < maxAttackDist)
        {
			return true;
        }
        return false;
    }

    /// <summary>
    /// Asks the warrior for a position through GetAvailableUnit and, on success, makes that
    /// position the unit's new target.
    /// </summary>
    private bool FindDeadCompanion()
    {
        NPC unit = (NPC)m_kControl;
        
        Vector3 v3Pos = Vector3.zero;
        if (unit.GetWarrior().GetAvailableUnit(ref v3Pos))
        {
            unit.SetTargetPos(v3Pos);
            return true; //search success
        }
            
        return false; //search failure
    }
}
