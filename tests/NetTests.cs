using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using JalnovexFrameWork.Net;
using LuaInterface;
using UnityEngine;
using Xunit;

// The game booted through its start-up against the shared server stand-in; the SDK signs in a
// user of this test alone.
public class NetEnv : TestEnv
{
    protected EntranceServer Server;
    protected readonly string User = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
    protected readonly List<string> Logs = new List<string>();

    public NetEnv()
    {
        Environment.SetEnvironmentVariable("SDK_USER", User);
        Application.logMessageReceived += OnLog;
        Server = StartServer();
        BootGame();
        Assert.True(Singleton<ScriptMgr>.Instance().initialized);
    }

    public override void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        Singleton<NetworkSystem>.Instance().Disconnect();
        Singleton<NetSystem>.Instance().Dispose();
        Environment.SetEnvironmentVariable("SDK_USER", null);
        base.Dispose();
    }

    void OnLog(string msg, string trace, LogType type)
    {
        lock (Logs) Logs.Add(msg);
    }

    protected bool Logged(string msg)
    {
        lock (Logs) return Logs.Contains(msg);
    }

    protected static bool Until(Func<bool> done, float seconds = 5f)
    {
        return RunUntil(done, seconds);
    }

    // Runs a Lua chunk in the game's state (through the game's loader); returns its results.
    protected static object[] Lua(string code)
    {
        string dir = Path.Combine(Application.persistentDataPath, "Lua");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "test_chunk.lua"), code);
        return Singleton<ScriptMgr>.Instance().LoadLuaScript("test_chunk");
    }

    protected static object LuaValue(string expr)
    {
        return Lua("return " + expr)[0];
    }

    // The SDK signs in and SYSLogin logs in over HTTP, then enters the game server.
    protected void Login()
    {
        Lua("cs.Login(0, true)");
        Assert.True(Until(() => Singleton<SdkInterface>.Instance().IsLogined()));
        Lua("cs.Login(0, true)");
    }
}

public class NetTests : NetEnv
{
    [Fact]
    public void ServerInfoNamesTheServersAndUrls()
    {
        SYSServerSystem sys = Singleton<SYSServerSystem>.Instance();
        Assert.Equal(Server.Net.Game.Port, sys.GetConnectionInfo().port);
        Assert.Equal("Stand-in 2", sys.GetServerNameByID(2));
        Assert.EndsWith("/login", Singleton<GameCfgManager>.Instance().LoginUrl);
        Assert.EndsWith("/dispatch", Singleton<GameCfgManager>.Instance().getUrl("dispatch_url"));
        int version = sys.Version;
        Assert.False(sys.ParseServerInfo("{\"GameServer\":[]}"));
        Assert.Equal(version, sys.Version);
    }

    [Fact]
    public void MaintenanceMarksEveryServer()
    {
        Server.CmmState = 2;
        Lua("cs.Switch2Lan('" + Singleton<GameCfgManager>.Instance().EntranceUrl + "')");
        int version = Singleton<SYSServerSystem>.Instance().Version;
        Assert.True(Until(() => Singleton<SYSServerSystem>.Instance().Version > version));
        Assert.All(Singleton<SYSServerSystem>.Instance().GetRealServerList(), s => Assert.Equal(2, s.state));
    }

    [Fact]
    public void LoginEntersTheGameServerAndLuaGetsTheAnswer()
    {
        Lua("entered = nil; net_handlers[1] = function(b) entered = #b end");
        Assert.False((bool)LuaValue("cs.IsNetworkConnected()"));
        Login();
        Assert.True(Until(() => LuaValue("entered") != null));
        Assert.True((bool)LuaValue("cs.IsNetworkConnected()"));
        int uid = Game.Instance().m_iUID;
        Assert.True(Logged(string.Format("login success!!!  uid = {0}, playerId = {1}", uid, uid * 10)));
    }

    [Fact]
    public void BannedAccountGetsTheBanBox()
    {
        Environment.SetEnvironmentVariable("SDK_USER", "banned");
        Lua("banned_until = nil; systems.system_misc.show_banned_messagebox = function(t) banned_until = t end");
        Login();
        Assert.True(Until(() => LuaValue("banned_until") != null));
        Assert.Equal("2099-12-31 23:59:59", LuaValue("banned_until"));
        Assert.False(Singleton<SYSLogin>.Instance().IsAskingForLogin);
        Assert.False(Singleton<NetworkSystem>.Instance().Connected);
    }

    [Fact]
    public void SecondAccountOnTheDeviceIsRefusedUntilTheMacIsReset()
    {
        Login();
        Assert.True(Until(() => Singleton<NetworkSystem>.Instance().Connected));
        int state = 0;
        Action<int> onFail = s => state = s;
        MessageHelper.AddListener(MessageName.MN_NOTIFY_LOGIN_FAIL, onFail);
        Lua("cs.Logout()");
        Assert.True(Until(() => !Singleton<SdkInterface>.Instance().IsLogined()));
        int first = Game.Instance().m_iUID;
        Environment.SetEnvironmentVariable("SDK_USER", User + "b");
        Login();
        Assert.True(Until(() => state == 7));
        Lua("cs.ResetUserMac()");
        Lua("cs.Login(0, true)");
        Assert.True(Until(() => Singleton<NetworkSystem>.Instance().Connected));
        Assert.NotEqual(first, Game.Instance().m_iUID);
        MessageHelper.RemoveListener(MessageName.MN_NOTIFY_LOGIN_FAIL, onFail);
    }

    [Fact]
    public void SessionErrorLogsTheUserOut()
    {
        Login();
        Assert.True(Until(() => Singleton<NetworkSystem>.Instance().Connected));
        Singleton<SdkInterface>.Instance().Data.SdkSessionId = "";
        Lua("cs.Login(0, true)");
        Assert.True(Until(() => !Singleton<SdkInterface>.Instance().IsLogined()));
        Assert.False(Singleton<NetworkSystem>.Instance().Connected);
    }

    [Fact]
    public void UnreachableGameServerSendsNothing()
    {
        Singleton<SYSServerSystem>.Instance().GetConnectionInfo().Set("127.0.0.1", 1, 1);
        Login();
        Assert.True(Until(() => Logged("ConnectServer 127.0.0.1|port:1")));
        EngineLoop.Run(30);
        Assert.False(Singleton<NetworkSystem>.Instance().Connected);
        Assert.True(Singleton<SYSLogin>.Instance().IsAskingForLogin);
        Assert.DoesNotContain(Logs, l => l.StartsWith("send N_ENTER_GAME"));
    }

    [Fact]
    public void LogoutSendsCsLogoutAndClosesTheLink()
    {
        Login();
        Assert.True(Until(() => Singleton<NetworkSystem>.Instance().Connected));
        Lua("cs.PostLogout()");
        Assert.False(Singleton<NetworkSystem>.Instance().Connected);
        Assert.True(Until(() => Server.Net.Game.Received.Contains(GameServer.CS_LOGOUT)));
    }

    [Fact]
    public void LuaSendReachesTheGameServer()
    {
        Lua("echo = nil; net_handlers[77] = function(b) echo = b end");
        Login();
        Assert.True(Until(() => Singleton<NetworkSystem>.Instance().Connected));
        Lua("cs.Send(77, 'ping')");
        Assert.True(Until(() => LuaValue("echo") != null));
        Assert.Equal("ping", LuaValue("echo"));
    }

    [Fact]
    public void LinkClosedByTheServerReachesLuaOnDisconnect()
    {
        Lua("dropped = false; systems.system_player.on_disconnect = function() dropped = true end");
        Login();
        Assert.True(Until(() => Singleton<NetworkSystem>.Instance().Connected));
        Lua("cs.Send(2)");
        Assert.True(Until(() => (bool)LuaValue("dropped")));
    }

    void BattleRoundTrip(string protocol)
    {
        Lua("ok, failed, got = false, false, nil; battle_handlers[9] = function(b) got = b end; "
            + "cs.ConnectBattleServer('" + protocol + "', '127.0.0.1', " + Server.Net.Battle.Port + ", function() ok = true end, function() failed = true end)");
        Assert.True(Until(() => (bool)LuaValue("ok")));
        Lua("cs.SendToBattleServer(9, string.rep('x', 1500))");
        Assert.True(Until(() => LuaValue("got") != null));
        Assert.Equal(1500, ((string)LuaValue("got")).Length);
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
        Lua("failed = false; cs.ConnectBattleServer('tcp', '127.0.0.1', 1, function() end, function() failed = true end)");
        Assert.True(Until(() => (bool)LuaValue("failed")));
    }

    // A frame split across TCP reads reaches Lua once, whole.
    [Fact]
    public void TcpFrameSplitAcrossReads()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Lua("n, got = 0, nil; battle_handlers[5] = function(b) n = n + 1; got = b end; "
            + "cs.ConnectBattleServer('tcp', '127.0.0.1', " + port + ", function() end, function() end)");
        using (TcpClient c = listener.AcceptTcpClient())
        {
            byte[] frame = { 0, 0, 0, 5, 0, 5, (byte)'a', (byte)'b', (byte)'c' };
            c.GetStream().Write(frame, 0, 5);
            Until(() => false, 0.2f);
            c.GetStream().Write(frame, 5, 4);
            Assert.True(Until(() => LuaValue("got") != null));
        }
        listener.Stop();
        Assert.Equal("abc", LuaValue("got"));
        Assert.Equal(1L, Convert.ToInt64(LuaValue("n")));
    }

    // Between TransferUdp and the battle server, a relay drops every third datagram and swaps pairs.
    [Fact]
    public void UdpSurvivesLossAndReordering()
    {
        UdpClient relay = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        IPEndPoint server = new IPEndPoint(IPAddress.Loopback, Server.Net.Battle.Port), client = null;
        int count = 0;
        byte[] held = null;
        Thread t = new Thread(() =>
        {
            try
            {
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] d = relay.Receive(ref from);
                    bool up = !from.Equals(server);
                    if (up) client = from;
                    IPEndPoint to = up ? server : client;
                    if (d[0] != 3) relay.Send(d, d.Length, to);
                    else if (++count % 3 == 0) { }
                    else if (held == null) held = d;
                    else
                    {
                        relay.Send(d, d.Length, to);
                        relay.Send(held, held.Length, to);
                        held = null;
                    }
                }
            }
            catch (Exception)
            {
            }
        });
        t.IsBackground = true;
        t.Start();
        int relayPort = ((IPEndPoint)relay.Client.LocalEndPoint).Port;
        Lua("ok, got = false, {}; battle_handlers[3] = function(b) got[#got + 1] = b end; "
            + "cs.ConnectBattleServer('udp', '127.0.0.1', " + relayPort + ", function() ok = true end, function() end)");
        Assert.True(Until(() => (bool)LuaValue("ok")));
        Lua("for i = 1, 20 do cs.SendToBattleServer(3, tostring(i)) end");
        Assert.True(Until(() => Convert.ToInt64(LuaValue("#got")) == 20, 15f));
        Assert.Equal("1 2 3 4 5 6 7 8 9 10 11 12 13 14 15 16 17 18 19 20", LuaValue("table.concat(got, ' ')"));
        relay.Close();
    }

    [Fact]
    public void RemoteCtrlRegistersForwardsLogsAndFeedsLua()
    {
        // After the start-up the link stays only on a LAN build.
        Singleton<SYSServerSystem>.Instance().BeConnectLan = true;
        try
        {
            Lua("switches = nil; remote_handlers[0] = function(json) switches = json end");
            RemoteCtrl ctrl = new GameObject("RemoteCtrl").AddComponent<RemoteCtrl>();
            string id = Singleton<SdkInterface>.Instance().CallSdkMethodReturnString(SdkExtensionMethod.GetUniqueDeviceId);
            Assert.True(Until(() => Server.Net.Remote.Devices.Contains(id) && LuaValue("switches") != null));
            Assert.True(ctrl.unityLogSwitch);
            UnityEngine.Debug.Log("to the LAN " + User);
            Assert.True(Until(() => { lock (Server.Net.Remote.Lines) return Server.Net.Remote.Lines.Contains("to the LAN " + User); }));
        }
        finally
        {
            Singleton<SYSServerSystem>.Instance().BeConnectLan = false;
        }
    }

    [Fact]
    public void ClientLogIsSignedAndUploaded()
    {
        Lua("cs.AddUploadLog(2, 'a'); cs.AddUploadLog(2, 'b'); cs.UploadLog(2)");
        Assert.True(Until(() => Server.Net.Logs.Exists(q => q["stat_type"] == "2")));
        System.Collections.Specialized.NameValueCollection log = Server.Net.Logs.Find(q => q["stat_type"] == "2");
        Assert.Equal("a|b", log["stat_info"]);
        Assert.Equal(ClientLogUploader.Ticket, log["ticket"]);
    }

    [Fact]
    public void HttpRequestGivesUpAfterItsTries()
    {
        HttpRequest req = new HttpRequest("http://127.0.0.1:1/none", HttpRequest.RequestMethod.GET, null, 1);
        Game.Instance().StartCoroutine(req.Send());
        Assert.True(Until(() => req.Done, 20f));
        Assert.False(req.Success);
    }

    [Fact]
    public void BattleExceptionIsPosted()
    {
        Game.Instance().SendBattleException(7, "b-1", new byte[] { 1, 2, 3 });
        Assert.True(Until(() => Server.Net.BattleExceptions.Count == 1));
        string body = Encoding.UTF8.GetString(Server.Net.BattleExceptions[0]);
        Assert.Contains("battle_exception", body);
        Assert.Contains("b-1", body);
    }

    [Fact]
    public void DispatcherHandsMessagesToHandlersAndLua()
    {
        Lua("polled = nil; net_handlers[600] = function(b) polled = b end");
        byte[] got = null;
        int events = 0;
        MessageDispatcher.GameMsgFunc f = (type, s) => got = s.ToArray();
        MessageDispatcher.Instance().RegeditMsgFunc(600, f);
        MessageDispatcher.Instance().RegeditEventFunc(601, () => events++);
        MessageDispatcher.Instance().ProcessMsg(600, new MemoryStream(Encoding.UTF8.GetBytes("hi")));
        MessageDispatcher.Instance().ProcessEvent(601);
        MessageDispatcher.Instance().UnRegeditMsgFunc(600, f);
        MessageDispatcher.Instance().ProcessMsg(600, new MemoryStream(new byte[] { 1 }));
        Assert.Equal("hi", Encoding.UTF8.GetString(got));
        Assert.Equal(1, events);
        Assert.Equal(1, ((string)LuaValue("polled")).Length);
    }
}
