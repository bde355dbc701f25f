// Server stand-in: a TCP listener on this machine speaking the client's Net.TransferTcp framing
// (4-byte big-endian length of what follows, 2-byte big-endian type, payload). Each connection
// gets a thread; onMessage answers on the stream and returns false to close the connection.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class TcpService
{
    public delegate bool MessageHandler(Stream s, int type, byte[] body);

    readonly TcpListener m_Listener;
    readonly MessageHandler m_OnMessage;

    public int Port { get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

    // port 0 takes a free one.
    public TcpService(int port, MessageHandler onMessage)
    {
        m_OnMessage = onMessage;
        m_Listener = new TcpListener(IPAddress.Loopback, port);
        m_Listener.Start();
        new Thread(Accept) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        m_Listener.Stop();
    }

    void Accept()
    {
        try
        {
            while (true)
            {
                TcpClient c = m_Listener.AcceptTcpClient();
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }
        catch (Exception)
        {
        }
    }

    void Serve(TcpClient c)
    {
        using (c)
        {
            try
            {
                Stream s = c.GetStream();
                int type;
                byte[] body;
                while (Read(s, out type, out body) && m_OnMessage(s, type, body))
                {
                }
            }
            catch (IOException)
            {
            }
        }
    }

    static bool ReadFull(Stream s, byte[] buf)
    {
        for (int off = 0, n; off < buf.Length; off += n)
        {
            n = s.Read(buf, off, buf.Length - off);
            if (n <= 0) return false;
        }
        return true;
    }

    public static bool Read(Stream s, out int type, out byte[] body)
    {
        type = 0;
        body = null;
        byte[] head = new byte[6];
        if (!ReadFull(s, head)) return false;
        int len = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(head, 0));
        type = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(head, 4));
        body = new byte[len - 2];
        return ReadFull(s, body);
    }

    public static void Write(Stream s, int type, byte[] body)
    {
        byte[] frame = new byte[body.Length + 6];
        Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(body.Length + 2)), frame, 4);
        Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)type)), 0, frame, 4, 2);
        Array.Copy(body, 0, frame, 6, body.Length);
        lock (s) s.Write(frame, 0, frame.Length);
    }
}
