/*
 * While the squad casts, each soldier runs to a slot on a ring of radius 8 around the squad
 * position. From there it either idles and plays an attack near the end of every casting period,
 * or, if dancing, circles the ring once the squad says to start. The ring angle is stored on exit
 * and reused on the next entry, so a soldier keeps its slot.
 */
using UnityEngine;

public class NPCFSMStateCasting : FSMState
{
	/// <summary>
	/// Remembers which animation this state last started, so Idle, Attack and RunCircles call
	/// PlayAnim only on a change instead of restarting the clip every frame.
	/// </summary>
	enum STATE
	{
		S_NONE,
		S_IDLE,
		S_RUN,
		S_ATTACK,
	}

	float m_fCastingTime = 0;
	float m_fPeriod;
	float m_fRotate;
	bool m_bFirstEnter;
	STATE m_curState;

	/// <summary>
	/// Length in seconds of the attack window at the end of each casting period.
	/// </summary>
	const float attack_time = 0.85f;

	public NPCFSMStateCasting(StateID eID, FSMControl kControl) : base(eID, kControl)
	{
	}

	/// <summary>
	/// Exits are checked in a fixed order with death first, and the Tuji and Yingji flags are
	/// cleared as they are taken.
	/// </summary>
	public override StateID CheckTransitions()
	{
		NPC npc = m_kControl as NPC;
		if (npc.GetDeath())
		{
			return StateID.UNIT_SID_DEATH;
		}
		if (npc.GetWarrior().IsWin())
		{
			return StateID.UNIT_SID_WIN;
		}

		if (npc.GetSufferTuji())
		{
			npc.SetSufferTuji(false);
			return StateID.UNIT_SID_SUFFER_TUJI;
		}
		if (npc.GetSufferYingji())
		{
			npc.SetSufferYingji(false);
			return StateID.UNIT_SID_SUFFER_YINGJI;
		}
		// 优先级全面高于内部移动状态
		if (npc.GetWarrior().IsAssaulting())
		{
			return StateID.UNIT_SID_ASSAULT;
		}
		if (!npc.GetWarrior().IsCasting())
		{
			return StateID.UNIT_SID_FOLLOW;
		}
		return m_eID;
	}

	public override void Enter()
	{
		NPC npc = m_kControl as NPC;
		m_fCastingTime = 0;
		m_fPeriod = npc.GetCastingPeriod();

		// 计算当前旋转角度
		if (npc.GetCastingRotateAngle() == 0)
		{
			// Spreads soldiers evenly around the ring by their alive index, e.g. index 2 with 5
			// alive gives 2 * 360 / 5 = 144 degrees.
			m_fRotate = npc.GetWarrior().GetAliveUnitIndex(npc.GetIndex()) * 360.0f / npc.GetWarrior().GetAliveCount();
		}
		else
		{
			m_fRotate = npc.GetCastingRotateAngle();
		}
		Vector3 center = npc.GetWarrior().GetPos();
		Vector3 offset = Quaternion.Euler(0, m_fRotate, 0) * new Vector3(8, 0, 0);
		// The velocity is the raw displacement to the slot, not a normalized direction.
		npc.SetVel(center + offset - npc.GetPos());
		npc.SetTargetPos(center + offset);

		npc.PlayAnim("run");
		m_curState = STATE.S_RUN;
		m_bFirstEnter = true;
		npc.GetWarrior().ResetReadyDancingCount();

		base.Enter();
	}

	public override void Exit()
	{
		base.Exit();
		NPC npc = m_kControl as NPC;
		// The next Enter reuses this angle; an angle of exactly 0 counts as unset and is
		// recomputed.
		npc.SetCastingRotateAngle(m_fRotate);
	}

	public override void Update(float fDelta)
	{
		base.Update(fDelta);
		NPC npc = m_kControl as NPC;
		m_fCastingTime += fDelta;

		if (m_bFirstEnter)
		{
			if (npc.ArriveTarget())
			{
				m_bFirstEnter = false;
				if (!npc.IsDancing())
				{
					Idle();
				}
				else
				{
					npc.GetWarrior().IncreaseReadyDancingCount();
				}
			}
		}
		else if (npc.IsDancing())
		{// 升舞
			if (npc.GetWarrior().ShouldStartDancing())
			{
				RunCircles(fDelta);
			}
		}
		else
		{// 现在应该是待机或者攻击
			// With a period of 3 s, the attack plays from 2.15 s up to 3 s.
			if (m_fCastingTime >= m_fPeriod - attack_time && m_fCastingTime < m_fPeriod)
			{
				Attack();
			}
			else
			{// 待机
				// Subtracting one period keeps the overshoot, e.g. 3.02 s becomes 0.02 s.
				if (m_fCastingTime > m_fPeriod)
				{
					m_fCastingTime -= m_fPeriod;
				}

				Idle();
			}
		}
	}

	void RunCircles(float fDelta)
	{
		NPC npc = m_kControl as NPC;
		if (m_curState != STATE.S_RUN)
		{
			npc.PlayAnim("run");
			m_curState = STATE.S_RUN;
		}

		Vector3 center = npc.GetWarrior().GetPos();
		// Turns 30 degrees per second, one lap every 12 seconds.
		m_fRotate += 30 * fDelta;
		Vector3 offset = Quaternion.Euler(0, m_fRotate, 0) * new Vector3(8, 0, 0);
		npc.SetVel(center + offset - npc.GetPos());
		npc.SetTargetPos(center + offset);
	}

	void Attack()
	{
		if (m_curState != STATE.S_ATTACK)
		{
			NPC npc = m_kControl as NPC;
			npc.PlayAnim("attack");
			m_curState = STATE.S_ATTACK;
		}
	}

	void Idle()
	{
		if (m_curState != STATE.S_IDLE)
		{
			NPC npc = m_kControl as NPC;
			npc.PlayAnim("idle");
			m_curState = STATE.S_IDLE;
		}
	}
}
