/*
 * Plays die01, die02 and die03 once each as the squad's HP ratio falls below 0.7, 0.35 and 0.02,
 * at most one stage per frame, with no effect. A drop straight below 0.02 plays only die03. Enter
 * resets the stage to 0.
 */
using UnityEngine;

public class StaticDoorFSMStateIdle : UnitFSMStateIdle {
    private int m_nDamageLevel;
    
    public StaticDoorFSMStateIdle(StateID eID, FSMControl kControl) : base(eID, kControl) {
	}
    
    public override void Enter() {
		m_nDamageLevel = 0;
	}

	public override void Update(float fDelta) {
		Unit unit = m_kControl as Unit;
		float fRatio = unit.GetWarrior().GetCurHPRatio();
		if (fRatio < 0.02f && m_nDamageLevel < 3) {
			unit.PlayAnim("die03", false, true, false, false);
			m_nDamageLevel = 3;
		}
		else if (fRatio < 0.35f && m_nDamageLevel < 2) {
			unit.PlayAnim("die02", false, true, false, false);
			m_nDamageLevel = 2;
		}
		else if (fRatio < 0.7f && m_nDamageLevel == 0) {
			unit.PlayAnim("die01", false, true, false, false);
			m_nDamageLevel = 1;
		}
	}
}
