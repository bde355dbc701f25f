/*
 * Builds a multi-line text report from Unity's Screen and SystemInfo properties. It covers screen
 * size, device, graphics, processor and memory details, followed by a list of supported features.
 * The method only returns the string and writes it nowhere.
 */
using UnityEngine;
using System.Text;

class SystemInfoPrinter
{
    public static string PrintSystemInfo()
    {
        // The header has no line break after it, so the first entry, Screen Width, is appended on
        // the same line.
        StringBuilder sb = new StringBuilder("SystemInfo: ------------------------------------------------------");
        sb.AppendLine("Screen Width: " + Screen.width);
        sb.AppendLine("Screen Height: " + Screen.height);
        sb.AppendLine("deviceModel: " + SystemInfo.deviceModel);
        // The report includes the device name and, below, SystemInfo.deviceUniqueIdentifier, so
        // anywhere it is sent or stored carries values that identify the device.
        sb.AppendLine("deviceName: " + SystemInfo.deviceName);
        sb.AppendLine("deviceType: " + SystemInfo.deviceType);
        sb.AppendLine("deviceUniqueIdentifier: " + SystemInfo.deviceUniqueIdentifier);
        sb.AppendLine("graphicsDeviceID: " + SystemInfo.graphicsDeviceID);
        sb.AppendLine("graphicsDeviceName: " + SystemInfo.graphicsDeviceName);
        sb.AppendLine("graphicsDeviceType: " + SystemInfo.graphicsDeviceType);
        sb.AppendLine("graphicsDeviceVendor: " + SystemInfo.graphicsDeviceVendor);
        sb.AppendLine("graphicsDeviceVendorID: " + SystemInfo.graphicsDeviceVendorID);
        sb.AppendLine("graphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion);
        // Memory sizes here and in systemMemorySize are SystemInfo's values in megabytes.
        sb.AppendLine("graphicsMemorySize: " + SystemInfo.graphicsMemorySize);
        sb.AppendLine("graphicsMultiThreaded: " + SystemInfo.graphicsMultiThreaded);
        sb.AppendLine("graphicsShaderLevel: " + SystemInfo.graphicsShaderLevel);
        sb.AppendLine("maxTextureSize: " + SystemInfo.maxTextureSize);
        sb.AppendLine("npotSupport: " + SystemInfo.npotSupport);
        sb.AppendLine("operatingSystem: " + SystemInfo.operatingSystem);
        sb.AppendLine("processorCount: " + SystemInfo.processorCount);
        // processorFrequency is reported in MHz.
        sb.AppendLine("processorFrequency: " + SystemInfo.processorFrequency);
        sb.AppendLine("processorType: " + SystemInfo.processorType);
        sb.AppendLine("systemMemorySize: " + SystemInfo.systemMemorySize);

        // Marks the start of the feature section; each following line prints one SystemInfo
        // capability value.
        sb.AppendLine("Support Features>>>>>>>>>>>>>>>");
        sb.AppendLine("supportedRenderTargetCount: " + SystemInfo.supportedRenderTargetCount);
        sb.AppendLine("supports3DTextures: " + SystemInfo.supports3DTextures);
        sb.AppendLine("supportsAccelerometer: " + SystemInfo.supportsAccelerometer);
        sb.AppendLine("supportsComputeShaders: " + SystemInfo.supportsComputeShaders);
        sb.AppendLine("supportsGyroscope: " + SystemInfo.supportsGyroscope);
        sb.AppendLine("supportsImageEffects: " + SystemInfo.supportsImageEffects);
        sb.AppendLine("supportsInstancing: " + SystemInfo.supportsInstancing);
        sb.AppendLine("supportsLocationService: " + SystemInfo.supportsLocationService);
        sb.AppendLine("supportsRawShadowDepthSampling: " + SystemInfo.supportsRawShadowDepthSampling);
        sb.AppendLine("supportsRenderToCubemap: " + SystemInfo.supportsRenderToCubemap);
        sb.AppendLine("supportsShadows: " + SystemInfo.supportsShadows);
        sb.AppendLine("supportsSparseTextures: " + SystemInfo.supportsSparseTextures);
        sb.AppendLine("supportsVibration: " + SystemInfo.supportsVibration);

        sb.AppendLine("SystemInfo End -------------------------------------------");
        // AppendLine uses Environment.NewLine, so line endings follow the running platform.
        return sb.ToString();
    }
}
