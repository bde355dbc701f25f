// Server stand-in: the LAN remote-control endpoint that RemoteCtrl registers with (the server
// info's "remote_ctrl" host:port). A registration {"guid"} is answered with the log switches
// (unity log on, Lua log off), a player info message is answered with itself, and forwarded log
// lines {"content"} are kept in Lines and printed.
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;

public class RemoteCtrlServer
{
    readonly TcpService m_Tcp;

    public readonly List<string> Lines = new List<string>();
    public readonly List<string> Devices = new List<string>();

    public int Port { get { return m_Tcp.Port; } }

    public RemoteCtrlServer(int port)
    {
        m_Tcp = new TcpService(port, OnMessage);
    }

    public void Stop()
    {
        m_Tcp.Stop();
    }

    bool OnMessage(Stream s, int type, byte[] body)
    {
        JsonData msg = JsonMapper.ToObject(Encoding.UTF8.GetString(body));
        if (type == 0)
        {
            lock (Devices) Devices.Add((string)msg["guid"]);
            JsonData reply = new JsonData();
            reply["unityLogSwitch"] = 1;
            reply["luaLogSwitch"] = 0;
            TcpService.Write(s, 0, Encoding.UTF8.GetBytes(reply.ToJson()));
        }
        else if (type == 1)
        {
            TcpService.Write(s, 1, body);
        }
        else if (type == 2)
        {
            lock (Lines) Lines.Add((string)msg["content"]);
            System.Console.WriteLine("remote log: " + msg["content"]);
        }
        return true;
    }
}
