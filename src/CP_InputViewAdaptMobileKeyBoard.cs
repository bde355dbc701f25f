/*
 * While the linked UIInput is selected, raises _adaptPanelRt by the on-screen keyboard height,
 * converted from pixels to a 640-unit-high UI space. When the input loses selection, it restores
 * the panel's local position as it was saved in Start. Create adds the component and sets the
 * input. _adaptPanelRt must be assigned before Start runs, because Start reads its position.
 */
using UnityEngine;

public class CP_InputViewAdaptMobileKeyBoard : MonoBehaviour 
{
    public UIInput              m_kInput    ; 
    private Vector2             _adaptPanelOriginPos;
    public Transform            _adaptPanelRt ;
    private float               RESOULUTION_HEIGHT = 640f;

    public static CP_InputViewAdaptMobileKeyBoard Create (GameObject attachRoot, UIInput inputField)  
    {
        CP_InputViewAdaptMobileKeyBoard kRes = null ;
        kRes = attachRoot.AddComponent<CP_InputViewAdaptMobileKeyBoard>() ;

        kRes.m_kInput = inputField ;

        return kRes ;
    }                                   
    
    void Start () 
    {
        // Replaces any existing onSelect handler on the input's listener rather than adding to it.
        UIEventListener.Get(m_kInput.gameObject).onSelect = OnProcessSelectStatus ;
        _adaptPanelOriginPos = _adaptPanelRt.localPosition ;
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Runs every frame while the input is selected, so the panel follows changes in keyboard
        // height.
        if(m_kInput && _adaptPanelRt && m_kInput.isSelected)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Example: a 540-pixel keyboard on a 1080-pixel-high screen gives 540 * 640 / 1080
                // = 320 units.
                float _androidKeyboardHeight = AndroidGetKeyboardHeight() * RESOULUTION_HEIGHT / Screen.height;
                // This replaces the whole local position, so x and z are 0 until deselection
                // restores the saved origin.
                _adaptPanelRt.localPosition = Vector3.up * _androidKeyboardHeight;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                float _ioskeyboardHeight = IOSGetKeyboardHeight() * RESOULUTION_HEIGHT / Screen.height;
                _adaptPanelRt.localPosition = Vector3.up * _ioskeyboardHeight;
            }
        }
	}

    /// <summary>
    /// Only losing selection is handled. Gaining selection is left to Update.
    /// </summary>
    private void OnProcessSelectStatus(GameObject obj, bool status)
    {
        if (status)
        {
            return;
        }
        else
        {
            _adaptPanelRt.localPosition = _adaptPanelOriginPos;
        }
    }


    /// <summary>
    /// Estimates the keyboard height as the screen height minus the height of the visible display
    /// frame of the Unity player's view, in pixels.
    /// </summary>
    public int AndroidGetKeyboardHeight()
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity").Get<AndroidJavaObject>("mUnityPlayer").Call<AndroidJavaObject>("getView");
           
            using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect"))
            {
                currentActivity.Call("getWindowVisibleDisplayFrame", rect);
                return Screen.height - rect.Call<int>("height");
            }
        }
    } 

    public float IOSGetKeyboardHeight()
    {
        return 0f;
    }
}
