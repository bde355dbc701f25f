/*
 * Wraps PlayerPrefs with typed access to a fixed set of settings. The constructor fills two arrays
 * indexed by ConfigType: the DataType each setting holds and the PlayerPrefs key it is stored
 * under. Each getter and setter first checks that its own type matches the declared one. On a
 * mismatch it logs an error and returns a fixed fallback or writes nothing; otherwise it reads or
 * writes PlayerPrefs under the mapped key.
 */
using UnityEngine;

public class ConfigSystem : Singleton<ConfigSystem>
{
    /// <summary>
    /// Every ConfigType that is read or written needs an entry in both arrays. A member left out
    /// keeps DataType.Int, the array default, and a null key; Game_NoticeManager gets neither here.
    /// </summary>
    public ConfigSystem()
    {
        //set type   
        configTypes[(int)ConfigType.Accout_UID] = DataType.Int;
        configTypes[(int)ConfigType.Account_AID] = DataType.Int;
        configTypes[(int)ConfigType.Account_SDKAID] = DataType.String;
        configTypes[(int)ConfigType.Account_PID] = DataType.Int;
        configTypes[(int)ConfigType.Account_MacID] = DataType.String;
        configTypes[(int)ConfigType.Account_GameServerID] = DataType.Int;
        configTypes[(int)ConfigType.Account_IP] = DataType.String;
        configTypes[(int)ConfigType.Account_port] = DataType.Int;
        configTypes[(int)ConfigType.Account_ConnectName] = DataType.String;
        configTypes[(int)ConfigType.Account_ConnectType] = DataType.Int;
        configTypes[(int)ConfigType.Account_DeviceID] = DataType.String;
        configTypes[(int)ConfigType.Account_Version] = DataType.String;

        configTypes[(int)ConfigType.AchievementIndex01] = DataType.Bool;
        configTypes[(int)ConfigType.AchievementIndex02] = DataType.Bool;
        configTypes[(int)ConfigType.AchievementIndex03] = DataType.Bool;
        configTypes[(int)ConfigType.AchievementIndex04] = DataType.Bool;
        configTypes[(int)ConfigType.AchievementIndex05] = DataType.Bool;
        configTypes[(int)ConfigType.Toggle_Aipai] = DataType.Bool;
        configTypes[(int)ConfigType.Effect_SoundSwitch] = DataType.Bool;
        configTypes[(int)ConfigType.Effect_Speed] = DataType.Float;
        configTypes[(int)ConfigType.Effect_Volume] = DataType.Float;
        configTypes[(int)ConfigType.Effect_Quality] = DataType.Int;
        configTypes[(int)ConfigType.Resource_UabListVersion] = DataType.Int;
        configTypes[(int)ConfigType.CommandHelper_Flag] = DataType.Bool;
        configTypes[(int)ConfigType.Logic_EvaluateFlag] = DataType.Int;
        configTypes[(int)ConfigType.CharacterInfo] = DataType.String;
        configTypes[(int)ConfigType.AdvStar_Guide] = DataType.Int;

        configTypes[(int)ConfigType.SDK_UID] = DataType.Int;
        configTypes[(int)ConfigType.SDK_UNAME] = DataType.String;
        configTypes[(int)ConfigType.SDK_PWD] = DataType.String;

        configTypes[(int)ConfigType.HashedPushToken] = DataType.String;

        configTypes[(int)ConfigType.Anim_MainCity_Played] = DataType.Bool;
        configTypes[(int)ConfigType.Anim_RiverCity_Played] = DataType.Bool;
        configTypes[(int)ConfigType.Anim_DesertCity_Played] = DataType.Bool;
        configTypes[(int)ConfigType.Anim_SnowCity_Played] = DataType.Bool;
        
        //set name
        configNames[(int)ConfigType.Accout_UID] = "UID";
        configNames[(int)ConfigType.Account_AID] = "AID";
        configNames[(int)ConfigType.Account_SDKAID] = "SDKAID";
        configNames[(int)ConfigType.Account_PID] = "PID";
        configNames[(int)ConfigType.Account_MacID] = "MacID";
        configNames[(int)ConfigType.Account_GameServerID] = "GameServerID";
        configNames[(int)ConfigType.Account_IP] = "IP";
        configNames[(int)ConfigType.Account_port] = "port";
        configNames[(int)ConfigType.Account_ConnectName] = "ConnectName";
        configNames[(int)ConfigType.Account_ConnectType] = "ConnectType";
        configNames[(int)ConfigType.Account_DeviceID] = "DeviceID";
        configNames[(int)ConfigType.Account_Version] = "Version";

        configNames[(int)ConfigType.AchievementIndex01] = "AchievementIndex01";
        configNames[(int)ConfigType.AchievementIndex02] = "AchievementIndex02";
        configNames[(int)ConfigType.AchievementIndex03] = "AchievementIndex03";
        configNames[(int)ConfigType.AchievementIndex04] = "AchievementIndex04";
        configNames[(int)ConfigType.AchievementIndex05] = "AchievementIndex05";
        // Several keys differ from the member name: Toggle_Aipai is stored as GameAipai, and the
        // SDK values use WP_ prefixes. Changing a key string leaves values saved under the old key
        // unread.
        configNames[(int)ConfigType.Toggle_Aipai] = "GameAipai";
        configNames[(int)ConfigType.Effect_SoundSwitch] = "PP2_SoundSwitch";
        configNames[(int)ConfigType.Effect_Speed] = "Speed";
        configNames[(int)ConfigType.Effect_Volume] = "Volume";
        configNames[(int)ConfigType.Effect_Quality] = "Quality";
        configNames[(int)ConfigType.Resource_UabListVersion] = "UabListVersion";
        configNames[(int)ConfigType.CommandHelper_Flag] = "CommandHelperFlag";
        configNames[(int)ConfigType.Logic_EvaluateFlag] = "EvaluateFlag";
        configNames[(int)ConfigType.CharacterInfo] = "CharacterInfo";
        configNames[(int)ConfigType.AdvStar_Guide] = "AdvStarGuide";
        configNames[(int)ConfigType.SDK_UID] = "WP_UID";
        configNames[(int)ConfigType.SDK_UNAME] = "WP_UNAME";
        configNames[(int)ConfigType.SDK_PWD] = "WP_PWD";
        configNames[(int)ConfigType.HashedPushToken] = "HashedPushToken";

        configNames[(int)ConfigType.Anim_MainCity_Played] = "ANIM_MAINCITY_PLAYED";
        configNames[(int)ConfigType.Anim_RiverCity_Played] = "ANIM_RIVERCITY_PLAYED";
        configNames[(int)ConfigType.Anim_DesertCity_Played] = "ANIM_DESERTCITY_PLAYED";
        configNames[(int)ConfigType.Anim_SnowCity_Played] = "ANIM_SNOWCITY_PLAYED";
    }

    /// <summary>
    /// Values double as array indexes, so they must stay contiguous from 0. The declaration order
    /// differs from the constructor's, but only the member names matter there.
    /// </summary>
    public enum ConfigType : int
    {
        Accout_UID = 0,
        Account_AID,
        Account_SDKAID,
        Account_PID,
        Account_MacID,
        Account_GameServerID,
        Account_IP,
        Account_port,
        Account_ConnectName,
        Account_ConnectType,
        Account_DeviceID,        
        Account_Version,
        Toggle_Aipai,
        Effect_SoundSwitch,
        Effect_Volume,
        Effect_Speed,
        Effect_Quality,
        Resource_UabListVersion,
        CommandHelper_Flag,
        Logic_EvaluateFlag,

        Game_NoticeManager,
        AchievementIndex01,
        AchievementIndex02,
        AchievementIndex03,
        AchievementIndex04,
        AchievementIndex05,
        CharacterInfo,
        AdvStar_Guide,

        SDK_UID,
        SDK_UNAME,
        SDK_PWD,

        HashedPushToken,
        Anim_MainCity_Played,
        Anim_RiverCity_Played,
        Anim_DesertCity_Played,
        Anim_SnowCity_Played,

        /// <summary>
        /// Sizes both arrays, so new settings must go before it.
        /// </summary>
        Count
    };

    /// <summary>
    /// Selects which PlayerPrefs call a setting uses; Bool is stored through the int calls.
    /// </summary>
    private enum DataType : int
    {
        Int = 0,
        Float,
        String,
        Bool
    };

    DataType[] configTypes = new DataType[(int)ConfigType.Count];
    string[] configNames = new string[(int)ConfigType.Count];

    /// <summary>
    /// On a type mismatch returns 0. Otherwise it returns the stored int, or 0 when the key is
    /// absent.
    /// </summary>
    public int GetInt(ConfigType configType)
    {
        if (configTypes[(int)configType] != DataType.Int)
        {
            Debug.LogError("输出类型错误！");
            return 0;
        }
        return PlayerPrefs.GetInt(configNames[(int)configType]);
    }

    /// <summary>
    /// The mismatch fallback is 0, not defaultValue. defaultValue applies only when the types match
    /// and the key is missing.
    /// </summary>
    public int GetInt(ConfigType configType, int defaultValue)
    {
        if (configTypes[(int)configType] != DataType.Int)
        {
            Debug.LogError("输出类型错误！");
            return 0;
        }
        return PlayerPrefs.GetInt(configNames[(int)configType],defaultValue);
    }

    /// <summary>
    /// A mismatch returns string.Empty, and a missing key also yields an empty string.
    /// </summary>
    public string GetString(ConfigType configType)
    {
        if (configTypes[(int)configType] != DataType.String)
        {
            Debug.LogError("输出类型错误！");
            return string.Empty;
        }

        return PlayerPrefs.GetString(configNames[(int)configType]);
    }

    /// <summary>
    /// As in the int overload, a mismatch returns string.Empty rather than defaultValue.
    /// </summary>
    public string GetString(ConfigType configType, string defaultValue)
    {
        if (configTypes[(int)configType] != DataType.String)
        {
            Debug.LogError("输出类型错误！");
            return string.Empty;
        }

        return PlayerPrefs.GetString(configNames[(int)configType], defaultValue);
    }

    /// <summary>
    /// A mismatch and a missing key both give 0, so a stored 0 cannot be told apart from them here.
    /// </summary>
    public float GetFloat(ConfigType configType)
    {
        if (configTypes[(int)configType] != DataType.Float)
        {
            Debug.LogError("输出类型错误！");
            return 0;
        }
        return PlayerPrefs.GetFloat(configNames[(int)configType]);
    }

    /// <summary>
    /// Same mismatch fallback of 0 as GetFloat; defaultValue covers only a missing key.
    /// </summary>
    public float GetFloat(ConfigType configType, float defaultValue)
    {
        if (configTypes[(int)configType] != DataType.Float)
        {
            Debug.LogError("输出类型错误！");
            return 0;
        }

        return PlayerPrefs.GetFloat(configNames[(int)configType], defaultValue);
    }

    /// <summary>
    /// The only Bool getter. defaultValue is turned into 1 or 0 for the int lookup, and any
    /// non-zero stored int reads as true: a stored 2 gives true.
    /// </summary>
    public bool GetBool(ConfigType configType, bool defaultValue)
    {
        if (configTypes[(int)configType] != DataType.Bool)
        {
            Debug.LogError("输出类型错误！");
            return false;
        }

        return (PlayerPrefs.GetInt(configNames[(int)configType],defaultValue ? 1 : 0) != 0);
    }

    /// <summary>
    /// Writes nothing when the declared type is not Int, so a wrong-type call leaves the old value
    /// in place.
    /// </summary>
    public void SetInt(ConfigType configType, int value) 
    { 
        if (configTypes[(int)configType] != DataType.Int)
        {
            Debug.LogError("输入类型错误！");
            return;
        }
        // Nothing in this class calls PlayerPrefs.Save.
        PlayerPrefs.SetInt(configNames[(int)configType], value);
    }

    public void SetString(ConfigType configType, string value) 
    { 
        if (configTypes[(int)configType] != DataType.String)
        {
            Debug.LogError("输入类型错误！");
            return;
        }        
        PlayerPrefs.SetString(configNames[(int)configType], value);
    }

    public void SetFloat(ConfigType configType, float value)
    {
        if (configTypes[(int)configType] != DataType.Float)
        {
            Debug.LogError("输入类型错误！");
            return;
        }
        PlayerPrefs.SetFloat(configNames[(int)configType], value);
    }

    /// <summary>
    /// Stores true as 1 and false as 0 with PlayerPrefs.SetInt, which GetBool reads back as
    /// non-zero or zero.
    /// </summary>
    public void SetBool(ConfigType configType, bool value) 
    { 
        if (configTypes[(int)configType] != DataType.Bool)
        {
            Debug.LogError("输入类型错误！");
            return;
        }
        PlayerPrefs.SetInt(configNames[(int)configType], value ? 1 : 0);
    }   

}
