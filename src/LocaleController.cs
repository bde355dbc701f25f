/*
 * Chooses and persists the game's display language. The supported set is read once from a text
 * resource and cached. GetCurrentLocale takes a stored preference, or else the device language. It
 * then forces the result into the supported set and writes any change back to PlayerPrefs.
 * SetLocale accepts only supported languages and deletes two files in the persistent data folder
 * before storing the choice, which GetCurrentLocale then reads back.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

public class LocaleController : Singleton<LocaleController>
{
    public string AssetFileNameWithoutExt = "Locale";
    private List<ELanguage> _includedLocales;
    private string _key = "CURRENT_LOCALE";

    /// <summary>
    /// Device languages not listed here, including the generic SystemLanguage.Chinese, fall through
    /// to the zh_CN default or to the Chinese special case in GetCurrentLocale.
    /// </summary>
    private Dictionary<SystemLanguage, ELanguage> _mapping = new Dictionary
        <SystemLanguage, ELanguage>() {
            {SystemLanguage.ChineseSimplified, ELanguage.zh_CN},
            {SystemLanguage.ChineseTraditional, ELanguage.zh_TW},
            {SystemLanguage.English, ELanguage.en},
            {SystemLanguage.Thai, ELanguage.th},
            {SystemLanguage.Japanese, ELanguage.ja},
            {SystemLanguage.Korean, ELanguage.ko},
		};

    /// <summary>
    /// 包括的所有支持的语言, 在资源文件里面进行配置, 资源是个文本文件, 逐行放置枚举值.
    /// </summary>
    public List<ELanguage> IncludedLocales
    {
        get
        {
            // Loaded lazily on first access; later calls return the same list, so the resource is
            // read at most once per instance.
            if (_includedLocales != null) return _includedLocales;
            string text = ResourceMgr.LoadText(AssetFileNameWithoutExt);
            var lines = text.Split('\n');
            _includedLocales = new List<ELanguage>();
            for (int i = 0; i < lines.Length; i++)
            {
                string lang = lines[i];
                // Blank lines, such as one after a trailing newline, are skipped. Any other line
                // must be an exact ELanguage name, or Enum.Parse throws.
                if (lang != string.Empty)
                {
                    _includedLocales.
                        Add((ELanguage) Enum.Parse(typeof(ELanguage), lines[i]));
                }
            }
            return _includedLocales;
        }
    }
		
    public ELanguage GetCurrentLocale(bool matchSystemLanguageFirst = true)
    {
        ELanguage l = ELanguage.zh_CN;

		// For this runtime environment, the first configured language is returned and PlayerPrefs
		// is neither read nor written.
		if(Singleton<GameCfgManager>.Instance().RuntimeEnvironment == "Review")
		{
			return IncludedLocales[0];
		}

        if (PlayerPrefs.HasKey(_key)){
            l = (ELanguage) PlayerPrefs.GetInt(_key);
        }
        else
        {
            if (matchSystemLanguageFirst)
            {
                if (_mapping.ContainsKey(Application.systemLanguage))
                {
                    l = _mapping[Application.systemLanguage];
                }
                else if (Application.systemLanguage == SystemLanguage.Chinese)
                {
                    if (IncludedLocales.Contains(ELanguage.zh_CN))
                    {
                        l = ELanguage.zh_CN;
                    }
                    // Checked after zh_CN, so when both Chinese variants are configured the
                    // generic Chinese device language resolves to zh_TW.
                    if (IncludedLocales.Contains(ELanguage.zh_TW))
                        l = ELanguage.zh_TW;
                }
            }
            // The first resolution is stored even when it came only from the zh_CN default, so the
            // device language is consulted only while no preference exists.
            PlayerPrefs.SetInt(_key, (int)l);
        }

        // Example: a stored or detected en, with included locales [zh_CN, ja], is replaced by
        // zh_CN and that replacement is saved. An empty list leaves l unchanged.
        if (IncludedLocales.Count > 0 && !IncludedLocales.Contains(l))
        {
            l = IncludedLocales[0];
            PlayerPrefs.SetInt(_key, (int)l);
        }

        return l;
    }

    public bool SetLocale(ELanguage locale)
    {
        if (IncludedLocales.Contains(locale))
        {
            this._Clear();//切换语言需要清掉公告缓存
            // Stored as the enum's integer value, the same form GetCurrentLocale casts back.
            PlayerPrefs.SetInt(_key, (int) locale);
            return true;
        }

        Debug.LogError(string.Format("set locale failed, {0} not found.", locale));
        return false;
    }

    private void _Clear()
    {
        var filepath = Path.Combine(Application.persistentDataPath, "DF.txt");
        if (File.Exists(filepath))
        {
            File.Delete(filepath);
        }

        var filepath1 = Path.Combine(Application.persistentDataPath, "V.txt");
        if (File.Exists(filepath1))
        {
            File.Delete(filepath1);
        }
    }
}
