/*
 * Owns every warrior on the battlefield in a dictionary keyed by global ID and passes battle-wide
 * commands such as pause, fade and win to each one. UpdateFSM advances all warriors each frame and
 * removes those whose update returns false, releasing their resources. OnFrameEnd splits an arrow
 * budget per side among that side's archer warriors. GetWarriorsPoses flattens positions into
 * triples of ID and coordinates.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 战场上所有的部队
/// </summary>
public class BattleWarriors
{
    //所有部队
    private Dictionary<int, Warrior> m_kWarriors = new Dictionary<int, Warrior>();

    //每支部队士兵数量对应最大箭的数量
    private int[] m_MaxArrowCountPerWarrior = new int[3];

    public BattleWarriors()
    {
    }

    public bool IsInitialized
    {
        // This is true for an empty collection and becomes false as soon as any warrior is not
        // ready.
        get
        {
            foreach (Warrior kWarrior in m_kWarriors.Values)
            {
                if (!kWarrior.IsInitialized)
                {
                    return false;
                }
            }

            return true;
        }
    }

    public void AddWarrior(int gid, ESIDE side, float posx, float posz, float curHP, float maxHP, int form_id, EMILITYPE mili,
                int grid_id,bool is_self, int tech_level, bool is_wall, string form_key,float scale)
    {
        // Adding a known ID again first releases and removes the old warrior, so the Add below
        // does not throw on the duplicate key.
        if (m_kWarriors.ContainsKey(gid))
        {
            RemoveWarrior(gid);
        }
        m_kWarriors.Add(gid, new Warrior(gid, side, posx, posz, curHP, maxHP, form_id, mili, grid_id, is_self, tech_level, is_wall, form_key,scale));
    }

    public void RemoveWarrior(int gid)
    {
        Warrior kWarrior;
        // Unknown IDs are ignored: nothing is released, and the Remove is a no-op.
        if (m_kWarriors.TryGetValue(gid, out kWarrior))
        {
            kWarrior.ReleaseResource();
        }
        m_kWarriors.Remove(gid);
    }

    /// <summary>
    /// 以下方法沿用之前的
    /// </summary>
    public void Pause()
    {
        foreach (Warrior kWarrior in m_kWarriors.Values)
        {
            kWarrior.Pause();
        }
    }

    public void PauseAnimation()
    {
        foreach (Warrior kWarrior in m_kWarriors.Values)
        {
            kWarrior.PauseAnimation();
        }
    }

    public void ResumeAnimation()
    {
        foreach (Warrior kWarrior in m_kWarriors.Values)
        {
            kWarrior.ResumeAnimation();
        }
    }

    //继续
    public void Resume()
    {
        foreach (Warrior kWarrior in m_kWarriors.Values)
        {
            kWarrior.Resume();
        }
    }

    //设置胜利
    public void SetWin()
    {
        foreach (Warrior kWarrior in m_kWarriors.Values)
        {
            kWarrior.SetAction(WarriorGroupAction.GA_WIN);
        }
    }

    //按帧更新
    public void UpdateFSM(float fDelta)
    {
        // IDs are collected first and removed after the loop, because changing the dictionary
        // during its own foreach would throw.
        List<int> removedWarriors = new List<int>();
        foreach (KeyValuePair<int, Warrior> kWarrior in m_kWarriors)
        {
            if (!kWarrior.Value.Update(fDelta))
            {
                removedWarriors.Add(kWarrior.Key);
            }
        }

        foreach (int nIndex in removedWarriors)
        {
            RemoveWarrior(nIndex);
        }
    }

    /// <summary>
    /// 通过单位索引找到单位
    /// </summary>
    /// <param name="nIndex"></param>
    /// <returns></returns>
    public Warrior GetWarriorByGlobalID(int nIndex)
    {
        if (!m_kWarriors.ContainsKey(nIndex))
        {
            return null;
        }
        return m_kWarriors[nIndex];
    }

    public void RefreshFormation()
    {
        foreach (Warrior kWarrior in m_kWarriors.Values)
        {
            kWarrior.UpdateFormationPosition(false);
        }
    }

    /// <summary>
    /// 得到所有单位
    /// </summary>
    /// <returns></returns>
    public Dictionary<int, Warrior>.ValueCollection GetWarriors()
    {
        // This is a live view, so warriors added or removed later show up in it.
        return m_kWarriors.Values;
    }

    //设定渐隐方式
    public void SetFadeType(FadeBlackCtrl.FadeOP eType)
    {
        foreach (Warrior kWarrior in m_kWarriors.Values)
        {
            kWarrior.SetFadeType(eType);
        }
    }

    public void SetFadeType(int nGID, FadeBlackCtrl.FadeOP eType)
    {
        Warrior kWarrior = GetWarriorByGlobalID(nGID);
        if (kWarrior != null)
        {
            kWarrior.SetFadeType(eType);
        }
    }

    //开始交战
    public void BeginFight(int gid)
    {
        if (m_kWarriors.ContainsKey(gid))
        {
            m_kWarriors[gid].BeginFight();
        }
    }

    //清理战斗资源
    public void RelaseResource()
    {
        Warrior.ClearFlag();
    }

    /// <summary>
    /// 部队在屏幕上的坐标，是35去的数据
    /// </summary>
    /// <returns></returns>
    public object[] GetWarriorsPoses(bool is_ui_pos, float up_head, float behindCenterValue=0)
    {
        // Each warrior fills three entries, its global ID followed by two coordinates, in
        // dictionary enumeration order.
        object[] pos_array = new object[m_kWarriors.Count*3];
        int i = 0;
        if (is_ui_pos)
        {
            foreach (int id in m_kWarriors.Keys)
            {
                pos_array[i] = m_kWarriors[id].GlobalID;
                // Red shifts by the full value and other sides by -0.2 of it. For example, a value
                // of 5 moves red 5 units along Vector3.left and blue 1 unit the other way,
                // alongside the head-height lift, before conversion to UI space.
                float behindOffset = m_kWarriors[id].Side == ESIDE.SIDE_RED ? behindCenterValue : behindCenterValue * -0.2f;
                Vector3 v = UnityTools.GetUIPosition(new Vector3(m_kWarriors[id].GetPosX(), 0, m_kWarriors[id].GetPosZ()) + Vector3.up * up_head + Vector3.left * behindOffset);
                pos_array[i + 1] = v.x;
                pos_array[i + 2] = v.y;
                i += 3;
            }
        }
	    else
	    {
            foreach (int id in m_kWarriors.Keys)
            {
                pos_array[i] = m_kWarriors[id].GlobalID;
                // These are world x and z, not UI coordinates.
                pos_array[i + 1] = m_kWarriors[id].GetPosX();
                pos_array[i + 2] = m_kWarriors[id].GetPosZ();
                i += 3;
            }
	    }
        return pos_array;
    }


    public void CloseAllWarriorActionAudio()
    {
        foreach (Warrior kWarrior in m_kWarriors.Values)
        {
            kWarrior.CloseActionAudio();
        }
    }

    public void SetAllWarriorActionAudioVolume(float volume)
    {
        foreach (Warrior kWarrior in m_kWarriors.Values)
        {
            kWarrior.SetActionAudioVolume(volume);
        }
    }

    public void OnFrameEnd()
    {
        // Counts archer warriors per side, indexed by side value.
        int[] gong_count = new int[3] { 0, 0, 0 };
        foreach (Warrior kWarrior in m_kWarriors.Values)
        {
            kWarrior.OnFrameEnd();
            if (kWarrior.GetMilitype() == EMILITYPE.MT_GONG)
            {
                gong_count[(int)kWarrior.Side]++;
            }
        }
        // Both budgets are reset each frame, so a side with no archers ends up at 0.
        m_MaxArrowCountPerWarrior[(int)ESIDE.SIDE_RED] = 0;
        m_MaxArrowCountPerWarrior[(int)ESIDE.SIDE_BLUE] = 0;
        if (gong_count[(int)ESIDE.SIDE_RED] != 0)
        {
            // A side's budget is MaxArrowCount divided by twice its archer warrior count, using
            // integer division. For example, if MaxArrowCount were 120, three red archer warriors
            // would each get 120 / 6 = 20.
            m_MaxArrowCountPerWarrior[(int)ESIDE.SIDE_RED] = BattlefieldArrowPool.MaxArrowCount / (gong_count[(int)ESIDE.SIDE_RED] * 2);
        }
        if (gong_count[(int)ESIDE.SIDE_BLUE] != 0)
        {
            m_MaxArrowCountPerWarrior[(int)ESIDE.SIDE_BLUE] = BattlefieldArrowPool.MaxArrowCount / (gong_count[(int)ESIDE.SIDE_BLUE] * 2);
        }
        foreach (Warrior kWarrior in m_kWarriors.Values)
        {
            // Every warrior, archer or not, receives its side's value.
            kWarrior.SetArrowCount(m_MaxArrowCountPerWarrior[(int)kWarrior.Side]);
        }
    }
}
