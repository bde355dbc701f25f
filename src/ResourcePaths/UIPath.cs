/*
 * Holds constant prefab paths for the function board and for UI screens, with every UI screen
 * prefab under UI/Prefab.
 */
namespace ResourcePaths
{
    public class UIPath
    {
        /// <summary>
        /// The only entry under Scene rather than UI/Prefab, unlike the screen prefabs below.
        /// </summary>
        public const string FUNCTION_BOARD = "Scene/FunctionBoard/function_board_prefab";
        
        public const string UI_ANNOUCEMENT = "UI/Prefab/UI_Announcement";
        public const string UI_COMMAND = "UI/Prefab/UI_Command_Prefab";
        public const string UI_ACCOUNT = "UI/Prefab/UI_Account_Prefab";
        public const string UI_SELECT_SERVER = "UI/Prefab/UI_Select_Server";
        public const string UI_LOGIN = "UI/Prefab/UI_Login_View";
        public const string UI_LOGO = "UI/Prefab/UI_Logo_Prefab";
        public const string UI_USERAGREEMENT = "UI/Prefab/UI_UserAgreements";

        public const string UI_UPGRADEVIEW = "UI/Prefab/UI_Upgrade_View";
    }

}
