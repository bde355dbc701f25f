// Stand-in for Rudp, the outside reliable-UDP engine that Net.TransferUdp drives (the server
// stand-in uses the same class). Send queues a message; Update takes the received datagram
// payloads (concatenated), and returns the packages to send: an acknowledgement when data came in,
// new data and data not acknowledged within RESEND_MS. Recv gives whole messages in send order.
// Wire records: Data = 1, seq (int32 BE), last-fragment flag, length (uint16 BE), bytes;
// Ack = 2, next expected seq (int32 BE). Packages stay under TransferUdp's 512-byte datagrams.
// Crashed: data unacknowledged for CRASH_MS.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Update has to be called again and again. It reads the incoming acknowledgements first, so data
/// that has been acknowledged is not sent a second time. Data that arrives out of order waits in
/// m_kIn until the gap before it is filled. Data that is old or arrives twice is acknowledged again
/// and then dropped. A 1000-byte Send becomes chunks of 492, 492 and 16 bytes. Update returns null
/// when there is nothing to send, and also on every call once Crashed is set, because Crashed never
/// goes back to false.
/// </summary>
public class Rudp
{
    public class Package
    {
        public byte[] buffer;
        public int len;
    }

    class Record
    {
        public int seq;
        public bool last;
        public byte[] data;
        public long first = -1;
        public long sent;
    }

    const int MTU = 500;
    const int CHUNK = MTU - 8;
    const long RESEND_MS = 200;
    const long CRASH_MS = 10000;
    static readonly Stopwatch s_kClock = Stopwatch.StartNew();

    readonly List<Record> m_kOut = new List<Record>();
    readonly Dictionary<int, Record> m_kIn = new Dictionary<int, Record>();
    readonly Queue<byte[]> m_kMessages = new Queue<byte[]>();
    readonly MemoryStream m_kPartial = new MemoryStream();
    int m_nSendSeq;
    int m_nRecvSeq;
    bool m_bAck;

    public bool Crashed { get; private set; }

    public void Send(byte[] buf, int len)
    {
        int off = 0;
        do
        {
            Record r = new Record();
            int n = Math.Min(CHUNK, len - off);
            r.seq = m_nSendSeq++;
            r.data = new byte[n];
            Array.Copy(buf, off, r.data, 0, n);
            off += n;
            r.last = off >= len;
            m_kOut.Add(r);
        } while (off < len);
    }

    public byte[] Recv()
    {
        return m_kMessages.Count > 0 ? m_kMessages.Dequeue() : null;
    }

    public List<Package> Update(byte[] input, int len)
    {
        parse(input, len);
        long now = s_kClock.ElapsedMilliseconds;
        List<Package> ret = new List<Package>();
        MemoryStream pkg = new MemoryStream();
        if (m_bAck)
        {
            m_bAck = false;
            pkg.WriteByte(2);
            writeInt(pkg, m_nRecvSeq);
        }
        foreach (Record r in m_kOut)
        {
            if (r.first >= 0 && now - r.first > CRASH_MS)
            {
                Crashed = true;
                return null;
            }
            if (r.first >= 0 && now - r.sent < RESEND_MS)
            {
                continue;
            }
            if (pkg.Length + 8 + r.data.Length > MTU)
            {
                flush(ret, pkg);
            }
            if (r.first < 0)
            {
                r.first = now;
            }
            r.sent = now;
            pkg.WriteByte(1);
            writeInt(pkg, r.seq);
            pkg.WriteByte((byte)(r.last ? 1 : 0));
            pkg.WriteByte((byte)(r.data.Length >> 8));
            pkg.WriteByte((byte)r.data.Length);
            pkg.Write(r.data, 0, r.data.Length);
        }
        flush(ret, pkg);
        return ret.Count > 0 ? ret : null;
    }

    void parse(byte[] b, int len)
    {
        int p = 0;
        while (p < len)
        {
            if (b[p] == 2 && p + 5 <= len)
            {
                int acked = readInt(b, p + 1);
                m_kOut.RemoveAll(r => r.seq < acked);
                p += 5;
            }
            else if (b[p] == 1 && p + 8 <= len)
            {
                int seq = readInt(b, p + 1);
                int n = (b[p + 6] << 8) | b[p + 7];
                if (p + 8 + n > len)
                {
                    break;
                }
                if (seq >= m_nRecvSeq && !m_kIn.ContainsKey(seq))
                {
                    Record r = new Record();
                    r.seq = seq;
                    r.last = b[p + 5] == 1;
                    r.data = new byte[n];
                    Array.Copy(b, p + 8, r.data, 0, n);
                    m_kIn[seq] = r;
                }
                m_bAck = true;
                p += 8 + n;
            }
            else
            {
                break;
            }
        }
        Record next;
        while (m_kIn.TryGetValue(m_nRecvSeq, out next))
        {
            m_kIn.Remove(m_nRecvSeq++);
            m_kPartial.Write(next.data, 0, next.data.Length);
            if (next.last)
            {
                m_kMessages.Enqueue(m_kPartial.ToArray());
                m_kPartial.SetLength(0);
            }
        }
    }

    static void flush(List<Package> ret, MemoryStream pkg)
    {
        if (pkg.Length > 0)
        {
            Package p = new Package();
            p.buffer = pkg.ToArray();
            p.len = p.buffer.Length;
            ret.Add(p);
            pkg.SetLength(0);
        }
    }

    static void writeInt(MemoryStream s, int v)
    {
        s.WriteByte((byte)(v >> 24));
        s.WriteByte((byte)(v >> 16));
        s.WriteByte((byte)(v >> 8));
        s.WriteByte((byte)v);
    }

    static int readInt(byte[] b, int p)
    {
        return (b[p] << 24) | (b[p + 1] << 16) | (b[p + 2] << 8) | b[p + 3];
    }
}
