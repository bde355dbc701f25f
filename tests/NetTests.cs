// Login, game and battle servers, remote control and log upload (issue 5), from the login view of
// the first scene against the server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using JalnovexFrameWork.Net;
using UnityEngine;
using Xunit;

// The game started as Player starts it, up to the login view's buttons, as a fresh process: no SDK
// account, login, link or settings kept from an earlier test, and a server stand-in that has seen
// nothing yet. The SDK signs in a user of this test alone.
public class NetEnv : TestEnv
{
    /// <summary>
    /// Kept so tests can read what the server received and its ports, or change its answers (the
    /// maintenance state) before the client asks.
    /// </summary>
    protected EntranceServer Server;
    /// <summary>
    /// "u" plus the first eight hex digits of a fresh GUID, such as "u3f9a0c1b", so users differ
    /// from test to test.
    /// </summary>
    protected readonly string User = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
    /// <summary>
    /// Every Unity log message seen since construction. OnLog and Logged both lock the list itself
    /// while using it.
    /// </summary>
    protected readonly List<string> Logs = new List<string>();

    public NetEnv()
    {
        // Tests may overwrite this before calling Login to sign in someone else, as the banned and
        // second-account tests do.
        Environment.SetEnvironmentVariable("SDK_USER", User);
        // Each Release discards what an earlier test left in that singleton, so this test starts
        // from the fresh-process state the class needs.
        Singleton<SdkInterface>.Release();
        Singleton<SYSLogin>.Release();
        Singleton<NetworkSystem>.Release();
        Singleton<NetSystem>.Release();
        Singleton<SYSServerSystem>.Release();
        Singleton<GameInit>.Release();
        Singleton<GameCfgManager>.Release();
        Singleton<ConfigSystem>.Release();
        // Hooked before the server starts and the game boots, so log lines from start-up are
        // captured too.
        Application.logMessageReceived += OnLog;
        // The server is up before StartToLogin, because the boot asks it for server info; with it
        // stopped the start ends in an error box, as the startup tests show.
        Server = StartServer();
        StartToLogin();
    }

    public override void Dispose()
    {
        // Unhooked first, since a handler left on the static event would keep feeding this
        // finished test's list.
        Application.logMessageReceived -= OnLog;
        // Called even when the test never connected, so a link opened by Enter or Login never
        // outlives the test.
        Singleton<NetworkSystem>.Instance().Disconnect();
        Singleton<NetSystem>.Instance().Dispose();
        Environment.SetEnvironmentVariable("SDK_USER", null);
        base.Dispose();
    }

    void OnLog(string msg, string trace, LogType type)
    {
        // Only the message is kept and the trace and type are dropped, so Logged matches whole
        // message text.
        lock (Logs) Logs.Add(msg);
    }

    protected bool Logged(string msg)
    {
        // List.Contains compares entire strings, so a prefix or substring of a logged line does
        // not count; tests that need a prefix scan Logs themselves.
        lock (Logs) return Logs.Contains(msg);
    }

    /// <summary>
    /// Returns RunUntil's answer, which is false when time runs out. Callers wrap it in
    /// Assert.True, and one test passes a predicate that is never true just to let 0.2 s go by.
    /// </summary>
    protected static bool Until(Func<bool> done, float seconds = 5f)
    {
        return RunUntil(done, seconds);
    }

    /// <summary>
    /// Returns the chunk's return values; the avatar test takes element 0 of a chunk that returns a
    /// Lua function.
    /// </summary>
    protected static object[] Lua(string chunk)
    {
        return LuaEnv.Run(chunk);
    }

    /// <summary>
    /// Tests set a global to nil first, then wait for this to turn non-null once a handler has
    /// stored something.
    /// </summary>
    protected static object LuaValue(string expr)
    {
        return LuaEnv.Get(expr);
    }

    // cs.Login opens the SDK login; once signed in, cs.Login logs in over HTTP and connects.
    protected void Login()
    {
        Lua("cs.Login(0, true)");
        // The wait keeps the second call from running before the SDK answers the sign-in. Without
        // it the second call would find the SDK still signed out.
        Assert.True(Until(() => Singleton<SdkInterface>.Instance().IsLogined()));
        Lua("cs.Login(0, true)");
    }

    // Login up to the game server's answer to N_ENTER_GAME in Lua's pollMessage.
    protected void Enter()
    {
        // entered is reset and handler 1 set before Login, so the enter-game answer can't arrive
        // unrecorded and a leftover value can't pass the wait.
        Lua("entered = nil; net_handlers[1] = function(b) entered = b end");
        Login();
        Assert.True(Until(() => LuaValue("entered") != null));
    }

    protected bool ServerGot(int type)
    {
        // Locks the server's list itself, so reading it does not race with the server adding
        // message types.
        lock (Server.Net.Game.Received) return Server.Net.Game.Received.Contains(type);
    }
}

public class NetTests : NetEnv
{
    [Fact]
    public void ServerInfoNamesTheServersAndUrls()
    {
        SYSServerSystem sys = Singleton<SYSServerSystem>.Instance();
        // The connection info must point at the test server's game port, which is where every
        // later login goes.
        Assert.Equal(Server.Net.Game.Port, sys.GetConnectionInfo().port);
        Assert.Equal("Stand-in 2", sys.GetServerNameByID(2));
        Assert.EndsWith("/login", Singleton<GameCfgManager>.Instance().LoginUrl);
        Assert.EndsWith("/dispatch", Singleton<GameCfgManager>.Instance().getUrl("dispatch_url"));
        // Version is read before parsing a list with no game servers. That parse must fail and
        // leave Version as it was, so an empty list replaces nothing.
        int version = sys.Version;
        Assert.False(sys.ParseServerInfo("{\"GameServer\":[]}"));
        Assert.Equal(version, sys.Version);
    }

    [Fact]
    public void MaintenanceMarksEveryServer()
    {
        // The CmmState set here is the value every entry of the real server list must carry once
        // the new info is parsed.
        Server.CmmState = 2;
        // Switching to the LAN at the entrance URL makes the client fetch the server info again. A
        // rise in Version is how the test knows the new list has been parsed.
        Lua("cs.Switch2Lan('" + Singleton<GameCfgManager>.Instance().EntranceUrl + "')");
        int version = Singleton<SYSServerSystem>.Instance().Version;
        Assert.True(Until(() => Singleton<SYSServerSystem>.Instance().Version > version));
        Assert.All(Singleton<SYSServerSystem>.Instance().GetRealServerList(), s => Assert.Equal(2, s.state));
    }

    [Fact]
    public void LoginEntersTheGameServerAndLuaGetsTheAnswer()
    {
        // No link before Enter, so the later true comes from Enter itself.
        Assert.False((bool)LuaValue("cs.IsNetworkConnected()"));
        Enter();
        Assert.True((bool)LuaValue("cs.IsNetworkConnected()"));
        int uid = Game.Instance().m_iUID;
        // On this server the player id is ten times the uid, so uid 7 gives playerId 70. The
        // logged line must match exactly, including its double space and exclamation marks.
        Assert.True(Logged(string.Format("login success!!!  uid = {0}, playerId = {1}", uid, uid * 10)));
        Assert.Equal(uid * 10, Singleton<ConfigSystem>.Instance().GetInt(ConfigSystem.ConfigType.Account_PID));
        // The body Lua receives for message 1 carries "1:" followed by the signed-in user.
        Assert.Contains("1:" + User, (string)LuaValue("entered"));
    }

    [Fact]
    public void BannedAccountGetsTheBanBox()
    {
        // Set after the constructor's boot but before Login, so this sign-in uses the name
        // "banned".
        Environment.SetEnvironmentVariable("SDK_USER", "banned");
        // The ban box is replaced by a recorder, which stores the argument it is shown with.
        Lua("banned_until = nil; systems.system_misc.show_banned_messagebox = function(t) banned_until = t end");
        Login();
        Assert.True(Until(() => LuaValue("banned_until") != null));
        Assert.Equal("2099-12-31 23:59:59", LuaValue("banned_until"));
        // After the ban the client neither waits for another login nor holds a game link.
        Assert.False(Singleton<SYSLogin>.Instance().IsAskingForLogin);
        Assert.False(Singleton<NetworkSystem>.Instance().Connected);
    }

    // The device's mac belongs to the first account: a second one gets state 7 until cs.ResetUserMac.
    [Fact]
    public void SecondAccountOnTheDeviceIsRefusedUntilTheMacIsReset()
    {
        Enter();
        int first = Game.Instance().m_iUID;
        // The wait below makes sure the next Login starts from a signed-out SDK.
        Lua("cs.Logout()");
        Assert.True(Until(() => !Singleton<SdkInterface>.Instance().IsLogined()));
        int state = 0;
        // Registered before the second Login so the fail notice can't be missed. It is removed
        // once state 7 is seen, so it does not outlive the test.
        Action<int> onFail = s => state = s;
        MessageHelper.AddListener(MessageName.MN_NOTIFY_LOGIN_FAIL, onFail);
        // A second user on the same device, derived from this test's user.
        Environment.SetEnvironmentVariable("SDK_USER", User + "b");
        Login();
        Assert.True(Until(() => state == 7));
        MessageHelper.RemoveListener(MessageName.MN_NOTIFY_LOGIN_FAIL, onFail);
        // The SDK is still signed in as the second user, so after the mac reset cs.Login goes
        // straight to the HTTP login.
        Lua("cs.ResetUserMac(); cs.Login(0, true)");
        Assert.True(Until(() => Singleton<NetworkSystem>.Instance().Connected));
        // A new link under a different uid shows the second account got in, not the first.
        Assert.NotEqual(first, Game.Instance().m_iUID);
    }

    [Fact]
    public void SessionErrorLogsTheUserOut()
    {
        Enter();
        // An empty session id makes the next login fail on the session. The client must then sign
        // the SDK out and hold no link.
        Singleton<SdkInterface>.Instance().Data.SdkSessionId = "";
        Lua("cs.Login(0, true)");
        Assert.True(Until(() => !Singleton<SdkInterface>.Instance().IsLogined()));
        Assert.False(Singleton<NetworkSystem>.Instance().Connected);
    }

    // Nothing answers: after its 5 s spinner the login view says the server can't be reached.
    [Fact]
    public void UnreachableGameServerGivesTheConnectFailBox()
    {
        // Points the game connection at loopback with 1 for the remaining values, where the
        // login's connect is expected to find nothing.
        Singleton<SYSServerSystem>.Instance().GetConnectionInfo().Set("127.0.0.1", 1, 1);
        Login();
        // Ten seconds, well above the five-second spinner, so the box has time to appear.
        Assert.True(Until(() => LoginView().m_kMsgBox.activeSelf, 10f));
        Assert.Equal(LoginView().GetLocalString("ConnectServerFail"), LoginView().m_kLabMsgBox.text);
        Assert.False(Singleton<NetworkSystem>.Instance().Connected);
        // Checked by prefix, unlike Logged's exact match: no enter-game request may be sent on a
        // link that never opened.
        Assert.DoesNotContain(Logs, l => l.StartsWith("send N_ENTER_GAME"));
    }

    // Outside the login scene, logout sends CS_LOGOUT, drops the link and loads the login scene.
    [Fact]
    public void LogoutSendsCsLogoutAndLoadsTheLoginScene()
    {
        Enter();
        // The link is already gone when PostLogout returns. CS_LOGOUT reaching the server and the
        // scene load are waited for together below.
        Lua("cs.PostLogout()");
        Assert.False(Singleton<NetworkSystem>.Instance().Connected);
        Assert.True(Until(() => ServerGot(GameServer.CS_LOGOUT) && Game.Instance().GetCurScene() == ELevel.ELV_login));
        Assert.False(Singleton<SdkInterface>.Instance().IsLogined());
    }

    // cs.Send round-trips through the game server; the server closing the link reaches Lua.
    [Fact]
    public void LuaSendAndTheServerClosingTheLink()
    {
        // Handler 77 and the disconnect hook are set before Enter, so neither the echo nor the
        // close can arrive unrecorded.
        Lua("echo, dropped = nil, false; net_handlers[77] = function(b) echo = b end; "
            + "systems.system_player.on_disconnect = function() dropped = true end");
        Enter();
        // The server sends message 77 back with the same body, so the handler's string must equal
        // "ping".
        Lua("cs.Send(77, 'ping')");
        Assert.True(Until(() => LuaValue("echo") != null));
        Assert.Equal("ping", LuaValue("echo"));
        // Message 2 with no body makes the server close the link, which Lua sees through
        // on_disconnect.
        Lua("cs.Send(2)");
        Assert.True(Until(() => (bool)LuaValue("dropped")));
    }

    /// <summary>
    /// Shared by the TCP and UDP tests: connect, send 1500 bytes each way, disconnect, then check
    /// that a later send reaches no handler.
    /// </summary>
    void BattleRoundTrip(string protocol)
    {
        Lua("ok, got = false, nil; battle_handlers[9] = function(b) got = b end; "
            + "cs.ConnectBattleServer('" + protocol + "', '127.0.0.1', " + Server.Net.Battle.Port + ", function() ok = true end, function() end)");
        Assert.True(Until(() => (bool)LuaValue("ok")));
        // 1500 'x' characters, checked on return by length only, so a message cut short shows as a
        // shorter string.
        Lua("cs.SendToBattleServer(9, string.rep('x', 1500))");
        Assert.True(Until(() => LuaValue("got") != null));
        Assert.Equal(1500, ((string)LuaValue("got")).Length);
        // got is reset after the disconnect in the same chunk. Ten engine runs later it must still
        // be nil, so nothing sent after disconnecting reached handler 9.
        Lua("cs.DisconnectBattleServer(); got = nil; cs.SendToBattleServer(9, 'late')");
        EngineLoop.Run(10);
        Assert.Null(LuaValue("got"));
    }

    [Fact]
    public void BattleServerOverTcp()
    {
        BattleRoundTrip("tcp");
    }

    [Fact]
    public void BattleServerOverUdp()
    {
        BattleRoundTrip("udp");
    }

    [Fact]
    public void UnreachableBattleServerCallsFail()
    {
        // Loopback port 1, where no listener is expected, so only the fail callback should fire.
        Lua("failed = false; cs.ConnectBattleServer('tcp', '127.0.0.1', 1, function() end, function() failed = true end)");
        Assert.True(Until(() => (bool)LuaValue("failed")));
    }

    // A frame split across TCP reads reaches Lua once, whole.
    [Fact]
    public void TcpFrameSplitAcrossReads()
    {
        // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        // n counts handler calls, so a frame delivered twice or in pieces shows as n above 1.
        Lua("n, got = 0, nil; battle_handlers[5] = function(b) n = n + 1; got = b end; "
            + "cs.ConnectBattleServer('tcp', '127.0.0.1', " + port + ", function() end, function() end)");
        // Accept blocks until the client connects, so ConnectBattleServer must already have been
        // called above.
        using (TcpClient c = listener.AcceptTcpClient())
        {
            byte[] frame = { 0, 0, 0, 5, 0, 5, (byte)'a', (byte)'b', (byte)'c' };
            // The first five of the nine bytes go out, then a 0.2 s pause, then the last four, so
            // the client cannot get the frame in one read.
            c.GetStream().Write(frame, 0, 5);
            Until(() => false, 0.2f);
            c.GetStream().Write(frame, 5, 4);
            Assert.True(Until(() => LuaValue("got") != null));
        }
        listener.Stop();
        Assert.Equal("abc", LuaValue("got"));
        // Lua numbers may come back as another numeric type, so the count is compared as a long.
        Assert.Equal(1L, Convert.ToInt64(LuaValue("n")));
    }

    // On a LAN build the link registers the device, gets the log switches, hands the server's
    // messages to Lua, forwards log lines and carries Lua's NetSend.
    [Fact]
    public void RemoteCtrlRegistersForwardsLogsAndFeedsLua()
    {
        // The LAN switch and the Lua handler come before the RemoteCtrl is added, so the handler
        // is in place when message 1 arrives.
        Lua("cs.Switch2Lan('" + Singleton<GameCfgManager>.Instance().EntranceUrl + "')");
        // Answers message 1 through ctrl with message 2, whose content the server keeps as a line.
        Lua("remote_handlers[1] = function(json, ctrl) ctrl:NetSend(2, '{\"content\":\"from lua\"}') end");
        RemoteCtrl ctrl = new GameObject("RemoteCtrl").AddComponent<RemoteCtrl>();
        // The device the server must have registered is the one the SDK returns as its unique id.
        string id = Singleton<SdkInterface>.Instance().CallSdkMethodReturnString(SdkExtensionMethod.GetUniqueDeviceId);
        List<string> lines = Server.Net.Remote.Lines;
        // unityLogSwitch turning on shows the log switches came back over the link.
        Assert.True(Until(() => ctrl.unityLogSwitch));
        Assert.Contains(id, Server.Net.Remote.Devices);
        // The line "from lua" can only appear after this message went through the server and the
        // Lua handler above.
        ctrl.NetSend(1, "{}");
        Assert.True(Until(() => { lock (lines) return lines.Contains("from lua"); }));
        // A plain Unity log line must reach the server as a line too.
        UnityEngine.Debug.Log("to the LAN");
        Assert.True(Until(() => { lock (lines) return lines.Contains("to the LAN"); }));
    }

    [Fact]
    public void ClientLogIsSignedAndUploaded()
    {
        // Two lines of type 2 are queued and then uploaded together. The server gets them joined
        // by '|', so 'a' and 'b' give "a|b".
        Lua("cs.AddUploadLog(2, 'a'); cs.AddUploadLog(2, 'b'); cs.UploadLog(2)");
        Assert.True(Until(() => Server.Net.Logs.Exists(q => q["stat_type"] == "2")));
        System.Collections.Specialized.NameValueCollection log = Server.Net.Logs.Find(q => q["stat_type"] == "2");
        Assert.Equal("a|b", log["stat_info"]);
        Assert.Equal(ClientLogUploader.Ticket, log["ticket"]);
    }

    [Fact]
    public void HttpRequestGivesUpAfterItsTries()
    {
        // Nothing is expected on loopback port 1. The 20 s wait leaves room for every try, after
        // which Done must be set with Success false.
        HttpRequest req = new HttpRequest("http://127.0.0.1:1/none", HttpRequest.RequestMethod.GET, null, 1);
        // Send is a coroutine, so it runs on Game and only moves on as the engine runs.
        Game.Instance().StartCoroutine(req.Send());
        Assert.True(Until(() => req.Done, 20f));
        Assert.False(req.Success);
    }

    [Fact]
    public void BattleExceptionIsPosted()
    {
        // The server keeps the raw posted body, which must name battle_exception and carry the
        // "b-1" given here.
        Game.Instance().SendBattleException(7, "b-1", new byte[] { 1, 2, 3 });
        Assert.True(Until(() => Server.Net.BattleExceptions.Count == 1));
        string body = Encoding.UTF8.GetString(Server.Net.BattleExceptions[0]);
        Assert.Contains("battle_exception", body);
        Assert.Contains("b-1", body);
    }

    [Fact]
    public void DispatcherHandsMessagesToHandlersAndLua()
    {
        // Lua's handler 600 shows that ProcessMsg feeds Lua as well as the C# handler.
        Lua("polled = nil; net_handlers[600] = function(b) polled = b end");
        byte[] got = null;
        int events = 0;
        // ToArray copies the stream's bytes, so got keeps them after the stream is gone.
        MessageDispatcher.GameMsgFunc f = (type, s) => got = s.ToArray();
        MessageDispatcher.Instance().RegeditMsgFunc(600, f);
        MessageDispatcher.Instance().RegeditEventFunc(601, () => events++);
        MessageDispatcher.Instance().ProcessMsg(600, new MemoryStream(Encoding.UTF8.GetBytes("hi")));
        MessageDispatcher.Instance().ProcessEvent(601);
        // Once unregistered, message 600 reaches only Lua. Its one-byte body overwrites polled,
        // which is why polled ends with length 1 while got keeps "hi".
        MessageDispatcher.Instance().UnRegeditMsgFunc(600, f);
        MessageDispatcher.Instance().ProcessMsg(600, new MemoryStream(new byte[] { 1 }));
        // A released attacher's handler stops at once.
        GameEventAttacher attacher = new GameEventAttacher(602, () => events++);
        attacher.Dispose();
        // Event 602 after Dispose must not count, so events ends at 1, from event 601 alone.
        MessageDispatcher.Instance().ProcessEvent(602);
        Assert.Equal("hi", Encoding.UTF8.GetString(got));
        Assert.Equal(1, events);
        Assert.Equal(1, ((string)LuaValue("polled")).Length);
    }
}
