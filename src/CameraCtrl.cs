// The camera switches that Lua sets (cs.SetCameraFadeIn).
public class CameraCtrl
{
    public static bool S_CAMERA_FADE_IN;
}
