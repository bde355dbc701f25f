// The SDK bridge and platform calls (issue 6) against the Java-side stand-ins, from the login view
// of the first scene.
using System;
using System.Collections.Generic;
using System.IO;
using JalnovexFrameWork.Net;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts at the login view with a fresh SDK and the per-test user from NetEnv.
/// </summary>
public class SdkTests : NetEnv
{
    // A Java class standing in for the helper only in one test: it records the calls.
    class Recorder : AndroidJavaHandler
    {
        /// <summary>
        /// One entry per call, in order: the method name, then its argument array.
        /// </summary>
        public readonly List<object[]> Calls = new List<object[]>();

        public override object Call(AndroidJavaObject obj, string methodName, Type returnType, object[] args)
        {
            Calls.Add(new object[] { methodName, args });
            // Returns null for every call, so it only suits calls whose result goes unused.
            return null;
        }
    }

    [Fact]
    public void GameAwakeTakesTheDeviceValues()
    {
        // Game's awake has already filled these: a ticket exists, Hid is the SDK user and LocalId
        // is Unity's device id.
        Assert.False(string.IsNullOrEmpty(ClientLogUploader.Ticket));
        Assert.Equal(User, ClientLogUploader.Hid);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, ClientLogUploader.LocalId);
        Assert.StartsWith("-1|-1|-1|-1|-1|", ClientLogUploader.DeviceInfo);
        Assert.NotNull(GameObject.Find("CallbackObject").GetComponent<SdkCallback>());
        Assert.True(Singleton<SdkInterface>.Instance().Data.IsSdkInited);
    }

    [Fact]
    public void LuaCallsTheSdkInterfaceByName()
    {
        string ticket = ClientLogUploader.Ticket;
        // CallSdkMethod picks the SdkInterface method by name. The numbers are the codes passed to
        // it, and only their results are checked.
        Assert.EndsWith("|" + SystemInfo.deviceUniqueIdentifier, (string)LuaValue("cs.CallSdkMethod('CallSdkMethodReturnString', 6)"));
        Assert.Equal(0L, Convert.ToInt64(LuaValue("cs.CallSdkMethod('CallSdkMethodReturnInt', 4)")));
        // Code 2 through the void method renews the ticket, which is why the old one was saved
        // first.
        Lua("cs.CallSdkMethod('CallSdkMethod', 2)");
        Assert.NotEqual(ticket, ClientLogUploader.Ticket);
        Assert.Equal(-1L, Convert.ToInt64(LuaValue("cs.CallSdkMethod('CallSdkMethodReturnInt', 5)")));
    }

    [Fact]
    public void AccountStateForLua()
    {
        Assert.False((bool)LuaValue("cs.IsSDKLogined()"));
        Assert.Equal(1L, Convert.ToInt64(LuaValue("cs.GetChannelType()")));
        Assert.Equal(0L, Convert.ToInt64(LuaValue("cs.GetZoneId()")));
        // Before sign-in IsSDKLogined is false. One cs.Login with the SDK signed out opens its
        // login, which then signs in the per-test user.
        Lua("cs.Login(0, true)");
        Assert.True(Until(() => (bool)LuaValue("cs.IsSDKLogined()")));
        Assert.Equal(User, Singleton<SdkInterface>.Instance().Data.SdkUId);
    }

    // The login button with the SDK signed out opens the SDK login; its answer lets the login go on
    // up to the game server's answer in Lua.
    [Fact]
    public void LoginButtonOpensTheSdkLoginThenLogsIn()
    {
        Lua("entered = nil; net_handlers[1] = function(b) entered = b end");
        // Just after the click the SDK view is open but nothing is signed in yet. The login then
        // carries on by itself up to Lua's handler 1.
        LoginView().m_kBtnLogin.SendMessage("OnClick");
        Assert.True(Singleton<SdkInterface>.Instance().InSdkView);
        Assert.False(Singleton<SdkInterface>.Instance().IsLogined());
        Assert.True(Until(() => LuaValue("entered") != null));
        Assert.Equal(User, Singleton<SdkInterface>.Instance().Data.SdkUId);
    }

    [Fact]
    public void LoginResultCodes()
    {
        SdkCallback cb = GameObject.Find("CallbackObject").GetComponent<SdkCallback>();
        // Codes 2 and 1 both leave the SDK signed out, each with its own log line. The inner data
        // is JSON inside a JSON string, hence the doubled escapes.
        cb.OnSdkLoginResult("{\"code\":2,\"data\":\"{\\\"msg\\\":\\\"cancel\\\"}\"}");
        cb.OnSdkLoginResult("{\"code\":1,\"data\":\"{\\\"msg\\\":\\\"fail\\\"}\"}");
        Assert.False(Singleton<SdkInterface>.Instance().IsLogined());
        Assert.True(Logged("Exit SDK login UI, back to game UI."));
        Assert.True(Logged("SDK login failed!"));
        // Code 0 with a uid and sid signs in and stores the session id.
        cb.OnSdkLoginResult("{\"code\":0,\"data\":\"{\\\"msg\\\":\\\"ok\\\",\\\"uid\\\":\\\"u1\\\",\\\"sid\\\":\\\"s1\\\"}\"}");
        Assert.Equal("s1", Singleton<SdkInterface>.Instance().Data.SdkSessionId);
    }

    [Fact]
    public void OrderGoodsIsUnpaid()
    {
        // The order never reaches paid here: the order callback reports code 1 and the failure is
        // logged.
        Lua("cs.OrderGoods('gem60', 6.0, 'CNY', 60, '1:10', 'http://127.0.0.1/cb')");
        Assert.True(Until(() => Logged("SdkCallback - OnSdkOrderResult: code=1, msg=fail")));
        Assert.True(Logged("SDK order failed!"));
    }

    [Fact]
    public void DeviceInfoTableForLua()
    {
        Lua("info = cs.GetClientDeviceInfo()");
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, LuaValue("info.deviceUniqueIdentifier"));
        Assert.Equal(SystemInfo.deviceModel, LuaValue("info.model"));
        // Before sign-in the device table's SDK uid reads "unknown".
        Assert.Equal("unknown", LuaValue("info.sdkuid"));
        Assert.NotNull(LuaValue("info.macaddress"));
    }

    [Fact]
    public void DialogAndAvatarAnswerAsADeviceWithoutThem()
    {
        int answer = -1;
        // Both calls answer as a device without the feature: the alert with 1, the avatar with an
        // empty string.
        Platform.ShowAlertBoxAndExit(r => answer = r);
        Lua("avatar = nil");
        // Lua returns the callback as the chunk's first value, which is passed on as a
        // LuaFunction.
        Platform.TakeUserAvatar("camera", (LuaFunction)Lua("return function(r) avatar = r end")[0]);
        Assert.True(Until(() => answer == 1 && LuaValue("avatar") != null));
        Assert.Equal("", LuaValue("avatar"));
    }

    [Fact]
    public void WechatShareAnswersFailure()
    {
        Lua("shared = nil; cs.WechatSharePicture(0, 'shot.png', function(code) shared = code end)");
        Assert.True(Until(() => LuaValue("shared") != null));
        Assert.Equal(-1L, Convert.ToInt64(LuaValue("shared")));
    }

    [Fact]
    public void WebviewGetsTheCallbackNameThenTheUrl()
    {
        // The recorder answers for that class in this test. The first call must be loadWebView,
        // with the callback name before the URL, the reverse of cs.LoadWebview's order.
        Recorder java = new Recorder();
        AndroidJavaClass.Register("com.alveto.papasg.Utils", java);
        Lua("cs.LoadWebview('http://127.0.0.1/page', 'on_page_closed')");
        Assert.Equal("loadWebView", java.Calls[0][0]);
        Assert.Equal(new object[] { "on_page_closed", "http://127.0.0.1/page" }, (object[])java.Calls[0][1]);
    }

    [Fact]
    public void OtherNativeQueries()
    {
        Assert.False(Platform.RequestPermission(Platform.PERMISSION_RECORD_AUDIO));
        // K9: the level of the battery's intent, of this machine's battery or else on mains.
        Directory.CreateDirectory(Path.Combine(DataRoot, "BAT0"));
        // A capacity of "45\n" reads as 0.45, so the value is taken as a percent and the line
        // break ignored.
        File.WriteAllText(Path.Combine(DataRoot, "BAT0", "capacity"), "45\n");
        UnityPlayerJava.PowerSupplyDir = DataRoot;
        Assert.Equal(0.45f, Platform.GetBatteryLevel());
        UnityPlayerJava.PowerSupplyDir = Path.Combine(DataRoot, "none");
        // A folder with no battery gives 1, the mains case.
        Assert.Equal(1f, Platform.GetBatteryLevel());
        // Set back to the system path so later tests do not read this test's folders.
        UnityPlayerJava.PowerSupplyDir = "/sys/class/power_supply";
        Assert.Equal("Android", Platform.PLATFORM_NAME);
    }

    [Fact]
    public void SdkLogoutReachesGameLogout()
    {
        Enter();
        // The ticket is saved before logout, which must renew it, clear the uid and drop the link.
        string ticket = ClientLogUploader.Ticket;
        Lua("cs.Logout()");
        Assert.True(Until(() => !Singleton<SdkInterface>.Instance().IsLogined()));
        Assert.Equal("", Singleton<SdkInterface>.Instance().Data.SdkUId);
        Assert.NotEqual(ticket, ClientLogUploader.Ticket);
        Assert.False(Singleton<NetworkSystem>.Instance().Connected);
    }

    // Escape outside the first scene: the SDK's exit dialog; only its confirmation quits.
    [Fact]
    public void EscapeGoesThroughTheSdkExitDialog()
    {
        // The SDK exit dialog applies only outside the first scene, so the capital is loaded
        // first.
        Game.Instance().LoadScene(ELevel.LVL_Capital);
        Assert.True(Until(() => Game.Instance().GetCurScene() == ELevel.LVL_Capital));
        SdkCallback cb = GameObject.Find("CallbackObject").GetComponent<SdkCallback>();
        // An exit answer with code 1 alone does not quit.
        cb.OnSdkExit("{\"code\":1,\"data\":\"{\\\"msg\\\":\\\"stay\\\"}\"}");
        EngineLoop.Frame();
        Assert.False(EngineLoop.QuitRequested);
        // Escape held for one frame opens the SDK exit dialog. Its code 0 answer is logged, and
        // the quit follows.
        Input.SetKey(KeyCode.Escape, true);
        EngineLoop.Frame();
        Input.SetKey(KeyCode.Escape, false);
        Assert.True(Until(() => EngineLoop.QuitRequested));
        Assert.True(Logged("SdkCallback - OnSdkExit: code=0, msg=ok"));
    }
}
