// Stand-in for UnityEngine.Screen: a device screen whose size Player or a test sets (default 1136x640,
// landscape); SetResolution changes it.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
        Landscape = 3
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static int s_Width = 1136;
        static int s_Height = 640;

        internal static void Reset()
        {
            s_Width = 1136;
            s_Height = 640;
            dpi = 326f;
            fullScreen = true;
            sleepTimeout = SleepTimeout.SystemSetting;
            orientation = ScreenOrientation.LandscapeLeft;
        }

        // Stand-in setter: the size of the screen in pixels.
        public static void SetSize(int width, int height)
        {
            s_Width = width;
            s_Height = height;
        }

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get; set; } = 326f;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        /// <summary>
        /// Always the whole screen here; Unity gives the device's safe area, which can leave out a
        /// notch or rounded corners.
        /// </summary>
        public static Rect safeArea { get { return new Rect(0f, 0f, s_Width, s_Height); } }

        public static Resolution currentResolution
        {
            get
            {
                Resolution r = new Resolution();
                r.width = s_Width;
                r.height = s_Height;
                r.refreshRate = 60;
                return r;
            }
        }

        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }

        /// <summary>
        /// The refresh rate is dropped here and currentResolution always reports 60 Hz, whereas
        /// Unity uses the preferred rate where the platform allows it.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            SetResolution(width, height, fullscreen);
        }
    }
}
