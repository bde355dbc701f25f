/*
 * ClickEffect defines the contract of a click marker: initialise once, then show at a world
 * position. DefaultClickEffect loads one effect object synchronously in its constructor and parks
 * it at `UnityTools.S_INVALID_POS`. Each click moves that same object and starts its animator, so
 * only one marker ever exists and a new click replaces the previous one.
 */
using UnityEngine;

/// <summary>
/// 点击效果抽象类
/// </summary>
public abstract class ClickEffect
{
    abstract protected void Init();
    abstract public void ShowPickEffect(Vector3 kPos);
}

/// <summary>
///  默认实现的效果类，主要用于战斗的角色点击
/// </summary>
public class DefaultClickEffect : ClickEffect
{
    /// <summary>
    /// 改成复用点击特效
    /// </summary>
    private GameObject m_kPickEffectObj = null;
    private AnimatorCtrl m_kPickEffectAnimatorCtrl = null;
    private string m_strClickRes;
    /// <summary>
    /// 构造函数
    /// </summary>
    public DefaultClickEffect(string res = "Effect/City/Fx_Basis_GroundTouch")
    {
        m_strClickRes = res;
        // Init runs inside the constructor, so the resource is loaded as soon as the object is
        // created.
        Init();
    }

    protected override void Init()
    {
        m_kPickEffectObj = ResourceMgr.SyncLoadResource(m_strClickRes, true, false);
        m_kPickEffectObj.transform.position = UnityTools.S_INVALID_POS;
        m_kPickEffectAnimatorCtrl = new AnimatorCtrl(m_kPickEffectObj);
    }

    public override void ShowPickEffect(Vector3 kPos)
    {
        if(null == m_kPickEffectObj)
            return;
        //把特效位置转移到点击的3D位置
        m_kPickEffectObj.transform.position = kPos;
        // Restarts the animator on every call, including when the marker is already showing at
        // another spot.
        m_kPickEffectAnimatorCtrl.Start();
    }

    public void ShowPickEffect(float x, float y, float z)
    {
        ShowPickEffect(new Vector3(x,y,z));
    }
    public void SetScale(float scale)
    {
        if(m_kPickEffectObj != null)
        {
            // Applies the same factor to all three axes.
            m_kPickEffectObj.transform.localScale = new Vector3(scale,scale,scale);
        }
    }
}
