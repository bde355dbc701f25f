/// <summary>
/// Looks up localized strings by key through the Lua function "Lan". The static arrays are filled
/// no later than the first read of either array, so Lua must be able to answer by then.
/// </summary>
public class UTF8String
{
    public static string Lan(string key)
    {
        return (string)Singleton<ScriptMgr>.Instance().CallLua("Lan", key);
    }

    public static string[] m_kChatType = new string[2]
    {
        Lan("ChatType1"), Lan("ChatType2")
    };

    public static string[] m_kCharacterNameError = new string[]
    {
        Lan("CharacterNameError1"), Lan("CharacterNameError2"), Lan("CharacterNameError3"), Lan("CharacterNameError4")
    };

}
