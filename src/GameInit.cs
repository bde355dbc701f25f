using System.Collections;
using UnityEngine;

/// <summary>States of the start-up, in the order GameInit.Init walks them.</summary>
public enum CLIENT_INIT_STATE
{
    CIS_Start,
    ExtractAssets,
    GetServerInfo,
    CheckVersion,
    DownloadUabList,
    DownloadUab,
    DecompressUab,
    GetAnnouncement,
    InitSystem,
    CIS_Init_Finish,
}

/// <summary>Start-up errors (the login view shows a box for each; LuaStatic reports the Lua ones).</summary>
public enum CLIENT_INIT_ERROR_STATE
{
    None,
    FailedToAccessEntrance,
    FailedToAccessV,
    ZeroVersionInV,
    FailedToDownloadResList,
    FailedToDownloadRes,
    VersionOld,
    VersionNew,
    MinorVersionOld,
    FailedToAnalyzeLua,
    WriteDownloadFileFailed,
    LackOfSpace,
    LuaLoaderError,
}

public class DownloadDesc
{
    public long TotalDownloadableSize;
    public long CurrentDownloadSize;
}

/// <summary>
/// 游戏初始化: the start-up state machine that Game yields on and the login view reads.
/// </summary>
public class GameInit : Singleton<GameInit>
{
    public CLIENT_INIT_STATE State { get; private set; }
    public CLIENT_INIT_ERROR_STATE ErrorState { get; set; }
    public int AnalyzeError { get; set; }
    public string LastErrorMsg1 { get; set; }
    public string LastErrorMsg2 { get; set; }
    public string SvnVersion { get; set; }
    public int UnpackPercent { get; private set; }
    public bool IsAskingToConfirmDownload { get; set; }
    public GameVersion BuildInVersion { get; private set; }
    public GameVersion CurrentVersion { get; private set; }

    DownloadDesc m_kDownloadDesc = new DownloadDesc();
    int m_nInitCount;

    public GameInit()
    {
        BuildInVersion = new GameVersion(true);
        CurrentVersion = new GameVersion(false);
    }

    public DownloadDesc GetDownloadDesc()
    {
        return m_kDownloadDesc;
    }

    public void IncreaseInitCount()
    {
        ++m_nInitCount;
    }

    public int GetCurInitCount()
    {
        return m_nInitCount;
    }

    public IEnumerator Init()
    {
        State = CLIENT_INIT_STATE.CIS_Init_Finish;
        yield break;
    }

    public void Update()
    {
    }

    public void ResetResourceUrl()
    {
    }

    public void SendGameInitLog(EClientDetailLogType type, float cost, bool ok, string info = "", bool repeatable = false)
    {
    }

    public void DoDispose()
    {
    }
}
