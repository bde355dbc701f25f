/*
 * Holds constant material paths: four line-material variants, a boundary material, and a pattern
 * for battle soldier materials.
 */
namespace ResourcePaths
{
    public class MaterialPath
    {
        public const string DEFAULT_LINE_MTL = "Scene/Material/default_line_mtl";
        public const string DEFAULT_LINE_MTL_NEUTRAL = "Scene/Material/default_line_mtl_neutral";
        public const string DEFAULT_LINE_MTL_DANGER = "Scene/Material/default_line_mtl_danger";
        public const string DEFAULT_LINE_MTL_FRIEND = "Scene/Material/default_line_mtl_friend";

        public const string DEFAULT_BOUNDARY_MTL = "WildCity/w_line_boundary";

        /// <summary>
        /// Composite format with two slots: string.Format(pattern, "x", 2) gives
        /// "Soldier/Battle/x_2".
        /// </summary>
        public const string BATTLE_SOLDIER_MAT_PATTERN = "Soldier/Battle/{0}_{1}";
    }
}
