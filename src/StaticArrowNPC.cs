/*
 * Builds a fixed arrow tower whose state machine has idle and long-distance attack states,
 * starting in idle. isNULLModel is passed to both states, and _ShouldChangePosRot always returns
 * false.
 */
using UnityEngine;

public class StaticArrowNPC : Unit
{
    public int m_nDamageLevel; // the damage stage, shared by both states
    public StaticArrowNPC(GameObject kGo, Warrior kGroup, int nIndex, EMILITYPE miliType, bool isNULLModel, bool initPosRot) 
        : base(kGo, kGroup, nIndex, miliType, initPosRot)
    {
		StaticArrowFSMStateIdle pkIdle = new StaticArrowFSMStateIdle(StateID.UNIT_SID_IDLE, this, isNULLModel);
		m_kMachine.AddState(pkIdle);
        m_kMachine.AddState(new StaticArrowFSMStateAttackLongDistance(StateID.UNIT_SID_ATTACK_LONGDISTANCE, this, isNULLModel));
		m_kMachine.SetDefaultState(pkIdle);
    }

	protected override bool _ShouldChangePosRot() {
		return false;
	}
}
