/*
 * A debug panel that is kept when scenes load. One button shows or hides the panel. Another flips
 * the persisted CommandHelper_Flag in ConfigSystem and loads or destroys the command helper prefab
 * to match. A third clears the stored Account_MacID.
 */
using UnityEngine;


public class UIDebugBtn : MonoBehaviour
{
    public GameObject m_kBtnDebug;
    public GameObject m_kBtnCommand;
    public GameObject m_kNewCharacter;
    public GameObject m_kPanelDebug;
	public GameObject m_kCommand;

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        UIEventListener.Get(m_kBtnDebug).onClick += OnDebug;    
        UIEventListener.Get(m_kBtnCommand).onClick += OnCommand;
		
		UIEventListener.Get(m_kNewCharacter).onClick += OnResetUserID;
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnCommand(GameObject kGo)
    {
		// The old value is read before its negation is saved, and the branches below use the old
		// value. If it was false, the flag is now on and the prefab gets loaded.
		bool bFlag = Singleton<ConfigSystem>.Instance().GetBool(ConfigSystem.ConfigType.CommandHelper_Flag, false);
		Singleton<ConfigSystem>.Instance().SetBool(ConfigSystem.ConfigType.CommandHelper_Flag, !bFlag);

		if (!bFlag)
		{
			if (m_kCommand == null)
			{
				m_kCommand = ResourceMgr.LoadUIResources("UI/UI_CommandHelper_Prefab", false);
			}
		}
		else
		{
			if (m_kCommand != null)
			{
				GameObject.Destroy(m_kCommand);
				m_kCommand = null;
			}
		}

		UILabel label = m_kBtnCommand.GetComponentInChildren<UILabel>();
		if (label != null)
		{
			// The text comes from the old flag. If it was on (now off), the label reads "Help
			// off"; otherwise it reads "Help on". OnDebug uses the same mapping on the saved
			// value.
			label.text = bFlag ? "Help off" : "Help on";
		}

        // Running a command always closes the debug panel.
        m_kPanelDebug.SetActive(false);
    }
    
	private void OnDebug(GameObject kGo)
    {
        m_kPanelDebug.SetActive(!m_kPanelDebug.activeSelf);
		UILabel label = m_kBtnCommand.GetComponentInChildren<UILabel>();
		if (label != null)
		{
			bool bFlag = Singleton<ConfigSystem>.Instance().GetBool(ConfigSystem.ConfigType.CommandHelper_Flag, false);
			label.text = bFlag ? "Help off" : "Help on";
		}
    }

    private void OnResetUserID(GameObject kGo)
    {
		Singleton<ConfigSystem>.Instance().SetString(ConfigSystem.ConfigType.Account_MacID, string.Empty);
    }


}
