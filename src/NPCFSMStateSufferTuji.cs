/*
 * Plays the hit animation and knocks a soldier back for 0.2 to 0.35 s at a speed of 35 to 65. The
 * direction is its Tuji direction turned by up to 35 degrees. It then returns to follow unless it
 * died; e.g. 0.3 s at 50 ends 15 units away, at the precomputed target.
 */
using UnityEngine;

public class NPCFSMStateSufferTuji : FSMState {
    private float m_fTick; // 冲击时间
    private float m_fKickTimeTotal;
    private float m_fKickVel;

    public NPCFSMStateSufferTuji(StateID eID, FSMControl kControl) : base(eID, kControl)
	{
    }

	public override StateID CheckTransitions()
	{
		NPC npc = m_kControl as NPC;
		if (npc.GetDeath())
		{
			return StateID.UNIT_SID_DEATH;
		}
		if (m_fTick > m_fKickTimeTotal)
		{
			return StateID.UNIT_SID_FOLLOW;
		}
		return m_eID;
	}

	public override void Enter()
	{
		NPC npc = m_kControl as NPC;
		npc.PlayAnim("hit");
        m_fTick = 0;
        m_fKickTimeTotal = .1f + Random.Range(0.1f, 0.25f);
        m_fKickVel = 5f + Random.Range(30.0f, 60.0f);

        // ±35度偏向角
        Quaternion offsetDirQ = Quaternion.AngleAxis(Random.Range(-35.0f, 35.0f), Vector3.up);
        // 预算后退的目标点
        npc.SetKickBackTarget(npc.GetPos() + offsetDirQ * npc.GetSufferTujiDir() * m_fKickVel * m_fKickTimeTotal);

        Vector3 vel = offsetDirQ * npc.GetSufferTujiDir() * m_fKickVel;
        npc.SetVel(vel.z, vel.x);

        base.Enter();
    }

	public override void Update(float fDelta)
	{
		base.Update(fDelta);
		m_fTick += fDelta;
	}
}
