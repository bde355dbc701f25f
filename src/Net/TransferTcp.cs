/*
 * Carries game messages over TCP. Each message is framed as a 4-byte big-endian length of what
 * follows, a 2-byte big-endian type and the payload. The read thread appends the stream to
 * dataBuffer; Recv cuts one whole frame from it, so a frame split across reads waits for its rest.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Net
{
    /// <summary>
    /// Send builds each frame whole, and Recv parses it; the read thread only appends raw bytes.
    /// </summary>
    public class TransferTcp : Transfer
    {
        public override void Connect(IPEndPoint remote, Action cb)
        {
            // Connected becomes true only in the connect callback, after EndConnect succeeds.
            Connected = false;
            try
            {
                Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                socket = s;
                // The lambda runs on a socket callback thread and calls cb after success or
                // failure; Connected is set before the read thread starts, so that thread's errors
                // are logged.
                s.BeginConnect(remote, ar =>
                {
                    try
                    {
                        s.EndConnect(ar);
                        threadRead = new Thread(read);
                        threadRead.IsBackground = true;
                        Connected = true;
                        threadRead.Start();
                    }
                    catch (Exception e)
                    {
                        error(e);
                    }
                    cb();
                }, null);
            }
            catch (Exception e)
            {
                // A synchronous failure, such as in socket creation, calls cb on the caller's
                // thread instead.
                error(e);
                cb();
            }
        }

        void read()
        {
            // Captured once, so a later Disconnect that nulls the field does not affect the loop;
            // closing the socket makes Receive throw, which ends the loop.
            Socket s = socket;
            try
            {
                while (true)
                {
                    // Each read fills socketBuffer from offset 0, and only this thread touches it;
                    // copyToDataBuffer then appends it to dataBuffer under that buffer's lock.
                    int n = s.Receive(socketBuffer.bt, 0, BUFFER_SIZE, SocketFlags.None);
                    // Receive returns 0 when the peer has closed the connection.
                    if (n <= 0)
                    {
                        error(new Exception("connection closed"));
                        break;
                    }
                    socketBuffer.len = n;
                    copyToDataBuffer();
                }
            }
            catch (Exception e)
            {
                error(e);
            }
        }

        public override void Send(int msgType, byte[] msg)
        {
            // Example: a 10-byte payload of type 7 gives a 16-byte frame: length 12 (type plus
            // payload), then bytes 00 07, then the payload.
            int len = msg == null ? 0 : msg.Length;
            byte[] frame = new byte[len + 6];
            // HostToNetworkOrder swaps the value to big-endian before BitConverter writes its
            // bytes in machine order.
            Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(len + 2)), frame, 4);
            // The cast keeps the low 16 bits of msgType, so a type above 32767 comes back from
            // Recv as a negative number.
            Array.Copy(BitConverter.GetBytes(IPAddress.HostToNetworkOrder((short)msgType)), 0, frame, 4, 2);
            if (msg != null)
            {
                Array.Copy(msg, 0, frame, 6, len);
            }
            try
            {
                socket.Send(frame);
            }
            catch (Exception e)
            {
                error(e);
            }
        }

        public override void Update()
        {
        }

        public override Message Recv()
        {
            lock (dataBuffer)
            {
                // Fewer than 4 bytes cannot yet hold the length prefix.
                if (dataBuffer.len < 4)
                {
                    return null;
                }
                int len = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(dataBuffer.bt, 0));
                // A length under 2 cannot hold the type field, and one over BUFFER_SIZE - 4 could
                // never fit the buffer; the stream is then out of step, so the buffered bytes are
                // discarded and the link is marked down.
                if (len < 2 || len > BUFFER_SIZE - 4)
                {
                    error(new Exception("bad frame length " + len));
                    dataBuffer.len = 0;
                    return null;
                }
                // Example: a length of 12 needs 16 buffered bytes; with only 10, Recv returns null
                // and waits for more from the read thread.
                if (dataBuffer.len < len + 4)
                {
                    return null;
                }
                Message m = new Message();
                m.msgType = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(dataBuffer.bt, 4));
                m.msg = new byte[len - 2];
                Array.Copy(dataBuffer.bt, 6, m.msg, 0, len - 2);
                // The rest moves to the front so the next frame starts at offset 0, and Array.Copy
                // handles the overlapping ranges.
                dataBuffer.len -= len + 4;
                Array.Copy(dataBuffer.bt, len + 4, dataBuffer.bt, 0, dataBuffer.len);
                return m;
            }
        }
    }
}
