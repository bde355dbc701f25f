/*
 * Stores per-language local position, rotation and scale for a UI component and applies the entry
 * for the game's language when play starts. Start first takes the first supported component found
 * on the object, in the dictionary's enumeration order. In the editor it also seeds one entry per
 * supported language, with only the first one enabled. ApplyTransformInfoToTexture maps the
 * configured language number to a name and falls back to the first entry when that language is
 * missing, disabled or out of range.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TransformData
{
    // if current locale is not enabled, middle version(simple chinese) will
    // be displayed
    public bool isEnabled = false;
    /// <summary>
    /// Must equal an entry of SUPPORT_LANGUAGES exactly to be matched at apply time.
    /// </summary>
    public string language;
    public Vector3 position;
    public Vector3 rotation;
    public Vector3 scale;
}

[AddComponentMenu("I18n/TransformLocalizeMgr")]
[ExecuteInEditMode]
public class TransformLocalizeMgr : MonoBehaviour
{
    /// <summary>
    /// The size of SUPPORT_LANGUAGES; language numbers from the config must fall in 0 to 6 to be
    /// used.
    /// </summary>
    public const int SUPPORT_LANGUAGE_COUNT = 7;

    private const char _CONFIG_LANGUAGE_SEPARATOR = '|';
    private const char _CONFIG_VALUE_SEPARATOR = ',';
    private const int _DEFAULT_LANGUAGE_INDEX = 0;

    public static string[] SUPPORT_LANGUAGES = new string[SUPPORT_LANGUAGE_COUNT] {
        "Simple Chinese",
        "Traditional Chinese",
        "English",
        "Vietnam",
        "Japanese",
        "Korean",
        "Thailand",
    };

    public List<TransformData> mTransformDataList;
    /// <summary>
    /// Maps a component type name to another type that must also be present; an empty value means
    /// no extra component is needed.
    /// </summary>
    public static Dictionary<string, string> SUPPORT_COMPONENTS_AND_DEPENDENCES =
        new Dictionary<string, string> {
            {"UITexture", string.Empty},
            {"UILabel",   string.Empty},
            {"UISprite",  string.Empty},
            {"BoxCollider", string.Empty},
        };  
    /// <summary>
    /// Set by Start as a side effect of the search; when no component is found it ends up null, and
    /// ApplyTransformInfoToTexture then only logs.
    /// </summary>
    public Component mRelatedComp;
    
    void Awake()
    {
        if (Application.isEditor)
            if (mTransformDataList == null)
                mTransformDataList = new List<TransformData>();
    }

    void Start()
    {
        bool isGameObjectValid = false;
        foreach (string compName in SUPPORT_COMPONENTS_AND_DEPENDENCES.Keys)
        {
            mRelatedComp = gameObject.GetComponent(compName);
            if (mRelatedComp != null)
                if (SUPPORT_COMPONENTS_AND_DEPENDENCES[compName] == string.Empty ||
                    gameObject.GetComponent(SUPPORT_COMPONENTS_AND_DEPENDENCES[compName]) != null)
                {
                    isGameObjectValid = true;
                    break;
                }
        }

        if (!isGameObjectValid)
        {
            Debug.LogError(string.Format(
                "[Transform Localization] The binded game object {0} has no supported component, or the component's dependence component does not exist, MUST fix it!",
                gameObject.name ));
            return;
        }

        // Seeding happens only for an empty list, so edited entries survive later Starts; new
        // entries keep zero vectors until edited.
        if (Application.isEditor && mTransformDataList.Count == 0)
        {
            foreach (string sLanguage in SUPPORT_LANGUAGES)
            {
                TransformData dataNew = new TransformData();
                dataNew.language = sLanguage;
                mTransformDataList.Add(dataNew);
            }

            if (mTransformDataList.Count > 0)
                mTransformDataList[_DEFAULT_LANGUAGE_INDEX].isEnabled = true;   // simple chinese
        }

        if (Application.isPlaying)
             ApplyTransformInfoToTexture();
    }

    public void ApplyTransformInfoToTexture()
    {
        if (mRelatedComp == null)
        {
            Debug.LogError("[Transform Localization] Cannot find related component when try to set transform infos! gameObject is " + gameObject.name);
            return;
        }

        string language = SUPPORT_LANGUAGES[_DEFAULT_LANGUAGE_INDEX]/*default value is simple chinese*/;

        // The language number is read from GameCfgManager only when the SdkInterface singleton
        // exists; otherwise the default stays.
        if (Singleton<SdkInterface>.Instance() != null)
        {
            int sdk_lan = (int)Singleton<GameCfgManager>.Instance().Language;
            if (sdk_lan < 0 || sdk_lan >= SUPPORT_LANGUAGE_COUNT)
            {
                Debug.LogError("[Transform Localization] SDK language is not support, \r\n                    check SUPPORT_LANGUAGES and SdkDefinitions::RegionLanguage definition! Now just use default language to workaround");
            }
            else
                language = SUPPORT_LANGUAGES[sdk_lan];
        }

        // The first entry is the fallback, so the list must be non-empty here, for example seeded
        // in the editor and saved.
        TransformData dataToApply = mTransformDataList[_DEFAULT_LANGUAGE_INDEX];
        bool hasSettingForCurrentLanguage = false;
        // Only the first entry whose language matches is considered; a disabled match falls back
        // to the first entry, not to a later duplicate.
        foreach (TransformData data in mTransformDataList)
		{
            if (data.language == language)
            {
                hasSettingForCurrentLanguage = true;
                if (data.isEnabled)// true means the texture transform for current language has be edited
                    dataToApply = data;
                else
                    Debug.Log(string.Format("[Transform Localization] component {0} has {1} settings, but has not been enabled, now use the simple chinese settings instead", mRelatedComp.name, language));
                break;
            }
		}

        if (!hasSettingForCurrentLanguage)
            Debug.Log(string.Format("[Transform Localization] component {0} has no {1} settings, now use the simple chinese settings instead", mRelatedComp.name, language));

        mRelatedComp.transform.localPosition = dataToApply.position;
        mRelatedComp.transform.localEulerAngles = dataToApply.rotation;
        mRelatedComp.transform.localScale = dataToApply.scale;
    }
}
