/*
 * Keeps a fixed NPC idle until it dies or its commander starts a long-distance attack, with death
 * checked first.
 */
using UnityEngine;

public class StaticNPCFSMStateIdle : UnitFSMStateIdle
{
	public StaticNPCFSMStateIdle(StateID eID, FSMControl kControl) : base(eID, kControl)
	{
	}

	public override StateID CheckTransitions()
	{
		Unit kUnit = m_kControl as Unit;
		if (kUnit.GetDeath())
		{
			return StateID.UNIT_SID_DEATH;
		}
		StateID kCommanderState = kUnit.GetWarrior().GetCommander().GetCurrentStateID();
		if (kCommanderState == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
		{
			return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
		}
		return m_eID;
	}
}
