/// <summary>
/// 公用枚举. ELayer: physics layer indexes (as the project's layer settings number them).
/// </summary>
public class EnumDefines : Singleton<EnumDefines>
{
    public enum ELayer
    {
        CityTerrainPick = 9,
    }
}

/// <summary>One AudioSource each (AudioPlayer); contiguous, AT_MAX last.</summary>
public enum AUDIO_TYPE
{
    AT_SCENE_BGM,
    AT_LOGIN_BGM,
    AT_UI_BGM,
    AT_WARRIOR_TEMP,
    AT_WARRIOR_TEMP1,
    AT_WARRIOR_TEMP2,
    AT_WARRIOR_TEMP3,
    AT_MAX,
}

/// <summary>Locale names as the "Locale" text lists them.</summary>
public enum ELanguage
{
    zh_CN,
    zh_TW,
    en,
    th,
    ja,
    ko,
}

/// <summary>CdnStrategy tries the states in this order (OutOfService last).</summary>
public enum CdnState
{
    Available,
    InUse,
    OutOfService,
}

/// <summary>ResourceMgr's cached assets: Scene ones are dropped on a scene change.</summary>
public enum CacheType
{
    Scene,
    Permanent,
}

public enum EUILoginState
{
    LoginState_Start,
    LoginState_ShowLogo,
    LoginState_Loading,
    LoginState_Init,
    LoginState_Error,
}

/// <summary>Server and CMM states of the server info (2: maintenance).</summary>
public static class ConnectionState
{
    public const int Maintainance = 2;
}

public enum EClientLogType
{
    ECLT_GAMESTART_FLOW = 1,
}

/// <summary>Steps of the game-start flow; below 1000 (ClientLogUploader's mask).</summary>
public enum EClientDetailLogType
{
    None,
    StartGame,
    Login,
    EnterGame,
}
