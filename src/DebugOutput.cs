/*
 * Keeps a text log for an on-screen debug console. Log prepends lines under a fixed header of
 * account values, MiniLog replaces a short status text, and Update draws whichever views are
 * switched on.
 */
using UnityEngine;

public class DebugOutput : Singleton<DebugOutput>
{
    private string m_strTopInfo;
    private string m_kLines = "";
    private string m_kMiniLines = string.Empty;

    private Rect m_rcText = new Rect(100, 100, 600, 400);
    private Rect m_rcMiniText = new Rect(1300, 50, 200, 120);

    public bool m_bShow{ get; set; }
    public bool m_bShowMini{get;set;}
    //===================================================================
    public DebugOutput()
    {
        m_bShow = false;
        // The header is built once from ConfigSystem values at construction and never refreshed.
        m_strTopInfo += "debug console:\n";
        m_strTopInfo += "====device info=============\n";
        m_strTopInfo += "UID: " + Singleton<ConfigSystem>.Instance().GetInt(ConfigSystem.ConfigType.Accout_UID) + "\n";
        m_strTopInfo += "AID: " + Singleton<ConfigSystem>.Instance().GetInt(ConfigSystem.ConfigType.Account_AID) + "\n";
        m_strTopInfo += "MacID: " + Singleton<ConfigSystem>.Instance().GetString(ConfigSystem.ConfigType.Account_MacID) + "\n";
        m_strTopInfo += "==========================================\n";
    }

    bool OnCmd()
    {
        string cmd = string.Empty;
        if (cmd == "debug")//如果 等于
        {
            m_bShow = !m_bShow;
        }//如果信息不等于
        else if (cmd == "debugmini")
        {
            m_bShowMini = !m_bShowMini;
        }
        return true;
    }
    //==================debug 控制台工作
    public void Log(string str)
    {
        // Newest lines appear first: logging "a" then "b" shows b above a.
        m_kLines = str + "\n" + m_kLines;//文本顺序与讯息
    }
    public void MiniLog(string str)
    {
        m_kMiniLines = str;
    }
    public void Update()
    {
        // Both helpers call GUI.TextArea, which only works during an OnGUI pass, so Update must be
        // called from one.
        updateLog();
        updateMiniLog();
    }

    private void updateLog()
    {
        if(!m_bShow)
        {
            return;
        }

        GUI.TextArea(m_rcText, m_strTopInfo + m_kLines);
    }

    private void updateMiniLog()
    {
        // The mini view appears only in the Editor.
        if (Application.isEditor && m_bShowMini)//游戏模式编辑器和Debug运行
        {
            GUI.TextArea(m_rcMiniText, m_kMiniLines);
        }
    }
}
