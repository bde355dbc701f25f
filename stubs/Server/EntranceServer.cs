// Server stand-in: the HTTP entrance and CDN on 127.0.0.1 (port: the entrance URL, first line of the
// client's config Resources/C.txt). POST /entrance answers the server info that
// SYSServerSystem.ParseServerInfo reads, every URL pointing back here; /cdn/ serves Cdn/: the
// version file res/V.txt, per locale the resource list res/<locale>/Android/hotbytes.txt
// ("ver|name|md5|full|parts|size|0" lines) and its archives (one zip of Cdn/Update/<version code>/
// each, with ranges for resumed downloads), the announcement ann/Notice.txt; /cmm_state answers
// {"state"}. Other paths go to NetServers (login, log, game and battle servers). A settings file
// (SettingsFile, see README), read on every request, sets the CMM state, the game servers' state
// and the CDN list.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;

public class EntranceServer
{
    public readonly int Port;
    public readonly NetServers Net;
    // The CMM state (/cmm_state, the server info's CMMServer), the game servers' state, the server
    // info's cdn_list and the version of res/V.txt.
    public int CmmState;
    public int ServerState;
    public string[] CdnList;
    public string Version;
    // A JSON file of "cmm_state", "server_state" and "cdn_list", or null.
    public string SettingsFile;

    readonly string m_Cdn;
    readonly string m_Root;
    readonly Dictionary<string, byte[]> m_Archives = new Dictionary<string, byte[]>();
    readonly string m_ResList;
    readonly HttpListener m_Listener = new HttpListener();

    // resources: the client's Resources/ (for C.txt); serverDir: stubs/Server (Cdn/, bans.json).
    public EntranceServer(string resources, string serverDir)
    {
        string entrance = File.ReadAllText(Path.Combine(resources, "C.txt")).Split(new[] { "\r\n" }, StringSplitOptions.None)[0];
        Port = new Uri(entrance).Port;
        m_Root = "http://127.0.0.1:" + Port + "/";
        m_Cdn = Path.Combine(serverDir, "Cdn");
        StringBuilder list = new StringBuilder();
        string[] versions = Directory.GetDirectories(Path.Combine(m_Cdn, "Update"));
        Array.Sort(versions);
        foreach (string dir in versions)
        {
            string name = "res_" + Path.GetFileName(dir) + ".zip";
            byte[] zip = Zip(dir);
            m_Archives[name] = zip;
            list.AppendFormat("{0}|{1}|{2}|0|1|{3}|0\n", Path.GetFileName(dir), name, LoginService.Md5(zip), zip.Length);
        }
        m_ResList = list.ToString();
        Net = new NetServers(Path.Combine(serverDir, "bans.json"), 0, 0, 0);
        Reset();
        m_Listener.Prefixes.Add(m_Root);
        m_Listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Reset()
    {
        CmmState = 1;
        ServerState = 1;
        CdnList = new[] { m_Root + "cdn/" };
        Version = File.ReadAllText(Path.Combine(m_Cdn, "V.txt"));
        Net.Reset();
    }

    public void Stop()
    {
        m_Listener.Close();
        Net.Stop();
    }

    static byte[] Zip(string dir)
    {
        MemoryStream ms = new MemoryStream();
        using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
        {
            foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
            {
                using (Stream e = zip.CreateEntry(f.Substring(dir.Length + 1).Replace('\\', '/')).Open())
                {
                    byte[] b = File.ReadAllBytes(f);
                    e.Write(b, 0, b.Length);
                }
            }
        }
        return ms.ToArray();
    }

    string ServerInfo()
    {
        JsonData info = new JsonData();
        JsonData servers = new JsonData();
        servers.SetJsonType(JsonType.Array);
        string[] names = { "Stand-in 1", "Stand-in 2" };
        for (int i = 0; i < names.Length; i++)
        {
            JsonData s = new JsonData();
            s["ID"] = i + 1;
            s["Name"] = names[i];
            s["State"] = ServerState;
            servers.Add(s);
        }
        info["GameServer"] = servers;
        info["res_url"] = "res/1001";
        info["cdn_list"] = JsonMapper.ToObject(JsonMapper.ToJson(CdnList));
        info["ann_url"] = "ann/Notice.txt";
        info["upgrade_view_url"] = "ann/Upgrade.png";
        info["download_url"] = m_Root + "download";
        info["record_url"] = m_Root + "record";
        info["upload_url"] = m_Root + "upload";
        info["space_url"] = m_Root + "space";
        info["cmm_state_url"] = m_Root + "cmm_state";
        info["default_server_id"] = 1;
        info["run_mode"] = "Release";
        info["check_flag"] = "1";
        info["minor_force_update"] = "1";
        Net.AddServerInfo(info, m_Root, CmmState);
        return info.ToJson();
    }

    void ReadSettings()
    {
        if (SettingsFile == null || !File.Exists(SettingsFile)) return;
        JsonData s = JsonMapper.ToObject(File.ReadAllText(SettingsFile));
        if (s.ContainsKey("cmm_state")) CmmState = (int)s["cmm_state"];
        if (s.ContainsKey("server_state")) ServerState = (int)s["server_state"];
        if (s.ContainsKey("cdn_list")) CdnList = JsonMapper.ToObject<string[]>(s["cdn_list"].ToJson());
    }

    void Serve()
    {
        while (m_Listener.IsListening)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = m_Listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
        }
    }

    void Answer(HttpListenerContext ctx)
    {
        HttpListenerRequest req = ctx.Request;
        HttpListenerResponse res = ctx.Response;
        try
        {
            ReadSettings();
            byte[] body = new byte[0];
            if (req.HasEntityBody)
            {
                MemoryStream ms = new MemoryStream();
                req.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string path = req.Url.AbsolutePath;
            int status = 200;
            byte[] reply = null;
            if (path == "/entrance")
            {
                reply = Encoding.UTF8.GetBytes(ServerInfo());
            }
            else if (path == "/cmm_state")
            {
                reply = Encoding.UTF8.GetBytes("{\"state\":" + CmmState + "}");
            }
            else if (path.StartsWith("/cdn/"))
            {
                reply = Cdn(path.Substring(5));
            }
            else
            {
                string text = Net.Handle(path, req.QueryString, body, out status);
                reply = text == null ? null : Encoding.UTF8.GetBytes(text);
            }
            if (reply == null)
            {
                status = 404;
                reply = new byte[0];
            }
            int from = 0;
            string range = req.Headers["Range"];
            // Only the first number of a Range header is used, so "bytes=100-199" on a 1000-byte
            // archive sends bytes 100 to 999 with Content-Range "bytes 100-999/1000", where an
            // HTTP range request would get only bytes 100 to 199.
            if (status == 200 && range != null && range.StartsWith("bytes="))
            {
                from = Math.Min(int.Parse(range.Substring(6).Split('-')[0]), reply.Length);
                status = 206;
                res.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", from, reply.Length - 1, reply.Length));
            }
            res.StatusCode = status;
            res.ContentLength64 = reply.Length - from;
            if (req.HttpMethod != "HEAD")
            {
                res.OutputStream.Write(reply, from, reply.Length - from);
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("server: " + req.Url + " " + e.Message);
        }
        finally
        {
            try
            {
                res.Close();
            }
            catch (Exception)
            {
            }
        }
    }

    // res/V.txt, res/<locale>/Android/<file>, ann/<file>
    byte[] Cdn(string path)
    {
        string[] parts = path.Split('/');
        if (path == "res/V.txt")
        {
            return Encoding.UTF8.GetBytes(Version);
        }
        if (parts.Length == 4 && parts[0] == "res" && parts[2] == "Android")
        {
            byte[] zip;
            if (parts[3] == "hotbytes.txt") return Encoding.UTF8.GetBytes(m_ResList);
            return m_Archives.TryGetValue(parts[3], out zip) ? zip : null;
        }
        string file = Path.Combine(m_Cdn, "Ann", parts[parts.Length - 1]);
        return parts[0] == "ann" && File.Exists(file) ? File.ReadAllBytes(file) : null;
    }
}
