/// <summary>本地配置: the bundled INI "Config/local" (e.g. [login] hide_user_agreement), read by UT_IniConfigSystem.</summary>
public static class LocalCfgMgr
{
    public const string LOCAL_CFG = "Config/local";

    public static void Init()
    {
        Singleton<UT_IniConfigSystem>.Instance().Load(LOCAL_CFG);
    }
}
