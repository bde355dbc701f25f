/*
 * Plays the long-distance attack animation on entry and keeps it until the unit dies, or until its
 * commander goes idle or wins.
 */
using UnityEngine;

public class StaticNPCFSMStateAttackLongDistance : FSMState
{
	public StaticNPCFSMStateAttackLongDistance(StateID eID, FSMControl kControl) : base(eID, kControl)
	{
	}

	public override StateID CheckTransitions()
	{
		Unit kUnit = m_kControl as Unit;
		if (kUnit.GetDeath())
		{
			return StateID.UNIT_SID_DEATH;
		}
		// Idle and win follow the commander's state, not the unit's own.
		StateID kCommanderState = kUnit.GetWarrior().GetCommander().GetCurrentStateID();
		if (kCommanderState == StateID.UNIT_SID_IDLE)
		{
			return StateID.UNIT_SID_IDLE;
		}
		else if (kCommanderState == StateID.UNIT_SID_WIN)
		{
			return StateID.UNIT_SID_WIN;
		}
		return m_eID;
	}

	public override void Enter()
	{
		Unit kUnit = m_kControl as Unit;
		kUnit.PlayAnim("longdist_attack", false, false, true, false);
	}
}
