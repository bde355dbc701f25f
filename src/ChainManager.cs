/*
 * Pool of chain-lightning effects by resource path, and the Lua functions that recompute a chain's
 * displacement and width from the length of each jump.
 */
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

public class ChainManager
{
    private Transform m_kRoot;
    private List<ChainControl> m_kChains = new List<ChainControl>();
    private Dictionary<string, LuaFunction> m_kRecalculateFuncs = new Dictionary<string, LuaFunction>();

    public ChainManager(Transform kRoot)
    {
        m_kRoot = kRoot;
    }

    public void SetRecalculateFunc(string strName, LuaFunction kFunc)
    {
        m_kRecalculateFuncs[strName] = kFunc;
    }

    // A finished chain of the same effect, or a new one (its parameters are set once).
    public ChainControl get_free_chain(string resPath, float jump_time, float detail, float delay, float duration,
        float interval, float offset_y, float width_scale, bool jump_by_index)
    {
        foreach (ChainControl kChain in m_kChains)
        {
            if (kChain.res_path == resPath && kChain.Idle() && !kChain.gameObject.activeSelf)
            {
                return kChain;
            }
        }
        GameObject kGo = new GameObject("Chain");
        kGo.transform.parent = m_kRoot;
        ChainControl kNew = kGo.AddComponent<ChainControl>();
        kNew.SetParams(resPath, jump_time, detail, delay, duration, interval, offset_y, width_scale, jump_by_index);
        m_kChains.Add(kNew);
        return kNew;
    }

    // Lua's function for the chain returns the new displacement and width for a jump of fDist.
    public void GetRecaculateValue(string resPath, float fDist, ref float fDisplacement, ref float fWidth)
    {
        LuaFunction kFunc;
        if (!m_kRecalculateFuncs.TryGetValue(resPath, out kFunc))
        {
            return;
        }
        object[] kRet = kFunc.Call(fDist, fDisplacement, fWidth);
        if (kRet != null && kRet.Length >= 2)
        {
            fDisplacement = System.Convert.ToSingle(kRet[0]);
            fWidth = System.Convert.ToSingle(kRet[1]);
        }
    }
}
