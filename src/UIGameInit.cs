/*
 * Runs the startup sequence as a small state machine. Start sets the state to LoginState_Start.
 * Update then loads the logo (unless it is turned off) and the login view, keeps the view hidden,
 * and moves to ShowLogo. ShowLogo counts down m_kSplashShowtime, destroys the logo, shows the
 * login view, and moves to Loading. No branch handles Loading, Init or Error, so after that Update
 * does nothing.
 */
using UnityEngine;


/// <summary>
/// 游戏资源更新和初始化过程中的时候，专门负责显示Loading画面和聊天信息的类。
/// 从本系统中提取出来，主要是为了方便调整、以及避免由于动态更新法案逐渐复杂而影响效率
/// </summary>
public class UIGameInit : MonoBehaviour 
{
	UILoginViewNew m_kPlaneLoginView;

    public GameObject m_kSplashRoot;
    public float m_kSplashShowtime = 3.5f;
	private bool _SkipShowLogo = false;

	private bool m_bConnect;
	private EUILoginState m_eStat;

	private GameObject m_FXGameObject = null;
	float m_fFXTime;

    void Awake()
    {
    }

	void Start() 
    {
        Game.bHideSplash = false;
        m_kSplashRoot.SetActive(false);
        // The flag is set to true right after the splash is hidden, so the Start state moves on
        // during the first Update.
        Game.bHideSplash = true;
        m_eStat = EUILoginState.LoginState_Start;
		
		_SkipShowLogo = Singleton<GameCfgManager>.Instance().DontShowLogo;
	}
	
	void Update()
	{
		
		if (m_eStat == EUILoginState.LoginState_Error)
		{
			return;
		}
		
		if (m_eStat == EUILoginState.LoginState_Init)
		{
			return;
		}
		// 隐藏LOGO需要很短一段时间，等待该过程完成后才开始进入下一个状态。如果提前开始，会有动画问题。
		if (m_eStat == EUILoginState.LoginState_Start)
		{
			if(Game.bHideSplash)
			{
				m_eStat = EUILoginState.LoginState_ShowLogo;
				//显示Logo动画。
				//播放Logo
				if (m_FXGameObject == null && !_SkipShowLogo)
				{
					m_FXGameObject = ResourceMgr.LoadUIResources ("UI/Prefab/UI_Logo_Prefab", false);
					m_fFXTime = m_kSplashShowtime;
					// A logo that fails to load is skipped.
					_SkipShowLogo = m_FXGameObject == null;
				}
				//显示Login界面。
				GameObject loginViewGo;

				if(Game.Instance().UseBuildInLogo)
				{
					// The built-in path loads the view from Unity Resources and raises the
					// UIRoot's maximum height. The other path loads it through ResourceMgr.
					Object prefab = Resources.Load("UI/Prefab/UI_Login_View");

					loginViewGo = (GameObject)GameObject.Instantiate(prefab);
					UIRoot uiRoot = loginViewGo.GetComponent<UIRoot>();
					if (uiRoot != null)
						uiRoot.maximumHeight = 4000;
					UnityEngine.Debug.Log("*** MJ ***, load internal ui login");
				}
				else
				{
					loginViewGo = ResourceMgr.LoadUIResources ("UI/Prefab/UI_Login_View", false);
				}


				if (loginViewGo == null)
				{
					// If the login view fails to load, the state moves to Error, and Update
					// returns at once on every later frame.
					m_eStat = EUILoginState.LoginState_Error;
					return;
				}
				else
				{
					// The view stays hidden until the logo countdown ends.
					loginViewGo.SetActive(false);
					m_kPlaneLoginView = loginViewGo.GetComponent<UILoginViewNew>();
				}
			}
		}
		// This is a separate if, so the state set above is handled in the same frame and the
		// countdown starts right away.
		if (m_eStat == EUILoginState.LoginState_ShowLogo)
		{
			if(m_FXGameObject != null || _SkipShowLogo)
			{
				m_fFXTime -= Time.deltaTime;
				//logo没有播放完是不能继续
				if(m_fFXTime > 0 && !_SkipShowLogo)
					return;

				Object.DestroyObject(m_FXGameObject);
				m_FXGameObject = null;
				
				//解决游戏初始化在logo还没出来时就已经完成，导致弹出公告在logo前面的问题
				Game.Instance().InitStartFlag = true;
				m_kPlaneLoginView.gameObject.SetActive(true);
				
				//Login系统更新服务器IP
				if(Game.Instance().IsInitialized)
				{
					// If the game finished initializing during the logo, server info is requested
					// again so that login gets current addresses.
					Game.Instance().UpdateServerInfoAgain();
				}	
			}
			m_eStat = EUILoginState.LoginState_Loading;
		}
	}
}
