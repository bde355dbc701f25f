/*
 * Holds the game server list and the connection endpoint parsed from a server-info JSON document,
 * and publishes that document's URLs and flags into GameCfgManager. ParseServerInfo has to succeed
 * before login works: SYSLogin reads GetConnectionInfo for the maintenance state and the host and
 * port, and it posts to the LoginUrl set here. On success the JSON is saved to PlayerPrefs and
 * MN_PARSE_SERVER_INFO_END is broadcast. Logout sends CS_LOGOUT and then closes the socket.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JalnovexFrameWork.Net;

public class OneServerInfo
{
    public int id;
    public string name;
    /// <summary>
    /// Compared against ConnectionState constants, and may be overwritten by ParseServerInfo or
    /// ResetServerState.
    /// </summary>
    public int state;
    public OneServerInfo(int id, string name, int state)
    {
        this.id = id;
        this.name = name;
        this.state = state;
    }
}

/// <summary>
/// The CMM endpoint. A single instance is updated in place through Set, so a reference returned by
/// GetConnectionInfo sees later parses.
/// </summary>
public class ConnectionInfo
{
    public string host;
    public int port;
    public int state;
    public ConnectionInfo() { }
    public ConnectionInfo(string host, int port, int state)
    {
        this.host = host;
        this.port = port;
        this.state = state;
    }
    public void Set(string host, int port, int state)
    {
        this.host = host; this.port = port; this.state = state;
    }
}

public class SYSServerSystem : Singleton<SYSServerSystem>
{
    private Dictionary<int, OneServerInfo> serverInfo;
    private ConnectionInfo connInfo;
    public int DefaultServerId { get; private set; }
    public int SelectServerID { get; set; }
    public int Version { get; private set; }
    public string AnnouncementContent { get; set; }
    public bool BeConnectLan = false;

    public SYSServerSystem()
    {
        // Restores the server id that SYSLogin saved before its last login request, or 0 if none
        // was saved.
        DefaultServerId = Singleton<ConfigSystem>.Instance().GetInt(ConfigSystem.ConfigType.Account_GameServerID, 0);
        SelectServerID = DefaultServerId;
        serverInfo = new Dictionary<int, OneServerInfo>();
        connInfo = new ConnectionInfo();
        Version = 0;
    }

    private void sendLogout()
    {
        var req = new pp2.CSLogout();
        req.prototype = 3;
        req.sizetooshort = 123456789;
        Singleton<NetworkSystem>.Instance().SendPb(ProtocolType.CS_LOGOUT, req);
    }

    public bool ParseServerInfo(string strInfo)
    {
        // The list is emptied first, so a parse that throws leaves it partly filled or empty.
        serverInfo.Clear();
        UnityEngine.Debug.Log(string.Format("ParseServerInfo: {0}", strInfo));

        var data = MiniJSON.jsonDecode(strInfo) as Hashtable;
        try
        {
            var cmmServer = data["CMMServer"] as Hashtable;
            var ip = cmmServer["IP"] as string;
            // Numbers are unboxed as double, so a value stored under another type throws and the
            // whole parse fails.
            var port = Convert.ToInt32((double)cmmServer["Port"]);
            var state = Convert.ToInt32((double)cmmServer["State"]);
            connInfo.Set(ip, port, state);

            var gameServer = data["GameServer"] as ArrayList;
            foreach (var x in gameServer)
            {
                var serverHt = x as Hashtable;
                var id = Convert.ToInt32((double)serverHt["ID"]);
                var name = serverHt["Name"] as string;
                var st = Convert.ToInt32((double)serverHt["State"]);

                // A CMM server in maintenance forces that state onto every game server in the
                // list.
                if (state == ConnectionState.Maintainance) st = state;

                var server = new OneServerInfo(id, name, st);

                // If two entries share an id, the later one wins.
                serverInfo[id] = server;
            }

            if (data.ContainsKey("res_url"))
            {
                Singleton<GameCfgManager>.Instance().ResourceRelativeUrl = data["res_url"] as string;
                UnityEngine.Debug.Log("ResourceRelativeUrl:" + Singleton<GameCfgManager>.Instance().ResourceRelativeUrl);
                // SvnVersion is the text after the last slash; "res/1234" gives "1234", and with
                // no slash LastIndexOf returns -1, so the whole string is used.
                int lastIndex = Singleton<GameCfgManager>.Instance().ResourceRelativeUrl.LastIndexOf("/");
                Singleton<GameInit>.Instance().SvnVersion = Singleton<GameCfgManager>.Instance().ResourceRelativeUrl.Substring(lastIndex+1);
            }
            if (data.ContainsKey("cdn_list"))
            {
                ArrayList cdn_list = data["cdn_list"] as ArrayList;
                var cdn = new string[cdn_list.Count];
                for (int i = 0; i < cdn_list.Count; ++i)
                {
                    cdn[i] = cdn_list[i].ToString();
                }
                // The CDN list is set before the GetCdn calls below, which prefix several URLs
                // with it.
                CdnStrategy.SetCdn(cdn);
            }
            Singleton<GameCfgManager>.Instance().ResourceRootUrl = CdnStrategy.GetCdn() + Singleton<GameCfgManager>.Instance().ResourceRelativeUrl;
            UnityEngine.Debug.Log("ResourceRootUrl:" + Singleton<GameCfgManager>.Instance().ResourceRootUrl);

            // Hashtable returns null for a missing key, so a missing ann_url leaves only the CDN
            // prefix instead of throwing.
            Singleton<GameCfgManager>.Instance().AnnouncementUrl = CdnStrategy.GetCdn() + data["ann_url"];
            UnityEngine.Debug.Log("AnnouncementUrl:" + Singleton<GameCfgManager>.Instance().AnnouncementUrl);
            if (data.ContainsKey("download_url"))
            {
                Singleton<GameCfgManager>.Instance().InstallationUrl = data["download_url"] as string;
                UnityEngine.Debug.Log("InstallationUrl:" + Singleton<GameCfgManager>.Instance().InstallationUrl);
            }
            if (data.ContainsKey("record_url"))
            {
                Singleton<GameCfgManager>.Instance().VideoUrl = data["record_url"] as string;
                UnityEngine.Debug.Log("record_url:" + Singleton<GameCfgManager>.Instance().VideoUrl);
            }
            Singleton<GameCfgManager>.Instance().UploadUrl = data["upload_url"] as string;
            UnityEngine.Debug.Log("UploadUrl:" + Singleton<GameCfgManager>.Instance().UploadUrl);
            Singleton<GameCfgManager>.Instance().SpaceUrl = data["space_url"] as string;
            UnityEngine.Debug.Log("SpaceUrl:" + Singleton<GameCfgManager>.Instance().SpaceUrl);

            if (data.ContainsKey("default_server_id"))
            {
                DefaultServerId = Convert.ToInt32((double)data["default_server_id"]);
            }

            Singleton<GameCfgManager>.Instance().LoginUrl = data["login_url"] as string;
            UnityEngine.Debug.Log("LoginUrl:" + Singleton<GameCfgManager>.Instance().LoginUrl);   

            Singleton<GameCfgManager>.Instance().ClientLogUrl = data["stat_url"] as string;
            UnityEngine.Debug.Log("ClientLogUrl:" + Singleton<GameCfgManager>.Instance().ClientLogUrl);

            Singleton<GameCfgManager>.Instance().RuntimeEnvironment = data["run_mode"] as string;
            UnityEngine.Debug.Log("RuntimeEnvironment:" + Singleton<GameCfgManager>.Instance().RuntimeEnvironment);

            if (data.ContainsKey("check_flag"))
            {
                // Only the exact string "1" gives true; a number decodes as double, so "as string"
                // yields null and the flag becomes false.
                Singleton<GameCfgManager>.Instance().CheckFlag = data["check_flag"] as string == "1";
            }
            UnityEngine.Debug.Log("check_flag:" + Singleton<GameCfgManager>.Instance().CheckFlag);

            if (data.ContainsKey("minor_force_update"))
            {
                UnityEngine.Debug.Log("ParseServerInfo minor_force_update:" + data["minor_force_update"].ToString());
                int bForceUpdate = 0;
                if(int.TryParse(data["minor_force_update"].ToString(), out bForceUpdate))
                {
                    UnityEngine.Debug.Log("ParseServerInfo minor_force_update result=" + bForceUpdate.ToString());
                    // A parsed 0 sets the flag true, and any other integer sets it false.
                    Singleton<GameCfgManager>.Instance().MinorForceVersionUpdate = bForceUpdate == 0 ? true : false;
                }
            }

            if (data.ContainsKey("upgrade_view_url"))
            {
                Singleton<GameCfgManager>.Instance().UpgradeViewUrl = CdnStrategy.GetCdn() + data["upgrade_view_url"];
                UnityEngine.Debug.Log("UpgradeViewUrl: " + Singleton<GameCfgManager>.Instance().UpgradeViewUrl);
            }            

            // Every top-level string value is also registered through addUrl under its own key,
            // including keys already handled above, such as login_url.
            foreach (var k in data.Keys)
            {
                if (k is string)
                {
                    var keyName = k as string;
                    if (data[keyName] is string)
                    {
                        var urlValue = data[keyName] as string;
                        Singleton<GameCfgManager>.Instance().addUrl(keyName, urlValue);
                    }
                }
            }

            // Counts successful parses only, because any exception skips this line.
            Version += 1;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("ParseServerInfo fail, e: " + e.ToString());
            return false;
        }
        UnityEngine.PlayerPrefs.SetString("server_info", strInfo);
        MessageHelper.Broadcast(MessageName.MN_PARSE_SERVER_INFO_END);
        return true;
    }

    public OneServerInfo GetServerInfo(int id)
    {
        if (this.serverInfo.ContainsKey(id))
        {
            return this.serverInfo[id];
        }
        return null;
    }

    public string GetServerNameByID(int id)
    {
        if (this.serverInfo.ContainsKey(id))
        {
            var info = this.serverInfo[id];
            return info.name;
        }
        return String.Empty;
    }

    public ConnectionInfo GetConnectionInfo()
    {
        return this.connInfo;
    }

    /// <summary>
    /// Returns a new list each call, but it holds the same OneServerInfo objects, so state changes
    /// show through.
    /// </summary>
    public List<OneServerInfo> GetServerList()
    {
        var list = new List<OneServerInfo>();
        foreach (var info in this.serverInfo.Values)
        {
            list.Add(info);
        }
        return list;
    }

    /// <summary>
    /// work around的处理, 显示服务器列表前, 如果CMM对GS是提审服, 则强制认为列表中的GS是提审服
    /// </summary>
    public List<OneServerInfo> GetRealServerList()
    {

        // When the CMM server is in maintenance, every listed server's state is overwritten
        // permanently before the copy is returned.
        var connInfo = Singleton<SYSServerSystem>.Instance().GetConnectionInfo();
        if (connInfo.state == ConnectionState.Maintainance)
        {
            Singleton<SYSServerSystem>.Instance().ResetServerState(ConnectionState.Maintainance);
        }
        return GetServerList();
    }

    public void ResetServerState(int state)
    {
        foreach (var info in this.serverInfo.Values)
        {
            info.state = state;
        }
    }

    /// <summary>
    /// 注销，用于切换账户用
    /// </summary>
    public void LogoutServer()
    {
        pp2.CSLogout req = new pp2.CSLogout();
        req.prototype = 3;
        req.sizetooshort = 123456789;
        Singleton<NetworkSystem>.Instance().SendPb(ProtocolType.CS_LOGOUT, req);
        UnityEngine.Debug.Log("LoginOutServer");
    }

    public void Logout()
    {
        // CS_LOGOUT is sent only while connected, and before Disconnect is called.
        if (Singleton<NetworkSystem>.Instance().Connected)
        {
            sendLogout();
            Singleton<NetworkSystem>.Instance().Disconnect();
        }
    }
}
