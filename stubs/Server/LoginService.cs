// Server stand-in: the login endpoint (the server info's login_url) and the accounts behind it. A
// request {p_type, p_id, s_id, mac, server_id, player_id, ...} is answered with {state, key,
// server_id, logic_server_id, p_id, uid, pid, mac, forbid_flag, forbid_end_time}. States as the
// client's SYSLogin.LoginResponseState: 1 good, 2 no account id, 4 no session, 7 the device's mac
// already belongs to another account. A banned account (bans.json: account -> end time) gets
// forbid_flag 1 until its end time. Each login issues a new key that the game server checks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LitJson;

public class LoginService
{
    class Account
    {
        public int uid;
        public int pid;
        public string key;
    }

    readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
    readonly Dictionary<string, string> m_MacOwners = new Dictionary<string, string>();
    readonly Dictionary<string, DateTime> m_Bans = new Dictionary<string, DateTime>();

    public LoginService(string bansFile)
    {
        if (!File.Exists(bansFile)) return;
        JsonData bans = JsonMapper.ToObject(File.ReadAllText(bansFile));
        foreach (string name in bans.Keys) m_Bans[name] = DateTime.Parse((string)bans[name]);
    }

    public void Reset()
    {
        lock (this)
        {
            m_Accounts.Clear();
            m_MacOwners.Clear();
        }
    }

    static string Text(JsonData j, string key)
    {
        return j.Keys.Contains(key) && j[key] != null ? j[key].ToString() : "";
    }

    public static string Md5(string s)
    {
        return Md5(Encoding.UTF8.GetBytes(s));
    }

    public static string Md5(byte[] data)
    {
        using (MD5 md5 = MD5.Create())
        {
            return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "").ToLowerInvariant();
        }
    }

    public string Handle(string body)
    {
        JsonData req = JsonMapper.ToObject(body);
        string account = Text(req, "p_id");
        string mac = Text(req, "mac");
        int serverId, playerId;
        int.TryParse(Text(req, "server_id"), out serverId);
        int.TryParse(Text(req, "player_id"), out playerId);
        JsonData res = new JsonData();
        res["state"] = 1;
        res["key"] = "";
        res["server_id"] = serverId;
        res["logic_server_id"] = serverId;
        res["p_id"] = account;
        res["uid"] = 0;
        res["pid"] = 0;
        res["mac"] = mac;
        res["forbid_flag"] = 0;
        res["forbid_end_time"] = "";
        DateTime banEnd;
        string owner;
        lock (this)
        {
            if (account == "")
            {
                res["state"] = 2;
            }
            else if (Text(req, "s_id") == "")
            {
                res["state"] = 4;
            }
            else if (m_Bans.TryGetValue(account, out banEnd) && banEnd > DateTime.Now)
            {
                res["forbid_flag"] = 1;
                res["forbid_end_time"] = banEnd.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else if (mac != "" && m_MacOwners.TryGetValue(mac, out owner) && owner != account)
            {
                res["state"] = 7;
            }
            else
            {
                Account a;
                if (!m_Accounts.TryGetValue(account, out a))
                {
                    a = new Account();
                    a.uid = 10001 + m_Accounts.Count;
                    a.pid = a.uid * 10;
                    m_Accounts[account] = a;
                }
                if (playerId > 0) a.pid = playerId;
                a.key = Guid.NewGuid().ToString("N");
                if (mac == "") mac = Guid.NewGuid().ToString("N");
                m_MacOwners[mac] = account;
                res["key"] = a.key;
                res["uid"] = a.uid;
                res["pid"] = a.pid;
                res["mac"] = mac;
            }
        }
        return res.ToJson();
    }

    // The game server's check of N_ENTER_GAME: jsonParam = md5(uid + playerid + key of the last login).
    public bool CheckEnter(int uid, int pid, string sign)
    {
        lock (this)
        {
            foreach (Account a in m_Accounts.Values)
            {
                if (a.uid == uid && a.pid == pid && a.key != null && Md5(uid.ToString() + pid + a.key) == sign) return true;
            }
        }
        return false;
    }
}
