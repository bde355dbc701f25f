// The start (issue 4): GameCreate -> Game -> GameInit against the server stand-in -> login view.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Unlike NetEnv, nothing is booted here. Each test starts the game itself through Boot,
/// WaitMsgBox, StartGame or BootGame, so failures during start-up can be watched.
/// </summary>
public class StartupTests : TestEnv
{
    public StartupTests()
    {
        // The start-up singletons and Lua are released, so each boot reads config, version files
        // and server info anew.
        Singleton<GameInit>.Release();
        Singleton<GameCfgManager>.Release();
        Singleton<SYSServerSystem>.Release();
        Singleton<ConfigSystem>.Release();
        Singleton<LocaleController>.Release();
        Singleton<UT_IniConfigSystem>.Release();
        LuaEnv.Release();
        // Tests that need other answers call StartServer again and change the server it returns,
        // or stop it.
        StartServer();
    }

    static GameInit Init { get { return Singleton<GameInit>.Instance(); } }

    /// <summary>
    /// Files the game keeps between runs, such as V.txt, DF.txt and downloads, sit under
    /// persistentDataPath.
    /// </summary>
    static string Data(string name) { return Path.Combine(Application.persistentDataPath, name); }

    /// <summary>
    /// One frame past StartToLogin, so the login view's first-frame work is done before a test
    /// reads it.
    /// </summary>
    static UILoginViewNew Boot()
    {
        StartToLogin();
        EngineLoop.Frame();
        return LoginView();
    }

    /// <summary>
    /// For starts that end in a message box: waits up to 30 s for the box, not just for the view.
    /// </summary>
    static UILoginViewNew WaitMsgBox()
    {
        StartGame();
        Assert.True(RunUntil(() => LoginView() != null && LoginView().m_kMsgBox.activeSelf, 30));
        return LoginView();
    }

    /// <summary>
    /// Sends OnClick as the UI would, then runs one frame so the click's effects show.
    /// </summary>
    static void Click(GameObject go)
    {
        go.SendMessage("OnClick");
        EngineLoop.Frame();
    }

    static GameObject Find(string path) { return GameObject.Find(path); }

    [Fact]
    public void S1_GameCreateBootsTheGameAndItsServices()
    {
        StartGame();
        EngineLoop.Frame();
        Assert.NotNull(Game.Instance());
        Assert.NotNull(Find("RemoteCtrl").GetComponent<RemoteCtrl>());
        Assert.NotNull(Find("CallbackObject").GetComponent<SdkCallback>());
        Assert.NotNull(Game.Instance().UiCamera);
        Assert.NotNull(Find("UIFront_Camera"));
        Assert.NotNull(Game.Instance().LogUploader);
        // One frame after start, DF.txt holds "0"; S3 reads "1" once init has finished.
        Assert.Equal("0", File.ReadAllText(Data("DF.txt")));
    }

    [Fact]
    public void S9_LogoThenLoginView()
    {
        StartGame();
        // Two runs in, the logo is shown and init has not started yet.
        EngineLoop.Run(2);
        Assert.NotNull(Find("UI_Logo_Prefab"));
        Assert.Null(LoginView());
        Assert.False(Game.Instance().InitStartFlag);
        Assert.True(RunUntil(() => Game.Instance().InitStartFlag, 20));
        // One frame after InitStartFlag turns on, the logo is gone and the login view is up. By
        // then at least 3.5 s of game time has passed.
        EngineLoop.Frame();
        Assert.True(Time.time >= 3.5f);
        Assert.Null(Find("UI_Logo_Prefab"));
        Assert.NotNull(LoginView());
    }

    // A logo that fails to load (here missing from the resources) is skipped: the login view comes at once.
    [Fact]
    public void S9_MissingLogoGoesStraightToTheLoginView()
    {
        // The resources are copied under DataRoot so one file can be removed without touching the
        // repository copy.
        string from = Path.Combine(RepoRoot, "Resources"), res = Path.Combine(DataRoot, "Resources");
        foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            // f.Substring(from.Length) is the part below Resources and starts with a separator, so
            // plain concatenation rebuilds the path under res.
            Directory.CreateDirectory(Path.GetDirectoryName(res + f.Substring(from.Length)));
            File.Copy(f, res + f.Substring(from.Length));
        }
        File.Delete(Path.Combine(res, "UI/Prefab/UI_Logo_Prefab.prefab"));
        // The engine is pointed at the copy before the game starts.
        EngineLoop.Init(res, DataRoot);
        StartGame();
        EngineLoop.Run(2);
        // Init has already started two runs in, so the missing logo added no wait.
        Assert.True(Game.Instance().InitStartFlag);
        Assert.True(LoginView().gameObject.activeSelf);
    }

    // S3, S22, X14 and the acceptance: each state against the server, files downloaded, checked and
    // unpacked, Lua booted; a second run finds them and downloads nothing.
    [Fact]
    public void S3_InitRunsEveryStateAndASecondRunSkipsTheDownload()
    {
        UILoginViewNew v = Boot();
        Assert.Equal(CLIENT_INIT_STATE.CIS_Init_Finish, Init.State);
        Assert.Equal("1.0.0", Init.BuildInVersion.VersionString);
        Assert.Equal("1.0.1", Init.CurrentVersion.VersionString);
        // V.txt and resV.txt both record the downloaded 1.0.1 while the build stays 1.0.0, and
        // DF.txt has turned from "0" to "1".
        Assert.Equal("1.0.1", File.ReadAllText(Data("V.txt")));
        Assert.Equal("1.0.1", File.ReadAllText(Data("resV.txt")));
        Assert.Equal("1", File.ReadAllText(Data("DF.txt")));
        // The first run found something to download.
        Assert.True(Init.GetDownloadDesc().TotalDownloadableSize > 0);
        Assert.True(Singleton<ScriptMgr>.Instance().initialized);
        Assert.NotNull(Game.Instance().GetShadowPool());
        Assert.NotNull(Game.Instance().GetComponent<SceneEventListener>());
        Assert.Equal("1001", Init.SvnVersion);
        Assert.Equal("Stand-in 1", v.m_kLabSelectServerName.text);

        // The next run, on the same data folder.
        EngineLoop.Reset();
        // Only GameInit and the server system are released. The data folder keeps V.txt and the
        // downloads, so the second boot has nothing to download.
        Singleton<GameInit>.Release();
        Singleton<SYSServerSystem>.Release();
        Boot();
        Assert.Equal(0, Init.GetDownloadDesc().TotalDownloadableSize);
        Assert.Equal("1.0.1", Init.CurrentVersion.VersionString);
    }

    // S11 and the acceptance: with the server stopped the GetServerInfo box; Retry once it is back.
    // It is back with a dead CDN, which the game takes first: Retry switches to the other one.
    [Fact]
    public void S11_ServerDownShowsTheErrorBoxAndRetryWorks()
    {
        // Stopped before the game starts, so the entrance request fails and init ends in
        // FailedToAccessEntrance.
        StopServer();
        UILoginViewNew v = WaitMsgBox();
        Assert.Equal(CLIENT_INIT_ERROR_STATE.FailedToAccessEntrance, Init.ErrorState);
        Assert.Equal(string.Format(v.GetLocalString("GetServerInfoFail"), 1), v.m_kLabMsgBox.text);
        Assert.Equal(v.GetLocalString("Retry"), v.m_kLblConfirm.text);
        // The first Retry reaches the entrance but fails on the V file at the dead CDN, hence
        // FailedToAccessV. The second Retry uses the working one.
        EntranceServer server = StartServer();
        server.CdnList = new[] { server.CdnList[0], "http://127.0.0.1:1/cdn/" };
        Click(v.m_kBtnConfirm);
        Assert.True(RunUntil(() => v.m_kMsgBox.activeSelf, 30));
        Assert.Equal(CLIENT_INIT_ERROR_STATE.FailedToAccessV, Init.ErrorState);
        Click(v.m_kBtnConfirm);
        Assert.True(RunUntil(LoginShown, 30));
        Assert.Equal(CLIENT_INIT_STATE.CIS_Init_Finish, Init.State);
        Assert.False(LoginView().m_kMsgBox.activeSelf);
    }

    [Fact]
    public void S10_LoginViewStringsReloadAndEscape()
    {
        UILoginViewNew v = Boot();
        Assert.NotEqual("N/A", v.GetLocalString("EnterGame"));
        Assert.Equal(v.GetLocalString("EnterGame"), v.m_kLblEnter.text);
        // Unknown keys give "N/A", which is why the first assertion rules that out for EnterGame.
        Assert.Equal("N/A", v.GetLocalString("NoSuchKey"));
        Assert.Equal(v.GetLocalString("Notice1") + "\n" + v.GetLocalString("Notice2"), v.m_kLblNotice.text);

        // Escape closes the open panel (the announcement); Game leaves Escape alone in the first scene.
        GameObject ann = Find("UI_Announcement");
        // Escape is down for one frame and up for the next.
        Input.SetKey(KeyCode.Escape, true);
        EngineLoop.Frame();
        Input.SetKey(KeyCode.Escape, false);
        EngineLoop.Frame();
        Assert.False(ann.activeSelf);
        Assert.False(EngineLoop.QuitRequested);

        // After the reload broadcast the login and select-server buttons are hidden.
        MessageHelper.Broadcast(MessageName.MN_RELOAD_LOGIN_VIEW);
        Assert.False(v.m_kBtnLogin.activeSelf);
        Assert.False(v.m_kBtnSelectServer.activeSelf);
    }

    // The HMT region finds a resource of the shared SM folder (the editor's layout: i18n.txt two
    // folders above dataPath, Assets/I18n under the working folder).
    [Fact]
    public void S10_HmtRegionFindsSharedSmResources()
    {
        string i18n = Path.Combine(DataRoot, "Resources/External/i18n.txt"), cwd = Directory.GetCurrentDirectory();
        Directory.CreateDirectory(Path.GetDirectoryName(i18n));
        // "HMT" in i18n.txt is what this test relies on to select the HMT region.
        File.WriteAllText(i18n, "HMT");
        // Only zh_TW/_Resources/UI gets the texture, so the HMT lookup must end in the shared
        // zh_TW folder.
        foreach (string d in new[] { "zh_TW/ForceBuildInResource/_Resources", "zh_TW_HMT/ForceBuildInResource/_Resources", "zh_TW/_Resources/UI" })
        {
            Directory.CreateDirectory(Path.Combine(DataRoot, "Assets/I18n/" + d));
        }
        File.WriteAllText(Path.Combine(DataRoot, "Assets/I18n/zh_TW/_Resources/UI/Tex.png"), "");
        EngineLoop.Init(Path.Combine(RepoRoot, "Resources"), Path.Combine(DataRoot, "x"));
        // Assets/I18n is looked up under the working folder. The finally restores it, deletes
        // i18n.txt and reinitialises, so later tests see the default region.
        Directory.SetCurrentDirectory(DataRoot);
        string name = null;
        try
        {
            I18nResourcesMgr.Init();
            Assert.True(I18nResourcesMgr.GetResourceName("UI/Tex", ref name));
        }
        finally
        {
            Directory.SetCurrentDirectory(cwd);
            File.Delete(i18n);
            I18nResourcesMgr.Init();
        }
        // The resolved name keeps the Assets prefix and the file extension.
        Assert.Equal("Assets/I18n/zh_TW/_Resources/UI/Tex.png", name);
    }

    [Fact]
    public void S12_S14_UserAgreementGatesTheLogin()
    {
        UILoginViewNew v = Boot();
        // First run: the agreement opens once the announcement is closed.
        Click(Find("UI_Announcement/BtnClose"));
        EngineLoop.Frame();
        Assert.True(Find("UI_UserAgreements").activeSelf);

        // Unticking the agreement greys every widget of the login button, and a click then shows
        // NeedUserAgreement instead of logging in.
        v.m_kToggleUserAgreement.value = false;
        Assert.True(v.m_kBtnLogin.GetComponentsInChildren<UIWidget>().All(w => w.Greyed));
        Click(v.m_kBtnLogin);
        Assert.True(v.m_kMsgBox.activeSelf);
        Assert.Equal(v.GetLocalString("NeedUserAgreement"), v.m_kLabMsgBox.text);
        Assert.Equal(1, PlayerPrefs.GetInt("pp2_m_sUserAgreementKey"));
    }

    [Fact]
    public void S13_ServerListSelectsAServer()
    {
        UILoginViewNew v = Boot();
        Click(v.m_kBtnSelectServer);
        EngineLoop.Frame();
        // The list must be shown after the select-server button.
        Assert.True(Find("UI_Select_Server").activeSelf);
        Click(Find("UI_Select_Server/Grid/Server2"));
        EngineLoop.Frame();
        Assert.Equal(2, Singleton<SYSServerSystem>.Instance().SelectServerID);
        Assert.Equal("Stand-in 2", v.m_kLabSelectServerName.text);
        // GameObject.Find returns null after the choice, so the list is no longer active in the
        // scene.
        Assert.Null(Find("UI_Select_Server"));
    }

    [Fact]
    public void S17_AnnouncementListsTheNotices()
    {
        Boot();
        EngineLoop.Frame();
        UIAnnouncement ann = Find("UI_Announcement").GetComponent<UIAnnouncement>();
        // Rows are the grid's children in order. Only the first is marked new, and clicking a
        // title shows that notice's content.
        Transform[] rows = ann.m_kGridItems.transform.Cast<Transform>().ToArray();
        Assert.Equal(2, rows.Length);
        Assert.Equal("[493730]Welcome", rows[0].Find("Label_Title").GetComponent<UILabel>().text);
        Assert.True(rows[0].Find("Tex_New").gameObject.activeSelf);
        Assert.False(rows[1].Find("Tex_New").gameObject.activeSelf);
        Click(rows[1].Find("Label_Title").gameObject);
        Assert.Equal("[6a3831]Resources 1.0.1 are downloaded at the start.", ann.m_kContent.text);
        Assert.Equal("[493730]Update", rows[1].Find("Label_Title").GetComponent<UILabel>().text);
    }

    // S15: during maintenance the servers can't be entered; the poll shows when the platform opens.
    [Fact]
    public void S15_MaintenanceThenCmmOpen()
    {
        // The first server reports maintenance. After the box is confirmed, a fresh server in its
        // default state replaces it, and the client's poll must bring the CmmOpen box.
        StartServer().CmmState = ConnectionState.Maintainance;
        UILoginViewNew v = Boot();
        Click(v.m_kBtnLogin);
        Assert.Equal(v.GetLocalString("ServerMantainance"), v.m_kLabMsgBox.text);
        Click(v.m_kBtnConfirm);
        StartServer();
        Assert.True(RunUntil(() => v.m_kMsgBox.activeSelf, 30));
        Assert.Equal(v.GetLocalString("CmmOpen"), v.m_kLabMsgBox.text);
    }

    [Fact]
    public void S16_NewerMajorVersionOpensTheUpgradeView()
    {
        // A major version above the build's 1.0.0 stops init with VersionOld and the upgrade view,
        // and the game is never initialised.
        StartServer().Version = "2.0.0";
        StartGame();
        Assert.True(RunUntil(() => Find("UI_Upgrade_View") != null, 30));
        EngineLoop.Frame();
        Assert.Equal(CLIENT_INIT_ERROR_STATE.VersionOld, Init.ErrorState);
        Assert.Equal(LoginView().GetLocalString("ConfirmUpgrade"), Find("UI_Upgrade_View/Button").GetComponent<UILabel>().text);
        Assert.False(Game.Instance().IsInitialized);
    }

    [Theory]
    [InlineData("0.9.0", CLIENT_INIT_ERROR_STATE.VersionNew, "VersionNew")]
    [InlineData("0.0.0", CLIENT_INIT_ERROR_STATE.ZeroVersionInV, null)]
    public void CheckVersion_ServerVersionGivesItsError(string server, CLIENT_INIT_ERROR_STATE error, string box)
    {
        StartServer().Version = server;
        UILoginViewNew v = WaitMsgBox();
        Assert.Equal(error, Init.ErrorState);
        // VersionNew has a text of its own. ZeroVersionInV has none, so the GetServerInfoFail text
        // shows the error's number instead.
        Assert.Equal(box == null ? string.Format(v.GetLocalString("GetServerInfoFail"), (int)error) : v.GetLocalString(box), v.m_kLabMsgBox.text);
    }

    // A minor version the server does not force: the start goes on and downloads up to it.
    [Fact]
    public void CheckVersion_UnforcedMinorVersionGoesOn()
    {
        // 1.1.0 is a minor step the server doesn't force. CurrentVersion becomes 1.1.0 while
        // resV.txt stays at the 1.0.1 resources.
        StartServer().Version = "1.1.0";
        Boot();
        Assert.Equal("1.1.0", Init.CurrentVersion.VersionString);
        Assert.Equal("1.0.1", File.ReadAllText(Data("resV.txt")));
    }

    // A new package: the files an older version downloaded (a Lua override) go, and the update comes again.
    [Fact]
    public void ExtractAssets_NewPackageDropsOlderDownloads()
    {
        // V.txt at 0.9.0 is below the build's 1.0.0, which counts as a new package. The older Lua
        // download is removed, and V.txt ends at 1.0.1 after the update.
        File.WriteAllText(Data("V.txt"), "0.9.0");
        Directory.CreateDirectory(Data("Lua"));
        File.WriteAllText(Data("Lua/main.lua"), "error('old')");
        Boot();
        Assert.False(File.Exists(Data("Lua/main.lua")));
        Assert.Equal("1.0.1", File.ReadAllText(Data("V.txt")));
    }

    // A Lua update that fails to load: the InitSystem error box, whose button quits.
    [Fact]
    public void InitSystem_BrokenLuaShowsTheErrorAndQuits()
    {
        // V.txt is already at 1.0.1, so the Lua override is kept and loaded; its unfinished table
        // fails to parse.
        File.WriteAllText(Data("V.txt"), "1.0.1");
        Directory.CreateDirectory(Data("Lua"));
        File.WriteAllText(Data("Lua/main.lua"), "return {");
        UILoginViewNew v = WaitMsgBox();
        Assert.Equal(CLIENT_INIT_ERROR_STATE.FailedToAnalyzeLua, Init.ErrorState);
        // ErrorState holds FailedToAnalyzeLua, while the box text uses LuaLoaderError's number.
        Assert.Equal(string.Format(v.GetLocalString("InitSystemFail"), (int)CLIENT_INIT_ERROR_STATE.LuaLoaderError), v.m_kLabMsgBox.text);
        Assert.Contains("main", Init.LastErrorMsg1);
        Click(v.m_kBtnConfirm);
        Assert.True(EngineLoop.QuitRequested);
    }

    // The download waits for the player's confirmation of its size unless C turns the dialog off.
    [Fact]
    public void DownloadUab_WaitsForTheConfirmation()
    {
        // Set through reflection to turn the confirmation dialog on for this test. Init then waits
        // in DownloadUab with the size in KB.
        typeof(GameCfgManager).GetProperty("DontShowDownloadConfirmDialog").SetValue(Singleton<GameCfgManager>.Instance(), false);
        UILoginViewNew v = WaitMsgBox();
        Assert.True(Init.IsAskingToConfirmDownload);
        Assert.Equal(CLIENT_INIT_STATE.DownloadUab, Init.State);
        Assert.Contains("KB", v.m_kLabMsgBox.text);
        Click(v.m_kBtnConfirm);
        Assert.True(RunUntil(LoginShown, 30));
        Assert.Equal("1.0.1", Init.CurrentVersion.VersionString);
    }

    [Fact]
    public void S5_S4_SceneLoadThenEscapeAsksToQuit()
    {
        BootGame();
        ELevel changed = ELevel.ELV_NONE;
        Action<ELevel> onChanged = l => changed = l;
        // Added before LoadScene and removed once the scene is current, so changed holds the level
        // announced by this load.
        MessageHelper.AddListener(MessageName.MN_SceneChanged, onChanged);
        Game.Instance().LoadScene(ELevel.LVL_Capital);
        Assert.True(Game.Instance().IsLoadingScene());
        Assert.True(RunUntil(() => Game.Instance().GetCurScene() == ELevel.LVL_Capital, 10));
        MessageHelper.RemoveListener(MessageName.MN_SceneChanged, onChanged);
        Assert.Equal(ELevel.LVL_Capital, changed);
        Assert.Equal(Game.LOAD_SCENE_RATIO, Game.Instance().GetLoadingPercent());

        // Outside the first scene, Escape leads to the quit.
        Input.SetKey(KeyCode.Escape, true);
        EngineLoop.Frame();
        Input.SetKey(KeyCode.Escape, false);
        Assert.True(RunUntil(() => EngineLoop.QuitRequested, 5));
        // File logging was never started: the log lines are not kept.
        Assert.Empty((System.Collections.Generic.List<string>)typeof(Game).GetField("listLogs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Game.Instance()));
    }

    [Fact]
    public void S7_QuitRequestQuitsOnlyOnOk()
    {
        BootGame();
        // Only 0 quits; an answer of 1 leaves the game running.
        Game.Instance().RequestQuitGame(1);
        Assert.False(EngineLoop.QuitRequested);
        Game.Instance().RequestQuitGame(0);
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void S6_SceneTypeOfTheServersLevelType()
    {
        // Maps the server's scene types to client groups; 0 gives ST_NONE.
        SYSSceneHelp help = Singleton<SYSSceneHelp>.Instance();
        Assert.Equal(SceneType.ST_WILD, help.GetPlayerSceneType((int)SceneMainType.SCENE_WILD));
        Assert.True(help.IsInBattleScene((int)SceneMainType.SCENE_ARENA_DECIDE));
        Assert.True(help.IsInCityScene((int)SceneMainType.SCENE_LEAGUE_CAMP));
        Assert.False(help.IsInGameScene((int)SceneMainType.SCENE_BATTLE_CLIENT));
        Assert.Equal(SceneType.ST_NONE, help.GetPlayerSceneType(0));
    }

    [Fact]
    public void S8_S21_LuaReadsVersionsAndLoadsResources()
    {
        BootGame();
        // Caching is off and the ref limit at 0 before loading. NeedCache is set back afterwards
        // so later code caches again.
        object[] r = LuaEnv.Run("cs.SetCache(false) cs.SetAssetBundleRefLimit(0) return cs.GetGameVersion(), cs.GetResVersion(), cs.LoadPrefab('UI/Prefab/UI_Logo_Prefab')");
        Assert.Equal("1.0.0", r[0]);
        Assert.Equal("1.0.1", r[1]);
        Assert.NotNull(((GameObject)r[2]).GetComponent<UITexture>());
        Assert.False(ResourceMgr.NeedCache);
        ResourceMgr.NeedCache = true;

        // A downloaded bundle stands in for a resource; loading it counts, and past the limit the frame collects.
        Directory.CreateDirectory(Data("Config"));
        // The .uab here is a JSON map of file names to texts. Loading Config/local through
        // ResourceMgr adds one ref, and the next frame, with the limit at 0, brings the count to
        // 0.
        File.WriteAllText(Data("Config/local.uab"), "{ \"local.txt\": \"[login]\\r\\nhide_user_agreement=1\" }");
        int refs = AssetBundleLoader.RefCount;
        Assert.Equal("[login]\r\nhide_user_agreement=1", ResourceMgr.LoadText("Config/local"));
        Assert.Equal(refs + 1, AssetBundleLoader.RefCount);
        EngineLoop.Frame();
        Assert.Equal(0, AssetBundleLoader.RefCount);
        // With the limit at 50, two loads from one loader both succeed; the using closes the
        // loader.
        AssetBundleLoader.RefCountLimit = 50;
        using (AssetBundleLoader loader = new AssetBundleLoader(Data("Config/local.uab")))
        {
            Assert.NotNull(loader.Load<TextAsset>("local"));
            Assert.NotNull(loader.Load<TextAsset>("local"));
        }
    }

    // X10: the local INI (here a downloaded copy) hides the agreement on the login view.
    [Fact]
    public void X10_LocalIniHidesTheUserAgreement()
    {
        LocalCfgMgr.Init();
        // Before any download the key reads 0, not the default 5, so a built-in value is found.
        Assert.Equal(0, Singleton<UT_IniConfigSystem>.Instance().GetIntValue("login", "hide_user_agreement", 5));
        Directory.CreateDirectory(Data("Config"));
        File.WriteAllText(Data("Config/local.uab"), "{ \"local.txt\": \"[login]\\r\\nhide_user_agreement=1\" }");
        // Released so the next boot reads the downloaded copy, where the key is 1.
        Singleton<UT_IniConfigSystem>.Release();
        UILoginViewNew v = Boot();
        Assert.False(v.m_kRootUserAgreement.activeSelf);
    }

    // S18, N10: the hot update's Lua switches to the LAN as it boots; the login view then carries the
    // command overlay, and the remote-control link stays open after start-up, bringing messages to Lua.
    [Fact]
    public void S18_N10_LanSwitchAtBootGivesTheOverlayAndKeepsTheRemoteLink()
    {
        // V.txt at the current version keeps the written init script in use at boot. The script is
        // the repository's init.lua with a LAN switch and a handler for remote message 1 appended.
        File.WriteAllText(Data("V.txt"), "1.0.1");
        LuaEnv.WriteScript("init", File.ReadAllText(Path.Combine(RepoRoot, "Resources", "Lua", "init.lua"))
            + "\ncs.Switch2Lan('" + Singleton<GameCfgManager>.Instance().EntranceUrl + "')\nremote_handlers[1] = function(json) pinfo = json end\n");
        Boot();
        // unityLogSwitch turning on shows the remote link is open after start-up.
        Assert.True(RunUntil(() => RemoteCtrl.Instance.unityLogSwitch, 10));
        RemoteCtrl.Instance.NetSend(1, "{\"lv\":3}");
        Assert.True(RunUntil(() => LuaEnv.Get("pinfo") != null, 10));
        Assert.Equal("{\"lv\":3}", LuaEnv.Get("pinfo"));
        CommandHelper helper = Find("UI_Command_Prefab").GetComponent<CommandHelper>();
        // Clicks go through UIEventListener's onClick, as the UI would call it.
        UIEventListener.Get(helper.m_kDebugBtn).onClick(helper.m_kDebugBtn);
        EngineLoop.Frame();
        UIDebugBtn debug = helper.GetComponentInChildren<UIDebugBtn>();
        UIEventListener.Get(debug.m_kBtnDebug).onClick(debug.m_kBtnDebug);
        UIEventListener.Get(debug.m_kBtnCommand).onClick(debug.m_kBtnCommand);
        Assert.True(Singleton<ConfigSystem>.Instance().GetBool(ConfigSystem.ConfigType.CommandHelper_Flag, false));
        Assert.NotNull(debug.m_kCommand);
        Assert.Equal("Help on", debug.m_kBtnCommand.GetComponentInChildren<UILabel>(true).text);
        Assert.False(debug.m_kPanelDebug.activeSelf);
        Singleton<SYSServerSystem>.Instance().BeConnectLan = false;
    }

    [Fact]
    public void S19_ConfigAndServerUrls()
    {
        GameCfgManager cfg = Singleton<GameCfgManager>.Instance();
        // Values from the built-in config. The CDN and other URLs below are checked only after
        // BootGame.
        Assert.Equal("http://127.0.0.1:18620/entrance", cfg.EntranceUrl);
        Assert.Equal(GameCfgManager.RegionLanguage.SimpleChinese, cfg.Language);
        Assert.True(cfg.DontShowDownloadConfirmDialog);
        Assert.False(cfg.DontShowLogo);
        BootGame();
        string cdn = "http://127.0.0.1:18620/cdn/res/";
        Assert.Equal(cdn + "V.txt", cfg.MajorVersionUrl);
        Assert.Equal(cdn + Singleton<LocaleController>.Instance().GetCurrentLocale(true) + "/Android/", cfg.AssetBundlesUrl);
        // Named URLs come from the server, and an unknown name gives the empty string.
        Assert.Equal("http://127.0.0.1:18620/cmm_state", cfg.getUrl("cmm_state_url"));
        Assert.Equal("", cfg.getUrl("nothing"));

        // A config of three lines, the last ending with a line break: the flags keep their defaults.
        File.WriteAllText(Data("C.uab"), "{ \"C.txt\": \"http://127.0.0.1:18620/entrance\\r\\n0\\r\\nhttp://127.0.0.1:18620/log\\r\\n\" }");
        // Released so the next Instance reads the three-line C.uab, then released again so that
        // instance does not stay for later tests.
        Singleton<GameCfgManager>.Release();
        Assert.False(Singleton<GameCfgManager>.Instance().DontShowDownloadConfirmDialog);
        Singleton<GameCfgManager>.Release();
    }

    [Fact]
    public void S20_CdnChoiceAndSwitch()
    {
        // The static CDN table and current CDN are cleared before and after, so no earlier or
        // later choice carries over.
        ForgetCdns();
        CdnStrategy.SetCdn(new[] { "http://a/", "http://b/" });
        // Given a and b, GetCdn picks b and SwitchCdn moves to a. CdnInfo then records a with 1
        // and b with 2.
        Assert.Equal("http://b/", CdnStrategy.GetCdn());
        Assert.Equal("http://a/", CdnStrategy.SwitchCdn());
        Assert.Equal("{\"http://a/\":1,\"http://b/\":2}", PlayerPrefs.GetString("CdnInfo"));
        ForgetCdns();
    }

    static void ForgetCdns()
    {
        // Both fields are private statics, so they are reached through reflection.
        System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
        ((System.Collections.IDictionary)typeof(CdnStrategy).GetField("_cdnTable", flags).GetValue(null)).Clear();
        typeof(CdnStrategy).GetField("_currentCdn", flags).SetValue(null, null);
    }

    // S22: the resource list and a resumed, checked download of its archive.
    [Fact]
    public void S22_ListAndResumedCheckedDownload()
    {
        string url = "http://127.0.0.1:18620/cdn/res/en/Android/";
        string dir = Data("dl");
        HttpDownloader2 list = new HttpDownloader2(url + GameInit.RES_LIST_NAME);
        list.Download(dir);
        Assert.True(list.Success);
        HotBytesInfo info = new HotBytesInfo();
        info.Load(list.DownloadFileFullPath);
        HotBytesItem item = info.HotBytesList[0];
        // 100001 is 1.0.1 by the rule X14 checks: 1 × 100000 + 0 × 1000 + 1.
        Assert.Equal(100001, info.NewestVerison.VersionCode);

        byte[] whole = new System.Net.WebClient().DownloadData(url + item.Name);
        // Only the first 10 bytes are written as the .download temp file, so Download resumes from
        // there. The finished file must equal the whole archive, with the temp file gone.
        File.WriteAllBytes(Path.Combine(dir, item.Name + ".download"), whole.Take(10).ToArray());
        HttpDownloader2 d = new HttpDownloader2(url + item.Name, item.Checksum, item.Size);
        d.Download(dir);
        Assert.True(d.Success);
        Assert.Equal(whole, File.ReadAllBytes(d.DownloadFileFullPath));
        Assert.False(File.Exists(d.DownloadFileFullPath + ".download"));

        // A temp file longer than the archive (the remote file changed) is dropped, and the next try
        // downloads it again.
        File.Delete(d.DownloadFileFullPath);
        // A temp file twice the archive's length is longer than the given size, so it is dropped
        // and the archive downloaded again.
        File.WriteAllBytes(d.DownloadFileFullPath + ".download", whole.Concat(whole).ToArray());
        d.Download(dir);
        Assert.True(d.Success);
        Assert.Equal(whole, File.ReadAllBytes(d.DownloadFileFullPath));

        // The list saved where Load found none.
        HotBytesInfo fresh = new HotBytesInfo();
        // Load on a missing local.txt still records the path, so Save writes there: one item as
        // its text form plus a newline.
        fresh.Load(Path.Combine(dir, "local.txt"));
        fresh.HotBytesList.Add(item);
        fresh.Save();
        Assert.Equal(item + "\n", File.ReadAllText(Path.Combine(dir, "local.txt")));
    }

    // A server that answers HEAD without a length and ignores ranges: the whole body, once, from byte 0.
    [Fact]
    public void S22_ServerWithoutLengthOrRanges()
    {
        // A 16-byte body. The HEAD reply carries no length, and the GET reply always starts at
        // byte 0.
        byte[] body = System.Text.Encoding.ASCII.GetBytes("0123456789abcdef");
        int gets = 0;
        System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        new System.Threading.Thread(() =>
        {
            try
            {
                while (true)
                {
                    using (System.Net.Sockets.TcpClient c = listener.AcceptTcpClient())
                    {
                        System.Net.Sockets.NetworkStream s = c.GetStream();
                        string req = "";
                        byte[] buf = new byte[1024];
                        // n starts at 1 only to enter the loop. Each pass reads, the increment
                        // appends what was read, and it stops at the blank line after the headers
                        // or when the peer closes.
                        for (int n = 1; n > 0 && !req.Contains("\r\n\r\n"); req += System.Text.Encoding.ASCII.GetString(buf, 0, n)) n = s.Read(buf, 0, buf.Length);
                        bool get = req.StartsWith("GET");
                        gets += get ? 1 : 0;
                        // Connection: close on every reply, and Content-Length only on GET.
                        byte[] head = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\n" + (get ? "Content-Length: 16\r\n\r\n" : "\r\n"));
                        s.Write(head, 0, head.Length);
                        s.Write(body, 0, get ? body.Length : 0);
                    }
                }
            }
            catch (Exception)
            {
            }
        }) { IsBackground = true }.Start();
        string dir = Data("dl");
        Directory.CreateDirectory(dir);
        // A 4-byte temp file asks for a resume from byte 4. The server ignores that and sends all
        // 16 bytes from 0, so the file must be the body once, not 20 bytes.
        File.WriteAllBytes(Path.Combine(dir, "pack.bin.download"), body.Take(4).ToArray());
        HttpDownloader2 d = new HttpDownloader2("http://127.0.0.1:" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port + "/pack.bin");
        d.Download(dir);
        // Stopping the listener makes the pending AcceptTcpClient throw, which ends the thread
        // through the empty catch.
        listener.Stop();
        Assert.True(d.Success);
        Assert.Equal(body, File.ReadAllBytes(d.DownloadFileFullPath));
        // Exactly one GET: the body was taken in a single download.
        Assert.Equal(1, gets);
    }

    [Fact]
    public void X7_TypedPrefsRefuseTheWrongType()
    {
        ConfigSystem cs = Singleton<ConfigSystem>.Instance();
        cs.SetInt(ConfigSystem.ConfigType.Account_GameServerID, 5);
        Assert.Equal(5, cs.GetInt(ConfigSystem.ConfigType.Account_GameServerID));
        // An int pref read as a string gives the empty string.
        Assert.Equal(string.Empty, cs.GetString(ConfigSystem.ConfigType.Account_GameServerID));
    }

    [Fact]
    public void X11_LocaleChoiceAndStringsTable()
    {
        LocaleController lc = Singleton<LocaleController>.Instance();
        // Only zh_CN and en are included. Setting en deletes DF.txt and V.txt, and ko, not
        // included, is refused.
        Assert.Equal(new[] { ELanguage.zh_CN, ELanguage.en }, lc.IncludedLocales.ToArray());
        File.WriteAllText(Data("DF.txt"), "1");
        File.WriteAllText(Data("V.txt"), "1.0.1");
        Assert.True(lc.SetLocale(ELanguage.en));
        Assert.False(File.Exists(Data("DF.txt")));
        Assert.False(File.Exists(Data("V.txt")));
        Assert.Equal(ELanguage.en, lc.GetCurrentLocale(true));
        Assert.Equal("Strings_en", I18nResourcesMgr.GetStringsName());
        Assert.False(lc.SetLocale(ELanguage.ko));
    }

    [Fact]
    public void X14_VersionStringsAndCodes()
    {
        // VersionCode is major × 100000 + minor × 1000 + patch: 1.2.3 gives 100000 + 2000 + 3 =
        // 102003, and 102003 turns back into "1.2.3".
        Assert.Equal(102003, new GameVersion("1.2.3").VersionCode);
        Assert.Equal("1.2.3", new GameVersion(102003).VersionString);
        // GameVersion(false) gives 0 before any V.txt exists, and 100007 once 1.0.7 is saved
        // there.
        Assert.Equal(0, new GameVersion(false).VersionCode);
        new GameVersion("1.0.7").Save(Data("V.txt"));
        Assert.Equal(100007, new GameVersion(false).VersionCode);
    }
}
