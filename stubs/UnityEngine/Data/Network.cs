// Stand-in for the legacy UnityEngine.Network members the code reads: plain values of a player on
// this machine (no legacy networking runs).
namespace UnityEngine
{
    public enum ConnectionTesterStatus
    {
        Error = -2,
        Undetermined = -1,
        PublicIPIsConnectable = 2,
        PublicIPPortBlocked = 3,
        PublicIPNoServerStarted = 4,
        LimitedNATPunchthroughPortRestricted = 5,
        LimitedNATPunchthroughSymmetric = 6,
        NATpunchthroughFullCone = 7,
        NATpunchthroughAddressRestrictedCone = 8
    }

    public struct NetworkPlayer
    {
        public string ipAddress { get { return "127.0.0.1"; } }
        public int port { get { return 0; } }
        public string externalIP { get { return "127.0.0.1"; } }
        public int externalPort { get { return 0; } }
        public string guid { get { return "0"; } }
    }

    public class Network
    {
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
        /// <summary>
        /// Always reports PublicIPIsConnectable without testing anything, unlike Unity, which runs
        /// a real test and returns Undetermined until it finishes.
        /// </summary>
        public static ConnectionTesterStatus TestConnection() { return ConnectionTesterStatus.PublicIPIsConnectable; }
        public static ConnectionTesterStatus TestConnection(bool forceTest) { return ConnectionTesterStatus.PublicIPIsConnectable; }
        public static ConnectionTesterStatus TestConnectionNAT() { return ConnectionTesterStatus.PublicIPIsConnectable; }
        public static int GetAveragePing(NetworkPlayer player) { return 0; }
    }
}
