/*
 * Runs a hidden developer overlay that survives scene loads. While the client reports a LAN
 * connection, a downward swipe near the right screen edge toggles the command panel. Its buttons
 * toggle a readout of configuration URLs and last errors drawn in OnGUI, lazily load a debug panel
 * prefab, and rotate a notch preview between two sides. Closing the command panel also hides the
 * debug panel.
 */
using UnityEngine;
using System.Text;

public class CommandHelper : MonoBehaviour
{
    /// <summary>
    /// Created on first use by OnClickDebugBtn and cleared by DestroyDebugPanel, so null means it
    /// is not loaded yet.
    /// </summary>
    private GameObject m_kDebugPanel = null;
    public GameObject m_kDebugBtn = null;
    public GameObject m_kHelpBtn = null;
    public GameObject m_kCommandPanel = null;

    // iphone X
    public GameObject m_kIphoneX = null;
    public GameObject m_kIphoneXBtn = null;

    /// <summary>
    /// 帮助文字
    /// </summary>
    private bool m_bShowHelp = false;
    private GUIStyle m_kFontGuiStyle = null;

    public UILabel m_kFPS;

    private Vector3 m_kStartPos = Vector3.zero;
    private Vector3 m_kEndPos = Vector3.zero;

    void Awake()
    {
        m_kDebugPanel = null;
        if(m_kCommandPanel!=null)
            m_kCommandPanel.SetActive(false);

        // Keeps this object alive across scene changes, together with the debug panel parented
        // under it.
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        UIEventListener.Get(m_kDebugBtn).onClick = OnClickDebugBtn;
        UIEventListener.Get(m_kHelpBtn).onClick = OnClickHelpBtn;
        // iphone X
        UIEventListener.Get(m_kIphoneXBtn).onClick = OnClickiPhoneXBtn;

        m_kFontGuiStyle = new GUIStyle();
        m_kFontGuiStyle.normal.background = null;
        m_kFontGuiStyle.normal.textColor = new Color(1, 0, 0);
        m_kFontGuiStyle.fontSize = 25;
        m_kFontGuiStyle.wordWrap = true;
    }

    void Update()
    {
        // Swipe detection is off entirely unless the server system reports a LAN connection.
        if (!Singleton<SYSServerSystem>.Instance().BeConnectLan)
        {
            return;
        }
        if (Input.touchCount > 0)
        {
            if(Input.GetTouch(0).phase == TouchPhase.Began)
            {
                _setStartPos();
            }else if(Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                _check();
            }
        }
    }

    void OnGUI()
    {
        if(this.m_bShowHelp && m_kCommandPanel.activeSelf)
        {
            // Shows the smoothed frame rate: a smoothDeltaTime of 0.02 seconds reads as 50.
            m_kFPS.text = (1/Time.smoothDeltaTime).ToString();
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("res_url:{0}\nchanel:{1}|v:{2}\n", Singleton<GameCfgManager>.Instance().ResourceRootUrl,
                                                        (int)Singleton<SdkInterface>.Instance().Data.ChannelType,
                                                        Singleton<GameCfgManager>.Instance().MajorVersionUrl );

            sb.AppendFormat( "download_url:{0}\n", Singleton<GameCfgManager>.Instance().InstallationUrl );
            sb.AppendFormat( "announcement_url:{0}\n", Singleton<GameCfgManager>.Instance().AnnouncementUrl );
            if(!string.IsNullOrEmpty(Singleton<GameInit>.Instance().LastErrorMsg1)) {
                sb.AppendFormat("LastErrorMsg1:{0}\n", Singleton<GameInit>.Instance().LastErrorMsg1);
            }
            if(!string.IsNullOrEmpty(Singleton<GameInit>.Instance().LastErrorMsg2)) {
                sb.AppendFormat("LastErrorMsg2:{0}\n", Singleton<GameInit>.Instance().LastErrorMsg2);
            }

            // Drawn from y = 20 across the whole screen in the red, 25-point, wrapping style built
            // in Start.
            GUI.Label(new Rect(0, 20, Screen.width, Screen.height), sb.ToString(), m_kFontGuiStyle);
        }

    }

    void _setStartPos()
    {
        m_kStartPos = Input.mousePosition;
    }
    void _check()
    {
        m_kEndPos = Input.mousePosition;
        // Both ends must lie in the right fifth of the screen, and the touch must end more than 50
        // pixels lower than it began; on a 1000-pixel-wide screen, (900, 600) to (920, 500)
        // toggles the panel.
        if (m_kEndPos.x > (0.8 * Screen.width) && m_kStartPos.x > (0.8 * Screen.width) && (m_kStartPos.y - m_kEndPos.y) > 50)
        {
            m_kCommandPanel.SetActive(!m_kCommandPanel.activeSelf);
            if(!m_kCommandPanel.activeSelf && null != m_kDebugPanel
                && m_kDebugPanel.activeSelf)
            {
                m_kDebugPanel.SetActive(false);
            }
        }
        // Resets the start point for the next comparison.
        m_kStartPos = Input.mousePosition;
    }

    void OnClickHelpBtn(GameObject go)
    {
        this.m_bShowHelp = !this.m_bShowHelp;
    }

    void OnClickDebugBtn(GameObject go)
    {
        if(null == m_kDebugPanel)
        {
            // Before the game finishes initialising, the click does nothing and the prefab stays
            // unloaded.
            if (!Game.Instance().IsInitialized) 
            {
                return;
            }
            m_kDebugPanel = ResourceMgr.SyncLoadResource(
                "UI/Prefab/UI_DebugBtn_Prefab", true, false);
            // Parented under this object with unit scale and zero offset.
            m_kDebugPanel.transform.parent = transform;
            m_kDebugPanel.transform.localScale = Vector3.one;
            m_kDebugPanel.transform.localPosition = Vector3.zero;
        }
        
        if(null != m_kDebugPanel)
        {
            m_kDebugPanel.SetActive(true);
        }
    }

    #region iphone X
    EDirectionType notchDirection;
    void OnClickiPhoneXBtn(GameObject go) {
        // Any state other than DT_LEFT, including the field's default, switches to DT_LEFT with no
        // rotation; DT_LEFT switches to DT_RIGHT with a half-second tween to 180 degrees.
        if(notchDirection == EDirectionType.DT_LEFT) {
            notchDirection = EDirectionType.DT_RIGHT;
            TweenRotation.BeginEaseInOut(m_kIphoneX, 0.5f, Quaternion.Euler(0, 0, 180));
        } else {
            notchDirection = EDirectionType.DT_LEFT;
            TweenRotation.BeginEaseInOut(m_kIphoneX, 0.5f, Quaternion.Euler(0, 0, 0));
        }
    }
    #endregion

    public void DestroyDebugPanel()
    {
        if (null != m_kDebugPanel)
        {
            GameObject.Destroy(m_kDebugPanel);
            m_kDebugPanel = null;
        }
    }
}
