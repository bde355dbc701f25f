/*
 * Plays the hit animation, then after 0.6 to 0.75 s returns the soldier to follow, with death
 * checked first. Unlike the other hit states, it sets no knock-back velocity.
 */
using UnityEngine;

public class NPCFSMStateSufferYingji : FSMState
{
	float m_fTick; // 冲击时间
	float m_fKickTimeTotal;

	public NPCFSMStateSufferYingji(StateID eID, FSMControl kControl) : base(eID, kControl)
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
		m_fKickTimeTotal = .5f + Random.Range(0.1f, 0.25f);
		base.Enter();
	}

	public override void Update(float fDelta)
	{
		base.Update(fDelta);
		m_fTick += fDelta;
	}
}
