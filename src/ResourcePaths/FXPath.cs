/*
 * Holds constant path strings for battle effects: three numbered wall-broken variants, a tower
 * variant and two damaging variants, plus one terrain-click effect path under a different root
 * folder.
 */
namespace ResourcePaths
{
    public class FXPath
    {
        public const string BATTLE_WALL_BROKEN_01 = "Fx/Battle/Fx_Scene_broken01";
        public const string BATTLE_WALL_BROKEN_02 = "Fx/Battle/Fx_Scene_broken02";
        public const string BATTLE_WALL_BROKEN_03 = "Fx/Battle/Fx_Scene_broken03";
        public const string BATTLE_TOWER_BROKEN = "Fx/Battle/Fx_Scene_broken_T";

        public const string BATTLE_WALL_DAMAGING_01 = "Fx/Battle/Fx_Scene_DoorBroke_01";
        public const string BATTLE_WALL_DAMAGING_02 = "Fx/Battle/Fx_Scene_DoorBroke_02";
        public const string FX_CLICK_TERRAIN = "Effect/City/Fx_Basis_GroundTouch";
    }
}
