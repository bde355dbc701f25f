/// <summary>
/// Scene kinds, implicitly numbered 0 to 8 in order; ST_NONE is last at 8.
/// </summary>
public enum SceneType
{
	ST_CITY = 0,        //普通的主城
	ST_BATTLEFIELD,     //战场（过副本场景也是为了提高速度的一种手段）
	ST_WILD,            //野地
	ST_OTHER,           //未分类
	ST_FIEF,            //领地
	ST_Dungeon,			// 副本地图
    ST_CROSS_SERVER_BATTLE_CITY,     //跨服乱天下
    ST_CROSS_SERVER_BATTLE_FIGHT,     //跨服军团战
	ST_NONE,	//无特殊场景
};
