// Stand-in for the Android view of the Unity player (UnityPlayer.currentActivity.mUnityPlayer
// .getView()) and android.graphics.Rect: the window's visible display frame is the screen less the
// soft keyboard, whose height in pixels Player or a test sets (no keyboard by default). The
// activity's registerReceiver gives the sticky battery intent (android.content.Intent), whose
// "level" of "scale" 100 is this machine's battery (PowerSupplyDir/*/capacity), or 100 on mains.
using System;
using System.IO;
using UnityEngine;

public class UnityPlayerJava : AndroidJavaHandler
{
    public static int KeyboardHeight;
    public static string PowerSupplyDir = "/sys/class/power_supply";

    public static void Install()
    {
        UnityPlayerJava h = new UnityPlayerJava();
        foreach (string name in new[] { "com.unity3d.player.UnityPlayer", "android.app.Activity", "android.view.View", "android.graphics.Rect", "android.content.Intent" })
        {
            AndroidJavaClass.Register(name, h);
        }
    }

    public override object GetStatic(string fieldName, Type fieldType)
    {
        return fieldName == "currentActivity" ? new AndroidJavaObject("android.app.Activity") : null;
    }

    public override object Get(AndroidJavaObject obj, string fieldName, Type fieldType)
    {
        return fieldName == "mUnityPlayer" ? new AndroidJavaObject("com.unity3d.player.UnityPlayer") : null;
    }

    // getView gives the view; a Rect's height is that of the visible frame it was filled with.
    public override object Call(AndroidJavaObject obj, string methodName, Type returnType, object[] args)
    {
        if (methodName == "getView") return new AndroidJavaObject("android.view.View");
        if (methodName == "height") return Screen.height - KeyboardHeight;
        if (methodName == "registerReceiver") return new AndroidJavaObject("android.content.Intent");
        if (methodName == "getIntExtra") return (string)args[0] == "level" ? BatteryLevel() : (string)args[0] == "scale" ? 100 : args[1];
        return null;
    }

    static int BatteryLevel()
    {
        foreach (string dir in Directory.Exists(PowerSupplyDir) ? Directory.GetDirectories(PowerSupplyDir) : new string[0])
        {
            int level;
            string file = Path.Combine(dir, "capacity");
            if (File.Exists(file) && int.TryParse(File.ReadAllText(file).Trim(), out level)) return level;
        }
        return 100;
    }
}
