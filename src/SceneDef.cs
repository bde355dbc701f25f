/// <summary>
/// 场景编号: index into SceneDef.ms_sceneName. The first scene (the one holding GameCreate and the
/// login view) is LVL_Start, 0, the level Game reports before any scene load.
/// </summary>
public enum ELevel
{
    LVL_Start,
    LVL_Login,
    LVL_CharCreate,
    LVL_Capital,
    ELV_TRANSITION,
    ELV_NONE,
    ELV_login = LVL_Login,
}

public class SceneDef
{
    public static string[] ms_sceneName = new string[]
    {
        "00Start",
        "01Login",
        "02CharCreate",
        "03Capital",
        "98ScenesTransition",
        "99None",
    };
}
