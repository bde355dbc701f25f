/*
 * Base of the message transports (TransferTcp, TransferUdp). A read thread fills socketBuffer and
 * moves it into dataBuffer with copyToDataBuffer; the main thread calls Update and Recv. A failure
 * is reported through error, which drops the link.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace Net
{
    public enum NetProtocol
    {
        Tcp,
        Udp,
    }

    public class Message
    {
        public int msgType;
        public byte[] msg;
    }

    public abstract class Transfer
    {
        protected class Buffer
        {
            public byte[] bt = new byte[BUFFER_SIZE];
            public int len;
        }

        public const int BUFFER_SIZE = 524288;

        public bool Connected { get; protected set; }

        protected Socket socket;
        protected Thread threadRead;
        protected Buffer socketBuffer = new Buffer();
        protected Buffer dataBuffer = new Buffer();

        // Appends what the read thread collected to dataBuffer, for Update and Recv on the main thread.
        protected void copyToDataBuffer()
        {
            lock (dataBuffer)
            {
                if (BUFFER_SIZE - dataBuffer.len < socketBuffer.len)
                {
                    error(new Exception("receive buffer overflow"));
                    return;
                }
                Array.Copy(socketBuffer.bt, 0, dataBuffer.bt, dataBuffer.len, socketBuffer.len);
                dataBuffer.len += socketBuffer.len;
                socketBuffer.len = 0;
            }
        }

        protected void error(Exception e)
        {
            if (Connected)
            {
                Debug.LogWarning("net error: " + e.Message);
            }
            Connected = false;
        }

        protected virtual void dispose()
        {
        }

        public abstract void Connect(IPEndPoint remote, Action cb);

        // host is an IPv4 address or a name; cb runs at once when the name does not resolve.
        public void Connect(string host, int port, Action cb)
        {
            IPAddress ip;
            try
            {
                ip = IPAddress.TryParse(host, out ip) ? ip : Array.Find(Dns.GetHostAddresses(host), a => a.AddressFamily == AddressFamily.InterNetwork);
            }
            catch (Exception)
            {
                ip = null;
            }
            if (ip == null)
            {
                cb();
                return;
            }
            Connect(new IPEndPoint(ip, port), cb);
        }

        public void Disconnect()
        {
            dispose();
            Connected = false;
            if (socket != null)
            {
                socket.Close();
                socket = null;
            }
            // Closing the socket ends the read thread's receive, and with it the thread.
            threadRead = null;
        }

        public abstract void Send(int msgType, byte[] msg);

        public abstract void Update();

        public abstract Message Recv();
    }
}
