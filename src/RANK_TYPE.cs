/// <summary>
/// Ranking board kinds, numbered 0 to 28. Every value except one is written out, so each board
/// keeps its number even if members are reordered; Rank_None at 0 stands for no board.
/// </summary>
public enum RANK_TYPE
{
    Rank_None = 0,
    Rank_Zhanli = 1, //战力排行
    Rank_Level = 2, //玩家等级排行
    Rank_Activity_Scorce = 3, //活动赛积分榜
    Rank_Fief_Plunder = 4, //领地掠夺最多
    Rank_Fief_Kill = 5, //领地击杀最多
    Rank_Guild_Huangjinjun = 6, //军团活动积分BD
    Rank_Hero_Challenge_Current = 7, //名将挑战当期排行
    Rank_Hero_Challenge_Previous = 8, //名将挑战上期排行
    Rank_Fief_Activity_Guild = 9, //领地军团统计
    Rank_Fief_Activity_Player = 10, //领地玩家统计
    Rank_Guild_Zhanli = 11, //军团战力
    Rank_Arena_Season = 12, //竞技场赛季榜
    /// <summary>
    /// Cross-server city boards come in groups of five, so city n uses 12 + n for players and 17 +
    /// n for guilds; city 3 gives 15 and 20.
    /// </summary>
    Rank_City_Battle_Player_City_1 = 13, //跨服战个人榜州榜1
    Rank_City_Battle_Player_City_2 = 14, //跨服战个人榜州榜2
    Rank_City_Battle_Player_City_3 = 15, //跨服战个人榜州榜3
    Rank_City_Battle_Player_City_4 = 16, //跨服战个人榜州榜4
    Rank_City_Battle_Player_City_5 = 17, //跨服战个人榜州榜5
    Rank_City_Battle_Guild_City_1 = 18, //跨服战军团榜州榜1
    Rank_City_Battle_Guild_City_2 = 19, //跨服战军团榜州榜2
    Rank_City_Battle_Guild_City_3 = 20, //跨服战军团榜州榜3
    Rank_City_Battle_Guild_City_4 = 21, //跨服战军团榜州榜4
    Rank_City_Battle_Guild_City_5 = 22, //跨服战军团榜州榜5
    RANK_WEEK_CHARM = 23, //美人本周魅力
    /// <summary>
    /// With no value of its own this takes 24, one past RANK_WEEK_CHARM, which matches the explicit
    /// 25 that follows.
    /// </summary>
    RANK_TOTAL_CHARM, //美人全服魅力
    Rank_City_Battle_Player_Total = 25, //跨服战联盟玩家总榜
    Rank_City_Battle_Player_PVP_Harm = 26, //跨服战个人PVP伤害榜
    Rank_City_Battle_Player_PVE_Harm = 27, //跨服战个人PVE伤害榜
    Rank_City_Battle_Player_Cost_Food = 28, //跨服战个人粮食消耗榜
    /// <summary>
    /// Takes 29, one past the last board, so every real board lies below it.
    /// </summary>
    Rank_MAX,
}
