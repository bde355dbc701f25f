/// <summary>
/// 场景编号: index into SceneDef.ms_sceneName. The first scene (the one holding GameCreate and the
/// login view) is LVL_Start, 0: ELV_NONE, the level Game reports before it loads any scene.
/// </summary>
public enum ELevel
{
    LVL_Start,
    LVL_Login,
    LVL_CharCreate,
    LVL_Capital,
    ELV_TRANSITION,
    ELV_NONE = LVL_Start,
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
    };
}

/// <summary>Scene play types of the server's scene table (SYSSceneHelp maps them to SceneType).</summary>
public enum SceneMainType
{
    SCENE_NONE,
    SCENE_CITY,
    SCENE_WILD,
    SCENE_BATTLE,
    SCENE_BATTLE_DECIDE,
    SCENE_ARENA,
    SCENE_ARENA_DECIDE,
    SCENE_TRAI_TRAIN,
    SCENE_VIEWPOINT,
    SCENE_VIEWPOINT_INFINITE,
    SCENE_LEAGUE,
    SCENE_LEAGUE_INFINITE,
    SCENE_LEAGUE_CAMP,
    SCENE_LEAGUE_CAMP_INFINITE,
    SCENE_ACTIVITY,
    SCENE_ACTIVITY_INFINITE,
    SCENE_TEST,
    SCENE_BATTLE_CLIENT,
}
