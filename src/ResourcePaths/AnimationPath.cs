/*
 * Groups string constants used as animation names for soldiers, three wall damage stages, the
 * battle gate's opening and closing, and a quest panel's expand and collapse.
 */
namespace ResourcePaths
{
    public class AnimationPath
    {
        //士兵
        public const string SOLDIER_ANIM_IDLE_NAME = "idle";
        public const string SOLDIER_ANIM_ATTACK_NAME = "attack";
        public const string SOLDIER_ANIM_LONG_DIST_ATTACK_NAME = "longdist_attack";
        /// <summary>
        /// Holds the same value as SOLDIER_ANIM_ATTACK_NAME, so both constants select one and the
        /// same animation.
        /// </summary>
        public const string SOLDIER_ANIM_HAND_ATTACK_NAME = "attack";
        public const string SOLDIER_ANIM_MOVE_NAME = "run";
        public const string SOLDIER_ANIM_DIE_NAME = "die";
        public const string SOLDIER_ANIM_HIT_NAME = "hit";
        public const string SOLDIER_ANIM_RUN_ATTACK_NAME = "run_attack";

        //城墙
        public const string WALL_ANIM_DAMAGE01_NAME = "die01";      //损毁度1
        public const string WALL_ANIM_DAMAGE02_NAME = "die02";      //损毁度2
        public const string WALL_ANIM_DAMAGE03_NAME = "die03";      //损毁度3
        //战场特效
        public const string BATTLE_OPEN_DOOR = "open";              //主城战场城门打开动画
        public const string BATTLE_CLOSE_DOOR = "close";            //主城战场城门关闭动画
 
        /// <summary>
        /// These two names carry an _anim suffix, unlike the other constants.
        /// </summary>
        public const string QUESTPANEL_EXPAND = "PanelExpand_anim";
        public const string QUESTPANEL_COLLAPSE = "PanelCollapse_anim";
    }

}
