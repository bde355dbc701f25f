/*
 * Shows damage stages for a fixed arrow tower. As the squad's HP ratio falls below 0.7, 0.35 and
 * 0.02, it plays die01, die02 and die03, each once. At the first stage it also loads a broken
 * effect at height 20, unless the model is null.
 */
using UnityEngine;

public class StaticArrowFSMBase : FSMState {
	int m_nDamageLevel { get { return (m_kControl as StaticArrowNPC).m_nDamageLevel; } set { (m_kControl as StaticArrowNPC).m_nDamageLevel = value; } }
	GameObject m_kEffect;
    private bool m_isNULLModel;

    public StaticArrowFSMBase(StateID eID, FSMControl kControl, bool isNullModel) : base(eID, kControl) {
        m_isNULLModel = isNullModel;
	}

	public override void Enter() {
		m_nDamageLevel = 0;
	}

	public override void Update(float fDelta) {
		Unit unit = m_kControl as Unit;
		float fRatio = unit.GetWarrior().GetCurHPRatio();
		// Only one stage can fire per frame, and a later stage skips the earlier ones: a fall from
		// 0.8 to 0.3 plays die02, never die01 or the effect.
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
            if (!m_isNULLModel) {
                m_kEffect = ResourceMgr.SyncLoadResource("Fx/Battle/Fx_Scene_broken_T", true, true);
                if (m_kEffect != null) {
                    Vector3 pos = unit.GetPos();
                    m_kEffect.transform.position = new Vector3(pos.x, 20, pos.z);
                }
            }
		}
	}
}
