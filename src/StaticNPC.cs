/*
 * Builds a fixed NPC with idle, death and long-distance attack states, starting in idle, and
 * always passes true as the base constructor's last argument.
 */
using UnityEngine;

public class StaticNPC : Unit
{
	public StaticNPC(GameObject kGo, Warrior kGroup, int nIndex, EMILITYPE miliType) : base(kGo, kGroup, nIndex, miliType, true)
	{
		StaticNPCFSMStateIdle pkIdle = new StaticNPCFSMStateIdle(StateID.UNIT_SID_IDLE, this);
		m_kMachine.AddState(pkIdle);
		m_kMachine.AddState(new StaticNPCFSMStateDeath(StateID.UNIT_SID_DEATH, this));
		m_kMachine.AddState(new StaticNPCFSMStateAttackLongDistance(StateID.UNIT_SID_ATTACK_LONGDISTANCE, this));
		m_kMachine.SetDefaultState(pkIdle);
	}
}
