/*
 * Runs the client start-up as a coroutine through a fixed order of stages: clearing stale
 * downloads, fetching server info, checking the version, fetching the resource list, downloading
 * and unpacking archives, getting the announcement and booting Lua. Each stage is an iterator
 * picked by _RunState. A stage reports trouble through _Fail, which sets ErrorState; Init then
 * waits on that state without advancing. m_kToDownload and m_kServerVersion carry the result of
 * the version and list stages into the download and unpack stages. Update must be called each
 * frame to feed the download progress shown by the login view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using LitJson;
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
    /// <summary>
    /// Byte totals for the progress bar; Init replaces the object on each run so that the counts
    /// start from zero.
    /// </summary>
    public long TotalDownloadableSize;
    public long CurrentDownloadSize;
}

/// <summary>
/// 游戏初始化: the start-up state machine that Game yields on and the login view reads. Init walks
/// the states in their declared order; a state that fails sets ErrorState and waits until the error
/// is cleared (the same state runs again) or the start-up is restarted (Game.UpdateServerInfoAgain).
/// Hot update: the resource list (HotBytesInfo lines) and its archives lie under
/// GameCfgManager.AssetBundlesUrl; each archive newer than CurrentVersion is downloaded into
/// temporaryCachePath and unpacked into persistentDataPath, where ResourceMgr finds its files.
/// </summary>
public class GameInit : Singleton<GameInit>
{
    public const string ENTRY_SCRIPT = "main";
    public const string RES_LIST_NAME = "hotbytes.txt";
    const long MB = 1024 * 1024;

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
    /// <summary>
    /// Generation counter; Init captures it, and a raise by IncreaseInitCount makes the running
    /// Init stop at its next check.
    /// </summary>
    int m_nInitCount;
    /// <summary>
    /// Null unless _CheckVersion found a newer server version that may be downloaded; the list and
    /// unpack stages do nothing while it is null.
    /// </summary>
    GameVersion m_kServerVersion;
    HotBytesInfo m_kResList;
    List<HotBytesItem> m_kToDownload = new List<HotBytesItem>();
    HttpDownloader2 m_kDownloader;
    /// <summary>
    /// Bytes of archives already finished, so that Update can add the partial length of the current
    /// one.
    /// </summary>
    long m_lDoneSize;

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

    string _DataPath(string name)
    {
        return Path.Combine(Application.persistentDataPath, name);
    }

    public IEnumerator Init()
    {
        // Captured so that a later Init, started after IncreaseInitCount, leaves this one as an
        // orphan that exits quietly.
        int count = m_nInitCount;
        ErrorState = CLIENT_INIT_ERROR_STATE.None;
        AnalyzeError = 0;
        IsAskingToConfirmDownload = false;
        // State carried over from an earlier run is reset, so every restart re-reads the local
        // version and rebuilds the download list.
        CurrentVersion = new GameVersion(false);
        m_kServerVersion = null;
        m_kToDownload.Clear();
        m_kDownloadDesc = new DownloadDesc();

        State = CLIENT_INIT_STATE.ExtractAssets;
        while (State < CLIENT_INIT_STATE.CIS_Init_Finish)
        {
            Debug.Log("GameInit: " + State);
            float start = Time.realtimeSinceStartup;
            // Each state lasts a frame at least, so the login view shows it (and its progress bar).
            yield return null;
            // Nested iterator: the enclosing coroutine resumes only after the stage has finished.
            yield return _RunState(State);
            bool bFailed = ErrorState != CLIENT_INIT_ERROR_STATE.None;
            // A failed stage blocks here until the login view clears ErrorState or a restart bumps
            // the counter.
            while (ErrorState != CLIENT_INIT_ERROR_STATE.None && count == m_nInitCount)
            {
                yield return null;
            }
            if (count != m_nInitCount)
            {
                yield break;
            }
            // State is not advanced after a failure, so clearing the error re-runs the same stage.
            if (!bFailed)
            {
                Debug.Log(string.Format("GameInit: {0} done in {1:F2}s", State, Time.realtimeSinceStartup - start));
                ++State;
            }
        }
        Debug.Log("GameInit: " + State);
    }

    IEnumerator _RunState(CLIENT_INIT_STATE state)
    {
        switch (state)
        {
            case CLIENT_INIT_STATE.ExtractAssets: return _ExtractAssets();
            case CLIENT_INIT_STATE.GetServerInfo: return _GetServerInfo();
            case CLIENT_INIT_STATE.CheckVersion: return _CheckVersion();
            case CLIENT_INIT_STATE.DownloadUabList: return _DownloadUabList();
            case CLIENT_INIT_STATE.DownloadUab: return _DownloadUab();
            case CLIENT_INIT_STATE.DecompressUab: return _DecompressUab();
            case CLIENT_INIT_STATE.GetAnnouncement: return _GetAnnouncement();
            // CIS_Start and InitSystem both fall here, but Init starts at ExtractAssets, so only
            // InitSystem reaches it.
            default: return _InitSystem();
        }
    }

    void _Fail(CLIENT_INIT_ERROR_STATE error, string msg)
    {
        Debug.LogError(string.Format("GameInit: {0} failed, {1}: {2}", State, error, msg));
        LastErrorMsg1 = msg;
        ErrorState = error;
    }

    /// <summary>A new package: the files an older version downloaded give way to the built-in ones.</summary>
    IEnumerator _ExtractAssets()
    {
        UnpackPercent = 0;
        // A package whose built-in version is higher than the saved one drops the Lua folder,
        // every .uab file and the resource list, so the files inside the package are used.
        if (CurrentVersion.VersionCode < BuildInVersion.VersionCode)
        {
            string lua = _DataPath("Lua");
            if (Directory.Exists(lua))
            {
                Directory.Delete(lua, true);
            }
            foreach (string f in Directory.GetFiles(Application.persistentDataPath, "*.uab", SearchOption.AllDirectories))
            {
                File.Delete(f);
            }
            File.Delete(_DataPath(RES_LIST_NAME));
            // Recording the built-in version keeps this cleanup from running again on the next
            // launch.
            CurrentVersion = new GameVersion(BuildInVersion.VersionCode);
            CurrentVersion.Save(_DataPath(GameVersion.VERSION_FILE_PATH_NAME + ".txt"));
        }
        UnpackPercent = 100;
        yield break;
    }

    IEnumerator _GetServerInfo()
    {
        GameCfgManager cfg = Singleton<GameCfgManager>.Instance();
        JsonData jsonData = new JsonData();
        // The request body is a JSON object with the channel type and the built-in version string.
        jsonData["channeltype"] = (int)Singleton<SdkInterface>.Instance().Data.ChannelType;
        jsonData["version"] = BuildInVersion.VersionString;
        WWW www = new WWW(cfg.EntranceUrl, System.Text.Encoding.UTF8.GetBytes(jsonData.ToJson()));
        yield return www;
        // An empty reply counts as a failure even when the request itself succeeded.
        if (www.error != null || string.IsNullOrEmpty(www.text))
        {
            _Fail(CLIENT_INIT_ERROR_STATE.FailedToAccessEntrance, cfg.EntranceUrl + " " + www.error);
        }
        else if (!Singleton<SYSServerSystem>.Instance().ParseServerInfo(www.text))
        {
            _Fail(CLIENT_INIT_ERROR_STATE.FailedToAccessEntrance, "bad server info");
        }
    }

    IEnumerator _CheckVersion()
    {
        GameCfgManager cfg = Singleton<GameCfgManager>.Instance();
        WWW www = new WWW(cfg.MajorVersionUrl);
        yield return www;
        if (www.error != null)
        {
            _Fail(CLIENT_INIT_ERROR_STATE.FailedToAccessV, cfg.MajorVersionUrl + " " + www.error);
            yield break;
        }
        GameVersion server;
        try
        {
            server = new GameVersion(www.text.Trim());
        }
        catch (FormatException)
        {
            // Unparsable text becomes version 0, which is reported below as ZeroVersionInV.
            server = new GameVersion(0);
        }
        Debug.Log(string.Format("version: built-in {0}, current {1}, server {2}", BuildInVersion.VersionString, CurrentVersion.VersionString, server.VersionString));
        // Rules in order: a higher server major means the package is too old (VersionOld); a lower
        // major, or an equal major with a lower minor, means the package is ahead (VersionNew). A
        // higher minor blocks only when the config forces it. Otherwise the code hot-updates only
        // when the server code beats the current one and downloading is enabled.
        if (server.VersionCode == 0)
        {
            _Fail(CLIENT_INIT_ERROR_STATE.ZeroVersionInV, www.text);
        }
        else if (server.MajorVersion > BuildInVersion.MajorVersion)
        {
            _Fail(CLIENT_INIT_ERROR_STATE.VersionOld, server.VersionString);
        }
        else if (server.MajorVersion < BuildInVersion.MajorVersion
            || (server.MajorVersion == BuildInVersion.MajorVersion && server.MinorVersion < BuildInVersion.MinorVersion))
        {
            _Fail(CLIENT_INIT_ERROR_STATE.VersionNew, server.VersionString);
        }
        else if (server.MinorVersion > BuildInVersion.MinorVersion && cfg.MinorForceVersionUpdate)
        {
            _Fail(CLIENT_INIT_ERROR_STATE.MinorVersionOld, server.VersionString);
        }
        else if (server.VersionCode > CurrentVersion.VersionCode && cfg.DownloadFlag)
        {
            // Recording the server version is what lets the later download stages run; the other
            // branches leave it null.
            m_kServerVersion = server;
        }
        else
        {
            Debug.Log("resources up to date: " + CurrentVersion.VersionString);
        }
    }

    /// <summary>The list's archives newer than CurrentVersion and not yet unpacked (the local copy of the list keeps the flags).</summary>
    IEnumerator _DownloadUabList()
    {
        if (m_kServerVersion == null)
        {
            yield break;
        }
        GameCfgManager cfg = Singleton<GameCfgManager>.Instance();
        string url = cfg.AssetBundlesUrl + RES_LIST_NAME;
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            _Fail(CLIENT_INIT_ERROR_STATE.FailedToDownloadResList, url + " " + www.error);
            yield break;
        }
        HotBytesInfo local = new HotBytesInfo();
        local.Load(_DataPath(RES_LIST_NAME));
        m_kResList = new HotBytesInfo();
        m_kResList.Load(www.bytes);
        foreach (HotBytesItem item in m_kResList.HotBytesList)
        {
            // An entry counts as done only if the saved list has the same name and version code
            // flagged as downloaded, so a re-published archive is fetched again.
            item.IsDownloaded = local.HotBytesList.Exists(x => x.Name == item.Name && x.VersionCode == item.VersionCode && x.IsDownloaded);
        }
        // Saved before downloading, so the flags survive an interruption.
        m_kResList.Save(_DataPath(RES_LIST_NAME));
        // Only archives above the current version and up to the server version are taken; older
        // and future entries are skipped.
        m_kToDownload = m_kResList.HotBytesList.FindAll(x => !x.IsDownloaded
            && x.VersionCode > CurrentVersion.VersionCode && x.VersionCode <= m_kServerVersion.VersionCode);
        m_kToDownload.ForEach(x => m_kDownloadDesc.TotalDownloadableSize += x.Size);
        Debug.Log(string.Format("resource list: {0} archives to download, {1} bytes", m_kToDownload.Count, m_kDownloadDesc.TotalDownloadableSize));
    }

    IEnumerator _DownloadUab()
    {
        if (m_kToDownload.Count == 0)
        {
            yield break;
        }
        long need = m_kDownloadDesc.TotalDownloadableSize - m_kDownloadDesc.CurrentDownloadSize;
        int free = NativeOs.GetFreeSize(Application.persistentDataPath);
        // Free space comes in MB and need in bytes: with 100 MB free and 157,286,401 bytes needed,
        // 104,857,600 < need, so AnalyzeError becomes 150 + 1 = 151 MB.
        if (free * MB < need)
        {
            AnalyzeError = (int)(need / MB) + 1;
            _Fail(CLIENT_INIT_ERROR_STATE.LackOfSpace, free + "MB free");
            yield break;
        }
        // The confirm dialog is skipped when the config hides it or resources were downloaded
        // before; otherwise the code waits until the view clears the flag.
        if (!Singleton<GameCfgManager>.Instance().DontShowDownloadConfirmDialog && !Game.Instance().IsResFirstDownloaded)
        {
            IsAskingToConfirmDownload = true;
            while (IsAskingToConfirmDownload)
            {
                yield return null;
            }
        }
        GameCfgManager cfg = Singleton<GameCfgManager>.Instance();
        m_lDoneSize = 0;
        foreach (HotBytesItem item in m_kToDownload)
        {
            // The checksum is passed only when checking is enabled in the config.
            m_kDownloader = new HttpDownloader2(cfg.AssetBundlesUrl + item.Name, cfg.CheckFlag ? item.Checksum : null, item.Size);
            m_kDownloader.DownloadAsync();
            while (!m_kDownloader.IsDone)
            {
                yield return null;
            }
            bool ok = m_kDownloader.Success;
            int code = m_kDownloader.errorCode;
            // Cleared before any failure exit so that Update and DoDispose stop touching a
            // finished downloader.
            m_kDownloader = null;
            if (!ok)
            {
                _Fail(CLIENT_INIT_ERROR_STATE.FailedToDownloadRes, item.Name + " error " + code);
                yield break;
            }
            Debug.Log(string.Format("downloaded and checked: {0} ({1} bytes)", item.Name, item.Size));
            m_lDoneSize += item.Size;
            m_kDownloadDesc.CurrentDownloadSize = m_lDoneSize;
        }
    }

    /// <summary>
    /// Each archive is read from temporaryCachePath and extracted over persistentDataPath,
    /// overwriting older files.
    /// </summary>
    IEnumerator _DecompressUab()
    {
        if (m_kServerVersion == null)
        {
            yield break;
        }
        UnpackPercent = 0;
        for (int i = 0; i < m_kToDownload.Count; i++)
        {
            HotBytesItem item = m_kToDownload[i];
            string file = Path.Combine(Application.temporaryCachePath, item.Name);
            try
            {
                using (ZipFile zip = ZipFile.Read(file))
                {
                    zip.ExtractAll(Application.persistentDataPath, ExtractExistingFileAction.OverwriteSilently);
                }
                File.Delete(file);
                // The flag and the saved list are updated after each archive, so a retry after an
                // interruption unpacks only the rest.
                item.IsDownloaded = true;
                m_kResList.Save(_DataPath(RES_LIST_NAME));
            }
            catch (Exception e)
            {
                _Fail(CLIENT_INIT_ERROR_STATE.WriteDownloadFileFailed, item.Name + " " + e.Message);
                yield break;
            }
            // Percent by archive count, not by size: three archives give 33, 66, 100.
            UnpackPercent = (i + 1) * 100 / m_kToDownload.Count;
            yield return null;
        }
        // The version is raised only after every archive has been unpacked, so a failed run keeps
        // the old version and retries the whole range.
        CurrentVersion = m_kServerVersion;
        CurrentVersion.Save(_DataPath(GameVersion.VERSION_FILE_PATH_NAME + ".txt"));
        Game.Instance().IsResFirstDownloaded = true;
        Debug.Log("resources updated to " + CurrentVersion.VersionString);
    }

    IEnumerator _GetAnnouncement()
    {
        string url = Singleton<GameCfgManager>.Instance().AnnouncementUrl;
        WWW www = new WWW(url);
        yield return www;
        if (www.error == null)
        {
            Singleton<SYSServerSystem>.Instance().AnnouncementContent = www.text;
        }
        else
        {
            Debug.LogWarning("announcement: " + url + " " + www.error);
        }
    }

    IEnumerator _InitSystem()
    {
        ScriptMgr scriptMgr = Singleton<ScriptMgr>.Instance();
        try
        {
            scriptMgr.Init(ENTRY_SCRIPT);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            scriptMgr.LuaErrorHandler(CLIENT_INIT_ERROR_STATE.FailedToAnalyzeLua, e.Message);
        }
        // Waits until the script manager reports it is initialised or until an error has been set.
        while (!scriptMgr.initialized && ErrorState == CLIENT_INIT_ERROR_STATE.None)
        {
            yield return null;
        }
        if (ErrorState == CLIENT_INIT_ERROR_STATE.None)
        {
            Debug.Log("Lua booted: " + ENTRY_SCRIPT);
        }
    }

    public void Update()
    {
        // Copied to a local, because the coroutine may null the field between the check and the
        // read.
        HttpDownloader2 downloader = m_kDownloader;
        if (downloader != null)
        {
            m_kDownloadDesc.CurrentDownloadSize = m_lDoneSize + downloader.DownloadedLength;
        }
    }

    /// <summary>Retry after a failure: the next CDN of the server info's list.</summary>
    public void ResetResourceUrl()
    {
        CdnStrategy.SwitchCdn();
    }

    /// <summary>
    /// A step of the game-start flow to the client-log URL; a repeatable step (a login) may be sent
    /// again, the others once a run.
    /// </summary>
    public void SendGameInitLog(EClientDetailLogType type, float cost, bool ok, string info = "", bool repeatable = false)
    {
        ClientLogUploader uploader = Game.Instance().LogUploader;
        if (repeatable)
        {
            // Dropping the old entry first lets a repeatable step replace its earlier record
            // instead of being skipped.
            uploader.RemoveContent(EClientLogType.ECLT_GAMESTART_FLOW, type);
        }
        // The record is "ok|cost|info", for example "1|2.5|" for a successful step that took 2.5
        // seconds.
        uploader.AddContent(EClientLogType.ECLT_GAMESTART_FLOW, type, string.Format("{0}|{1}|{2}", ok ? 1 : 0, cost, info));
        uploader.Upload(EClientLogType.ECLT_GAMESTART_FLOW, type);
    }

    public void DoDispose()
    {
        if (m_kDownloader != null)
        {
            // Stops and disposes the archive download in progress, if any.
            m_kDownloader.Stop();
            m_kDownloader.Dispose();
            m_kDownloader = null;
        }
    }
}
