/*
 * Keeps a soldier moving with its commander by copying the commander's velocity every frame. It
 * picks the run or run_attack animation from the squad's second action. Transitions check the
 * unit's own death and hit flags before the squad's and the commander's state.
 */
using UnityEngine;

public class NPCFSMStateFollow : FSMState {

	public NPCFSMStateFollow(StateID eID, FSMControl kControl) : base(eID, kControl)
	{
	}

	public override StateID CheckTransitions()
	{
		NPC npc = m_kControl as NPC;
		if (npc.GetDeath())
		{
			return StateID.UNIT_SID_DEATH;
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
		if (npc.GetSufferTrap())
		{
			npc.SetSufferTrap(false);
			return StateID.UNIT_SID_SUFFER_TRAP;
		}
		if (npc.GetWarrior().IsAssaulting())
		{
			return StateID.UNIT_SID_ASSAULT;
		}
		if (npc.GetWarrior().IsCasting())
		{
			return StateID.UNIT_SID_CASTING;
		}
		StateID commanderState = npc.GetWarrior().GetCommander().GetCurrentStateID();
		if (commanderState == StateID.UNIT_SID_IDLE)
		{// 兵团突然待机，单位休息
			return StateID.UNIT_SID_IDLE;
		}
		else if (commanderState == StateID.UNIT_SID_ATTACK)
		{
			return StateID.UNIT_SID_ATTACK_APPROACH;
		}
		else if (commanderState == StateID.UNIT_SID_ATTACK_LONGDISTANCE)
		{
			return StateID.UNIT_SID_ATTACK_LONGDISTANCE;
		}
		else if (commanderState == StateID.UNIT_SID_WIN)
		{
			return StateID.UNIT_SID_WIN;
		}

		// No commander case matched, so the base state's rule decides.
		return base.CheckTransitions();
	}

	public override void Enter()
	{
		NPC npc = m_kControl as NPC;
		npc.PlayAnim("run", false, false, false, false);
		base.Enter();
	}

	public override void Update(float fDelta)
	{
		base.Update(fDelta);

		NPC npc = m_kControl as NPC;
		Vector3 vel = npc.GetWarrior().GetCommander().GetVel();
		// A fresh random factor each frame makes the speed jitter, e.g. a commander speed of 4
		// gives between 2 and 10.
		npc.SetVel(vel * Random.Range(0.5f, 2.5f));
		// 动画
		if (npc.GetWarrior().GetSecondAction() == WarriorGroupAction.GA_MOVE
		    && npc.GetAnimationName() != "run")
		{
			npc.PlayAnim("run");
		}
		// 冲刺
		else if (npc.GetWarrior().GetSecondAction() == WarriorGroupAction.GA_GONGBING_SHEJI
		         && npc.GetAnimationName() != "run_attack")
		{
			npc.PlayAnim("run_attack", false, false, true, false);
		}
	}
}
