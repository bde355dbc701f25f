// Stand-in for the Java side of the game's Android package: the channel SDK and the helper class
// that Platform calls (no such services on this machine). EngineLoop.Init installs them, as the
// package's classes are there from the start on a device.
// UnityPlayerJava answers for the Unity player's Android view.
using UnityEngine;

public static class AndroidDevice
{
    public static void Install()
    {
        AndroidJavaClass.Register("com.alveto.papasg.SdkUnifiedApi", new ChannelSdkJava());
        AndroidJavaClass.Register("com.alveto.papasg.Utils", new UtilsJava());
        UnityPlayerJava.Install();
    }

    // Answers the game as native code does: a message to the scripts on "CallbackObject".
    public static void Answer(string method, string message)
    {
        UnityPlayer.UnitySendMessage("CallbackObject", method, message);
    }
}
