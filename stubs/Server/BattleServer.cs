// Server stand-in: the battle server that Lua reaches with cs.ConnectBattleServer. It sends every
// message back to its sender, over TCP (TcpService framing) and over UDP on the same port number:
// datagrams tagged as Net.TransferUdp sends them (Sync 1, SyncAck 2, Data 3 with a Rudp package,
// Fin 4), one Rudp per client endpoint.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class BattleServer
{
    readonly TcpService m_Tcp;
    readonly UdpClient m_Udp;
    readonly Dictionary<IPEndPoint, Rudp> m_Sessions = new Dictionary<IPEndPoint, Rudp>();
    volatile bool m_Stopped;

    public int Port { get { return m_Tcp.Port; } }

    public BattleServer(int port)
    {
        m_Tcp = new TcpService(port, (s, type, body) =>
        {
            TcpService.Write(s, type, body);
            return true;
        });
        m_Udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, m_Tcp.Port));
        new Thread(Receive) { IsBackground = true }.Start();
        new Thread(Tick) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        m_Stopped = true;
        m_Tcp.Stop();
        m_Udp.Close();
    }

    void Receive()
    {
        while (!m_Stopped)
        {
            try
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] d = m_Udp.Receive(ref from);
                if (d.Length > 0) lock (m_Sessions) Handle(from, d);
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
                return;
            }
        }
    }

    void Handle(IPEndPoint from, byte[] d)
    {
        Rudp u;
        m_Sessions.TryGetValue(from, out u);
        if (d[0] == 1)
        {
            if (u == null) m_Sessions[from] = new Rudp();
            m_Udp.Send(new byte[] { 2 }, 1, from);
        }
        else if (d[0] == 3 && u != null)
        {
            byte[] input = new byte[d.Length - 1];
            Array.Copy(d, 1, input, 0, input.Length);
            Pump(from, u, input);
            for (byte[] msg = u.Recv(); msg != null; msg = u.Recv())
            {
                u.Send(msg, msg.Length);
            }
            Pump(from, u, null);
        }
        else if (d[0] == 4)
        {
            m_Sessions.Remove(from);
        }
    }

    void Pump(IPEndPoint to, Rudp u, byte[] input)
    {
        List<Rudp.Package> pkgs = u.Update(input, input == null ? 0 : input.Length);
        if (u.Crashed)
        {
            m_Sessions.Remove(to);
            return;
        }
        if (pkgs == null) return;
        foreach (Rudp.Package p in pkgs)
        {
            byte[] dgram = new byte[p.len + 1];
            dgram[0] = 3;
            Array.Copy(p.buffer, 0, dgram, 1, p.len);
            m_Udp.Send(dgram, dgram.Length, to);
        }
    }

    // Resends what the clients have not acknowledged.
    void Tick()
    {
        while (!m_Stopped)
        {
            Thread.Sleep(20);
            lock (m_Sessions)
            {
                foreach (KeyValuePair<IPEndPoint, Rudp> s in new List<KeyValuePair<IPEndPoint, Rudp>>(m_Sessions))
                {
                    Pump(s.Key, s.Value, null);
                }
            }
        }
    }
}
