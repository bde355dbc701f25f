// Stand-in for UnityEngine.SystemInfo: this machine's values where .NET (or /proc) gives them, else
// fixed values of a plausible handheld; deviceUniqueIdentifier is made once per data folder.
using System;
using System.IO;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public enum NPOTSupport
    {
        None = 0,
        Restricted = 1,
        Full = 2
    }

    public sealed class SystemInfo
    {
        static string s_DeviceId;
        static string s_DeviceIdRoot;

        public static string deviceUniqueIdentifier
        {
            get
            {
                string root = Application.DataRoot;
                if (s_DeviceId != null && s_DeviceIdRoot == root) return s_DeviceId;
                string file = Path.Combine(root, "device_id.txt");
                if (File.Exists(file)) s_DeviceId = File.ReadAllText(file).Trim();
                if (string.IsNullOrEmpty(s_DeviceId))
                {
                    // The identifier is a random GUID kept in device_id.txt under the data folder,
                    // so a new data folder gives a new identifier; Unity takes it from the device.
                    s_DeviceId = Guid.NewGuid().ToString("N");
                    File.WriteAllText(file, s_DeviceId);
                }
                s_DeviceIdRoot = root;
                return s_DeviceId;
            }
        }

        public static string deviceModel { get { return "Stand-in Handheld"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        /// <summary>
        /// Always Handheld, even on a desktop machine, where Unity would report Desktop.
        /// </summary>
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return CpuInfo("model name") ?? "ARMv7 VFPv3 NEON"; } }

        public static int processorFrequency
        {
            get
            {
                double mhz;
                string v = CpuInfo("cpu MHz");
                return v != null && double.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out mhz) ? (int)mhz : 2000;
            }
        }

        public static int systemMemorySize
        {
            get
            {
                try
                {
                    foreach (string line in File.ReadAllLines("/proc/meminfo"))
                    {
                        if (!line.StartsWith("MemTotal:")) continue;
                        string kb = line.Substring(9).Trim().Split(' ')[0];
                        return (int)(long.Parse(kb) / 1024);
                    }
                }
                catch (Exception)
                {
                }
                return 4096;
            }
        }

        static string CpuInfo(string key)
        {
            try
            {
                foreach (string line in File.ReadAllLines("/proc/cpuinfo"))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0 && line.Substring(0, colon).Trim() == key) return line.Substring(colon + 1).Trim();
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// These graphics members return fixed values, while Unity queries the actual graphics
        /// device.
        /// </summary>
        public static int graphicsDeviceID { get { return 0; } }
        public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
        public static GraphicsDeviceType graphicsDeviceType { get { return GraphicsDeviceType.OpenGLES3; } }
        public static string graphicsDeviceVendor { get { return "Stand-in"; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static string graphicsDeviceVersion { get { return "OpenGL ES 3.0"; } }
        public static int graphicsMemorySize { get { return 1024; } }
        public static bool graphicsMultiThreaded { get { return true; } }
        public static int graphicsShaderLevel { get { return 35; } }
        public static int maxTextureSize { get { return 4096; } }
        public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
        public static int supportedRenderTargetCount { get { return 4; } }
        public static bool supports3DTextures { get { return true; } }
        public static bool supportsAccelerometer { get { return true; } }
        public static bool supportsComputeShaders { get { return false; } }
        public static bool supportsGyroscope { get { return true; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsInstancing { get { return true; } }
        public static bool supportsLocationService { get { return true; } }
        public static bool supportsRawShadowDepthSampling { get { return true; } }
        public static bool supportsRenderToCubemap { get { return true; } }
        public static bool supportsShadows { get { return true; } }
        public static bool supportsSparseTextures { get { return false; } }
        public static bool supportsVibration { get { return true; } }
        /// <summary>
        /// Returns true for every format, whereas Unity reports only what the current graphics
        /// device supports.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        OpenGL2 = 0,
        Direct3D9 = 1,
        Direct3D11 = 2,
        Null = 4,
        OpenGLES2 = 8,
        OpenGLES3 = 11,
        Metal = 16,
        OpenGLCore = 17,
        Vulkan = 21
    }
}
