// Server stand-in: the game server (the server info's CMMServer IP and Port), speaking the
// client's TCP framing. N_ENTER_GAME (1) is accepted when its jsonParam matches the key of the
// player's last login, and answered with the entered player's N_ENTER_GAME; a wrong one closes the
// link. CS_LOGOUT (2) is answered and closes the link. Other messages are sent back.
using System.Collections.Generic;
using System.IO;
using ProtoBuf;

public class GameServer
{
    [ProtoContract]
    public class EnterGame
    {
        [ProtoMember(1)] public int uid;
        [ProtoMember(2)] public int playerid;
        [ProtoMember(4)] public int serverid;
        [ProtoMember(5)] public int logic_serverid;
        [ProtoMember(6)] public string accountID;
        [ProtoMember(7)] public string jsonParam;
    }

    public const int N_ENTER_GAME = 1;
    public const int CS_LOGOUT = 2;

    readonly TcpService m_Tcp;
    readonly LoginService m_Login;

    // The types of the messages received, in order.
    public readonly List<int> Received = new List<int>();

    public int Port { get { return m_Tcp.Port; } }

    public GameServer(int port, LoginService login)
    {
        m_Login = login;
        m_Tcp = new TcpService(port, OnMessage);
    }

    public void Stop()
    {
        m_Tcp.Stop();
    }

    bool OnMessage(Stream s, int type, byte[] body)
    {
        lock (Received) Received.Add(type);
        if (type == N_ENTER_GAME)
        {
            EnterGame req = Serializer.Deserialize<EnterGame>(new MemoryStream(body));
            if (!m_Login.CheckEnter(req.uid, req.playerid, req.jsonParam)) return false;
            req.jsonParam = null;
            MemoryStream ms = new MemoryStream();
            Serializer.Serialize(ms, req);
            TcpService.Write(s, N_ENTER_GAME, ms.ToArray());
            return true;
        }
        TcpService.Write(s, type, body);
        return type != CS_LOGOUT;
    }
}
