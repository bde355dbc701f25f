/*
 * Knocks a soldier back for GetBackTime seconds along its trap direction, turned by up to 25
 * degrees, then returns it to follow unless it died. The distance is GetBackDist plus 0 to 10
 * units, spread evenly over the time. For example, 5 + 4 = 9 units over 0.5 s gives a speed of 18.
 */
using UnityEngine;

public class NPCFSMStateSufferTrap : FSMState {
    private float m_fTick; // 冲击时间
    private float m_fKickTimeTotal;
    private float m_fKickVel;

    public NPCFSMStateSufferTrap(StateID eID, FSMControl kControl) : base(eID, kControl) {
    }

    public override StateID CheckTransitions() {
        NPC npc = (NPC)m_kControl;
        if (npc.GetDeath()) {
            return StateID.UNIT_SID_DEATH;
        }
        // m_fTick grows only in Update, so the exit comes on the first check after the full time
        // is used.
        if (m_fTick > m_fKickTimeTotal) {
            return StateID.UNIT_SID_FOLLOW;
        }
        return m_eID;
    }

    public override void Enter() {
        NPC npc = (NPC)m_kControl;
        m_fTick = 0;
        m_fKickTimeTotal = npc.GetBackTime();
        m_fKickVel = (npc.GetBackDist() + Random.Range(0.0f, 1.0f) * 10.0f)
            / m_fKickTimeTotal; // 随机在0~10米

        // ±25度偏向角
        Quaternion offsetDirQ = Quaternion.AngleAxis(Random.Range(-25.0f, 25.0f), Vector3.up);
        // 预算后退的目标点
        npc.SetKickBackTarget(npc.GetPos() + offsetDirQ * npc.GetSufferTrapDir() * m_fKickVel
            * m_fKickTimeTotal);

        // Uses the same rotated direction and speed as the target, so moving for the whole time
        // ends at the precomputed point.
        Vector3 vel = offsetDirQ * npc.GetSufferTrapDir() * m_fKickVel;
        npc.SetVel(vel.z, vel.x);

        base.Enter();
    }

    public override void Update(float fDelta) {
        base.Update(fDelta);
        m_fTick += fDelta;
    }
}
