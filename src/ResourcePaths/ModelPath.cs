/*
 * Holds constant prefab paths for a shadow pool, the two parts of a spline arrow, an arrow pool,
 * and battle soldiers.
 */
namespace ResourcePaths
{
    public class ModelPath
    {
        public const string MISC_SHADOW_POOL_PREFAB = "Scene/ShadowPoolPrefab";

        public const string GEO_ARROW_BODY_PREFAB = "Geometries/spline_arrow_body_prefab";
        public const string GEO_ARROW_HEAD_PREFAB = "Geometries/spline_arrow_head_prefab";

        /// <summary>
        /// Each of the three soldier prefabs has an _L and an _H entry whose paths differ only in
        /// that letter.
        /// </summary>
        public const string BATTLE_ARCHER_L = "Soldier/Battle/Archer_L_Prefab";
        public const string BATTLE_CAVALRY_L = "Soldier/Battle/Cavalry_L_Prefab";
        public const string BATTLE_SPEAR_L = "Soldier/Battle/Spear_L_Prefab";

        public const string BATTLE_ARCHER_H = "Soldier/Battle/Archer_H_Prefab";
        public const string BATTLE_CAVALRY_H = "Soldier/Battle/Cavalry_H_Prefab";
        public const string BATTLE_SPEAR_H = "Soldier/Battle/Spear_H_Prefab";
        public const string ARROW_POOL = "Battlefield/ArrowPoolPrefab";
    }

}
