/*
 * Holds constant texture paths for shadows, arrows, Buzhen overlays and UI backgrounds, plus a
 * format pattern for battle soldier textures.
 */
namespace ResourcePaths
{
    public class TexturePath
    {
        public const string MISC_FAKE_SHADOW_TEX = "UI/Texture/Bg/Bg_FakeShadow";
        public const string MISC_ATLAS_SHADOW_TEX = "Common/Texture/shadow_soldier";

        public const string DEFAULT_ARROW_RES = "Battlefield/arrow_tex";
        public const string SPLINE_ARROW_TEX = "Geometries/spline_arrow_diff";

        public const string BUZHEN_SEL_TEX = "Battlefield/Buzhen/shade_tex";
        public const string BUZHEN_GRID_TEX = "Battlefield/Buzhen/shade_01_tex";
        public const string BUZHEN_BUFF_AREA_TEX = "Battlefield/Buzhen/shade_02_tex";

        /// <summary>
        /// Three format slots: string.Format(pattern, "x", 3, "y") gives "Soldier/Battle/x_lv3_y",
        /// and passing fewer than three arguments throws FormatException.
        /// </summary>
        public const string BATTLE_SOLDIER_TEX_PATTERN = "Soldier/Battle/{0}_lv{1}_{2}";
        public const string ANNOUCEMENT_NOTICE_TEX = "UI/Texture/Bg/Bg_Notice01";
        public const string DEFAULT_UPGRADE_TEX = "UI/Texture/Bg/Upgrade";
    }
}
