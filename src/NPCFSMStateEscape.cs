/*
 * Sends a soldier running at speed 3 toward a random point within 5 units of the squad position,
 * and stops it once it is within 0.1 of that point. Transitions follow the commander's state. An
 * attacking commander pulls the soldier into attack approach only after it has arrived.
 */
using UnityEngine;

public class NPCFSMStateEscape : FSMState
{
	public NPCFSMStateEscape(StateID eID, FSMControl kControl) : base(eID, kControl)
	{
	}

	public override StateID CheckTransitions()
	{
		NPC npc = m_kControl as NPC;
		if (npc.GetDeath())
		{
			return StateID.UNIT_SID_DEATH;
		}
		if (npc.GetSufferTuji())
		{
			npc.SetSufferTuji(false);
			return StateID.UNIT_SID_SUFFER_TUJI;
		}
		if (npc.GetSufferYingji())
		{
			npc.SetSufferYingji(false);
			return StateID.UNIT_SID_SUFFER_YINGJI;
		}
		if (npc.GetSufferTrap())
		{
			npc.SetSufferTrap(false);
			return StateID.UNIT_SID_SUFFER_TRAP;
		}
		if (npc.GetWarrior().IsAssaulting())
		{
			return StateID.UNIT_SID_ASSAULT;
		}
		if (npc.GetWarrior().IsCasting())
		{
			return StateID.UNIT_SID_CASTING;
		}
		StateID commanderState = npc.GetWarrior().GetCommander().GetCurrentStateID();
		if (commanderState == StateID.UNIT_SID_MOVE || commanderState == StateID.UNIT_SID_IDLE)
		{
			return StateID.UNIT_SID_FOLLOW;
		}
		else if (commanderState == StateID.UNIT_SID_ATTACK)
		{
			// Until the escape point is reached, the soldier keeps fleeing even though its
			// commander attacks.
			if (m_bEscapeEnd)
			{
				return StateID.UNIT_SID_ATTACK_APPROACH;
			}
		}
		else if (commanderState == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
		{
			return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
		}
		else if (commanderState == StateID.UNIT_SID_WIN)
		{
			return StateID.UNIT_SID_WIN;
		}
		return m_eID;
	}

	public override void Enter()
	{
		m_bEscapeEnd = false;
		NPC npc = m_kControl as NPC;
		// The 2D random point is applied to x and z, so the target keeps the squad's height.
		Vector2 randPoint = Random.insideUnitCircle * 5;
		m_kEscapeTarget = npc.GetWarrior().GetPos();
		m_kEscapeTarget.x += randPoint.x;
		m_kEscapeTarget.z += randPoint.y;
		npc.PlayAnim("run");
		base.Enter();
	}

	public override void Update(float fDelta)
	{
		if (m_bEscapeEnd)
		{// 逃跑结束，待机
			return;
		}

		NPC npc = m_kControl as NPC;
		if ((m_kEscapeTarget - npc.GetPos()).magnitude < 0.1f)
		{// 已经够近，结束逃跑
			m_bEscapeEnd = true;
			return;
		}

		npc.SetTargetPos(m_kEscapeTarget);
		// Moves at a fixed speed of 3, recomputed each frame from the current position.
		Vector3 vel = (m_kEscapeTarget - npc.GetPos()).normalized * 3;
		npc.SetVel(vel);
	}

	bool m_bEscapeEnd;
	Vector3 m_kEscapeTarget;
}
