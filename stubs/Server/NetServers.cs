// Server stand-in: the network parts beside the HTTP entrance. It starts the game, battle and
// remote-control servers, names them in the server info, and answers the entrance's /login,
// /log (client statistics, kept when the sign is md5(stat_type + detail type + stat_info) for a
// detail type below 1000, as ClientLogUploader signs) and /dispatch (battle exception reports).
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using LitJson;

public class NetServers
{
    public readonly LoginService Login;
    public readonly GameServer Game;
    public readonly BattleServer Battle;
    public readonly RemoteCtrlServer Remote;
    public readonly List<NameValueCollection> Logs = new List<NameValueCollection>();
    public readonly List<byte[]> BattleExceptions = new List<byte[]>();

    // Port 0 takes a free one.
    public NetServers(string bansFile, int gamePort, int battlePort, int remotePort)
    {
        Login = new LoginService(bansFile);
        Game = new GameServer(gamePort, Login);
        Battle = new BattleServer(battlePort);
        Remote = new RemoteCtrlServer(remotePort);
    }

    // Forgets what was received and the accounts, as a fresh start does.
    public void Reset()
    {
        lock (Logs) Logs.Clear();
        lock (BattleExceptions) BattleExceptions.Clear();
        lock (Game.Received) Game.Received.Clear();
        lock (Remote.Lines) Remote.Lines.Clear();
        lock (Remote.Devices) Remote.Devices.Clear();
        Login.Reset();
    }

    public void Stop()
    {
        Game.Stop();
        Battle.Stop();
        Remote.Stop();
    }

    // The server info's entries for these parts; root is the entrance's "http://host:port/".
    public void AddServerInfo(JsonData info, string root, int cmmState)
    {
        JsonData cmm = new JsonData();
        cmm["IP"] = "127.0.0.1";
        cmm["Port"] = Game.Port;
        cmm["State"] = cmmState;
        info["CMMServer"] = cmm;
        info["login_url"] = root + "login";
        info["stat_url"] = root + "log";
        info["dispatch_url"] = root + "dispatch";
        info["remote_ctrl"] = "http://127.0.0.1:" + Remote.Port + "/";
    }

    // The reply to path ("/login", "/log", "/dispatch"), or null for other paths; status 403 for a bad sign.
    public string Handle(string path, NameValueCollection query, byte[] body, out int status)
    {
        status = 200;
        switch (path)
        {
            case "/login":
                return Login.Handle(Encoding.UTF8.GetString(body));
            case "/log":
                for (int detail = 0; detail < 1000; detail++)
                {
                    if (LoginService.Md5(query["stat_type"] + detail + query["stat_info"]) == query["sign"])
                    {
                        lock (Logs) Logs.Add(query);
                        return "ok";
                    }
                }
                status = 403;
                return "bad sign";
            case "/dispatch":
                lock (BattleExceptions) BattleExceptions.Add(body);
                return "ok";
        }
        return null;
    }
}
