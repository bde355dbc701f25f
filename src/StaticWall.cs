/*
 * Builds a wall unit with one idle state as its default; _ShouldChangePosRot always returns false.
 */
using UnityEngine;

public class StaticWall : Unit {
	public StaticWall(GameObject kGo, Warrior kGroup, int nIndex, EMILITYPE miliType, bool initPosRot) : base(kGo, kGroup, nIndex, miliType, initPosRot) {
		StaticDoorFSMStateIdle pkIdle = new StaticDoorFSMStateIdle(StateID.UNIT_SID_IDLE, this);
		m_kMachine.AddState(pkIdle);
		m_kMachine.SetDefaultState(pkIdle);
	}

	protected override bool _ShouldChangePosRot() {
		return false;
	}
}
