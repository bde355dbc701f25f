/*
 * Runs the login screen in two phases: while client startup runs, Update polls the shared GameInit
 * singleton each frame to show progress text, a progress bar, download confirmations and init
 * errors; once the state reaches CIS_Init_Finish, it reveals the login, server selection,
 * announcement and user-agreement controls. Login clicks go through _CheckCanLogin and then
 * SYSLogin.Login, and a spinner coroutine watches SYSLogin.IsAskingForLogin. Every text comes from
 * GetLocalString, which answers "N/A" until InitLocalStrings (run by Reload in Start) has filled
 * the table. Message listeners added in Start are removed in OnDestroy. A single message box is
 * shared by all prompts, and while it is open the startup polling is paused.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using LitJson;

// login界面，现在的功能是：登录，选服（平台服）
public class UILoginViewNew : MonoBehaviour
{	
	public GameObject m_kBtnLogin = null;		// 登录按钮
	public GameObject m_kBtnSelectServer = null;	// 选择服务器按钮
	public UITexture m_kLogo = null;
	public UISlider m_kSliderLoading;
	public UILabel m_kLabInitInfo;
	public GameObject m_kBtnAnnouncement = null;
	public GameObject m_kBtnAnnouncement2 = null;
	
	private GameObject m_kAnnouncement = null;
	private bool m_bAnnouncement = false;
	private GameObject m_kSelectServer = null;
	public UILabel m_kLabSelectServerName;		// 选择服务器名
	private bool m_bShowServerList = false;		// 是否显示服务器列表
	
	/// <summary>
	/// False while client startup is running; it picks which branch of Update runs, and Reload sets
	/// it back to false.
	/// </summary>
	private bool m_bFinish = false;
	private bool m_bDownload = false;
	private float m_fLastLoginTime = -100.0f;

	/// <summary>
	/// Last GameInit state this view has handled. Comparing it with the live state makes the label
	/// text change only on a transition.
	/// </summary>
	private CLIENT_INIT_STATE m_nInitState;
	private float m_iCurProgress;
	private float m_iTarProgress;
	private bool m_bIsAutoAnnoucementShowed = false;
	private bool m_bIsProgressBarShowed = false;
	private DownloadDesc desc;
	
	public GameObject m_kMsgBox;
	public GameObject m_kBtnConfirm;
	public UILabel m_kLabMsgBox;
	public GameObject m_kUpgradeReward;
	public UILabel m_kLabUpgradeRewardNum;
	
	/// <summary>
	/// Set by ShowMsgBox and cleared by HideMsgBox; while it is true _UpdateProccess returns at
	/// once, so a prompt is not rebuilt every frame.
	/// </summary>
	private bool m_bMsgBoxHasShow = false;
	private bool m_bIsVersionDisplayed = false;

	/// <summary>
	/// Localized strings keyed by the first field of each "key|value" line; filled by
	/// InitLocalStrings.
	/// </summary>
	private Dictionary<string, string> m_kConstStrings = new Dictionary<string, string>();
	public UILabel m_kLblConfirm;

	public UILabel m_kLblPkgVer;
	public UILabel m_kLblRevision;

	public GameObject m_kLoginRoot;				// 登录按钮的根
	public GameObject m_kYingyongbaoRoot;		// 应用宝logo的根
	public GameObject m_kQQLogin;				// qq登录
	public GameObject m_kWinXinLogin;			// 微信登录
	public bool m_bIsYingyongbao = false;		// 当前渠道是否是应用宝， 这有利于调试， 因为自动登录时， 应用宝渠道始终是false

	public GameObject m_kLogoff;
    /// <summary>
    /// PlayerPrefs key; 0 or absent means the user-agreement dialog has never been triggered on
    /// this device.
    /// </summary>
    const string m_sUserAgreementKey = "pp2_m_sUserAgreementKey";	// 标记新用户
    public GameObject m_kBtnUserAgreement;
    public UILabel m_kLblUserAgreement;
    public UIToggle m_kToggleUserAgreement;
    public GameObject m_kRootUserAgreement;
    bool m_bNeedShowUserAgreement = false;	// 是否需要弹出用户协议
	GameObject m_kUserAgreement = null;

	public UILabel m_kLblNotice;
    public UILabel m_kLblEnter;
    public UILabel m_kLblAnnoucement1;		// 公告按钮
    public UILabel m_kLblAnnoucement2;		// 公告按钮
    public UILabel m_kLblLogoff;
    public GameObject m_kFxCircle;			// 点击登录按钮的时候的转圈特效， 只在网络不好等待的时候使用

	/// <summary>
	/// Current WaitForLogin coroutine, kept so it can be stopped when the login request ends or the
	/// view reloads.
	/// </summary>
	Coroutine m_kWaitCoroutine = null;
	bool m_bIsDisplayingWaitingUI = false;  // 现在是否正在显示等待界面
	bool m_bIsUpgradeViewShowed = false;	// 升级界面是否已显示
	

    void Start ()
	{
		UIEventListener.Get(m_kBtnLogin).onClick += OnLogin;
		UIEventListener.Get(m_kBtnSelectServer).onClick += OnClickServerList;
		UIEventListener.Get(m_kBtnAnnouncement).onClick += OnClickBtnAnnouncement;
		UIEventListener.Get(m_kBtnAnnouncement2).onClick += OnClickBtnAnnouncement;
		UIEventListener.Get(m_kQQLogin).onClick += OnClickQQLogin;
		UIEventListener.Get(m_kWinXinLogin).onClick += OnClickWeiXinLogin;
		UIEventListener.Get(m_kLogoff).onClick += OnClickLogoff;
        UIEventListener.Get(m_kBtnUserAgreement).onClick += OnClickUserAgreement;
        EventDelegate.Add(m_kToggleUserAgreement.onChange, OnUserAgreementChange);
	   
		// Reload must run before the text below is set, because it fills the string table that
		// GetLocalString reads.
		Reload();
		
        // 需要弹出用户协议的情况：渠道有配置选项，是新用户(非新用户只要曾经弹过一次就假设已经同意了)
        m_bNeedShowUserAgreement = PlayerPrefs.GetInt(m_sUserAgreementKey, 0) == 0;
        if (m_bNeedShowUserAgreement)
        {
            PlayerPrefs.SetInt(m_sUserAgreementKey, 1);
        }

        // 拼界面上要显示的公告
		System.Text.StringBuilder sb_notice = new System.Text.StringBuilder();
        // Reads Notice1 to Notice4 and stops at the first missing key. For example, if Notice1 and
        // Notice2 exist and Notice3 does not, the label gets two lines joined by a newline, and
        // Notice4 is never read.
        for(int i = 1; i < 5; ++i)
        {
            string notice = GetLocalString("Notice" + i);
            if (!notice.Equals("N/A"))
            {
                if (i > 1)
                {
                    sb_notice.Append("\n");
                }
                sb_notice.Append(notice);
            }
            else
            {
                break;
            }
        }
        m_kLblNotice.text = sb_notice.ToString();

        // 一些固定的文字
        m_kLblEnter.text = GetLocalString("EnterGame");
        m_kLblLogoff.text = GetLocalString("LogOff");
        m_kLblUserAgreement.text = GetLocalString("UserAgreement");

		// Both the Yingyongbao and WeChat channels use the separate channel login root (QQ/WeChat
		// buttons) handled in updateYingyongbao.
		m_bIsYingyongbao = Singleton<SdkInterface>.Instance().Data.ChannelType == SdkSource.FL_Yingyongbao;
		if (!m_bIsYingyongbao)
		{
			m_bIsYingyongbao = Singleton<SdkInterface>.Instance().Data.ChannelType == SdkSource.FL_WeChat;
		}
	    AudioPlayer.Instance().Play(AUDIO_TYPE.AT_LOGIN_BGM, "Audio/City/audio_Login", true, 1.0f, null); // 登陆界面背景音乐
		
		MessageHelper.AddListener(MessageName.MN_RELOAD_LOGIN_VIEW, Reload);
		MessageHelper.AddListener(MessageName.MN_PARSE_SERVER_INFO_END, ReloadUI);
		MessageHelper.AddListener(MessageName.MN_SELECT_SERVER, OnSelectServer);
		MessageHelper.AddListener(MessageName.MN_NOTIFY_UPDATE_UAB, OnServerNotifyUpdateUAB);
		MessageHelper.AddListener<int>(MessageName.MN_NOTIFY_LOGIN_FAIL, OnPhpResponseErr);

		// Runs for the whole life of the view and polls the platform state every ten seconds.
		StartCoroutine(checkCmmState());
		if(Game.Instance().UseBuildInLogo)
		{
			Texture2D kTexture = Resources.Load("UI/Texture/Logo/Logo") as Texture2D;
            m_kLogo.mainTexture = kTexture;

			// 手动设置成已加载成功
			m_kLogo.m_bLoaded = true;
		}
		else
		{
			RenderUtility.LoadUITexture(m_kLogo, "UI/Texture/Logo/Logo", RenderUtility.MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED);
		}
    }
    
	// Update is called once per frame
    void Update()
    {
		// These three run every frame in both phases, before the phase branch.
		DisplayWaitingUI();
		OnConnectToLan();
		DisplayVersion();

		if (m_bFinish)
		{
			updateYingyongbao();
			updateLogin();
			
			// OnClickBtnAnnouncement hides the login button; it comes back once the announcement
			// has been closed through any path other than ShowAnnoucement(false).
			if (m_bAnnouncement && m_kAnnouncement != null && !m_kAnnouncement.activeSelf && m_kBtnLogin != null)
			{
				m_bAnnouncement = false;
				m_kBtnLogin.SetActive(true);
			}

            // Non-channel builds show the first-run agreement once the announcement is closed. The
            // check needs the announcement to have been loaded. Channel builds do this in
            // updateYingyongbao after SDK login.
            if (!m_bIsYingyongbao && m_kAnnouncement != null && !m_kAnnouncement.activeSelf && m_bNeedShowUserAgreement)
            {
                OnClickUserAgreement(m_kBtnUserAgreement);
                m_bNeedShowUserAgreement = false;
            }
		}
		else
		{
			_UpdateProccess();
		}
		
		// Back closes the topmost popup in the order announcement, server list, agreement. Only
		// when none is open does it go on to the quit handling.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			if (m_kAnnouncement != null && m_kAnnouncement.activeSelf)
			{
				m_kAnnouncement.SetActive(false);
			}
			else if (m_kSelectServer != null && m_kSelectServer.activeSelf)
			{
				m_kSelectServer.SetActive(false);
			}
            else if (m_kUserAgreement != null && m_kUserAgreement.activeSelf)
			{
				m_kUserAgreement.SetActive(false);
			}
			else
			{
				if(NeurosismSystem._startGame)
				{
					NeurosismSystem.Escape();
				}
				else
				{
					Singleton<ScriptMgr>.Instance().CallLua("confirm_quit");
				}
			}
		}

		
    }

	void OnDestroy()
	{
		// Clears the shared login-wait flag so that a view created later does not start with a
		// stale spinner state.
		Singleton<SYSLogin>.Instance().IsAskingForLogin = false;
		m_bIsDisplayingWaitingUI = false;
		
		AudioPlayer.Instance().Release((int)AUDIO_TYPE.AT_LOGIN_BGM); // 释放添加的音频
		MessageHelper.RemoveListener(MessageName.MN_RELOAD_LOGIN_VIEW, Reload);
		MessageHelper.RemoveListener(MessageName.MN_PARSE_SERVER_INFO_END, ReloadUI);
		MessageHelper.RemoveListener(MessageName.MN_SELECT_SERVER, OnSelectServer);
		MessageHelper.RemoveListener(MessageName.MN_NOTIFY_UPDATE_UAB, OnServerNotifyUpdateUAB);
		MessageHelper.RemoveListener<int>(MessageName.MN_NOTIFY_LOGIN_FAIL, OnPhpResponseErr);
	}

	
	/// <summary>
	/// Called every frame; does nothing until GameInit has an SvnVersion, then fills both labels
	/// once. For example, PV "1.2", SvnVersion "345" and a resV file holding "17" give the Revision
	/// text followed by "1.2-345(17)". The "(…)" part is dropped when the file is absent.
	/// </summary>
	void DisplayVersion()
	{
		if (m_bIsVersionDisplayed)
			return;

		if (string.IsNullOrEmpty(Singleton<GameInit>.Instance().SvnVersion))
			return;

		string pv = ResourceMgr.LoadText("PV");
		// 显示版本号
		m_kLblPkgVer.text = GetLocalString("PackageVersion") + Singleton<GameInit>.Instance().BuildInVersion.VersionString;
		string resVersion = ResourceMgr.LoadTextEx(Application.persistentDataPath, "resV");
		resVersion = resVersion == null ? string.Empty : ("(" + resVersion + ")");
		m_kLblRevision.text = GetLocalString("Revision")
			+ pv + "-" + Singleton<GameInit>.Instance().SvnVersion+resVersion;
		m_bIsVersionDisplayed = true;
	}
	
	/// <summary>
	/// Drives the startup phase. Once the message-box guard passes, the order is: update the label
	/// on a state change, show the announcement automatically, ask to confirm a download, handle
	/// errors (which return early), update the progress display, and finally detect that startup
	/// has finished.
	/// </summary>
	void _UpdateProccess()
	{
		if (m_bMsgBoxHasShow)
		{
			return;
		}
		
		if( m_nInitState != Singleton<GameInit>.Instance().State )
		{
			Debug.Log(string.Format("login view: {0} -> {1}.", m_nInitState, Singleton<GameInit>.Instance().State));
			m_nInitState = Singleton<GameInit>.Instance().State;
			switch( Singleton<GameInit>.Instance().State )
			{
			case CLIENT_INIT_STATE.ExtractAssets:
				m_kLabInitInfo.text = GetLocalString("ExtractAssets");
				break;
			case CLIENT_INIT_STATE.GetServerInfo:
				m_kLabInitInfo.text = GetLocalString("GetServerInfo");
				break;
			case CLIENT_INIT_STATE.CheckVersion:
				m_kLabInitInfo.text = GetLocalString("CheckVersion");
				break;
			case CLIENT_INIT_STATE.DownloadUabList:
				m_kLabInitInfo.text = GetLocalString("DownloadUabList");
				break;
			case CLIENT_INIT_STATE.DownloadUab:
				m_kLabInitInfo.text = GetLocalString("DownloadingUab");
				break;
			case CLIENT_INIT_STATE.DecompressUab:
				m_kLabInitInfo.text = GetLocalString("DecompressingUab");
				break;
			case CLIENT_INIT_STATE.GetAnnouncement:
				m_kLabInitInfo.text = GetLocalString("GetAnnouncement");
				break;
			case CLIENT_INIT_STATE.InitSystem:
				m_kLabInitInfo.text = GetLocalString("InitSystem");
				break;
			case CLIENT_INIT_STATE.CIS_Init_Finish:
				m_kLabInitInfo.text = GetLocalString("InitSystem");
				break;
			}
			
			// The bar is turned on the first time a state with measurable progress is seen, and it
			// stays on until onInitFinish or Reload.
			if (!m_bIsProgressBarShowed)
			{
				if (m_nInitState == CLIENT_INIT_STATE.ExtractAssets
					|| m_nInitState == CLIENT_INIT_STATE.DownloadUab
					|| m_nInitState == CLIENT_INIT_STATE.DecompressUab
					|| m_nInitState == CLIENT_INIT_STATE.InitSystem)
				{
					m_bIsProgressBarShowed = true;
					m_kSliderLoading.gameObject.SetActive(true);
				}
			}
			
		}

		// Depends on the order of the enum: the first frame with any state after GetAnnouncement
		// opens the announcement once.
		if (m_nInitState > CLIENT_INIT_STATE.GetAnnouncement && !m_bIsAutoAnnoucementShowed)
		{
			m_bIsAutoAnnoucementShowed = true;
			ShowAnnoucement(true);
			m_kBtnAnnouncement.SetActive(true);
			m_kBtnAnnouncement2.SetActive(true);
		}
		
		// The flag stays set until onClickConfirmToDownload clears it. The message-box guard above
		// stops the prompt being rebuilt while it is showing.
		if (Singleton<GameInit>.Instance().IsAskingToConfirmDownload)
		{
			long needsize = Singleton<GameInit>.Instance().GetDownloadDesc().TotalDownloadableSize - Singleton<GameInit>.Instance().GetDownloadDesc().CurrentDownloadSize;
			// Converts bytes for display. For example, 3,145,728 bytes is 3072 KB, which is above
			// 1024, so it shows "3.0MB". 512,000 bytes is 500 KB and shows "500.0KB".
			string unit = needsize / 1024 > 1024 ? "MB" : "KB";
			double size = ((needsize * 1.0) / 1024) > 1024 ? (needsize * 1.0) / 1024 / 1024 : (needsize * 1.0) / 1024;
			ShowMsgBox(string.Format(GetLocalString("NeedUpdateUab"),
					string.Format("{0:N1}{1}", size, unit)), 
			           true, GetLocalString("Confirm"), onClickConfirmToDownload);
		}
		
		if (Singleton<GameInit>.Instance().ErrorState != CLIENT_INIT_ERROR_STATE.None)
		{
			switch(Singleton<GameInit>.Instance().ErrorState)
			{
			case CLIENT_INIT_ERROR_STATE.FailedToAccessEntrance:
			case CLIENT_INIT_ERROR_STATE.FailedToAccessV:
			case CLIENT_INIT_ERROR_STATE.ZeroVersionInV:
			case CLIENT_INIT_ERROR_STATE.FailedToDownloadResList:
			case CLIENT_INIT_ERROR_STATE.FailedToDownloadRes:
				// The error code is shown as its integer value so it can be reported. Retry clears
				// the error and starts fetching server info again.
				ShowMsgBox(string.Format(GetLocalString("GetServerInfoFail"), (int)Singleton<GameInit>.Instance().ErrorState), true, GetLocalString("Retry"), onClickConfirmToInitAgain);
				break;
			case CLIENT_INIT_ERROR_STATE.VersionOld:
				// The upgrade view is not a message box, so this branch runs every frame;
				// showUpgradeView guards against loading it again.
				showUpgradeView();
				break;
			case CLIENT_INIT_ERROR_STATE.VersionNew:
				ShowMsgBox(GetLocalString("VersionNew"), true, GetLocalString("Confirm"), onClickConfirmToUpgrade);
				break;
			case CLIENT_INIT_ERROR_STATE.MinorVersionOld:
				showUpgradeView();
				break;
			case CLIENT_INIT_ERROR_STATE.FailedToAnalyzeLua:
				ShowMsgBox(string.Format(GetLocalString("InitSystemFail"), Singleton<GameInit>.Instance().AnalyzeError), true, GetLocalString("Confirm"), onClickQuit);
				break;
			case CLIENT_INIT_ERROR_STATE.WriteDownloadFileFailed:
				ShowMsgBox(string.Format(GetLocalString("WriteDownloadFileFailed"), Singleton<GameInit>.Instance().AnalyzeError), true, GetLocalString("Confirm"), onClickQuit);
				break;
			case CLIENT_INIT_ERROR_STATE.LackOfSpace:
				ShowMsgBox(string.Format(GetLocalString("LackOfSpace"), Singleton<GameInit>.Instance().AnalyzeError), true, GetLocalString("Confirm"), onClickConfirm);
				break;
			}
			// Progress and the finish check are skipped while any error is set.
			return;
		}
		
		// 进度条
		if (m_nInitState == CLIENT_INIT_STATE.ExtractAssets)
		{
			m_kLabInitInfo.text = GetLocalString("ExtractAssets") + Singleton<GameInit>.Instance().UnpackPercent + "%";
            m_kSliderLoading.value = ((float)Singleton<GameInit>.Instance().UnpackPercent) / 100;
		}
		else if (m_nInitState == CLIENT_INIT_STATE.DownloadUab)
		{
			desc = Singleton<GameInit>.Instance().GetDownloadDesc();

			string strProcess = string.Empty;
			if (desc.TotalDownloadableSize > 0)
			{
				// Example: current 5,242,880 bytes and total 20,971,520 bytes give "25%
				// 5.00MB/20.00MB". The percentage uses integer division, so it is truncated.
				strProcess = string.Format("{2}%  {0:N2}MB/{1:N2}MB", desc.CurrentDownloadSize / 1024f / 1024f, desc.TotalDownloadableSize / 1024f / 1024f, desc.CurrentDownloadSize * 100 / desc.TotalDownloadableSize);
			}
			
			m_kLabInitInfo.text = GetLocalString("DownloadingUab") + strProcess;
            m_kSliderLoading.value = ((float)desc.CurrentDownloadSize) / desc.TotalDownloadableSize;
		}
		else if (m_nInitState == CLIENT_INIT_STATE.DecompressUab)
		{
			m_kLabInitInfo.text = GetLocalString("DecompressingUab") + Singleton<GameInit>.Instance().UnpackPercent + "%";
            m_kSliderLoading.value = ((float)Singleton<GameInit>.Instance().UnpackPercent) / 100;
		}
		else if (m_nInitState == CLIENT_INIT_STATE.InitSystem)
		{
			m_kLabInitInfo.text = GetLocalString("InitSystem") + Game.Instance().InitLuaProcess + "%";
            m_kSliderLoading.value = ((float)Game.Instance().InitLuaProcess) / 100;
		}
		
		// Finishing needs the progress bar to have been shown, meaning at least one progress state
		// was seen after the last Reload. The m_bFinish check makes onInitFinish run only once.
		if (m_bIsProgressBarShowed && m_nInitState == CLIENT_INIT_STATE.CIS_Init_Finish && !m_bFinish)
		{
			onInitFinish();
		}
	}

	/// <summary>
	/// Loads the upgrade prefab at most once per view instance, because the VersionOld and
	/// MinorVersionOld errors call this every frame.
	/// </summary>
	void showUpgradeView()
	{
		if (m_bIsUpgradeViewShowed)
			return;
		
		GameObject go = ResourceMgr.LoadUIResources("UI/Prefab/UI_Upgrade_View");
		go.GetComponent<UIUpgradeView>().SetLabel(GetLocalString("ConfirmUpgrade"));
		m_bIsUpgradeViewShowed = true;
	}
	
	/// <summary>
	/// For channel builds only, switches between the channel logo root (before SDK login) and the
	/// normal login root (after it). The logo root is shown only when the announcement exists and
	/// is closed.
	/// </summary>
	void updateYingyongbao()
	{
		if (m_bIsYingyongbao)
		{
			if (Singleton<SdkInterface>.Instance().IsLogined())
			{
				if (m_kYingyongbaoRoot.activeSelf)
				{
					m_kYingyongbaoRoot.SetActive(false);
				}
				
				if (!m_kLoginRoot.activeSelf)
				{
					m_kLoginRoot.SetActive(true);
				}
                // The channel build shows the first-run agreement only after the SDK reports a
                // login.
                if (m_bNeedShowUserAgreement)
                {
                    OnClickUserAgreement(m_kBtnUserAgreement);
                    m_bNeedShowUserAgreement = false;
                }
			}
			else
			{
				if (!m_kYingyongbaoRoot.activeSelf && m_kAnnouncement != null && !m_kAnnouncement.activeSelf)
				{
					m_kYingyongbaoRoot.SetActive(true);
				}
				
				if (m_kLoginRoot.activeSelf)
				{
					m_kLoginRoot.SetActive(false);
				}
			}
		}
	}
	// 自动登录帐号逻辑
	void updateLogin() 
	{
		// OnLogin sets IsAutoLogin. When the SDK reports a login, this spends the flag once and
		// calls Login(0) again, so a login that was waiting on the SDK goes ahead.
		if (Singleton<SYSLogin>.Instance().IsAutoLogin && Singleton<SdkInterface>.Instance().IsLogined())
		{
			Singleton<SYSLogin>.Instance().IsAutoLogin = false;
			Singleton<SYSLogin>.Instance().Login(0);
		}
	}
	bool isCmmOpenDialogShowed = false;
	// 检查联运平台的状态
	System.Collections.IEnumerator checkCmmState()
	{
		while (true)
		{
			if (Game.Instance().IsInitialized 
				&& Game.Instance().GetCurScene() == ELevel.LVL_Start && !isCmmOpenDialogShowed 
				&& Singleton<SYSServerSystem>.Instance().GetConnectionInfo().state == ConnectionState.Maintainance)
			{
				// The downloader is disposed after each attempt, so each poll makes a new one.
				using (HttpDownloader hd = new HttpDownloader())
				{

					yield return hd.Download(Singleton<GameCfgManager>.Instance().getUrl("cmm_state_url"), false);

					if (hd.IsDone && hd.GetDataAsText() != "")
					{
						JsonData jd = JsonMapper.ToObject(hd.GetDataAsText());
						int state = (int)jd["state"];
						if (state != ConnectionState.Maintainance)
						{
							// 弹出提示框， 说联运平台开启
							ShowMsgBox(GetLocalString("CmmOpen"), true, GetLocalString("Confirm"), OnClickReloadScene);

							// 隐藏公告和服务器列表
							ShowAnnoucement(false);
							ShowSelectServers(false);

							isCmmOpenDialogShowed = true;
						}
					}
				}
			}

			// 十秒钟检查一次
			yield return new WaitForSeconds(10);
		}
		
	}
	
	/// <summary>
	/// Switches the view to the login phase: it hides the progress display, shows the action
	/// buttons, picks the starting server and applies the ini switch that hides the user agreement.
	/// </summary>
	void onInitFinish()
	{
		m_bFinish = true;
		m_kLabInitInfo.text = string.Empty;
		
		ConnectionInfo ci = Singleton<SYSServerSystem>.Instance().GetConnectionInfo();
		if( ci.state == ConnectionState.Maintainance )
		{
			Singleton<SYSServerSystem>.Instance().ResetServerState(ConnectionState.Maintainance);
		}

		m_kSliderLoading.gameObject.SetActive(false);
		m_kLabInitInfo.text = string.Empty;
		m_kBtnLogin.SetActive(true);
		m_kBtnSelectServer.SetActive(true);
		m_kBtnAnnouncement.SetActive(true);
		m_kBtnAnnouncement2.SetActive(true);
		InitSelectedServer();

        // 废弃用户协议的情况
        bool bShowUserAgreement = true;
        // A non-zero login/hide_user_agreement value hides the agreement row and cancels the
        // pending first-run dialog.
        int iHideUserAgreement = Singleton<UT_IniConfigSystem>.Instance().GetIntValue("login", "hide_user_agreement", 0);
        if (iHideUserAgreement != 0)
        {
            bShowUserAgreement = false;
            m_bNeedShowUserAgreement = false;
        }
        m_kRootUserAgreement.SetActive(bShowUserAgreement);

		m_bFinish = true;
		// Channel builds begin with both roots hidden and the log-off button shown;
		// updateYingyongbao picks the root from the next frame on.
		if (m_bIsYingyongbao)
		{
			m_kYingyongbaoRoot.SetActive(false);
			m_kLoginRoot.SetActive(false);
			m_kLogoff.SetActive(true);
		}
	}
	
	/// <summary>
	/// Uses the saved server id first, then the server list's default id. If neither resolves, it
	/// shows the prompt text and leaves SelectServerID unchanged.
	/// </summary>
	void InitSelectedServer()
	{
		int defaultID = Singleton<ConfigSystem>.Instance().GetInt(ConfigSystem.ConfigType.Account_GameServerID);
		OneServerInfo osi = Singleton<SYSServerSystem>.Instance().GetServerInfo(defaultID);
		if(null == osi)
		{
			osi = Singleton<SYSServerSystem>.Instance().GetServerInfo(Singleton<SYSServerSystem>.Instance().DefaultServerId);
		}
		if(osi != null)
		{
			m_kLabSelectServerName.text = osi.name;
			Singleton<SYSServerSystem>.Instance().SelectServerID = osi.id;
		}
		else
		{
			m_kLabSelectServerName.text = GetLocalString("SelectServer");
		}
	}

	/// <summary>
	/// Checks in this order: game initialized, agreement toggle ticked, then the selected server is
	/// not in maintenance unless the client is on the LAN. The last two show a box with a button
	/// that clears ErrorState.
	/// </summary>
	bool _CheckCanLogin()
	{
		if (!Game.Instance().IsInitialized)
		{
			return false;
		}
		if (!m_kToggleUserAgreement.value)
		{
			ShowMsgBox(GetLocalString("NeedUserAgreement"), true, GetLocalString("Confirm"), onClickConfirm);
			return false;
		}
		
		m_fLastLoginTime = Time.time;
		
		OneServerInfo osi = Singleton<SYSServerSystem>.Instance().GetServerInfo(Singleton<SYSServerSystem>.Instance().SelectServerID);
		if (osi != null && osi.state == ConnectionState.Maintainance && !Singleton<SYSServerSystem>.Instance().BeConnectLan)
		{
			ShowMsgBox(GetLocalString("ServerMantainance"), true, GetLocalString("Confirm"), onClickConfirm);
			return false;
		}
		
		return true;
	}
	
	void OnLogin(GameObject go)
	{
		Debug.Log("OnLogin Click");
		if (!_CheckCanLogin())
		{
			return;
		}
		
		// Disables the button's collider for 2 seconds to block repeated taps.
		StartCoroutine(DisableBtnLogin());
		
		Singleton<SYSLogin>.Instance().IsAutoLogin = true;
	
		Singleton<SYSLogin>.Instance().Login(0);
		// Clearing this lets DisplayWaitingUI start a new spinner coroutine on the next frame if
		// the login is waiting for a response.
		m_bIsDisplayingWaitingUI = false;
	}
	
	/// <summary>
	/// Reacts to edges of SYSLogin.IsAskingForLogin. When it turns true, any old WaitForLogin is
	/// stopped and a new one starts. When it turns false, the coroutine is stopped and the spinner
	/// hidden.
	/// </summary>
	void DisplayWaitingUI()
	{
		if (!m_bIsDisplayingWaitingUI && Singleton<SYSLogin>.Instance().IsAskingForLogin)
		{
			if (m_kWaitCoroutine != null)
			{
				StopCoroutine(m_kWaitCoroutine);
			}
			m_kWaitCoroutine = StartCoroutine(WaitForLogin());
			m_bIsDisplayingWaitingUI = true;
		}
		
		if (m_bIsDisplayingWaitingUI && !Singleton<SYSLogin>.Instance().IsAskingForLogin)
		{
			if(m_kWaitCoroutine != null)
			{
				StopCoroutine(m_kWaitCoroutine);
			}
			m_kFxCircle.SetActive(false);
			m_bIsDisplayingWaitingUI = false;
		}
	}
	
	void OnClickServerList(GameObject go)
	{
		_SetShowServerList(!m_bShowServerList);
	}
	
	void _SetShowServerList(bool bShow)
	{
		ShowSelectServers(bShow);
	}
	
	/// <summary>
	/// m_bAnnouncement becomes true here, which is how Update knows to bring the login button back
	/// after the announcement is closed.
	/// </summary>
	void OnClickBtnAnnouncement(GameObject go)
	{
		ShowAnnoucement(true);
		
		m_kBtnLogin.SetActive(false);
		m_kYingyongbaoRoot.SetActive(false);
	}
	
	void onClickConfirmToDownload(GameObject go)
	{
		// Clearing the flag lets GameInit continue with the download and stops _UpdateProccess
		// from asking again.
		Singleton<GameInit>.Instance().IsAskingToConfirmDownload = false;
		HideMsgBox();
	}
	
	void onClickConfirmToUpgrade(GameObject go)
	{
		Game.Instance().RequestUpdateGame(0);
	}
	
	void onClickConfirmToInitAgain(GameObject go)
	{
		// ErrorState is cleared before the box is hidden; otherwise the next frame would find the
		// error and show the box again.
		Singleton<GameInit>.Instance().ResetResourceUrl();
		Singleton<GameInit>.Instance().ErrorState = CLIENT_INIT_ERROR_STATE.None;
		HideMsgBox();
		Game.Instance().UpdateServerInfoAgain();
	}
	
	void onClickConfirm(GameObject go)
	{
		// Also used by prompts unrelated to startup; clearing ErrorState there has no effect
		// unless an init error is set.
		Singleton<GameInit>.Instance().ErrorState = CLIENT_INIT_ERROR_STATE.None;
		HideMsgBox();
	}

	void onClickQuit(GameObject go)
	{
		Application.Quit();
	}

	void OnClickQQLogin(GameObject go)
	{
		if (!this._CheckCanLogin())
			return;
		// Same checks as the main button, then asks the SDK to log in with the "qq" provider
		// argument.
		Singleton<SdkInterface>.Instance().CallSdkMethod(SdkExtensionMethod.LoginAlternative, new object[] {"qq"});
	}

	void OnClickWeiXinLogin(GameObject go)
	{
		if (!this._CheckCanLogin())
			return;
		Singleton<SdkInterface>.Instance().CallSdkMethod(SdkExtensionMethod.LoginAlternative, new object[] {"wx"});
	}

	void OnClickLogoff(GameObject go)
	{
		// 调用logout
		Singleton<SdkInterface>.Instance().Logout();
	}
	
	/// <summary>
	/// Static, so it outlives this view. It is loaded once when the client is on the LAN, and
	/// Reload destroys its debug panel.
	/// </summary>
	static GameObject m_kCommandObj = null;

	void OnClickReloadScene(GameObject go)
	{
		Game.Instance().LoadScene(ELevel.LVL_Start, true);
	}

	// 从本地资源加载字符串常量
	void InitLocalStrings()
	{
		m_kConstStrings.Clear();
		string sStrings = ResourceMgr.LoadText(I18nResourcesMgr.GetStringsName());
		if(!string.IsNullOrEmpty(sStrings))
		{
			StringReader reader = new StringReader(sStrings);
			
			string line;
			char[] splitChar = { '|' };
			while( (line = reader.ReadLine()) != null )
			{
				if (!string.IsNullOrEmpty(line))
				{
					string[] fields = line.Split(splitChar);
					if( fields.Length >= 2 && !m_kConstStrings.ContainsKey(fields[0]))
					{
						m_kConstStrings.Add(fields[0], fields[1]);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A literal backslash-n in the data becomes a real newline. A missing key gives "N/A", which
	/// Start uses to find the end of the notice list.
	/// </summary>
	public string GetLocalString(string key)
	{
		if (m_kConstStrings != null && m_kConstStrings.ContainsKey(key))
		{
			return m_kConstStrings[key].Replace("\\n", "\n");
		}
		return "N/A";
	}
	
	// 是否连接到了luantest服务器
	void OnConnectToLan()
	{
		if (m_kCommandObj == null && Singleton<SYSServerSystem>.Instance().BeConnectLan)
		{
			m_kCommandObj = ResourceMgr.LoadUIResources("UI/Prefab/UI_Command_Prefab", false);
		}
	}
	
	/// <summary>
	/// Does nothing unless the button has both a UITexture and a BoxCollider.
	/// </summary>
	System.Collections.IEnumerator DisableBtnLogin()
	{
		UITexture _btn_tex = m_kBtnLogin.GetComponent<UITexture>();
		BoxCollider _btn_collider = m_kBtnLogin.GetComponent<BoxCollider>();
		if (_btn_tex != null && _btn_collider != null)
		{
			_btn_collider.enabled = false;
			
			yield return new WaitForSeconds(2.0f);
			
			_btn_collider.enabled = true;
		}
	}
	
	
	// 点击登录按钮， 等待服务器响应的转圈效果 , 和提示弹框
	System.Collections.IEnumerator WaitForLogin()
	{
		int stamp = m_iNotifyUpdateUABTimes;
		yield return new WaitForSeconds(0.4f);

		if (m_kMsgBox.activeSelf)
		{
			yield break;
		}

		if (stamp != m_iNotifyUpdateUABTimes)
		{
			yield break;
		}

		// 开始显示转圈
		m_kFxCircle.SetActive(true);
		float cur_time = Time.time;
		while(Time.time - cur_time < 5.0f)
		{
			if(m_kMsgBox.activeSelf || stamp != m_iNotifyUpdateUABTimes)
			{
				break;
			}
			yield return null;
		}

		// 结束转圈
		m_kFxCircle.SetActive(false);

		if (stamp == m_iNotifyUpdateUABTimes)
		{
			if(!m_kMsgBox.activeSelf)	// 转了5秒， 还没有什么事发生， 就提示一条网络不好的消息
			{
				ShowMsgBox(GetLocalString("ConnectServerFail"), true, GetLocalString("Confirm"), HideMsgBox);
			}
		}
	}
	/// <summary>
	/// Adapter so HideMsgBox can serve as a button's VoidDelegate.
	/// </summary>
	void HideMsgBox(GameObject go)
	{
		HideMsgBox();
	}

	/// <summary>
	/// Assigns the click handler with '=', replacing any earlier one. When bConfirm is false the
	/// button is hidden but its old handler stays. The reward panel is turned on only when
	/// ErrorState is VersionOld at the moment of the call.
	/// </summary>
	void ShowMsgBox(string strContent, bool bConfirm = false, string strConfirm = "", UIEventListener.VoidDelegate confirmDelegate = null)
	{
		m_bMsgBoxHasShow = true;
		m_kLabMsgBox.text = strContent;
		if (bConfirm)
		{
			m_kLblConfirm.text = strConfirm;
			UIEventListener.Get(m_kBtnConfirm).onClick = confirmDelegate;
		}
		m_kBtnConfirm.SetActive(bConfirm);
		if (Singleton<GameInit>.Instance().ErrorState == CLIENT_INIT_ERROR_STATE.VersionOld)
		{
			m_kLabUpgradeRewardNum.text = GetLocalString("VersionUpgradeReward");
			m_kUpgradeReward.SetActive(true);
		}
		m_kMsgBox.SetActive(true);
	}

	void HideMsgBox()
	{
		m_bMsgBoxHasShow = false;
		m_kMsgBox.SetActive(false);
	}

	/// <summary>
	/// Loads the announcement prefab on the first show and reuses it after that. Reload destroys
	/// it, so the next show loads it again with fresh default content.
	/// </summary>
	public void ShowAnnoucement(bool show)
	{
		if (show)
		{
			if (m_kAnnouncement == null)
			{
				m_kAnnouncement = ResourceMgr.SyncLoadResource("UI/Prefab/UI_Announcement");		// 公告
				UIAnnouncement announcement = m_kAnnouncement.GetComponent<UIAnnouncement>();
				announcement.SetDefaultContent(GetLocalString("AnnoucementTitle"), GetLocalString("AnnoucementDefaultContent"));
			}
			m_kAnnouncement.SetActive(true);
		}
		else
		{
			if (m_kAnnouncement != null)
			{
				m_kAnnouncement.SetActive(false);
			}
		}
		
		m_bAnnouncement = show;
	}

	/// <summary>
	/// Loads the server list prefab on the first show and reuses it until Reload destroys it.
	/// </summary>
	public void ShowSelectServers(bool show)
	{
		if (show)
		{
			if (m_kSelectServer == null)
			{
				m_kSelectServer = ResourceMgr.SyncLoadResource("UI/Prefab/UI_Select_Server");
			}
			m_kSelectServer.SetActive(true);
		}
		else
		{
			if (m_kSelectServer != null)
			{
				m_kSelectServer.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Handler for MN_SELECT_SERVER. If the selected id is not in the server list, it falls back to
	/// the saved or default server.
	/// </summary>
	void OnSelectServer()
	{
		int iSelectSevrverId = Singleton<SYSServerSystem>.Instance().SelectServerID;
		OneServerInfo kInfo = Singleton<SYSServerSystem>.Instance().GetServerInfo(iSelectSevrverId);
		
		if (kInfo != null)
		{
			m_kLabSelectServerName.text = kInfo.name;
		}
		else
		{
			InitSelectedServer();
		}
	}

	int m_iNotifyUpdateUABTimes = 0;
	
	/// <summary>
	/// Works as a change stamp: WaitForLogin compares its snapshot with this count to tell whether
	/// an update notification arrived during the wait.
	/// </summary>
	void OnServerNotifyUpdateUAB()
	{
		++m_iNotifyUpdateUABTimes;
	}

	/// <summary>
	/// Handler for MN_PARSE_SERVER_INFO_END. It reloads the string table, which may now hold
	/// server-provided text, and refreshes the fixed labels.
	/// </summary>
	void ReloadUI()
	{
		InitLocalStrings();
		
		m_kLblAnnoucement1.text = GetLocalString("Annoucement");
		m_kLblAnnoucement2.text = GetLocalString("Annoucement");
		
		m_kLblEnter.text = GetLocalString("EnterGame");
		m_kLblLogoff.text = GetLocalString("LogOff");
        m_kLblUserAgreement.text = GetLocalString("UserAgreement");

		m_kBtnAnnouncement.SetActive(true);
	}

	// 重载，清理界面中的值， 消除界面之前的不好的状态
	void Reload()
	{
		InitLocalStrings();
		
		m_kMsgBox.SetActive(false);

		if( m_kSelectServer != null )
		{
			DestroyObject(m_kSelectServer);
			m_kSelectServer = null;
		}
		if( m_kAnnouncement != null )
		{
			DestroyObject(m_kAnnouncement);
			m_kAnnouncement = null;
		}
		if( m_kUserAgreement != null )
		{
			DestroyObject(m_kUserAgreement);
			m_kUserAgreement = null;
		}
		
		if (m_kWaitCoroutine != null)
		{
			StopCoroutine(m_kWaitCoroutine);
			m_kWaitCoroutine = null;
		}
		
		m_kBtnSelectServer.SetActive(false);
		m_kBtnLogin.SetActive(false);
		m_kLogoff.SetActive(false);
		m_kBtnAnnouncement.SetActive(false);
		m_kBtnAnnouncement2.SetActive(false);
		m_kSliderLoading.gameObject.SetActive(false);
        m_kSliderLoading.value = 0;
        m_bIsProgressBarShowed = false;
		
		
        m_kRootUserAgreement.SetActive(false);
		
		// 设置客户端版本
		string pv = ResourceMgr.LoadText("PV");
		string buildIn = string.Empty;
		m_kLblPkgVer.text = buildIn;
		m_kLabInitInfo.text = string.Empty;

		m_kLblConfirm.text = GetLocalString("Confirm");

		m_bAnnouncement = false;
		
		// Starting from CIS_Start makes the next comparison with GameInit's state count as a
		// transition, so the label is refreshed.
		m_nInitState = CLIENT_INIT_STATE.CIS_Start;
		m_iCurProgress = 0;
		m_iTarProgress = 0;
		m_bFinish = false;
		m_bIsVersionDisplayed = false;
		m_bIsAutoAnnoucementShowed = false;

		if (m_kCommandObj != null)
		{
			CommandHelper commandHelper = m_kCommandObj.GetComponent<CommandHelper>();
			if(commandHelper!=null)	
			{
				commandHelper.DestroyDebugPanel();
			}
			else
			{
				Debug.LogError("_commandHelper not exist");
			}
		}
	}

    /// <summary>
    /// Loads the agreement prefab once and reuses it; Reload destroys it.
    /// </summary>
    void OnClickUserAgreement(GameObject go)
    {
        if (m_kUserAgreement == null)
        {
            m_kUserAgreement = ResourceMgr.LoadUIResources("UI/Prefab/UI_UserAgreements");
        }
        m_kUserAgreement.SetActive(true);
    }

    /// <summary>
    /// Greys every UIWidget under the login button while the toggle is off. Clicks are still
    /// handled, and _CheckCanLogin refuses them with a prompt.
    /// </summary>
    void OnUserAgreementChange()
    {
        bool bImGrey = !m_kToggleUserAgreement.value;
        var widgets = m_kBtnLogin.GetComponentsInChildren<UIWidget>();
        if (widgets != null)
        {
            for (int i = 0; i < widgets.Length; ++i)
            {
                widgets[i].Greyed = bImGrey;
            }
        }
    }

	/// <summary>
	/// Only the too-many-accounts code gets a message; other failure codes are ignored here.
	/// </summary>
	void OnPhpResponseErr(int state)
	{
		if (state == (int)SYSLogin.LoginResponseState.STATE_ERR_TOO_MANY_ACCOUNT)
		{
			ShowMsgBox(GetLocalString("LoginFailManyAccount"), true, GetLocalString("Confirm"), HideMsgBox);
		}
	}
}
