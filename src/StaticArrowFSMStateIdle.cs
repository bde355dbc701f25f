/*
 * Keeps a fixed arrow tower idle, still showing damage stages, until its commander starts a
 * long-distance attack. It has no death check of its own.
 */
using UnityEngine;

public class StaticArrowFSMStateIdle : StaticArrowFSMBase
{
	public StaticArrowFSMStateIdle(StateID eID, FSMControl kControl, bool isNULLModel) : base(eID, kControl,isNULLModel)
	{
	}

	public override StateID CheckTransitions()
	{
		Unit kUnit = m_kControl as Unit;
		StateID kCommanderState = kUnit.GetWarrior().GetCommander().GetCurrentStateID();
		if (kCommanderState == StateID.UNIT_SID_ATTACK_LONGDISTANCE) {
			return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
		}
		return m_eID;
	}
}
