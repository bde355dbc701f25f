/// <summary>
/// Explicit codes 0 to 8, each picking one extra SDK operation such as login, launch ticket, device
/// data or purchase notices; a new entry would take 9.
/// </summary>
public enum SdkExtensionMethod
{
    /**备用登录**/
    LoginAlternative = 0,
    /**获取启动参数 -> string**/
    GetLaunchTicket = 1,
    /**刷新启动参数 -> string**/
    RefreshLaunchTicket = 2,
    /**获取设备信息 -> 格式化后的字符串(Dictionary<string,string>)**/
    GetDeviceInfo = 3,
    /**获取子渠道ID**/
    GetSubChannelId = 4,
    /**充值成功**/
    PurchaseSuccess = 5,
    /**获取设备唯一id,返回值：imei|mac|uuid**/
    GetUniqueDeviceId = 6,
	/** facebook拓展 **/
	Facebook = 7,
	/**华人购首充**/
	HRGPay = 8,
}
