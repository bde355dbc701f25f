/*
 * Starts the long-distance attack animation on entry, while the inherited Update keeps showing
 * damage stages.
 */
using UnityEngine;

public class StaticArrowFSMStateAttackLongDistance : StaticArrowFSMBase {

    public StaticArrowFSMStateAttackLongDistance(StateID eID, FSMControl kControl, bool isNullModel) : base(eID, kControl, isNullModel) {
	}

	public override void Enter() {
		Unit kUnit = m_kControl as Unit;
		kUnit.PlayAnim("longdist_attack", false, false, true, false);
	}
}
