/// <summary>
/// Maps a scene-table level type (an int compared against SceneMainType values) onto the client's
/// coarser SceneType buckets, and three predicates build on that mapping. Any value not listed
/// falls through to ST_NONE, so every predicate returns false for it. ST_OTHER, used for the test
/// and client-battle types, is also left out of all three predicates.
/// </summary>
public class SYSSceneHelp : Singleton<SYSSceneHelp>
{
    /// <summary>
    /// 根据场景表里获取区域类型，转换为前端的区域类型
    /// </summary>
    public SceneType GetPlayerSceneType(int iLevelType)
    {
        // 1. 通过玩法获取场景类型
        if (iLevelType == (int)SceneMainType.SCENE_ARENA ||
            iLevelType == (int)SceneMainType.SCENE_ARENA_DECIDE ||
            iLevelType == (int)SceneMainType.SCENE_BATTLE ||
            iLevelType == (int)SceneMainType.SCENE_BATTLE_DECIDE)
        {
            // 战场
            return SceneType.ST_BATTLEFIELD;
        }
        else if (iLevelType == (int)SceneMainType.SCENE_CITY ||
                iLevelType == (int)SceneMainType.SCENE_TRAI_TRAIN ||
                iLevelType == (int)SceneMainType.SCENE_VIEWPOINT ||
                iLevelType == (int)SceneMainType.SCENE_VIEWPOINT_INFINITE ||
                iLevelType == (int)SceneMainType.SCENE_LEAGUE ||
                iLevelType == (int)SceneMainType.SCENE_LEAGUE_INFINITE ||
                iLevelType == (int)SceneMainType.SCENE_ACTIVITY_INFINITE ||
                iLevelType == (int)SceneMainType.SCENE_ACTIVITY ||
                iLevelType == (int)SceneMainType.SCENE_LEAGUE_CAMP ||
                iLevelType == (int)SceneMainType.SCENE_LEAGUE_CAMP_INFINITE)
        {
            // All ten modes in this branch, including each _INFINITE variant, count as city.
            return SceneType.ST_CITY;
        }
        else if (iLevelType == (int)SceneMainType.SCENE_WILD)
        {
            // Wild is a separate bucket, but both IsInGameScene and IsInCityScene accept it.
            return SceneType.ST_WILD;
        }
        else if (iLevelType == (int)SceneMainType.SCENE_TEST ||
            iLevelType == (int)SceneMainType.SCENE_BATTLE_CLIENT)
        {
            return SceneType.ST_OTHER;
        }

        // Unknown or new SceneMainType values land here unless they are added to one of the lists
        // above.
        return SceneType.ST_NONE;
    }

    /// <summary>
    /// 是否在主场景玩法中
    /// 战场，城镇，自由城镇
    /// </summary>
    public bool IsInGameScene(int iLevelType)
    {
        SceneType sceneType = GetPlayerSceneType(iLevelType);
        // Battlefield, city or wild counts as a main game scene; ST_OTHER and ST_NONE do not.
        return sceneType == SceneType.ST_BATTLEFIELD
            || sceneType == SceneType.ST_CITY
            || sceneType == SceneType.ST_WILD;
    }

    /// <summary>
    /// 是否在城镇玩法中
    /// 城镇，自由城镇
    /// </summary>
    public bool IsInCityScene(int iLevelType)
    {
        SceneType sceneType = GetPlayerSceneType(iLevelType);
        // Wild counts as a city scene here, so this is true for both ST_CITY and ST_WILD.
        return sceneType == SceneType.ST_CITY
            || sceneType == SceneType.ST_WILD;
    }

    /// <summary>
    /// 是否在战斗场景玩法中
    /// </summary>
    public bool IsInBattleScene(int iLevelType)
    {
        SceneType sceneType = GetPlayerSceneType(iLevelType);
        // Only the four arena and battle types give true.
        return sceneType == SceneType.ST_BATTLEFIELD;
    }
}
