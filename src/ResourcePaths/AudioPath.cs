/*
 * Holds fixed path strings for audio clips and one audio prefab as constants, plus an ordered
 * array of three soldier movement sounds.
 */
namespace ResourcePaths
{
    public class AudioPath
    {
        public const string AUDIO_LOGO = "Audio/Common/audio_logo";
        public const string AUDIO_LOGIN = "Audio/City/audio_Login";
        public const string BATTLE_AUDIO_PREFAB = "Misc/Prefab/SoldireAudioPrefab";
        public const string UI_BUTTON_CLICK = "Audio/UI/ButtonClick";
        public const string UI_OPEN = "Audio/UI/UIOpen";
        public const string UI_CLOSE = "Audio/UI/UIClose";

        /// <summary>
        /// Read by position: valid indexes are 0 to 2, so index 1 yields the bow path and index 3
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static readonly string[] SOLDIER_MOVE_AUDIO = new string[]
                                                            {
                                                              "Audio/Battlefield/Soldier/spear_move",
                                                              "Audio/Battlefield/Soldier/bow_move",
                                                              "Audio/Battlefield/Soldier/cavalry_move"
                                                            };
    }
}
