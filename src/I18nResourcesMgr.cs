/*
 * Reads a region code from a text file outside the project's data folder. For regions outside a
 * fixed set of non-localized ones, it redirects resource names to region-specific asset paths.
 * Init must run first: it sets the region, its folder name and a map from short resource names to
 * files forced into the build. GetResourceName consults that map and then searches the region's
 * _Resources folder, trying the SM folder first when the region is HMT.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

class I18nResourcesMgr
{
    public static string GetRegion()
    {
        return _region;
    }

    public static void Init()
    {
        // The path climbs two levels above the data folder; without the file the region stays
        // "_Dev", which is non-localized.
        string pathName = Application.dataPath + "/../../Resources/External/i18n.txt";
        if (File.Exists(pathName))
        {
            StreamReader sr = new StreamReader(pathName, System.Text.Encoding.UTF8);
            // Only the first line is read and compared exactly against the codes below; an empty
            // file gives a null region, which counts as localized.
            _region = sr.ReadLine();
            sr.Close();
            sr.Dispose();
        }
        else
        {
            _region = "_Dev";
        }
        if (IsI18nRegion())
        {
            _regionDir = GetI18nDir(_region);
            InitFonts();
            InitForceBuildResources();
        }
    }


    static void InitFonts()
    {

    }

    static string GetI18nDir(string region)
    {
        switch (region)
        {
            case "HMT":
                return "zh_TW_HMT";
            case "SM":
                return "zh_TW";
            case "SM_EN":
                return "en";
            case "TH":
                return "th";
            case "JP":
                return "ja";
            case "KR":
                return "ko";
        }
        return string.Empty;
    }

    /// <summary>
    /// 初始化强制编入包内的资源列表
    /// 添加错误的资源名，可能会出现备包失败
    /// </summary>
    static void InitForceBuildResources()
    {
        if (!IsI18nRegion())
            return;
        // HMT loads the SM list first, so entries from its own folder overwrite shared ones with
        // the same short name.
        if (_region == "HMT")
        {
            string shareDir = GetI18nDir("SM");
            SetForceBuildResList(string.Format("Assets/I18n/{0}/ForceBuildInResource/_Resources", shareDir));
        }
        SetForceBuildResList(string.Format("Assets/I18n/{0}/ForceBuildInResource/_Resources", _regionDir));
    }

    /// <summary>
    /// Maps each non-meta file under dir to a key made of its subfolder plus its name without
    /// extension, e.g. "Assets/I18n/en/ForceBuildInResource/_Resources/UI/Icon.png" gives key
    /// "UI/Icon" with that full "Assets/..." path as value.
    /// </summary>
    static void SetForceBuildResList(string dir)
    {
        DirectoryInfo info = new DirectoryInfo(dir);
        foreach (FileInfo fi in info.GetFiles("*.*", SearchOption.AllDirectories))
        {
            if (fi.Name.Contains(".meta"))
                continue;
            string key = fi.FullName.Replace("\\", "/");
            key = "Assets" + key.Substring(Application.dataPath.Length);
            string directory = Path.GetDirectoryName(key);
            directory = directory.Substring(dir.Length);

            string name = Path.GetFileNameWithoutExtension(fi.Name);
            // Every Strings*.txt file maps to the single key "Strings", so the last one enumerated
            // wins.
            if (name.StartsWith("Strings") && Path.GetExtension(key) == ".txt")
			{
			    name = "Strings";
			}
            string path = Path.Combine(directory, name);
			path = path.Replace("\\", "/");
            path = path.TrimStart(new char[] { '/' });
            if (_forceBuildResList.ContainsKey(path))
            {
                _forceBuildResList[path] = key;
            }
            else
            {
                _forceBuildResList.Add(path, key);
            }
        }
    }

    public static bool IsI18nRegion()
    {
        // These six codes use the default loading path; every other value, including unknown ones,
        // counts as localized.
        if (_region == "_Dev" || _region == "CN" || _region == "CN_APP" || _region == "CN_APP_HRG" || _region == "CN_Mailiang" || _region == "CN_Xinji" )
            return false;
        return true;
    }

    //返回false表示ResourcesMgr使用默认加载策略
    //返回true表示name是i18n版本
    public static bool GetResourceName(string name, ref string i18nName)
    {
        if (!IsI18nRegion())
        {
            return false;
        }
        // For HMT, a hit in the force-build map or in the SM folder is returned before HMT's own
        // folder is searched.
        if (_region == "HMT" && GetI18nResName("SM", name, ref i18nName))
        {
            return true;
        }
        if (GetI18nResName(_region, name, ref i18nName))
        {
            return true;
        }
        return false;
    }

    //加载Resources下面的字符串表名
    public static string GetStringsName()
    {
        if (!IsI18nRegion())
        {
            // Non-localized builds pick a per-locale table, "Strings_" plus the current locale;
            // localized builds use the single "Strings" table.
            return "Strings_" + Singleton<LocaleController>.Instance().GetCurrentLocale(true);
        }
        return "Strings";
    }

    public static bool GetFont(string name, ref Font font)
    {
        if (!IsI18nRegion())
            return false;
        return _fontList.TryGetValue(name, out font);
    }

    //加载Resources下的资源
    public static UnityEngine.Object Load(string name)
    {
        return Load<UnityEngine.Object>(name);
    }

    public static T Load<T>(string name) where T : UnityEngine.Object
    {
        return Resources.Load<T>(name);
    }


    static bool GetI18nResName(string region, string name, ref string i18nName)
    {
        if (_forceBuildResList.TryGetValue(name, out i18nName))
        {
            return true;
        }
        i18nName = string.Format("Assets/I18n/{0}/_Resources/{1}", GetI18nDir(region), name); 
        i18nName = i18nName.Replace("/Recruit/", "/Recruit/Android/");
        string dir = System.IO.Path.GetDirectoryName(i18nName);
        if (System.IO.Directory.Exists(dir))
        {
            string filename = System.IO.Path.GetFileName(i18nName);
            // The name carries no extension, so name.* matches any extension, and the first result
            // returned is used.
            string[] searchResults = System.IO.Directory.GetFiles(dir, filename + ".*");
            if (searchResults.Length > 0)
            {
                i18nName = searchResults[0].Replace(Application.dataPath, string.Empty);
                return true;
            }
            return false;
        }
        else
        {
            return false;

        }
    }

    static string _region = "_Dev";
    static string _regionDir = string.Empty;
    static Dictionary<string, UnityEngine.Font> _fontList = new Dictionary<string, UnityEngine.Font>();
    static Dictionary<string, string> _forceBuildResList = new Dictionary<string, string>();
}
