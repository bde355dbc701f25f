/*
 * Holds shared game constants as static fields grouped by area, plus helpers for touch input and
 * skill bit flags.
 */
using UnityEngine;

public class SanguoDef
{
    /**@brief 攻击距离*/
    public static float ms_fMinAttackDist = 1.5f;
    public static float ms_fMinAttackTowerDist = 5.0f;
    public static int INVALID_CARD_GUID = 0;
    /**@brief 无效角色ID*/
    public static int INVALID_CHARID = -1;
    /**@brief 每方武将最大数量*/
    public const int MAX_WARRIORS_PER_SIDE = 10000;
    /**@brief 骑兵最大拥有量*/
    public static int MAX_SOLDIRE_QIBING = 12;
    /**@brief 枪兵最大拥有量*/
    public static int MAX_SOLDIRE_QIANGBING = 25;
    /**@brief 弓兵最大拥有量*/
    public static int MAX_SOLDIRE_GONGBING = 20;

    //名字
    public static string MY_SIDE_NAME = "blue";
    public static string FOE_SIDE_NAME = "red";

    public static bool canTouch()
    {
        // True only outside the Unity editor.
        return !Application.isEditor;
    }

    public static string[] MILITYPE_NAME ={"Spear", "Archer", "Cavalry"};

    public static bool HasBit(int nType, ESkillTypeBit eTypebit)
    {
        // Tests with a bitwise AND: a type of 6 with a bit of 2 gives 2 and returns true, while a
        // bit of 1 gives 0 and returns false. The enum overload does the same on two flag values.
        return (nType & (int)eTypebit) != 0;
    }

    public static bool HasBit(ESkillTypeBit eBit, ESkillTypeBit eDest)
    {
        return (eBit & eDest) != 0;
    }
}

public class BossConfig
{
    public static float ms_fDistEnterAttackPrepare = 5.0f;
    public static float ms_fDistExitAttackPrepare = 6.0f;
}

public class NetworkDef
{
    /// <summary>
    /// Evaluates to 524288.
    /// </summary>
    public static int ms_nBufferSize = 2048 * 256;
    public static float ms_fHeartBeatTime = 5.0f;
}

public class SoldierTechDef
{
    public static int SOLDIER_COUNT = 3;
    public static int TECH_COUNT = 4;
    public static int MAX_SOLDIER_LEVEL = 5;
    public static int MAX_TECH_LEVEL = 4;
}
