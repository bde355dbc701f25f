/*
 * Keeps, for one warrior, a plan of which of its own units attack which units of one enemy
 * warrior, with at most three attackers per enemy unit. AttackTargetMgr only forwards to a nested
 * Target, which holds one list of attacker unit indices per enemy unit index. SetTargetWarrior
 * must run before GetUnitAttackTarget yields a position, because it sizes those lists from the
 * enemy's unit count; in multiplayer battles the lists stay an empty array. GetUnitAttackTarget
 * reuses an attacker's current slot or puts it in the closest list with room, and soldier-dead
 * messages clear slots as units die.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackTargetMgr
{
    private Target m_kTarget;

    public AttackTargetMgr(Warrior kWarrior)
    {
        m_kTarget = new Target(kWarrior);
    }

    /// <summary>
    /// After this the manager holds no Target, so it must not be used again.
    /// </summary>
    public void Clear()
    {
        m_kTarget.Clear();
        m_kTarget = null;
    }

    public int GetTargetWarrior()
    {
        return m_kTarget.GetTargetWarriorID();
    }

    public void SetTargetWarrior(int nWarrior)
    {
        m_kTarget.SetTargetWarrior(nWarrior);
    }

    public bool GetUnitAttackTarget(int nUnitAttack, out Vector3 kTargetPos)
    {
        return m_kTarget.GetMyTarget(nUnitAttack, out kTargetPos);
    }

    public class Target
    {
        private Warrior m_kWarrior;
        private int m_nTargetWarriorGID;
        /// <summary>
        /// The index is an enemy unit index, and each list holds this warrior's attacker unit
        /// indices sent at that unit. It starts as an empty array, so lookups find nothing until
        /// SetTargetWarrior builds it.
        /// </summary>
        private List<int>[] m_kTarget = new List<int>[] { };

        public Target(Warrior kWarrior)
        {
            m_kWarrior = kWarrior;

            // The soldier-dead listener exists only outside multiplayer, and Clear removes it
            // under the same test, so registration and removal stay paired.
            if (!Game.Instance().GetBattlefield().IsMultiPlayer())
            {
                MessageHelper.AddListener<int, int>(MessageName.MN_SoldireDead, OnMSGSoldireDead);
            }
        }

        public void Clear()
        {
            m_kWarrior = null;

            if (!Game.Instance().GetBattlefield().IsMultiPlayer())
            {
                MessageHelper.RemoveListener<int, int>(MessageName.MN_SoldireDead, OnMSGSoldireDead);
            }
        }

        public int GetTargetWarriorID()
        {
            return m_nTargetWarriorGID;
        }

        /// <summary>
        /// 设置目标阵营
        /// </summary>
        /// <param name="nTarget"></param>
        public void SetTargetWarrior(int nTarget)
        {
            // Sending the current target again returns here and keeps the existing assignments
            // instead of rebuilding them.
            if (m_nTargetWarriorGID == nTarget) return;

            m_nTargetWarriorGID = nTarget;

            if (!Game.Instance().GetBattlefield().IsMultiPlayer())
            {
                Warrior kWarrior = Game.Instance().GetBattlefield().GetWarriors().GetWarriorByGlobalID(nTarget);
                if (kWarrior != null)
                {
                    int nTargets = kWarrior.GetUnitCount();
                    // Replacing the array drops all old assignments, so each attacker gets a new
                    // slot on its next GetMyTarget call. If the ID names no warrior, the ID still
                    // changes but the old lists stay.
                    m_kTarget = new List<int>[nTargets];

                    for (int i = 0; i < nTargets; i++)
                    {
                        m_kTarget[i] = new List<int>();
                    }
                    // The owning warrior is given the enemy position only after the new lists
                    // exist.
                    m_kWarrior.RefreshAttackEnemy(kWarrior.GetPos());
                }
            }
        }

        /// <summary>
        /// 给自己分配个目标单位
        /// 如果之前目标没死，就按之前的目标
        /// 如果之前目标死了，就找个最近的目标
        /// </summary>
        /// <param name="nUnitAttacker"></param>
        /// <returns></returns>
        public bool GetMyTarget(int nUnitAttacker, out Vector3 kTargetPos)
        {
            // An existing assignment wins, and only an unassigned attacker takes a new slot. When
            // every list is full or no lists exist, the result is false with a zero position.
            if (!findExistingTarget(nUnitAttacker, out kTargetPos))
            {
                if (!assignATarget(nUnitAttacker, out kTargetPos))
                {
                    kTargetPos = Vector3.zero;
                    return false;
                }
                return true;
            }
            return true;
        }

        //目标士兵是否死亡
        private bool targetIsAlive(int nTargetUnit)
        {
            return true;
        }

        private Vector3 getTargetPos(int nTargetUnit)
        {
            // The enemy warrior is looked up by ID on every call, so a warrior that has left the
            // battle yields Vector3.zero instead of a stale position.
            Warrior kWarrior = Game.Instance().GetBattlefield().GetWarriors().GetWarriorByGlobalID(m_nTargetWarriorGID);
            if (kWarrior != null)
            {
                return kWarrior.GetUnitAt(nTargetUnit).GetTargetPos();
            }
            else
            {
                return  Vector3.zero;
            }
        }

        //找到就的目标，就是感觉方向一致的单位
        private bool findExistingTarget(int nUnitAttacker, out Vector3 kTarget)
        {
            // This is a linear scan over all lists, and the first list that contains the attacker
            // decides its target unit.
            for (int i = 0; i < m_kTarget.Length; i++)
            {
                if (!targetIsAlive(i))
                {
                    continue;
                }
                
                for (int j = 0, nCount = m_kTarget[i].Count; j < nCount; j++)
                {
                    if (nUnitAttacker == m_kTarget[i][j])
                    {
                        kTarget = getTargetPos(i);
                        return true;
                    }
                }
            }

            kTarget = Vector3.zero;
            return false;
        }

        //有条件限制情况下的分配
        private bool assignATarget(int nUnitAttacker, out Vector3 kTarget)
        {
            int nTargetUnit = -1;
      
            //去找个最近的非满员的单位
            if (!findClosestAttackableTarget(nUnitAttacker, out nTargetUnit))
            {
                kTarget = Vector3.zero;
                return false;
            }

            // Recording the attacker here is what lets findExistingTarget return the same unit on
            // later calls.
            m_kTarget[nTargetUnit].Add(nUnitAttacker);
            kTarget = getTargetPos(nTargetUnit);
            return true;
        }

        //去找个最近的非满员的单位
        private bool findClosestAttackableTarget(int nUnitAttacker, out int nTarget)
        {
            float fMinDist = float.MaxValue;
            int nTargetUnit = -1;

            for (int i = 0; i < m_kTarget.Length; i++)
            {
                if (!targetIsAlive(i))
                {
                    continue;
                }
                // Each enemy unit takes at most three attackers. Example: lists of sizes 3, 1 and
                // 0 at distances 4, 6 and 9 skip unit 0 as full and choose unit 1 at distance 6.
                if (m_kTarget[i].Count < 3)
                {
                    float dist = getDistToUnit(nUnitAttacker, i);
                    // Strict less-than keeps the lower index when two distances tie.
                    if (dist < fMinDist)
                    {
                        nTargetUnit = i;
                        fMinDist = dist;
                    }
                }
            }

            if (nTargetUnit == -1)
            {
                nTarget = -1;
                return false;
            }

            nTarget = nTargetUnit;
            return true;
        }

        private float getDistToUnit(int nUnitAttacker, int nTargetUnit)
        {
            // Distance is measured from the attacker unit's target position to the enemy unit's
            // target position.
            Vector3 kMyPos = m_kWarrior.GetUnitAt(nUnitAttacker).GetTargetPos();
            Vector3 kTargetPos = getTargetPos(nTargetUnit);
            return (kMyPos - kTargetPos).magnitude;
        }

        public void SetAttackerDeath(int nAttackUnit)
        {
            for (int i = 0; i < m_kTarget.Length; i++)
            {
                if (!targetIsAlive(i))
                {
                    continue;
                }
                
                // Returning right after Remove ends the enumeration before the changed list is
                // read again, which a foreach over a modified List would reject. Only the first
                // matching entry is removed.
                foreach (int nAttacker in m_kTarget[i])
                {
                    if (nAttackUnit == nAttacker)
                    {
                        m_kTarget[i].Remove(nAttacker);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 士兵死亡，记得清理数据
        /// </summary>
        void OnMSGSoldireDead(int nWarriorGlobalIndex, int nUnit)
        {
            if (m_kTarget == null)
            {
                return;
            }
            //清理自己目标的士兵数据
            if (nWarriorGlobalIndex == m_nTargetWarriorGID)
            {
                //找到当前数据
                for (int i = 0; i < m_kTarget.Length; i++)
                {
                    if (!targetIsAlive(i))
                    {
                        continue;
                    }
                    //如果是同一个部队，那么清除数据，清除这个战士的士兵目标数据
                    if (nUnit == i)
                    {
                        m_kTarget[i].Clear();
                    }
                }
            }
            else if (nWarriorGlobalIndex == m_kWarrior.GlobalID)
            {
                //士兵死亡
                this.SetAttackerDeath(nUnit);
            }
        }
    }
}
