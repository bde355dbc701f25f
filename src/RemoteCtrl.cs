/*
 * Keeps a TCP debug channel to the LAN endpoint named by the server info, forwards Unity log
 * lines to it when the server enables this, and passes every received message to a Lua handler. Start begins three
 * independent parts: the log hook, the connect and receive coroutines, and a poll that loads the
 * Lua side. Messages carry an integer type and a UTF-8 JSON body. checkConnect keeps reconnecting
 * and registers the device once. It ends for good, disconnecting, when game init is past PlayGame
 * and the server system is not on LAN.
 */
using UnityEngine;
using System.Collections;
using System.Net;
using System.Text;
using Net;
using LuaInterface;
using LitJson;

public class RemoteCtrl : MonoBehaviour
{
	enum MsgType
	{
		Regist = 0,			// client => server
		Pinfo = 1,          // client <=> server
		Log = 2,			// client <= server
		LogSwitch = 3,		// client <= server
	}

    private static RemoteCtrl _inst = null;
    public static RemoteCtrl Instance { get { return _inst; } }

	public bool unityLogSwitch;
	public bool luaLogSwitch;

    void Awake()
    {
        // The last instance to wake replaces the static reference, and DontDestroyOnLoad keeps it
        // across scene loads.
        _inst = this;
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start()
    {
		Debug.Log(string.Format("---------- RemoteCtrl [UniqueDeviceId] [{0}]", Singleton<SdkInterface>.Instance().CallSdkMethodReturnString(SdkExtensionMethod.GetUniqueDeviceId)));
		startLog();
		startNet();
		startLua();
    }
	
	void Update () 
	{

	}

	void OnApplicationQuit()
	{
		disposeNet();
	}

	void handleMsg(int msgType, byte[] msg)
	{
		string jsons = System.Text.Encoding.UTF8.GetString(msg);
		// Regist replies and LogSwitch messages both carry the switch values. Every message type,
		// these two included, is also handed to Lua.
		Hashtable data = MiniJSON.jsonDecode(jsons) as Hashtable;
		switch((MsgType)msgType)
		{
		case MsgType.Regist:
			onRegist(data);
			break;
		case MsgType.LogSwitch:
			setLogSwitch(data);
			break;
		}
		luaHandleMsg(msgType, jsons);
	}

	void onRegist(Hashtable ht)
	{
		setLogSwitch(ht);
	}

	#region for log

	private bool isLocalNet { get { return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork; } }

	void startLog()
	{
		unityLogSwitch = false;
		luaLogSwitch = false;
		Application.logMessageReceived += logCallback;
	}

	void logCallback(string condition, string stackTrace, LogType type)
	{
		// A line is sent only when the server has enabled logging, the device is on a local-area
		// network and the socket is connected; otherwise it is dropped, not queued. Only the
		// message text is sent, without the stack trace.
		if(!unityLogSwitch || !isLocalNet || !netConnected)
			return;
		JsonData jdata = new JsonData();
		jdata["content"] = condition;
		NetSend((int)MsgType.Log, jdata.ToJson());
	}

	void setLogSwitch(Hashtable ht)
	{
		// MiniJSON yields numbers as double, so both keys must be present as numbers; the value 1
		// means on.
		unityLogSwitch = (double)ht["unityLogSwitch"] == 1;
		luaLogSwitch = (double)ht["luaLogSwitch"] == 1;
		Debug.LogError(string.Format("set unityLogSwitch: {0}, set luaLogSwitch: {1}", unityLogSwitch, luaLogSwitch));
	}

	#endregion for log

	#region for lua

	bool luaLoaded = false;
	LuaTable ltCtrl = null;
	LuaFunction lfHandler = null;

	void startLua()
	{
		luaLoaded = false;
		ltCtrl = null;
		StartCoroutine(checkLua());
	}

	/// <summary>
	/// Checks every frame. Once ScriptMgr is initialized, it calls Lua "remotectrl" with this
	/// object and caches the returned table's handleMsg. luaLoaded becomes true even when nothing
	/// is returned, so the call is retried only after ScriptMgr de-initializes, which clears the
	/// cache.
	/// </summary>
	IEnumerator checkLua()
	{
		while(true)
		{
			yield return 0;
			if(luaLoaded)
			{
				if(!Singleton<ScriptMgr>.Instance().initialized)
				{
					luaLoaded = false;
					ltCtrl = null;
					lfHandler = null;
				}
				continue;
			}

			if(!Singleton<ScriptMgr>.Instance().initialized)
				continue;

			object ret = Singleton<ScriptMgr>.Instance().CallLua("remotectrl", this);
			if(ret != null)
			{
				ltCtrl = ret as LuaTable;
				ltCtrl.Get<string, LuaFunction>("handleMsg", out lfHandler);
			}
			luaLoaded = true;
		}
	}

	void luaHandleMsg(int msgType, string msg)
	{
		if(!luaLoaded || ltCtrl == null || lfHandler == null)
			return;
		lfHandler.Call(msgType, msg);
	}

	#endregion for lua

	#region for net

	bool netConnected { get { return trans != null && trans.Connected; } }

	void startNet()
	{
		trans = new TransferTcp();
		waitconn = false;
		recvconn = false;
		registed = false;
		StartCoroutine(checkConnect());
		StartCoroutine(recv());
	}

	void disposeNet()
	{
		if(trans != null)
			trans.Disconnect();
	}

	#region for connect
	Transfer trans = null;
	bool waitconn = false;
	bool recvconn = false;
	bool registed = false;

	IEnumerator checkConnect()
	{
		while(true)
		{
			// When true, the channel is closed and the coroutine exits permanently.
			bool closeChannel = (int)Singleton<GameInit>.Instance().State > (int)CLIENT_INIT_STATE.InitSystem && !Singleton<SYSServerSystem>.Instance().BeConnectLan;
			if(closeChannel)
			{
				if(netConnected)
					disposeNet();
				break;
			}

			// connect sets waitconn and waits for its callback to set recvconn. If the socket is
			// then connected it registers; otherwise it waits 1 s before the next connect. While
			// connected, it checks again every 3 s.
			if(waitconn)
			{
				if(recvconn)
				{
					waitconn = false;
					if(netConnected)
						regist();
					else
						yield return new WaitForSeconds(1);
				}
				else
					yield return 0;
			}
			else
			{
				if(netConnected)
					yield return new WaitForSeconds(3);
				else
					connect();
			}
		}
	}

	void connect()
	{
		// The endpoint comes from the server info's URL "remote_ctrl" (its host and port); until then, try later.
		System.Uri lan;
		waitconn = true;
		recvconn = !System.Uri.TryCreate(Singleton<GameCfgManager>.Instance().getUrl("remote_ctrl"), System.UriKind.Absolute, out lan);
		if(recvconn)
			return;
		IPEndPoint ep = new IPEndPoint(IPAddress.Parse(lan.Host), lan.Port);
		trans.Connect(ep, delegate() {
			recvconn = true;
		});
	}

	void regist()
	{
		// registed is never reset, so a reconnect does not register again.
		if(registed)
			return;
		JsonData data = new JsonData();
		string uid = Singleton<SdkInterface>.Instance().CallSdkMethodReturnString(SdkExtensionMethod.GetUniqueDeviceId);
		if(string.IsNullOrEmpty(uid))
		{
			// A placeholder id is sent when the SDK returns none.
			uid = "pc-unity";
		}
		data["guid"] = uid;
		NetSend((int)MsgType.Regist, data.ToJson());
		registed = true;
	}
	#endregion for connect

	public void NetSend(int msgType, string json)
	{
		// Messages are silently dropped while disconnected.
		if(netConnected)
			trans.Send(msgType, System.Text.Encoding.UTF8.GetBytes(json));
	}

	IEnumerator recv()
	{
		while(true)
		{
			yield return 0;
			if(!netConnected)
				continue;
			// Update runs before the inner loop drains every queued message for this frame.
			trans.Update();

			while(true)
			{
				Message msg = trans.Recv();
				if(msg == null)
					break;
				handleMsg(msg.msgType, msg.msg);
			}
		}
	}

	#endregion for net
}
