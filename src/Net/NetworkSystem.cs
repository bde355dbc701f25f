/*
 * The game-server link: one TCP connection (Net.TransferTcp framing) opened after the HTTP login.
 * SendPb encodes a protobuf message; Update runs the connect callback on the main thread and hands
 * every received message to MessageDispatcher. A link the server drops is reported to
 * Game.OnConnectionLost.
 */
using System;
using System.IO;

namespace JalnovexFrameWork.Net
{
    /// <summary>
    /// Values are the message types that SendPb puts into each frame.
    /// </summary>
    public enum ProtocolType
    {
        N_ENTER_GAME = 1,
        CS_LOGOUT = 2,
    }

    public class NetworkSystem : Singleton<NetworkSystem>
    {
        private global::Net.TransferTcp m_kTransfer;
        private Action m_kOnConnected;
        /// <summary>
        /// Set by the transport's connect callback on another thread and read by Update on the main
        /// thread, hence volatile.
        /// </summary>
        private volatile bool m_bConnectDone;
        /// <summary>
        /// True only after a connect that succeeded; Update uses it to report a lost link once, and
        /// never after a failed connect.
        /// </summary>
        private bool m_bLinked;

        public bool Connected
        {
            get { return m_kTransfer != null && m_kTransfer.Connected; }
        }

        public void ConnectServer(string host, int port, Action onConnected)
        {
            Disconnect();
            m_kOnConnected = onConnected;
            var t = new global::Net.TransferTcp();
            m_kTransfer = t;
            // The lambda compares with m_kTransfer, so a callback from a transfer already replaced
            // by a later ConnectServer or Disconnect does not raise the flag.
            t.Connect(host, port, () => m_bConnectDone = t == m_kTransfer);
        }

        public void SendPb(ProtocolType type, object message)
        {
            using (var ms = new MemoryStream())
            {
                ProtoBuf.Serializer.NonGeneric.Serialize(ms, message);
                // TransferTcp writes the type as a 16-bit value.
                SendData((int)type, ms.ToArray());
            }
        }

        public void SendData(int msgType, byte[] data)
        {
            // Sends on a closed or absent link are dropped without notice.
            if (Connected)
            {
                m_kTransfer.Send(msgType, data);
            }
        }

        public void Disconnect()
        {
            m_bLinked = false;
            m_bConnectDone = false;
            if (m_kTransfer != null)
            {
                m_kTransfer.Disconnect();
                m_kTransfer = null;
            }
        }

        public void Update()
        {
            if (m_bConnectDone)
            {
                m_bConnectDone = false;
                // The callback runs whether or not the connect succeeded; it can check Connected.
                m_bLinked = Connected;
                if (m_kOnConnected != null)
                {
                    m_kOnConnected();
                }
            }
            if (m_kTransfer == null)
            {
                return;
            }
            global::Net.Message msg;
            // Rechecking m_kTransfer each pass stops the loop if a handler calls Disconnect, which
            // sets it to null.
            while (m_kTransfer != null && (msg = m_kTransfer.Recv()) != null)
            {
                MessageDispatcher.Instance().ProcessMsg(msg.msgType, new MemoryStream(msg.msg));
            }
            // Reached once the read thread has marked the link down; m_bLinked is cleared first,
            // so OnConnectionLost runs once per link.
            if (m_bLinked && !Connected)
            {
                m_bLinked = false;
                Game.Instance().OnConnectionLost();
            }
        }
    }
}
