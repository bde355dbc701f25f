/*
 * Holds settings parsed from ini-style text as a map of sections to key-value entries and answers
 * lookups by section and key. Load fetches the bytes through ResourceMgr and passes them to
 * loadOne, which reads line by line, remembers the latest section header and stores each key =
 * value line through set. Repeated loads merge into the same map, and later values replace earlier
 * ones. The typed getters parse the stored text again on each call.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// config from ini file
/// </summary>
public class UT_IniConfigSystem : Singleton<UT_IniConfigSystem>
{
    /// <summary>
    /// Maps a section name to its entries; a section is added only when its first key is set, so a
    /// header with no keys leaves no trace.
    /// </summary>
    private Dictionary<string, IniConfigList> m_kItems = new Dictionary<string, IniConfigList>();

    class IniConfigData
    {
        public string m_strKey = string.Empty;
        public string m_strValue = string.Empty;
    }

    /// <summary>
    /// Entries stay in insertion order and are searched linearly; set keeps each key unique within
    /// its section.
    /// </summary>
    class IniConfigList
    {
        public List<IniConfigData> m_kList = new List<IniConfigData>();
    }

    /// <summary>
    /// Load one file which contains section and key-value-pair
    /// </summary>
    /// <param name="btArray"></param>
    void loadOne(byte[] btArray)
    {
        System.IO.MemoryStream msArray = new System.IO.MemoryStream(btArray);
        System.IO.StreamReader reader = new System.IO.StreamReader(msArray, System.Text.Encoding.ASCII);
        string strReadLine = string.Empty;
        string section = string.Empty;
        while ((strReadLine = reader.ReadLine()) != null)
        {
            string key = string.Empty;
            string val = string.Empty;
            // A header must fill the whole line with word characters only, like [net]. A line such
            // as [my net] or one with a leading space is not a header.
            MatchCollection sectionMatches = Regex.Matches(strReadLine, @"(?<=^\[)\w+(?=\]$)", RegexOptions.IgnoreCase);
            if (sectionMatches.Count == 1)
            {
                Match match = sectionMatches[0];
                if (match != null)
                {
                    section = match.Value;
                    continue;
                }
            }
            // The key is a run of word characters starting at the first column, and the value is
            // everything after the first equals sign, trimmed, so port = 8080 gives port and 8080.
            // Lines matching neither pattern, such as comments or blank lines, are skipped.
            MatchCollection pairMatches = Regex.Matches(strReadLine, @"(?<Key>^\w+)\s*=\s*(?<Value>.*)", RegexOptions.IgnoreCase);
            if (pairMatches.Count == 1)
            {
                Match match = pairMatches[0];
                int count = match.Groups.Count;
                if (count >= 3)
                {
                    key = match.Groups["Key"].Value.Trim();
                    val = match.Groups["Value"].Value.Trim();
		
					set(section, key, val);
                }
            }
        }
        reader.Close();
    }

    bool set(string section, string key, string val)
    {
        // Pairs that appear before any header have an empty section name and are dropped here.
        if (key == string.Empty || section == string.Empty)
        {
            return false;
        }
		bool isNewSection = false;
        IniConfigList sectionContent = null;
        if (!m_kItems.TryGetValue(section, out sectionContent))
        {
            sectionContent = new IniConfigList();
			isNewSection = true;
		}
        bool isAlreadyExist = false;
        foreach (IniConfigData item in sectionContent.m_kList)
        {
            if (item.m_strKey == key)
            {
                item.m_strValue = val;
                isAlreadyExist = true;
                break;
            }
        }
        if (!isAlreadyExist)
        {
            IniConfigData updateData = new IniConfigData();
			updateData.m_strKey = key;
			updateData.m_strValue = val;
			sectionContent.m_kList.Add(updateData);
        }
		if (isNewSection)
		{
        	m_kItems.Add(section, sectionContent);
		}
		UnityEngine.Debug.Log(string.Format("Ini Config Set Info section[{0}] key[{1}] val[{2}]", section, key, val));
		return true;
    }

    /// <summary>
    /// 获取key所对应的value，必须在相应的section中。
    /// </summary>
    /// <param name="section"></param>
    /// <param name="key"></param>
    public int GetIntValue(string section, string key, int defaultValue)
    {
    	string val;
    	// Reads through the singleton instance rather than this object. A stored value that is not
    	// an integer makes int.Parse throw, because the default is used only when the key is
    	// missing.
    	if (Singleton<UT_IniConfigSystem>.Instance().Get(section, key, out val))
    	{
    		return int.Parse(val);
    	}
    	else
    	{
    		return defaultValue;
    	}
    }
    
    public float GetFloatValue(string section, string key, float defaultValue)
    {
    	string val;
    	if (Singleton<UT_IniConfigSystem>.Instance().Get(section, key, out val))
    	{
    		// The invariant culture makes 1.5 parse the same way whatever the device locale is.
    		return float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
    	}
    	else
    	{
    		return defaultValue;
    	}
    }

    public bool Get(string section, string key, out string val)
    {
        val = string.Empty;
        // val is set first, so every false return hands back an empty string. A repeated key holds
        // the last value loaded.
        if (key == string.Empty || section == string.Empty)
        {
            return false;
        }
        IniConfigList sectionContent = null;
        if (!m_kItems.TryGetValue(section, out sectionContent))
        {
            return false;
        }
        for (int i = 0; i < sectionContent.m_kList.Count; ++i)
        {
            IniConfigData item = sectionContent.m_kList[i];
            if (item.m_strKey == key)
            {
                val = item.m_strValue;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 从ini文件读取
    /// </summary>
    /// <param name="file">文件路径</param>
    public void Load(string file)
    {
        byte[] btArray = ResourceMgr.LoadIni(file);
        if (btArray != null)
        {
            loadOne(btArray);
        }
    }
}
