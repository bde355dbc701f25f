/*
 * Hides the unit 0.4 s before its die clip ends, e.g. after 1.1 s for a 1.5 s clip. A negative
 * timer means done, so Hide runs once, and a clip shorter than 0.4 s never hides it.
 */
using UnityEngine;

public class StaticNPCFSMStateDeath : UnitFSMStateDeath
{
    private float m_fDisappearTime;

    public StaticNPCFSMStateDeath(StateID eID, FSMControl kControl) : base(eID, kControl) {
    }

	public override void Enter()
	{
		base.Enter();
		Unit kUnit = m_kControl as Unit;
		m_fDisappearTime = kUnit.GetAnimLength("die") - 0.4f;
	}

	public override void Update(float fDelta)
	{
		if (m_fDisappearTime < 0)
		{
			return;
		}
		m_fDisappearTime -= fDelta;
		if (m_fDisappearTime < 0)
		{
			Unit kUnit = m_kControl as Unit;
			kUnit.Hide();
		}
	}
}
