/*
 * Holds the game's runtime URLs and flags as a singleton. Its constructor splits the text resource
 * named by _CFG_FILE_NAME into lines. From them it reads the entrance URL, region language, client
 * log URL and two display flags; other URLs are set later through properties or addUrl.
 * AssetBundlesUrl and MajorVersionUrl are rebuilt from ResourceRootUrl on every read.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameCfgManager : Singleton<GameCfgManager>
{
    public enum RegionLanguage
    {
        SimpleChinese = 0,
        TraditionalChinese = 1,
        English = 2,
        Vietnam = 3,
        Japanese = 4,
        Korean = 5,
        Thailand = 6,
    }

    private string _uploadUrl;
    private string _spaceUrl;
    private string _loginUrl;
    private string _clientLogUrl;

    #region Public Properties

    public string RuntimeEnvironment = string.Empty;
    public string EntranceUrl { get; private set; }
    public string ResourceRootUrl { get; set; }
    public string ResourceRelativeUrl { get; set; }
    public bool DownloadFlag = true;
    public bool CheckFlag = true;
    public string InstallationUrl { get; set; }
    public string AnnouncementUrl { get; set; }
    public string VideoUrl { get; set; }

    public string UploadUrl
    {
        get { return _uploadUrl; }
        set { _uploadUrl = value; }
    }

    public string SpaceUrl
    {
        get { return _spaceUrl; }
        set { _spaceUrl = value; }
    }

    public string LoginUrl
    {
        get { return _loginUrl; }
        set { _loginUrl = value; }
    }

    public string ClientLogUrl
    {
        get { return _clientLogUrl; }
        set { _clientLogUrl = value; }
    }

    public string AssetBundlesUrl
    {
        // Keeps ResourceRootUrl up to its last slash, then appends the current locale and platform
        // folders. For root a/b/c this gives a/b/ followed by locale/platform/. ResourceRootUrl
        // must be set before this is read.
        get { return ResourceRootUrl.Substring(0, ResourceRootUrl.LastIndexOf("/") + 1) + Singleton<LocaleController>.Instance().GetCurrentLocale(true) + "/" + Platform.PLATFORM_NAME + "/"; }
    }

    public bool MinorForceVersionUpdate = false;
    public string MajorVersionUrl
    {
        get
        {
            // Follows ResourceRootUrl, which a CDN switch changes.
            int index = ResourceRootUrl.LastIndexOf("/");
            // For root a/b/c the result is a/b/V.txt; a root with no slash gives just V.txt.
            return ResourceRootUrl.Substring(0, index + 1) + "V.txt";
        }
    }

    public string UpgradeViewUrl { get; set; }

    const string _CFG_FILE_NAME = "C";

    #endregion

    public RegionLanguage Language { get; private set; }

    public bool DontShowDownloadConfirmDialog { get; private set; }

    public bool DontShowLogo { get; private set; }

    private Dictionary<string, string> urls = new Dictionary<string, string>();

    public GameCfgManager()
    {
        Init();
    }

    void Init()
    {
        var config = ResourceMgr.LoadText(_CFG_FILE_NAME); 
        // Lines must be separated by CRLF; with LF-only endings the whole text lands in cfgs[0].
        var cfgs = config.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
        if (cfgs.Length == 0)
        {
            Debug.LogError("Read config " + _CFG_FILE_NAME + " failed!!!");
            return;
        }

        // Line order is 0 entrance URL, 1 language number, 2 client log URL, then 3 and 4
        // booleans. Missing or unparseable entries leave the property at its default.
        EntranceUrl = cfgs[0];

        if (cfgs.Length > 1)
        {
            int parsedValue = 0;
            if (int.TryParse(cfgs[1], out parsedValue))
            {
                // Any parsed integer is cast, including ones outside the declared RegionLanguage
                // values.
                Language = (RegionLanguage)parsedValue;
            }            
        }

        if (cfgs.Length > 2)
        {
            ClientLogUrl = cfgs[2];
        }

        bool parsedFlag = false;
        if (cfgs.Length > 3 && bool.TryParse(cfgs[3], out parsedFlag))
        {
            DontShowDownloadConfirmDialog = parsedFlag;
        }

        if (cfgs.Length > 4 && bool.TryParse(cfgs[4], out parsedFlag))
        {
            DontShowLogo = parsedFlag;
        }
    }

    public string getUrl(string urlType)
    {
        if (urls.ContainsKey(urlType))
            return urls[urlType];
        return "";
    }

    public void addUrl(string urlType, string url)
    {
        // Accepts only a non-null type and a url containing http anywhere, and url itself must not
        // be null. A repeated type overwrites the earlier url.
        if (urlType != null && url.Contains("http"))
            urls[urlType] = url;
    }

}
