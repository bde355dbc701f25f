/*
 * Holds a soldier idle until its commander moves, chases or attacks, with death checked first. On
 * attack it goes straight to the attack state, not to attack approach. A moving commander is
 * followed only while the soldier is off its target.
 */
using UnityEngine;

public class NPCFSMStateIdle : UnitFSMStateIdle
{
	public NPCFSMStateIdle(StateID eID, FSMControl kControl) : base(eID, kControl)
	{

	}

	public override StateID CheckTransitions()
	{
		NPC npc = m_kControl as NPC;
		if (npc.GetDeath())
		{
			return StateID.UNIT_SID_DEATH;
		}
		StateID commanderState = npc.GetWarrior().GetCommander().GetCurrentStateID();
		if (commanderState == StateID.UNIT_SID_MOVE || commanderState == StateID.UNIT_SID_CHASE)
		{// 兵团移动，NPC跟上去
			if (!npc.ArriveTarget()) // 最后一步抽搐，所以追上了也不应该进入跑步
			{
				return StateID.UNIT_SID_FOLLOW;
			}
		}
		else if (commanderState == StateID.UNIT_SID_ATTACK)
		{
			return StateID.UNIT_SID_ATTACK;
		}
		else if (commanderState == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
		{
			return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
		}
		return m_eID;
	}
}
