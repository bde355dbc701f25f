// Stand-in for the channel SDK's Java class (com.alveto.papasg.SdkUnifiedApi) that
// SdkInterfaceBase calls. Sign-in logs in this device's user (the SDK_USER environment variable,
// else the system user) with a new session; billing answers unpaid; the exit dialog confirms.
// Answers are JSON {"code", "data": "<JSON with msg, ...>"} sent to CallbackObject; codes as
// SdkUnifiedApi's result enums (Success 0, Failed 1; ConfirmExit 0).
using System;
using System.Linq;
using System.Net.NetworkInformation;
using LitJson;
using UnityEngine;

/// <summary>
/// Construct sends the init answer only for the first construction on this handler, and Call
/// dispatches on the Java method name: getters return their value at once, while Login, Logout,
/// OrderGoods and Exit reply through Answer, which sets msg from the code and nests data as a JSON
/// string. Unlisted methods return null.
/// </summary>
public class ChannelSdkJava : AndroidJavaHandler
{
    const int CHANNEL_RAW = 1;
    bool m_Inited;
    string m_Ticket = Guid.NewGuid().ToString("N");

    public static string DeviceUser
    {
        get
        {
            string user = Environment.GetEnvironmentVariable("SDK_USER");
            return string.IsNullOrEmpty(user) ? Environment.UserName : user;
        }
    }

    static string Mac()
    {
        NetworkInterface nic = NetworkInterface.GetAllNetworkInterfaces()
            .FirstOrDefault(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length == 6);
        return nic == null ? "" : string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("x2")).ToArray());
    }

    static void Answer(string method, int code, JsonData data)
    {
        data["msg"] = code == 0 ? "ok" : "fail";
        JsonData json = new JsonData();
        json["code"] = code;
        json["data"] = data.ToJson();
        AndroidDevice.Answer(method, json.ToJson());
    }

    public override void Construct(AndroidJavaObject obj, object[] args)
    {
        if (m_Inited) return;
        m_Inited = true;
        Answer("OnSdkInitResult", 0, new JsonData());
    }

    public override object Call(AndroidJavaObject obj, string methodName, Type returnType, object[] args)
    {
        JsonData data = new JsonData();
        switch (methodName)
        {
            case "GetChannelType":
                return CHANNEL_RAW;
            case "GetSubChannelId":
                return 0;
            case "GetTicket":
                return m_Ticket;
            case "RefreshTicket":
                m_Ticket = Guid.NewGuid().ToString("N");
                return null;
            case "GetUniqueDeviceId":
                return "|" + Mac() + "|" + SystemInfo.deviceUniqueIdentifier;
            case "GetDeviceInfo":
                data["hid"] = DeviceUser;
                data["localid"] = SystemInfo.deviceUniqueIdentifier;
                data["imei"] = "";
                data["macaddress"] = Mac();
                data["androidid"] = SystemInfo.deviceUniqueIdentifier;
                data["brand"] = "";
                data["model"] = SystemInfo.deviceModel;
                data["serial"] = "";
                return data.ToJson();
            case "HasExit":
                return true;
            case "Login":
                data["uid"] = DeviceUser;
                data["sid"] = Guid.NewGuid().ToString("N");
                Answer("OnSdkLoginResult", 0, data);
                return null;
            case "Logout":
                Answer("OnSdkLogout", 0, data);
                return null;
            case "OrderGoods":
                Answer("OnSdkOrderResult", 1, data);
                return null;
            case "Exit":
                Answer("OnSdkExit", 0, data);
                return null;
        }
        return null;
    }
}
