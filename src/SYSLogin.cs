/*
 * Runs the account login that follows the SDK sign-in. Login is the entry point: it posts a JSON
 * request to the login URL, then parseLoginResp checks the reply and caches the key and server
 * ids. It then reconnects the socket and sends the enter-game protobuf once the connection is up.
 * reqSequence and the SDK uid let a reply be dropped if a newer request or another account has
 * taken over. State moves through the ConfigSystem, GameCfgManager, NetworkSystem and
 * SYSServerSystem singletons, so ParseServerInfo must already have filled in the login URL and
 * connection info.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using SdkUnifiedApi;
using JalnovexFrameWork.Net;
using UnityEngine;

public class SYSLogin : Singleton<SYSLogin>
{
    /// <summary>
    /// Codes read from the "state" field of the login reply. The implicit members run 2 to 5, and 6
    /// has no member.
    /// </summary>
    public enum LoginResponseState
    {
        STATE_GOOD = 1,
        STATE_NO_PARAM,
        STATE_ERR_PARAM,
        STATE_ERR_SESSION,
        STATE_ERR_SIGN,
        STATE_ERR_TOO_MANY_ACCOUNT = 7,
    }
    /// <summary>
    /// Set true by Login when a request actually starts; in this class it is cleared only when the
    /// reply reports a ban.
    /// </summary>
    public bool IsAskingForLogin;
    /// <summary>
    /// Stored by Login and sent as "LoginType" inside the playerInfo JSON of the enter-game
    /// request.
    /// </summary>
    public int m_nLoginType = 0;
    public bool IsAutoLogin = false;
    /// <summary>
    /// Reset only when Login has to open the SDK login view, so it marks when the user was sent to
    /// sign in.
    /// </summary>
    public DateTime LoginBeginTime = DateTime.Now;

    /// <summary>
    /// Result of the last successful login reply. Login's shortcut path (bDoAllSteps false) reuses
    /// it to re-enter a server without another HTTP request.
    /// </summary>
    private class LastLoginInfo
    {
        public string uid = string.Empty;
        public int svrId = 0;
        public int logicSvrId = 0;
        public string key = string.Empty;
        public string p_id = string.Empty;
        public DateTime time = DateTime.Now;

        public LastLoginInfo() { }
    }

    /// <summary>
    /// Incremented once per HTTP request; parseLoginResp ignores any reply whose captured value is
    /// no longer current.
    /// </summary>
    private ulong reqSequence = 0;
    private LastLoginInfo loginInfo = null;
    private int playerId;

    /// <summary>
    /// Coroutine started by Login that builds and posts the login request, then hands a non-empty
    /// reply to parseLoginResp.
    /// </summary>
    private IEnumerator sendLoginHttpReq()
    {
        var channelId = (int)Singleton<SdkInterface>.Instance().Data.ChannelType;
        var uid = Singleton<SdkInterface>.Instance().Data.SdkUId;
        var sessionId = Singleton<SdkInterface>.Instance().Data.SdkSessionId;
        var mac = Singleton<ConfigSystem>.Instance().GetString(ConfigSystem.ConfigType.Account_MacID);
        var serverId = Singleton<SYSServerSystem>.Instance().SelectServerID;

        // Saving the chosen server here means SYSServerSystem's constructor reads it back as
        // DefaultServerId on the next launch.
        Singleton<ConfigSystem>.Instance().SetInt(ConfigSystem.ConfigType.Account_GameServerID, serverId);

        JsonData json = new JsonData();
        json["p_type"] = channelId;
        json["p_id"] = uid;
        json["s_id"] = sessionId;
        json["mac"] = mac;
        json["server_id"] = serverId;
        json["player_id"] = Game.Instance().DebugPlayerId;
        json["sign"] = string.Empty;
        json["device_id"] = ClientLogUploader.LocalId;
        json["run_mode"] = Singleton<GameCfgManager>.Instance().RuntimeEnvironment;

        Debug.Log(string.Format("sendLoginHttpReq: p_type = {0}, server_id = {1}", channelId, serverId));
        var postData = Encoding.UTF8.GetBytes(json.ToJson());
       
        using (var hd = new HttpDownloader())
        {
            // The sequence is taken before the yield, so a Login call made while this download is
            // pending makes this reply stale.
            var seq = ++reqSequence;
            yield return hd.Download(Singleton<GameCfgManager>.Instance().LoginUrl, postData);
            // A failed or empty download is dropped silently, and IsAskingForLogin stays true.
            if (hd.IsDone && hd.GetDataAsText() != string.Empty)
            {
                parseLoginResp(hd.GetDataAsText(), uid, seq);
            }
        }
    }

    private void parseLoginResp(string response, string uid, ulong seq)
    {
        // Drops the reply if another request started after it, or if the SDK account changed while
        // it was in flight.
        if (reqSequence != seq || uid != Singleton<SdkInterface>.Instance().Data.SdkUId)
            return;
        // The raw reply is saved before it is checked, so error and ban replies are stored as
        // well.
        PlayerPrefs.SetString("login_info", response);

        JsonData json = JsonMapper.ToObject(response);
        // The explicit casts assume each field is present with that JSON type.
        var forbidFlag = (int)json["forbid_flag"];
        if (forbidFlag > 0)
        {
            var forbid_end_time = (string)json["forbid_end_time"];
            Singleton<ScriptMgr>.Instance().CallLua("show_banned_messagebox", forbid_end_time);
            IsAskingForLogin = false;
            return;
        }

        int state = (int)json["state"];
        // An invalid session logs the user out instead of reporting a login failure.
        if(state == (int)LoginResponseState.STATE_ERR_SESSION)
        {
            Game.Instance().OnUserLogout();
            return;
        }

        // Any other code other than STATE_GOOD is broadcast to listeners and logged.
        if (state != (int)LoginResponseState.STATE_GOOD)
        {
            MessageHelper.Broadcast<int>(MessageName.MN_NOTIFY_LOGIN_FAIL, state);
            Debug.LogError("Login Failed, remote server return error code: " + state);
            return;
        }

        if(loginInfo == null)
        {
            loginInfo = new LastLoginInfo();
        }
        loginInfo.uid = Singleton<SdkInterface>.Instance().Data.SdkUId;
        loginInfo.key = (string)json["key"];
        loginInfo.svrId = (int)json["server_id"];
        loginInfo.logicSvrId = (int)json["logic_server_id"];
        loginInfo.time = DateTime.UtcNow;
        loginInfo.p_id = (string)json["p_id"];

        Game.Instance().m_iUID = (int)json["uid"];
        playerId = (int)json["pid"];
        Singleton<ConfigSystem>.Instance().SetInt(ConfigSystem.ConfigType.Account_PID, playerId);
        Singleton<ConfigSystem>.Instance().SetString(ConfigSystem.ConfigType.Account_MacID, (string)json["mac"]);

        Debug.Log(string.Format("login success!!!  uid = {0}, playerId = {1}", Game.Instance().m_iUID, playerId));

        Singleton<GameInit>.Instance().SendGameInitLog(EClientDetailLogType.EnterGame, 0f, true);

        // Server ids above 100000000 are divided by 100 before use; integer division drops the
        // last two digits, so 100000123 becomes 1000001. Login's shortcut path applies the same
        // rule.
        if (loginInfo.svrId > 100000000)
        {
            enterServer(loginInfo.svrId / 100, loginInfo.logicSvrId, loginInfo.key, loginInfo.p_id);
        }
        else
        {
            enterServer(loginInfo.svrId, loginInfo.logicSvrId, loginInfo.key, loginInfo.p_id);
        }
    }

    private void sendEnterGame(int svrId, int logicSvrId, string key, string p_id)
    {
        var req = new pp2.NEnterGame();
        req.uid = Game.Instance().m_iUID;
        req.playerid = playerId;
        req.bDebug = 0;
        req.serverid = svrId;
        req.logic_serverid = logicSvrId;

        Debug.Log(string.Format("sendEnterGame {0} {1}", svrId, logicSvrId));

        // The account id is the combined channel code, a colon, and the p_id from the reply; for
        // example, channel 3 with sub-channel 12 gives "30012:" followed by the p_id.
        req.accountID = get_new_channel_type() + ":" + p_id;
        Debug.Log("sendEnterGame accountID:" + req.accountID);

        // The three parts are joined with no separator before hashing; for example, uid 42, player
        // 7 and key "k" hash the string "427k".
        var sourceMD5 = req.uid.ToString() + playerId.ToString() + key;
        req.jsonParam = Md5Sum.Calc(sourceMD5);

        //开始传递玩家的手机信息
        JsonData json = new JsonData();
        json["IP"] = Singleton<SdkInterface>.Instance().Data.SdkIpv4;
        json["UName"] = Singleton<SdkInterface>.Instance().Data.SdkUname;
        json["LoginType"] = m_nLoginType;

        req.playerInfo = json.ToJson();

        int svnVersion = 0;
        // SvnVersion is the last path segment of res_url, taken in ParseServerInfo; if it is not
        // an integer, the error is logged and 0 is sent.
        if (!int.TryParse(Singleton<GameInit>.Instance().SvnVersion, out svnVersion))
        {
            Debug.LogError("Parse SvnVersion Fail:" + Singleton<GameInit>.Instance().SvnVersion);
        }
        req.uabVersion = svnVersion;

        //********************************************
        // 结束传递玩家的手机信息
        //********************************************

        Singleton<NetworkSystem>.Instance().SendPb(ProtocolType.N_ENTER_GAME, req);
        Debug.Log(string.Format("send N_ENTER_GAME, uid = {0}, playerId = {1}", Game.Instance().m_iUID, playerId));
    }

    /// <summary>
    /// Any open connection is closed first. The host and port always come from SYSServerSystem's
    /// connection info, and svrId only travels on into the enter-game request.
    /// </summary>
    private void enterServer(int svrId, int logicSvrId, string key, string p_id)
    {
        if (Singleton<NetworkSystem>.Instance().Connected)
        {
            Singleton<NetworkSystem>.Instance().Disconnect();
        }

        var connInfo = Singleton<SYSServerSystem>.Instance().GetConnectionInfo();
        Debug.Log(string.Format("ConnectServer {0}|port:{1}", connInfo.host, connInfo.port));
        Singleton<NetworkSystem>.Instance().ConnectServer(connInfo.host, connInfo.port, () =>
        {
            onConnect(svrId, logicSvrId, key, p_id);
        });
    }

    private void onConnect(int svrId, int logicSvrId, string key, string p_id)
    {
        // The callback checks the connection again, and enter-game is sent only if the socket is
        // up when the callback runs.
        if (Singleton<NetworkSystem>.Instance().Connected)
        {
            sendEnterGame(svrId, logicSvrId, key, p_id);
        }
    }

    /// <summary>
    /// Does nothing while the connection info is in maintenance, unless BeConnectLan is set. If the
    /// SDK reports no signed-in user, it only opens the SDK login view, and the caller must call
    /// Login again afterwards.
    /// </summary>
    public void Login(int nType, bool bDoAllSteps = true)
    {
        Debug.Log("request login, type:" + nType + "|do_all_step:" + bDoAllSteps);
        var connInfo = Singleton<SYSServerSystem>.Instance().GetConnectionInfo();
        if (connInfo.state == ConnectionState.Maintainance && !Singleton<SYSServerSystem>.Instance().BeConnectLan)
        {
            return;
        }
        if (!Singleton<SdkInterface>.Instance().IsLogined())
        {
            LoginBeginTime = DateTime.Now;
            Singleton<SdkInterface>.Instance().ShowLoginView();
            return;
        }

        IsAutoLogin = false;

        IsAskingForLogin = true;

        m_nLoginType = nType;
        if (bDoAllSteps)
        {
            Game.Instance().StartCoroutine(sendLoginHttpReq());
        }
        else
        {
            // The shortcut needs a cached reply from an earlier successful full login.
            if (loginInfo == null)
            {
                Debug.LogError("Fata Error,loginInfo is null but try enter server");
                return;
            }
            if (loginInfo.svrId > 100000000)
            {
                enterServer(loginInfo.svrId / 100, loginInfo.logicSvrId, loginInfo.key, loginInfo.p_id);
            }
            else
            {
                enterServer(loginInfo.svrId, loginInfo.logicSvrId, loginInfo.key, loginInfo.p_id);
            }
        }
    }

    /// <summary>
    /// Without a positive sub-channel this is the bare channel id; otherwise it is channel times
    /// 10000 plus the sub-channel, so 3 and 12 give 30012.
    /// </summary>
    private int get_new_channel_type()
    {
        var channelId = (int)Singleton<SdkInterface>.Instance().Data.ChannelType;
        var subchannelId = Singleton<SdkInterface>.Instance().CallSdkMethodReturnInt(SdkExtensionMethod.GetSubChannelId);
        if (subchannelId <= 0)
            return channelId;

        return channelId * 10000 + subchannelId;
    }
}
