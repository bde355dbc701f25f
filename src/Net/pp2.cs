/*
 * The protobuf messages the client sends to the game server (encoded by protobuf-net).
 */
using ProtoBuf;

namespace pp2
{
    [ProtoContract]
    public class NEnterGame
    {
        /// <summary>
        /// Each field is identified on the wire by its number, not its name, so these numbers must
        /// match what the server expects.
        /// </summary>
        [ProtoMember(1)] public int uid;
        [ProtoMember(2)] public int playerid;
        [ProtoMember(3)] public int bDebug;
        [ProtoMember(4)] public int serverid;
        [ProtoMember(5)] public int logic_serverid;
        [ProtoMember(6)] public string accountID;
        [ProtoMember(7)] public string jsonParam;
        [ProtoMember(8)] public string playerInfo;
        [ProtoMember(9)] public int uabVersion;
    }

    /// <summary>
    /// Field numbers only need to be unique within a class, so they restart at 1 here.
    /// </summary>
    [ProtoContract]
    public class CSLogout
    {
        [ProtoMember(1)] public int prototype;
        [ProtoMember(2)] public int sizetooshort;
    }
}
