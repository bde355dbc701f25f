/*
 * The battle-server link that Lua opens with cs.ConnectBattleServer over TCP or UDP. The transport
 * reports the end of its connect attempt on its own thread; Update calls the Lua ok or fail
 * callback on the main thread, then hands every received message to Lua's processMsg_BattleServer.
 */
using System;
using LuaInterface;
using Net;

public class NetSystem : Singleton<NetSystem>
{
    private Transfer m_kTransfer;
    private LuaFunction m_kOnOk;
    private LuaFunction m_kOnFail;
    private volatile bool m_bConnectDone;

    public void Connect(NetProtocol protocol, string host, int port, LuaFunction onOk, LuaFunction onFail)
    {
        Dispose();
        m_kOnOk = onOk;
        m_kOnFail = onFail;
        m_bConnectDone = false;
        m_kTransfer = protocol == NetProtocol.Tcp ? (Transfer)new TransferTcp() : new TransferUdp();
        Transfer t = m_kTransfer;
        t.Connect(host, port, () => m_bConnectDone = t == m_kTransfer);
    }

    public void Send(int msgType, byte[] msg)
    {
        if (m_kTransfer != null && m_kTransfer.Connected)
        {
            m_kTransfer.Send(msgType, msg);
        }
    }

    public void Update()
    {
        if (m_kTransfer == null)
        {
            return;
        }
        if (m_bConnectDone)
        {
            m_bConnectDone = false;
            LuaFunction cb = m_kTransfer.Connected ? m_kOnOk : m_kOnFail;
            if (cb != null)
            {
                cb.Call();
            }
        }
        if (m_kTransfer == null || !m_kTransfer.Connected)
        {
            return;
        }
        m_kTransfer.Update();
        Message msg;
        while (m_kTransfer != null && (msg = m_kTransfer.Recv()) != null)
        {
            Singleton<ScriptMgr>.Instance().ProcessMsg_BattleServer(msg.msgType, msg.msg);
        }
    }

    public void Dispose()
    {
        if (m_kTransfer != null)
        {
            m_kTransfer.Disconnect();
            m_kTransfer = null;
        }
    }
}
