/*
 * Acts as the persistent root component of the client. On wake it prepares SDK callbacks, device
 * checks, UI cameras and configuration. A coroutine then waits for an external start flag, runs
 * the shared initialization and marks the game ready. Every frame it ticks Lua and initialization,
 * and once ready it also ticks networking, resources and scene-loading progress. LoadScene changes
 * scenes, passing through a transition scene when a loading UI exists, and the sceneLoaded
 * callback records the level and notifies listeners and Lua. It also handles Escape-to-quit, pause
 * and resume, logout, server-list reload, battle exception upload and a buffered on-disk log.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using System.Text;
using System.IO;
using JalnovexFrameWork.Net;


public class Game : MonoBehaviour
{
    /// <summary>
    /// Share of the loading bar given to scene loading. The transition scene fills the first half
    /// and the target scene the second, so with 0.7 the bar reaches 0.35 after the transition and
    /// 0.7 after the target.
    /// </summary>
    public static float LOAD_SCENE_RATIO = 0.7f;

    /// <summary>
    /// Set in Awake and returned by Instance().
    /// </summary>
    private static Game m_kGame;

    public int m_iUID;

    private Battlefield m_kBattlefield;
    private FiefCameraControl m_kFiefCameraCtrl;

    private AsyncOperation _loadingSceneOp;
    private AsyncOperation _loadingTransitionSceneOp;
    /// <summary>
    /// True from the start of _LoadScene until a non-transition scene finishes loading; while it is
    /// set, LoadScene calls without force are rejected.
    /// </summary>
    private bool m_bLoadingScene;
    private float m_loadingPercent;
    private ELevel m_eCurScene;
    private GameObject _uiLoading;

    private GameObject m_kSceneInitObject;
    private GameObject m_kShadowPool;
    private ShadowPool m_kShadowPoolScript;
    /// <summary>
    /// Set by OnConnectionLost and consumed by Update, so the disconnect is handled on the next
    /// frame after initialization has finished.
    /// </summary>
    private bool _resetRequested;
    public static bool bHideSplash;
    /// <summary>
    /// Guards the Escape handling; it is set when a quit flow starts and cleared on every frame in
    /// which Escape is not released.
    /// </summary>
    private bool _inExitConfirmation;

    public CLIENT_INIT_STATE m_eInitStat = CLIENT_INIT_STATE.CIS_Start;
    public int DebugPlayerId;

    /// <summary>
    /// Frame counter advanced in Update and passed to Lua cast to int.
    /// </summary>
    private ulong m_iFrame;
    private Coroutine m_kCoroutine;
    private bool _paused;
    private float _timescaleBeforePaused;

    public static Game Instance()
    {
        return m_kGame;
    }

    public bool IsInitialized { get; private set; }

    public Camera UiCamera { get; private set; }
    public int InitLuaProcess { get; set; }
    public ClientLogUploader LogUploader { get; private set; }
    
    public bool UseBuildInLogo { get; private set; }

    /// <summary>
    /// The getter reads this name through ResourceMgr.LoadTextEx, while the setter and Awake write
    /// the file with a ".txt" suffix under the persistent data path.
    /// </summary>
    private readonly string DOWNLOAD_FLAG_FILE = "DF";
    public bool InitStartFlag = false;

    public bool IsResFirstDownloaded
    {
        get
        {
            string strResDownloadFlag = ResourceMgr.LoadTextEx(Application.persistentDataPath, DOWNLOAD_FLAG_FILE);
            // Only the exact text "1" counts as downloaded; "0" or any other content gives false.
            return strResDownloadFlag == "1";
        }

        set
        {            
            using (var sw = new StreamWriter(Path.Combine(Application.persistentDataPath, DOWNLOAD_FLAG_FILE + ".txt")))
            {
                // Convert.ToInt32 turns true into 1 and false into 0, replacing the earlier
                // content.
                sw.Write(Convert.ToInt32(value));
            }
        }
    }

    void Awake()
    {        
        if (Singleton<SdkInterface>.Instance().Data.ChannelType == SdkSource.HRG_CN_APP_MJ)
        {
            UseBuildInLogo = true;
            Debug.Log("*** MJ ***");
        }
                
        // Seeds the flag file with "0" on first launch only; an existing file is left untouched.
        string DFPath = Path.Combine(Application.persistentDataPath, DOWNLOAD_FLAG_FILE + ".txt");        
        if (!File.Exists(DFPath))
        {
            using (var sw = new StreamWriter(DFPath, true))
            {                
                sw.Write("0");
            }
        }

        _CreateCallbackObject();

        Singleton<SdkInterface>.Instance().CallSdkMethodReturnString(SdkExtensionMethod.GetDeviceInfo);
        Singleton<SdkInterface>.Instance().CallSdkMethod(SdkExtensionMethod.GetLaunchTicket);
        Debug.Log(string.Format("---------- Game [UniqueDeviceId] [{0}]",
            Singleton<SdkInterface>.Instance().CallSdkMethodReturnString(SdkExtensionMethod.GetUniqueDeviceId)));

        // Instance() returns this object only from here on; the SDK and device calls above run
        // before it is assigned.
        m_kGame = this;
        LogUploader = new ClientLogUploader();

        // Keeps the part of the persistent path before "/Android/data", e.g.
        // "/storage/emulated/0/Android/data/x/files" gives "/storage/emulated/0"; a path without
        // that segment is used whole.
        String freeSizePath = Application.persistentDataPath.Split(new string[] { "/Android/data" }, StringSplitOptions.None)[0];
        int freeSize = NativeOs.GetFreeSize(freeSizePath);
        Debug.Log(string.Format("path: {0}, size: {1}.", freeSizePath, freeSize));
        Singleton<GameInit>.Instance().SendGameInitLog(EClientDetailLogType.StartGame, 0, true, freeSize.ToString(), false);

        // Caps Unity's download cache at 300 × 1024 × 1024 = 314,572,800 bytes.
        Caching.maximumAvailableDiskSpace = (300 * 1024 * 1024);
        /////////////////// 創建相機單例/////////////////////

        GameObject uiCameraObject = ResourceMgr.LoadUIResources("UI/Prefab/UI_CAMERA_Prefab");
        if (uiCameraObject == null)
        {
            Debug.LogError("fatal issue: UI_CAMERA_Prefab isn't found!");
        }
        DontDestroyOnLoad(uiCameraObject);
        UiCamera = uiCameraObject.GetComponent<Camera>();


        //后置遮罩摄像机
        GameObject uiFrontCameraObject = ResourceMgr.LoadUIResources("UI/Prefab/UIFront_Camera");
        if (uiFrontCameraObject == null)
        {
            Debug.LogError("fatal issue: UIFront_Camera isn't found!");
        }
        DontDestroyOnLoad(uiFrontCameraObject);
        //////////////////////////////////
        EnumDefines.Instance();
        // Keeps this object alive across scene loads, since it drives every later scene change.
        DontDestroyOnLoad(gameObject);

        //for debug, keeps screen awake
        Application.runInBackground = true;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        //sound switch
        ConfigSystem cs = Singleton<ConfigSystem>.Instance();
        bool EffectSwitch = cs.GetBool(ConfigSystem.ConfigType.Effect_SoundSwitch, true);
        // Global mute: the listener volume goes to 0 when the effect sound switch is off, and the
        // switch defaults to on.
        AudioListener.volume = EffectSwitch ? 1 : 0;

        Singleton<GameCfgManager>.Instance();

        LocalCfgMgr.Init();
        
        // The listener is attached once here, but it buffers messages only after StartLog sets
        // logEnabled.
        Application.logMessageReceived += this.logListener;

        //这种情况在单进程热更中，内存中的Game实例没有被销毁
        InitStartFlag = false;
    }
    void Start()
    {
        Screen.fullScreen = true;
        UISafeAreaControl.CheckSafeArea();
        // The stored quality index defaults to 0 and is cast straight to QualityLevel.
        int quality = PlayerPrefs.GetInt("ppsg2_quality", 0);
        QualityManager.SetResolution((QualityLevel)quality);

        // Paired with the unsubscribe in OnDestroy.
        SceneManager.sceneLoaded += _OnSceneLoaded;
        // The handle is kept so UpdateServerInfoAgain can stop and restart initialization.
        m_kCoroutine = StartCoroutine(_Initialize_New());        
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape is ignored until _OnSceneLoaded has recorded a scene.
            if (m_eCurScene == ELevel.ELV_NONE)
            {
                return;
            }

            if (Singleton<ScriptMgr>.Instance().initialized && _inExitConfirmation == false)
            {
                _inExitConfirmation = true;

                // If the SDK supplies its own exit flow it takes over; otherwise Lua shows the
                // quit prompt.
                if (Singleton<SdkInterface>.Instance().HasExit())
                {
                    Singleton<SdkInterface>.Instance().PreExit();
                }
                else
                {
                    ShowAskQuit();
                }
            }
        }
        else
        {
            _inExitConfirmation = false;
        }        

        ++m_iFrame;
        Singleton<ScriptMgr>.Instance().Update((int)m_iFrame, Time.time, Time.realtimeSinceStartup, Time.deltaTime);
        Singleton<GameInit>.Instance().Update();

        // Before initialization completes, only Lua and the init process are ticked; networking,
        // resources and loading progress wait.
        if (!IsInitialized)
        {
            return;
        }

        Singleton<NetworkSystem>.Instance().Update();
        Singleton<NetSystem>.Instance().Update();
        ResourceMgr.Update();
        if (m_bLoadingScene)
        {
            // Worked example: transition progress 0.5 gives 0.5 × 0.7 / 2 = 0.175, and target
            // progress 0.5 gives 1.5 × 0.7 / 2 = 0.525. _OnSceneLoaded nulls the transition op,
            // which hands the bar over to the target op.
            if (_loadingTransitionSceneOp != null)
            {
                m_loadingPercent = _loadingTransitionSceneOp.progress * LOAD_SCENE_RATIO / 2f;
            }
            else if (_loadingSceneOp != null)
            {
                m_loadingPercent = (1 + _loadingSceneOp.progress) * LOAD_SCENE_RATIO / 2f;
            }
        }

        DestroyObjectCollecter kObjCollector = gameObject.AddComponent<DestroyObjectCollecter>();
        Destroy(kObjCollector);

        // The reconnect runs here rather than in OnConnectionLost, so Lua is called from Update
        // and only after initialization.
        if (_resetRequested)
        {
            _resetRequested = false;

            Debug.LogError("X+X disconnect from server");

            // 重新连接服务器并登录
            Singleton<ScriptMgr>.Instance().CallLua("CallSystem", "system_player", "on_disconnect");
        }
        _Debug();

        updateLog();
    }

    void OnDestroy()
    {
        // Removes the handler added in Start.
        SceneManager.sceneLoaded -= _OnSceneLoaded;

        m_kShadowPool = null;
        m_kShadowPoolScript = null;
        Debug.Log("Game.OnDestroy");
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Singleton<SdkInterface>.Instance().ShowOrHideFloatingIcon(!pauseStatus);

        // Lua's Pause is called only in this resume branch, so it always receives false.
        if (!pauseStatus)
        {
            // A resume caused by returning from an SDK view only clears that flag; any other
            // resume notifies the SDK.
            if (Singleton<SdkInterface>.Instance().InSdkView)
            {
                Singleton<SdkInterface>.Instance().InSdkView = false;
            }
            else
            {
                Singleton<SdkInterface>.Instance().PostResumeGame();
            }

            if (Singleton<ScriptMgr>.Instance().initialized)
            {
                Singleton<ScriptMgr>.Instance().CallLua("Pause", pauseStatus);
            }
        }
    }

    void OnApplicationQuit()
    {
        Debug.Log("OnApplicationQuit");

        // Logs out of the server before the network is disposed, then releases the init process.
        Singleton<SYSServerSystem>.Instance().Logout();
        Singleton<NetSystem>.Instance().Dispose();

        Singleton<GameInit>.Instance().DoDispose();
    }

    public void UpdateServerInfoAgain()
    {
        Debug.Log("UpdateServerInfoAgain");
        // Returns to the start state. Lua is marked uninitialized, resources are disposed and the
        // init count is bumped. An older _Initialize_New that finishes GameInit.Init then sees a
        // changed count and exits without marking the game ready.
        m_eInitStat = CLIENT_INIT_STATE.CIS_Start;
        Singleton<ScriptMgr>.Instance().initialized = false;
        ResourceMgr.DoDispose();
        Singleton<GameInit>.Instance().IncreaseInitCount();
        if (m_kCoroutine != null)
        {
            StopCoroutine(m_kCoroutine);
        }
        m_kCoroutine = null;

        Singleton<SYSServerSystem>.Instance().AnnouncementContent = string.Empty;
        // InitStartFlag is not reset here, so if it is already true the new run starts Init at
        // once.
        m_kCoroutine = StartCoroutine(_Initialize_New());
    }

    public IEnumerator ReloadServerList(string url,string version)
    {
        JsonData jsonData = new JsonData();
        jsonData["channeltype"] = (int)Singleton<SdkInterface>.Instance().Data.ChannelType;
        jsonData["version"] = Singleton<GameInit>.Instance().BuildInVersion.VersionString;

        // A non-empty version argument replaces the built-in version in the posted JSON.
        if (!string.IsNullOrEmpty(version))
        {
            jsonData["version"] = version;
        }
        byte[] postData = System.Text.Encoding.UTF8.GetBytes(jsonData.ToJson());
        Debug.Log("Post Data " + jsonData.ToJson());
        WWW www = new WWW(url, postData);
        yield return www;

        // Server info is parsed only when there is no error and the response is non-empty;
        // otherwise the failure is only logged.
        if (www.error == null && www.text != string.Empty)
        {
            Singleton<SYSServerSystem>.Instance().ParseServerInfo(www.text);
        }
        else
        {
			Debug.Log("Reload Server List error: " + www.error);
        }
        Debug.Log("Reload Server List End!!");
    }

    void ShowAskQuit()
    {
        Singleton<ScriptMgr>.Instance().CallLua("show_ask_quit");
    }

    IEnumerator _Initialize_New()
    {
        IsInitialized = false;
        InitLuaProcess = 0;
        // Polls once per frame until other code sets the public InitStartFlag.
        while (!InitStartFlag)
        {
            yield return 0;
        }

        // Snapshot of the init count, compared after Init to detect a restart by
        // UpdateServerInfoAgain.
        int initCount = Singleton<GameInit>.Instance().GetCurInitCount();
        yield return Singleton<GameInit>.Instance().Init();
        if (initCount != Singleton<GameInit>.Instance().GetCurInitCount())
        {
            yield break;
        }

        // The shadow pool is created once and kept across scenes and re-initializations.
        if (m_kShadowPool == null)
        {
            m_kShadowPool = ResourceMgr.SyncLoadResource("Scene/ShadowPoolPrefab", true, false);
            DontDestroyOnLoad(m_kShadowPool);
            m_kShadowPoolScript = m_kShadowPool.GetComponent<ShadowPool>();
        }

        IsInitialized = true;
        m_eInitStat = CLIENT_INIT_STATE.CIS_Init_Finish;

        // Avoids adding a second listener when initialization runs again.
        if (gameObject.GetComponent<SceneEventListener>() == null)
            gameObject.AddComponent<SceneEventListener>();

        Debug.Log("Game Init Finish Time:" + DateTime.Now.ToString());
    }
    private void _CreateCallbackObject()
    {
        // Reuses an existing "CallbackObject", so repeated setup leaves one persistent object
        // carrying a single SdkCallback.
        GameObject callbackObject = GameObject.Find("CallbackObject");
        if (callbackObject == null)
        {
            callbackObject = new GameObject("CallbackObject");
            DontDestroyOnLoad(callbackObject);
        }

        if (callbackObject != null && callbackObject.GetComponent<SdkCallback>() == null)
        {
            callbackObject.AddComponent<SdkCallback>();
        }
    }
    /// <summary>
    /// Only records the request; Update does the work.
    /// </summary>
    public void OnConnectionLost()
    {
        _resetRequested = true;
    }

    public void LoadScene(ELevel eLevel, bool bForceLoad = false)
    {
        // Without force, a request for the current scene, or one made during another load, is
        // logged and dropped.
        if (bForceLoad == false)
        {
            if (m_eCurScene == eLevel || m_bLoadingScene)
            {
                Debug.LogError("[Loading scene]" + eLevel.ToString() + " Twice!!");
                return;
            }
        }

        Debug.Log("[Loading scene] .. " + eLevel.ToString());
        m_loadingPercent = 0;

        // ELV_NONE loads without the loading UI. For other levels the loading prefab is created
        // once and reused across loads until ClearLoadingObject.
        if (eLevel != ELevel.ELV_NONE)
        {
            if (_uiLoading == null)
            {
                _uiLoading = ResourceMgr.LoadUIResources("UI/Prefab/UI_LOADING_Prefab");
            }
            DontDestroyOnLoad(_uiLoading);
        }

        if (gameObject != null)
        {
            StartCoroutine(_LoadScene((int)eLevel));
        }
    }

    IEnumerator _LoadScene(string sceneName)
    {
        m_bLoadingScene = true;;

        ResourceMgr.ClearCachedAsset();

        AsyncOperation locAsyncOp = null;
        // With a loading UI present, the transition scene is loaded first. Unused assets are then
        // unloaded and the GC is run before the target scene loads.
        if (_uiLoading != null)
        {
            _loadingTransitionSceneOp = ResourceMgr.LoadSceneAsync(SceneDef.ms_sceneName[(int)ELevel.ELV_TRANSITION]);
            _loadingTransitionSceneOp.priority = 100;
            yield return _loadingTransitionSceneOp;

            locAsyncOp = Resources.UnloadUnusedAssets();
            locAsyncOp.priority = 100;
            yield return locAsyncOp;
            System.GC.Collect();
        }
        
        _loadingSceneOp = ResourceMgr.LoadSceneAsync(sceneName);
        _loadingSceneOp.priority = 100;
        yield return _loadingSceneOp;

        // A second unload runs after the target scene, again only when the loading UI exists.
        if (_uiLoading != null)
        {
            locAsyncOp = Resources.UnloadUnusedAssets();
            locAsyncOp.priority = 100;
            yield return locAsyncOp;
        }
    }

    /// <summary>
    /// Maps the level number to its scene name through SceneDef.ms_sceneName.
    /// </summary>
    IEnumerator _LoadScene(int nLevel)
    {
       
        yield return _LoadScene(SceneDef.ms_sceneName[nLevel]);
    }

    private void _OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // buildIndex is only a fallback; it is replaced by the position of the scene name in
        // SceneDef.ms_sceneName when the name is found there.
        int nLevel = scene.buildIndex;
        Debug.Log("_OnSceneLoaded:" + nLevel);

        Debug.Log("_OnSceneLoaded:" + scene.name);

        // The scene with this literal name counts as the transition step. It only sets the bar to
        // half the ratio (0.35) and clears the transition op, leaving m_bLoadingScene true.
        if (scene.name != "98ScenesTransition")
        {
            m_bLoadingScene = false;
            m_loadingPercent = 1f * LOAD_SCENE_RATIO;

            // The scene's "InitObject" is switched off and remembered, so ActivateSceneInitObject
            // can turn it on later.
            m_kSceneInitObject = GameObject.Find("InitObject");
            if (m_kSceneInitObject != null)
            {
                if (m_kSceneInitObject.activeSelf)
                {
                    m_kSceneInitObject.SetActive(false);
                }
            }

            // 计算场景编号
           
            for (int i = 0; i < SceneDef.ms_sceneName.Length; ++i)
            {
                if (scene.name == SceneDef.ms_sceneName[i])
                {
                    nLevel = i;
                    break;
                }
            }


            m_eCurScene = (ELevel)nLevel;

            // Listeners and Lua are told after m_eCurScene is updated, so GetCurScene already
            // returns the new level.
            MessageHelper.Broadcast(MessageName.MN_SceneChanged, (ELevel)nLevel);

            _loadingSceneOp = null;
            ResourceMgr.OnSceneLoaded(nLevel);

            Singleton<ScriptMgr>.Instance().CallLua("CallSystem", "system_misc", "on_level_was_loaded", (int)m_eCurScene);

        }
        else
        {
            m_loadingPercent = 1f * LOAD_SCENE_RATIO / 2f;
            _loadingTransitionSceneOp = null;
        }
    }

    public float GetLoadingPercent()
    {
        return m_loadingPercent;
    }

    public void ActivateSceneInitObject()
    {
        // Only an inactive remembered object is activated and then forgotten; an already active
        // one stays referenced.
        if (m_kSceneInitObject != null)
        {
            if (!m_kSceneInitObject.activeSelf)
            {
                m_kSceneInitObject.SetActive(true);
                m_kSceneInitObject = null;
            }
        }
    }

    public bool IsLoadingScene()
    {
        // Reports whether the loading UI object exists, not whether an async load is running.
        return _uiLoading != null;
    }

    public void ClearLoadingObject()
    {
        // Frees the loading UI; the next LoadScene of a real level creates it again.
        Destroy(_uiLoading);
        _uiLoading = null;
        Resources.UnloadUnusedAssets();
    }

    public ELevel GetCurScene()
    {
        return m_eCurScene;
    }

    public ShadowPool GetShadowPool()
    {
        return m_kShadowPoolScript;
    }

    public void SetBattlefield(Battlefield kBF)
    {
        m_kBattlefield = kBF;
    }
    public Battlefield GetBattlefield()
    {
        return m_kBattlefield;
    }

    public void SetFiefCameraCtrl(FiefCameraControl fsc)
    {
        m_kFiefCameraCtrl = fsc;
    }
    public FiefCameraControl GetFiefCameraCtrl()
    {
        return m_kFiefCameraCtrl;
    }

    // 0: Ok and 1: Cancel
    public void RequestQuitGame(int result)
    {
        if (result == 0)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// 请求更新
    /// </summary>
    /// <param name="result">0是更新，1是取消</param>
    public void RequestUpdateGame(int result)
    {
        if (result == 0)
        {
            Singleton<SdkInterface>.Instance().InstallNewGame();
        }
    }

    void _Debug()
    {
    }

    public void ApplyChannelAward()
    {
        StartCoroutine(Singleton<SdkInterface>.Instance().CallEnumerableSdkMethod());
    }

    public void OnUserLogout()
    {
        // Clears the SDK session, refreshes the launch ticket and logs out. Outside the login
        // scene it also marks Lua uninitialized, clears UI and effects, and asks Lua to load the
        // login level with true.
        Singleton<SdkInterface>.Instance().Data.IsSdkLogined = false;
        Singleton<SdkInterface>.Instance().Data.SdkUId = string.Empty;
        Singleton<SdkInterface>.Instance().Data.SdkSessionId = string.Empty;
        Singleton<SdkInterface>.Instance().CallSdkMethod(SdkExtensionMethod.RefreshLaunchTicket);
        LogUploader.Reload();
        Singleton<SYSServerSystem>.Instance().Logout();
		if (Game.Instance().GetCurScene() != ELevel.ELV_login)
		{
			Singleton<ScriptMgr>.Instance().initialized = false;
			MessageHelper.Broadcast(MessageName.MN_DestroyLoading);
			AudioPlayer.Instance().Stop(AUDIO_TYPE.AT_SCENE_BGM);
			Singleton<ScriptMgr>.Instance().CallLua("clear_ui");
	        Singleton<ScriptMgr>.Instance().CallLua("clear_screen_click_fx");
			Singleton<ScriptMgr>.Instance().CallLua("loadScene", (int)ELevel.ELV_login, true);
		}
    }

    #region Resources
    public void UnloadUnusedResources()
    {
        StartCoroutine("UnloadResources");
    }

    IEnumerator UnloadResources()
    {
        AsyncOperation op = Resources.UnloadUnusedAssets();
        // Polls each frame until the unload finishes; nothing runs afterwards.
        while (!op.isDone)
        {
            yield return null;
        }
    }
    #endregion

    #region BattleException

    IEnumerator _SendBattleException(int player_id, string battle_id, byte[] data)
    {
        // Posts a multipart form to the configured "dispatch_url", carrying the raw bytes as
        // "battle_exception" plus the player and battle ids. A failure is only logged, along with
        // the data length.
        WWWForm form = new WWWForm();
        form.AddField("enctype", "multipart/form-data");
        form.AddField("type", "BattleExc");
        form.AddBinaryData("data", data, "battle_exception", "application/octet-stream");
        form.AddField("pid", player_id);
        form.AddField("bid", battle_id);
        WWW www = new WWW(Singleton<GameCfgManager>.Instance().getUrl("dispatch_url"), form);
        
        yield return www;
        if (!www.isDone || !string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("SendBattleException failed."
                + "pid:" + player_id
                + "|battle_id:" + battle_id
                + "|data:" + data.Length);
        }
    }

    public void SendBattleException(int player_id, string battle_id, byte[] data)
    {
        StartCoroutine(_SendBattleException(player_id, battle_id, data));
    }

    #endregion


    #region logcat
    List<string> listLogs = new List<string>();
    string logFile = string.Empty;
    /// <summary>
    /// Seconds of real time between flushes of the buffered log lines.
    /// </summary>
    int logInterval = 5;

    public void StartLog()
    {
        logEnabled = true;
        var date = DateTime.Now;
        // Names the file by hour, minute and second, e.g. 14:05:09 gives "log_14_5_9".
        logFile = Path.Combine(Application.temporaryCachePath, string.Format("log/log_{0}_{1}_{2}", date.Hour, date.Minute, date.Second));
        
        string dir = Path.GetDirectoryName(logFile);
        if (Directory.Exists(dir))
        {
            string[] fileList = Directory.GetFiles(dir);
            long allFileSize = 0;
            for (int i = 0; i < fileList.Length; i++)
            {
                FileInfo fileInfo = new FileInfo(fileList[i] );
                allFileSize += fileInfo.Length;
            }
            // If the log folder holds more than 10 × 2^20 = 10,485,760 bytes, the whole folder is
            // deleted and then recreated below.
            if (allFileSize > (1 << 20) * 10)
            {
                Directory.Delete(dir, true);
            }
        }

        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
    }
    public void EndLog()
    {
        // Detaches the listener and drops pending lines. logEnabled stays true, so updateLog keeps
        // calling saveLog, which returns at once on an empty list.
        Application.logMessageReceived -= logListener;
        listLogs.Clear();
    }
    private void logListener(string condition, string stackTrace, LogType type)
    {
        // Kept only while StartLog's file logging drains them.
        if (logEnabled)
            listLogs.Add(condition + "\n" + stackTrace + "\n");
    }
    bool logEnabled = false;
    float lastSaveLogTime = 0;
    private void updateLog()
    {
        if (!logEnabled)
        {
            return;
        }
        // Throttles writes to one flush per logInterval seconds of real time.
        if (Time.realtimeSinceStartup - lastSaveLogTime < logInterval)
        {
            return;
        }
        lastSaveLogTime = Time.realtimeSinceStartup;
        saveLog();
    }

    private void saveLog()
    {
        if (listLogs.Count == 0) 
        {
            return;
        }

        // Creates the file first if needed, then appends each buffered line as UTF-8 and empties
        // the buffer.
        if (!File.Exists(logFile))
        {
            FileStream fs = new FileStream(logFile, FileMode.Create);
            fs.Close();
        }

        using (FileStream fileStream = new FileStream(logFile, FileMode.Append, FileAccess.Write, FileShare.Write))
        {
            for (int i = 0; i < listLogs.Count; i++)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(listLogs[i]);
                fileStream.Write(bytes, 0, bytes.Length);
            }
        }
        listLogs.Clear();
    }
    #endregion
}
