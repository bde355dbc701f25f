// Stand-in for the Java side's com.unity3d.player.UnityPlayer.UnitySendMessage, through which
// native code answers the game: the message waits for the next frame, then reaches the scripts of
// the GameObject of that name on the main thread (a missing object drops it, as on a device).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class UnityPlayer
    {
        static readonly Queue<string[]> s_Messages = new Queue<string[]>();

        public static void UnitySendMessage(string gameObject, string methodName, string message)
        {
            lock (s_Messages) s_Messages.Enqueue(new[] { gameObject, methodName, message });
        }

        internal static void Deliver()
        {
            string[][] pending;
            lock (s_Messages)
            {
                if (s_Messages.Count == 0) return;
                pending = s_Messages.ToArray();
                s_Messages.Clear();
            }
            foreach (string[] m in pending)
            {
                GameObject go = GameObject.Find(m[0]);
                if (go == null) Debug.LogWarning("UnitySendMessage: object " + m[0] + " not found");
                else go.SendMessage(m[1], m[2], SendMessageOptions.DontRequireReceiver);
            }
        }

        internal static void Reset()
        {
            lock (s_Messages) s_Messages.Clear();
        }
    }
}
