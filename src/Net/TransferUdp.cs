/*
 * Carries game messages over UDP to one endpoint, rep. Connect starts two threads. A read thread
 * listens for datagrams, and a handshake thread resends Sync until the read thread sees SyncAck
 * and sets synced. Send packs a two-byte type plus payload and hands it to rudp. Update hands the
 * bytes collected in dataBuffer to rudp and sends each chunk rudp returns, prefixed with the Data tag.
 * Recv unpacks what rudp yields. The synced and binded flags are shared between these threads.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Net {
    class TransferUdp : Transfer {
        /// <summary>
        /// Every datagram starts with one of these tag bytes. It marks a handshake, payload or
        /// close datagram.
        /// </summary>
        enum EDataType {
            Sync = 1,
            SyncAck = 2,
            Data = 3,
            Fin = 4,
        }

        bool synced = false;
        EndPoint rep;
        /// <summary>
        /// This flag is set after the first successful SendTo, which binds the socket to a local
        /// port. read waits for it because ReceiveFrom on an unbound socket throws.
        /// </summary>
        bool binded = false;

        Rudp rudp;

        Action cbConnect;
        Thread threadConnect;

        public TransferUdp() {
            rudp = new Rudp();
        }

        /// <summary>
        /// Fin is sent only if the handshake completed. The handshake thread is aborted in case it
        /// is still looping.
        /// </summary>
        protected override void dispose() {
            if(synced) {
                sendFin();
            }

            if(threadConnect != null) {
                threadConnect.Abort();
            }
        }

        void sendSync() {
            send(new byte[] { (byte)EDataType.Sync }, 1);
        }

        void sendFin() {
            send(new byte[] { (byte)EDataType.Fin }, 1);
        }

        /// <summary>
        /// Sends Sync up to 50 times, 100 ms apart, so the handshake gives up after about five
        /// seconds. The read thread sets synced, and cbConnect runs on this thread whether the
        /// handshake succeeded or not.
        /// </summary>
        void connect() {
            synced = false;

            int cnt = 0;
            while(synced == false) {
                if(cnt >= 50) {
                    break;
                }

                sendSync();
                ++cnt;

                Thread.Sleep(100);
            }

            Connected = synced;
            cbConnect();
        }

        void read() {
            const int BUF_SIZE = 512;
            byte[] buf = new byte[BUF_SIZE];

            while(true) {
                try {
                    if(binded == false) {
                        Thread.Sleep(10);
                        continue;
                    }
                    
                    // Datagrams that are empty or that come from any endpoint other than rep are
                    // skipped.
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    var len = socket.ReceiveFrom(buf, 0, BUF_SIZE, SocketFlags.None, ref from);
                    if(len < 1 || from.Equals(rep) == false) {
                        continue;
                    }
                    
                    var dataType = buf[0];
                    if(synced) {
                        if(dataType == (byte)EDataType.Data && len > 1) {
                            // A payload that would push socketBuffer past 524288 bytes is dropped
                            // whole. For example, with 524000 bytes buffered, a 400-byte datagram
                            // (399 payload bytes) is discarded.
                            if(BUFFER_SIZE - socketBuffer.len >= len - 1) {
                                Array.Copy(buf, 1, socketBuffer.bt, socketBuffer.len, len - 1);
                                socketBuffer.len += len - 1;

                                //extract data from buffer to list
                                copyToDataBuffer();
                            }
                        }
                    } else {
                        // Before the handshake completes, only SyncAck is acted on, so Data
                        // datagrams are ignored until synced.
                        if(dataType == (byte)EDataType.SyncAck) {
                            synced = true;
                        }
                    }
                } catch(Exception e) {
                    // Any receive failure marks the link unsynced and ends this thread for good.
                    synced = false;
                    error(e);
                    break;
                }
            }
        }

        void send(byte[] data, int len) {
            try {
                socket.SendTo(data, len, SocketFlags.None, rep);
                if(binded == false) {
                    binded = true;
                }
            } catch(Exception e) {
                error(e);
            }
        }

        /// <summary>
        /// Writes msgType as a big-endian 16-bit value in front of the payload. For example, type
        /// 258 with payload {7} gives {1, 2, 7}, and a null msg gives just the two type bytes. Only
        /// the low 16 bits of msgType are kept.
        /// </summary>
        byte[] pack(int msgType, byte[] msg) {
            var msgTypeBytes = BitConverter.GetBytes(IPAddress.HostToNetworkOrder((Int16)msgType));
            var len = msg == null ? 2 : msg.Length + 2;
            var btData = new byte[len];
            Array.Copy(msgTypeBytes, 0, btData, 0, 2);
            if(msg != null) {
                Array.Copy(msg, 0, btData, 2, msg.Length);
            }

            return btData;
        }

        /// <summary>
        /// Reverses pack: the first two bytes become msgType and the rest become the payload, so
        /// btData must hold at least two bytes.
        /// </summary>
        Message unpack(byte[] btData) {
            var msgType = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(btData, 0));
            var msg = new Message();
            msg.msgType = msgType;
            msg.msg = new byte[btData.Length - 2];
            Array.Copy(btData, 2, msg.msg, 0, btData.Length - 2);
            return msg;
        }

        public override void Connect(IPEndPoint remote, Action cb) {
            try {
                rep = remote;
                cbConnect = cb;
                Connected = false;

                socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                threadRead = new Thread(read);
                threadRead.Start();

                threadConnect = new Thread(connect);
                threadConnect.Start();
            } catch(Exception e) {
                // If setup fails, the callback still runs, with Connected left false.
                cb();
                error(e);
            }
        }

        public override void Send(int msgType, byte[] msg) {
            var buf = pack(msgType, msg);
            rudp.Send(buf, buf.Length);
        }

        public override void Update() {
            // Once rudp reports Crashed, every Update reports an error and sends nothing.
            if(rudp.Crashed) {
                error(new Exception("udp disconnect"));
                return;
            }

            lock(dataBuffer) {
                var ret = rudp.Update(dataBuffer.bt, dataBuffer.len);
                if(ret != null) {
                    for(int i = 0; i < ret.Count; ++i) {
                        //prepend data type byte
                        byte[] newBuf = new byte[ret[i].len + 1];
                        newBuf[0] = (byte)EDataType.Data;
                        Array.Copy(ret[i].buffer, 0, newBuf, 1, ret[i].len);
                        send(newBuf, newBuf.Length);
                    }
                }

                // dataBuffer is emptied after each pass, so the same bytes are not handed to rudp a
                // second time.
                dataBuffer.len = 0;
            }
        }

        public override Message Recv() {
            var btData = rudp.Recv();
            if(btData == null) {
                // Returns null whenever rudp yields nothing.
                return null;
            }

            return unpack(btData);
        }
    }
}
