using UnityEngine;

/// <summary>刘海屏: the screen's safe area, and whether a notch narrows it.</summary>
public static class UISafeAreaControl
{
    public static Rect SafeArea { get; private set; }
    public static bool HasNotch { get; private set; }

    public static void CheckSafeArea()
    {
        SafeArea = Screen.safeArea;
        HasNotch = SafeArea.width < Screen.width || SafeArea.height < Screen.height;
        Debug.Log(string.Format("safe area: {0}, notch: {1}", SafeArea, HasNotch));
    }
}
