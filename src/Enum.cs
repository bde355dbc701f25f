/*
 * Shared enums for settings, markets, soldier equipment, unit, camera and battle states, stamina,
 * teams, troops, input, battle extra data, territory, month card bonuses, mail and UI events,
 * along with one formation record. The using directive supplies the Serializable attribute that
 * corps_formation_data needs. Some enums give explicit values. Others number themselves, so
 * inserting a member shifts every later value. StateID puts unit, camera and battle-flow states in
 * one sequence, so its order fixes each number.
 */
using System;
public enum Setting_Type
{
	ST_FiefBeAttack = 1,//领地被攻击
	ST_StrengthNotify = 2,//体力通知
	/// <summary>
	/// ST_MAX takes 3, one past ST_StrengthNotify; 0 is not a member.
	/// </summary>
	ST_MAX
}
/// <summary>
/// 市场type闲置枚举 2014/8/27
/// </summary>
public enum SmarketType
{
	// 铜钱市场
	eCopperMarket = 1,
	// 天下市场
	eFiefMarket = 2,
	// 公共市场
	ePubMarket = 3,
	// 国器市场
	eTechMarket = 4,
	// 军团市场
	eGuildMarket = 5,
	// 7天登陆
	eSevenLoginMarket = 6,
	// 资源市场
	eResourceMarket = 7,
	// 加速市场
	eJiasuMarket = 8,
	//战役市场
	eBattleMarket = 9,
    // 其他市场
    eOtherMarket = 10,
	// 鼓舞市场
	eFireMarket = 11,
    //竞技场市场
    eArenaMarket = 12,
	//节日市场
	eFestivalMarket = 13,
};
//兵种装备属性条
public enum Soldier_Equip_Attr_Type
{
	SEAT_NONE = 0,
	SEAT_ATTR = 1,//属性条
	SEAT_PASSIVE = 2,//被动技士卒
	SEAT_ZHAN_FA = 3,//占法
}
//万向量条
public enum Soldier_Equip_Param_Type
{
	/// <summary>
	/// Values start at 1, and SEPT_STATE_n equals n + 1, so SEPT_STATE_3 is 4.
	/// </summary>
	SEPT_LEVEL=1,
	SEPT_STATE_1=2,
	SEPT_STATE_2=3,
	SEPT_STATE_3=4,
	SEPT_STATE_4=5,
}
//状态机ID
public enum StateID
{
	//士卒&武将&战车 使用这个ID
	UNIT_SID_ATTACK_APPROACH = 0,   //攻击-靠近目标
	/// <summary>
	/// The unit states are numbered implicitly from 0: ATTACK_PREPARE is 1, DEATH is 7, and
	/// UNIT_SID_CASTING ends the group at 16.
	/// </summary>
	UNIT_SID_ATTACK_PREPARE,    //攻击-瞄准目标
	UNIT_SID_ATTACK,            //攻击中
	UNIT_SID_ATTACK_LONGDISTANCE,//远程攻击
	UNIT_SID_IDLE,              //待机
	UNIT_SID_MOVE,              //移动
	UNIT_SID_FOLLOW,            //跟随
	UNIT_SID_DEATH,             //死亡

	UNIT_SID_CHASE,             //追击
	UNIT_SID_ESCAPE,            //逃跑
	UNIT_SID_ATTACK_IDLE,       //攻击停顿
	UNIT_SID_WIN,               //胜利
	UNIT_SID_SUFFER_TUJI,       //遭受突击
	UNIT_SID_SUFFER_YINGJI,     //遭受迎击
	UNIT_SID_SUFFER_TRAP,       //遭受陷阱
	UNIT_SID_ASSAULT,           //攀爬

	UNIT_SID_CASTING,

	//摄像机&战斗 使用这两个ID
	CAM_SID_NORMAL,                     //常规
	CAM_SID_SWITCH_CLOSETO_WARRIOR,     //拉近
	CAM_SID_SHOWINFO,                   //战绩展示
	CAM_SID_SWITCH_GLOBALVIEW,          //切换战场视角
	CAM_SID_STAY_IN_GLOBALVIEW,         //战场视角持续
	CAM_SID_SWITCH_TONORMAL,            //切换回常规视角
							 //备战开始
							 //交手开始战斗中【2】->按兵动【7】
							 //交手开始战斗中【2】->【5】
							 //【4】->按兵动【7】  
	BT_SID_BUZHEN,                      //布阵 【1】布阵
	BT_SID_START_FIGHT,                 //交手 【2】开始战斗
	BT_SID_SHOW_AROUND,                 //环视 【3】环视战场
	BT_SID_FIGHTING,                    //战斗 【4】战斗中
	BT_SID_RESULT,                      //结果 【5】战斗结算
	BT_SID_LOTTERY,                     //纸牌 【6】神算卜卦
	BT_SID_BATTLE_START_CONVERSATION,   //开场对白 【7】按兵动
	BT_SID_BATTLE_END_CONVERSATION,     //结束对白 【8】对白：败 
	BT_SID_ENCOURAGE,                   //鼓舞 【9】鼓舞士气
	BT_SID_ACTIVITY,                    //攻防动画
	BT_SID_EXIT,                        //攻防退出
	/// <summary>
	/// Although it carries the UNIT prefix, UNIT_SID_NULL comes after all battle states at 34.
	/// </summary>
	UNIT_SID_NULL,                       //无
};
//体力系统使用的条件
public enum Strength_Condition
{
	/// <summary>
	/// Conditions start at 1, so 0 is not a condition.
	/// </summary>
	SC_Level_Up = 1,//情形1，玩家升级
	SC_ZhanliLevel_Up = 2,//情形2，玩家战力等级变化
};
//体力系统相关的parameter索引
public enum Strength_ParamIndex
{
	/// <summary>
	/// The stamina parameters take positions 0 to 3 with no gaps.
	/// </summary>
	SP_Strength = 0,//体力的值
	SP_Count = 1,//购买的次数
	SP_LastPurchasedCountChangedTime = 2,//上一次购买次数改变的时间
	SP_LastAutoRecoveryTime = 3,//上一次自动恢复的时间
};
/// <summary>
/// 组队流程中队员的准备状态,需要与后端的TeamMemberState对应
/// </summary>
public enum TEAM_PREPARE_STATE_TYPE
{
	TEAM_PREPARE_STATE_NONE = 0,    //未确认状态
	TEAM_PREPARE_STATE_ACCEPT = 1,  //准备完成
	TEAM_PREPARE_STATE_REJECT = 2,  //准备被挂起
}
/// <summary>
/// 队伍战斗状态, 与TeamBattleState对应
/// </summary>
public enum TEAM_STATE_TYPE
{
	TEAM_BATTLE_STATE_IDLE = 0,
	TEAM_BATTLE_STATE_BATTLING = 1
}
/// <summary>
/// 队员活动状态, 与TeamMemberState对应
/// </summary>
public enum TEAM_MEMBER_STATE_TYPE
{
	TEAM_MEMBER_NORMAL = 0,
	TEAM_MEMBER_IDLE = 1,
}
/// <summary>
/// 队伍类型
/// </summary>
public enum TEAM_TYPE
{
	TT_UNDEFINED = 0,
	TT_SOLO = 1,        //单人队伍
	TT_COOP = 2,        //协和队伍
	/// <summary>
	/// 3 is the bitwise OR of TT_SOLO (1) and TT_COOP (2).
	/// </summary>
	TT_BOTH = 3,        //两个都有
}
//任务类型
public enum TEAM_QUEST_TYPE
{
	TQT_UNDEFINED = 0,
	TQT_MAIN = 1,           //主线任务
	TQT_BRANCH = 2,         //支线任务
	TQT_CHAIN = 3,          //启示任务
	TQT_NORMAL_ACTIVITY=4,  //日常活动
	TQT_VALIANT=5,          //勇者刷关
	TQT_GREAT_CHALLENGE=6,  //名将挑战
}
public enum TEAM_JOIN_MODE
{
	TJM_NONE = 0,
	TJM_PVE = 1,
	TJM_PVP = 2,
	/// <summary>
	/// TJM_COUNT is 3, one past TJM_PVP.
	/// </summary>
	TJM_COUNT = 3
}
/// <summary>
/// 兵营部队类型
/// </summary>
public enum TROOP_TYPE
{
	// 主部队(默认部队)
	TT_MAIN = 0,
	// 攻防部队
	TT_CAMP_WAR = 1,
	// 领地部队 （最大数量加到30）
	TT_FIEF = 2,
    // 自定义部队1
    TT_CUSTOM1 = 20,
    // 约战部队-每次约战都需要重新携带,形成唯一部队ID
    TT_USE_ONCE = 21,
	/// <summary>
	/// TROOP_TYPE_INDEX.TTI_MAX copies this value, so changing it changes that range too; the
	/// defined types 0, 1, 2, 20 and 21 all lie below it.
	/// </summary>
	TT_MAX = 32,// 部队类型的最大值相加不要超过32！！！
};
/// <summary>
/// 兵营部队类型最大
/// </summary>
public enum TROOP_TYPE_INDEX
{
	TTI_MIN = 0,
	/// <summary>
	/// The cast keeps this at the same number as TROOP_TYPE.TT_MAX, which is 32.
	/// </summary>
	TTI_MAX = (int)TROOP_TYPE.TT_MAX
}
/// <summary>
/// 将领可吃士兵卡等级要求
/// </summary>
public enum TROOP_ROLE_LIMIT_LEVEL
{
	/// <summary>
	/// The level requirements climb in steps of 10: 5, 15, 25, 35.
	/// </summary>
	TRLL_XIANFENG = 5, //先锋
	TRLL_JUNSHI = 15,  //军师
	TRLL_FUJIANG = 25, //副将
	TRLL_SHINV = 35, //弑女
}

public enum TouchOrMouseEvent
{
	/// <summary>
	/// Values start at 200, outside UIEventType's 0 to 11, and 206 is not assigned.
	/// </summary>
	Click = 200,
	Pressed = 201,
	LongPress = 202,
	Drag = 203,
	DragStart = 204,
	DragOver = 205,
	Click_On_UI = 207,
	Double_Click = 208,
}

public enum eWarriorCullState
{
	/// <summary>
	/// Cull_Out_Frustum is 0, so the default value of this enum means out of the frustum.
	/// </summary>
	Cull_Out_Frustum,
	Cull_In_Frustum
}
public enum WarriorGroupAction
{
	/// <summary>
	/// GA_NONE is 0 and the default; the members follow on implicitly up to GA_DEAD at 17.
	/// </summary>
	GA_NONE,
	GA_IDLE,
	GA_MOVE,
	GA_HAND2HAND_ATTACK,
	GA_GONGBING_SHEJI,
	GA_TOWER_SHEJI,
	GA_TURRET_SHEJI,
	GA_TUJI,
	GA_YINGJI,
	GA_WIN,
	GA_SUFFER_TUJI,
	GA_QIANGJIAN,
	GA_GUANSHE,
	GA_DIZZY,			//晕眩状态
	GA_BACK,			//后退状态
	GA_CASTING,
	GA_ASSAULT,
	GA_DEAD,//部队死亡
}
/// <summary>
/// As a struct it is copied by value on assignment, so changing a copy leaves the source record
/// unchanged.
/// </summary>
[Serializable]
public struct corps_formation_data
{
	public int id;
	public int type;
	public string postionList;
	public int soldier_count;
	public string camera_params;
	public string formation_params;
	public string prefab_path;
	public string texture_path;
}

public enum battle_extra_type
{
	/// <summary>
	/// Only the first value is explicit; the rest count on from 1, so BET_QUEST_ID is 5 and
	/// BET_FIVE_STAR_GUID is 15.
	/// </summary>
	BET_TEAM_ID = 1,	//组队ID
	BET_BATTLE_NPC,		// npcid,NpcDataBase
	BET_WARRIOR_GROUP,	// 玩家部队唯一ID
	BET_ENTRY_NPC,		// 入口NPC
	BET_QUEST_ID,		// 任务ID
	BET_ENTRY_SCENE,	// 入口场景
	BET_LEVEL_ID,		// 关卡ID（VIP竞技场、矩阵迷踪）
	BET_ENTRY_NPC_GUID,	// 入口NPC全局唯一ID
	BET_FIEF_TROOP_ID,	// 领地战斗金矿时的部队ID
	BET_HERO_CHALLENGE_DIFFICULTY,	// 名将挑战中的难度
	BET_CARD_ID,		// 矩阵迷踪中使用的卡牌ID
	BET_DUNGEON_GUID,	// 地牢关卡ID
	BET_ARMY_GROUP_ID,	// 阵型编号
	BET_ARMY_NPC_BING,	//记录主城中选择的NPC兵
	BET_FIVE_STAR_GUID, //5星部队ID
}

public enum battle_req_error
{
	/// <summary>
	/// BRE_NONE at 0 means no error; the failure kinds follow at 1 to 4.
	/// </summary>
	BRE_NONE = 0,
	BRE_INIT,
	BRE_REPEAT,
	BRE_STAGE,
	BRE_NOT_EXIST,
}

public enum global_war_feed_type
{
	/// <summary>
	/// Feed kinds are implicitly numbered 0 to 6.
	/// </summary>
	GLOBAL_FEED_CONTINUOUS_WIN = 0,	//战场持续连胜
	GLOBAL_FEED_KILL_CONTINUOUS_WIN,	//刀锋饮血
	GLOBAL_FEED_START_ATTACK,	//重点关注
	GLOBAL_FEED_START_CONQUERE,	//重点关注：攻城
	GLOBAL_FEED_BACK_TO_PEACE,	//军情快报
	GLOBAL_FEED_OWNER_CHANGE,	//重点关注：变换
	GLOBAL_FEED_BASE_WIN	//章节胜利
}

public enum global_hot_reward_flag
{
	/// <summary>
	/// 0 means no reward, 1 means a reward, 2 means already rewarded.
	/// </summary>
	HOT_REWARD_FLAG_NO = 0,
	HOT_REWARD_FLAG_YES,
	HOT_REWARD_FLAG_ALREADY,
}

public enum global_hot_type
{
	HOT_TYPE_NULL = 0,
	HOT_TYPE_NORMAL,
	HOT_TYPE_RECHARGE_DOUBLE,
	HOT_TYPE_RECHARGE_REBATE,
	HOT_TYPE_RECHARGE_GIFT,
	HOT_TYPE_SIGN,
	HOT_TYPE_PREVIEW,
}

public enum guild_war_stage
{
	/// <summary>
	/// Stages run in order from 0 to 3, with STAGE_IDLE last.
	/// </summary>
	STAGE_BID = 0,			// 报名、出价	task time
	STAGE_ROUND_DEPLOY,		// 布阵、调阵	task time
	STAGE_ROUND_BATTLE,		// 单回合战斗	task time
	STAGE_IDLE
}

public enum WILD_CITY_STATE
{
	/// <summary>
	/// WILD_CITY_BATTLE is 0, so the default value means battle, not safe.
	/// </summary>
	WILD_CITY_BATTLE,	//战状态
	WILD_CITY_SAFE,		//安全
}
//镜状态 处于镜状态中的建筑需要播放特效，部队无法布置，不能交税等。
//结为镜的两种情况：  
//					1. 被敌对成员占据
//					2. 所属的警司中有警员处于战状态
internal enum building_state
{
	/// <summary>
	/// Because it is internal, this enum can only be used inside its own assembly.
	/// </summary>
	BUILDING_IDLE,			//空闲
	BUILDING_BATTLING,		//战斗中。不可以交税
	BUILDING_CONQUERING,	//部队驻扎中
}
//镜状态 处于镜状态中的玩家，攻防占据时被kick出八卦镜。
//八卦镜的两种情况：  
//					1. 战斗中（pvp，pve）1v1 pve不结镜
//					2. 攻防点领取奖励中
internal enum player_state
{
	/// <summary>
	/// Internal like building_state; the values run from 0 to 5, with STATE_KICK_TO_HOME last.
	/// </summary>
	STATE_IDLE,			//空闲
	STATE_FIGHTING,		//战斗中。
	STATE_RESTING,		//休息。
	STATE_CONQUERING,	//攻防点领取奖励
	STATE_DEAD,			//死亡，回主城
	STATE_KICK_TO_HOME,	//被kick回主城
}
//玩家针对建筑物的动作
public enum player_act_type
{
	ACT_BUILDING_VIEW = 0,	//查看
	ACT_BUILDING_DEPLOY,	//驻扎
	ACT_BUILDING_MOVE_TO,	//进攻
	ACT_KICKOFF,			//kick
	ACT_CONTINUE_MOVE,		//移动
	ACT_GO_BACK,			//返回
}
///
///推送消息相关
///
public enum push_msg_type
{
	PUSH_MSG_TYPE_NULL = 0,
	PUSH_MSG_TYPE_TILI = 1,	//体力
	PUSH_MSG_TYPE_FIEF_ATTACK = 2,	//领地被攻打		
}

public enum arena_system_rlt
{
	/// <summary>
	/// ARENA_OK at 0 means success; the failure results are 1 to 4.
	/// </summary>
	ARENA_OK = 0,
	ARENA_RELIVE_TIMES_MAX,	//复活次数达上限
	ARENA_MONEY_NOT_ENOUGH,	//元宝不足
	ARENA_CAN_NOT_RELIVE,	//不能复活了
	ARENA_REWARD_BE_RECEIVED,	//奖励已领取
}
public enum fief_system_rlt
{
	FIEF_OK = 0,
	FIEF_NOTIFY_QIYUANTAI_COUNT,	//气元台袭击次数
	FIEF_NOTIFY_QIYUANTAI_BAOJI,	//气元台袭击暴击
}
//领地状态
public enum fief_state_flag_type
{
	FIEF_STATE_FLAG_JIANTA_DURABILITY = 1,	//箭塔耐久度
	FIEF_STATE_FLAG_FIEF_PROTECT = 2,	//免战牌
}
public enum jianta_durability_state
{
	/// <summary>
	/// 0 means not full, so the default value means not full.
	/// </summary>
	JIANTA_DURABILITY_NOT_FULL = 0,
	JIANTA_DURABILITY_FULL,
}
public enum fief_protect_state
{
	FIEF_PROTECT_NO = 0,
	FIEF_PROTECT_YES,
}
public enum fief_wild_refresh_type
{
	FIEF_WILD_REFRESH_TYPE_NULL = 0,		//空
	FIEF_WILD_REFRESH_TYPE_ONCE = 1,		//单次
	FIEF_WILD_REFRESH_TYPE_CYCLE = 2,		//周期
	FIEF_WILD_REFRESH_TYPE_ACTIVITY = 3,		//活动
	FIEF_WILD_REFRESH_TYPE_TASK = 4,		//任务
}

//月卡福利开关 
public enum month_card_bonus_flag
{
	/// <summary>
	/// OFF is 0, so the default is off.
	/// </summary>
	MONTH_CARD_BONUS_OFF = 0,	//关
	MONTH_CARD_BONUS_ON,		//开
}

//月卡福利类型 
public enum month_card_bonus_type
{
	/// <summary>
	/// The bonus kinds run from 1 to 7; 0 only holds a place.
	/// </summary>
	MONTH_CARD_BONUS_NULL = 0,				//占位
	MONTH_CARD_BONUS_FIEF_PRODUCE,			//领地产出
	MONTH_CARD_BONUS_XINGJUN,				//行军速度
	MONTH_CARD_BONUS_BUY_STRENGTH,			//购买体力
	MONTH_CARD_BONUS_RESET_JINGYING,		//重置精英
	MONTH_CARD_BONUS_ARENA_REVIVE,			//竞技场复活
	MONTH_CARD_BONUS_MINGJIANG,				//名将挑战
	MONTH_CARD_BONUS_GUILD_XUYUAN			//军团许愿
}

public enum client_reward_notify_flag
{
	/// <summary>
	/// Here YES is 0, so the default value means show, the reverse of month_card_bonus_flag, where
	/// 0 means off.
	/// </summary>
	CLIENT_REWARD_SHOW_YES,
	CLIENT_REWARD_SHOW_NO,
}

//清除国器
public enum TECH_CLEAR_OP_TYPE {
	/// <summary>
	/// The options start at 1; 0 is not a member.
	/// </summary>
	CLEAR_RETURN_TECH_POINT = 1,//返回器玉
	CLEAR_RETURN_CARD_SOUL = 2,	//返回士兵卡魂
}

//信息类型
public enum mail_op_type
{
	MAIL_OP_READ = 0,//已读
	MAIL_OP_REWARD,//领取附件
	MAIL_OP_REMOVE,//删除
}
//千层阁
public enum TRIAL_STATE
{
	/// <summary>
	/// TS_NONE at 0 is the default; the states follow at 1 to 3.
	/// </summary>
	TS_NONE = 0,
	TS_NORMAL = 1,
	TS_ACCOMPLISHED = 2,
	TS_FINISHED = 3,
}

public enum UIEventType
{
	Click = 0,           //点击
	DoubleClick = 1,     //双击
	Press = 2,           //按下
	DragStart = 3,       //开始拖动
	Drag = 4,            //拖动中
	DragOver = 5,        //正在拖动对象进入此UI，可接受拖动
	DragOut = 6,         //正在拖动对象离开此UI
	DragEnd = 7,         //停止拖动
	Drop = 8,            //拖动传值
	LongPress = 9,       //长按
	Select = 10,         //选择
	/// <summary>
	/// Max is 11, one past Select.
	/// </summary>
	Max = 11,           //最大数目
}


public enum WIDGET_TYPE
{
	WT_NONE = 0,
	WT_FREE_FIGHT = 1,
	/// <summary>
	/// WT_MAX is 64, while WT_FREE_FIGHT at 1 is the only real widget.
	/// </summary>
	WT_MAX = 64	//最大值
}

public enum  UabIOState
{
	/// <summary>
	/// The four states are fixed at 0 to 3.
	/// </summary>
	Add = 0,
	Delete = 1,
	Update = 2,
	Keep = 3,
}
