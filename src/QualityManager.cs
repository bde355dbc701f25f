/*
 * Holds the current QualityLevel and pushes changes out to the engine and the scene. On a real
 * change, SetQualityLevel updates shader keywords and the project quality index. It then updates
 * every active QualitySetterBehavior and PostEffectQualitySetter, and finally the shader LOD
 * limit. Components started later read CurrentQualityLevel in their own Start. SetResolution is
 * separate and is not called from SetQualityLevel.
 */
using System;
using UnityEngine;

//画质控制，全局画质控制放在这，其他系统的画质控制的基类别放在各自的目录中
public class QualityManager : Singleton<QualityManager>
{
    public QualityLevel CurrentQualityLevel;


    public QualityManager()
    {
    }

    public QualityLevel GetQualityLevel()
    {
        return CurrentQualityLevel;
    }

    public static void SetPostEffectQualitySetterLevel(QualityLevel qualityLevel)
    {
        // Finds only active objects loaded at call time.
        PostEffectQualitySetter[] allPostEffectQualitySetters = UnityEngine.Object.FindObjectsOfType(typeof(PostEffectQualitySetter)) as PostEffectQualitySetter[];
        for (int i = 0; i < allPostEffectQualitySetters.Length; i++)
        {
            allPostEffectQualitySetters[i].UseQualityLevel(qualityLevel);
        }
    }

    public static void SetQualitySetterLevel(QualityLevel qualityLevel)
    {
        QualitySetterBehavior[] allQualitySetters = UnityEngine.Object.FindObjectsOfType(typeof(QualitySetterBehavior)) as QualitySetterBehavior[];
        for (int i = 0, count = allQualitySetters.Length; i < count; i++)
        {
            allQualitySetters[i].UseQualityLevel(qualityLevel);
        }
    }

    public static void SetProjectQualitySettingLevel(QualityLevel qualityLevel)
    {        
        // The project index is the level's integer value minus one. It is set only for levels from
        // Low to High whose index exists in QualitySettings.names. The true argument also applies
        // changes the engine treats as expensive.
        if ((int)qualityLevel >= (int)QualityLevel.Low && (int)qualityLevel <= (int)QualityLevel.High && (int)qualityLevel - 1 < QualitySettings.names.Length)
        {
            QualitySettings.SetQualityLevel((int)qualityLevel - 1, true);
        }
    }

    public static void SetShaderLOD(QualityLevel qualityLevel)
    {
        switch (qualityLevel)
        {
            case QualityLevel.Low:
                Shader.globalMaximumLOD = 250;
                break;
            case QualityLevel.Medium:
                Shader.globalMaximumLOD = 400;
                break;
            case QualityLevel.High:
                Shader.globalMaximumLOD = 600;
                break;
            default:
                Shader.globalMaximumLOD = 250;
                break;
        }
    }

    /// <summary>
    /// Captured once when the class is first initialised. Later screen changes, including the one
    /// SetResolution makes, do not alter the base size used below.
    /// </summary>
    static int screenWidth = UnityEngine.Screen.width;
    static int screenHeight = UnityEngine.Screen.height;
    static int minHeight = 640;
    /// <summary>
    /// Width that keeps the screen aspect at a height of minHeight. For 1920x1080 it is
    /// round(1920*640/1080) = 1138.
    /// </summary>
    static int minWidth = Mathf.RoundToInt(screenWidth * (float)minHeight / screenHeight);

    public static void SetResolution(QualityLevel qualityLevel)
    {
        // The enum default leaves the resolution untouched.
        if (qualityLevel == default(QualityLevel))
            return;

        int w = screenWidth;
        int h = screenHeight;

        switch (qualityLevel)
        {
            case QualityLevel.Low:
                // Screens taller than 1280 are halved and others cut to two thirds, each side kept
                // at or above the minimum. For 1920x1080, Low gives max(1280,1138) x max(720,640)
                // = 1280x720.
                if (screenHeight > minHeight * 2)
                {
                    w = Mathf.Max(Mathf.RoundToInt(screenWidth / 2.0f), minWidth);
                    h = Mathf.Max(Mathf.RoundToInt(screenHeight / 2.0f), minHeight);
                }
                else
                {
                    w = Mathf.Max(Mathf.RoundToInt(screenWidth * 2.0f / 3.0f), minWidth);
                    h = Mathf.Max(Mathf.RoundToInt(screenHeight * 2.0f / 3.0f), minHeight);
                }
                break;

            case QualityLevel.Medium:
                if (screenHeight > minHeight * 2)
                {
                    w = Mathf.Max(Mathf.RoundToInt(screenWidth / 2.0f), minWidth);
                    h = Mathf.Max(Mathf.RoundToInt(screenHeight / 2.0f), minHeight);
                }
                else
                {
                    w = Mathf.Max(Mathf.RoundToInt(screenWidth * 2.0f / 3.0f), minWidth);
                    h = Mathf.Max(Mathf.RoundToInt(screenHeight * 2.0f / 3.0f), minHeight);
                }
                // Medium goes halfway from the Low size back to full size, so 1920x1080 gives
                // 1600x900.
                w = Mathf.RoundToInt(Mathf.Lerp(w, screenWidth, 0.5f));
                h = Mathf.RoundToInt(Mathf.Lerp(h, screenHeight, 0.5f));
                break;

            case QualityLevel.High:
                w = screenWidth;
                h = screenHeight;
                break;

            default:
                w = screenWidth;
                h = screenHeight;
                break;
        }

        // The third argument requests fullscreen.
        Screen.SetResolution(w, h, true);
        Debug.Log("set resolution: " + w + "x" + h);
    }

    public static void SetShaderKeywordLevel(QualityLevel qualityLevel)
    {
        switch (qualityLevel)
        {
            case QualityLevel.Low:
                Shader.EnableKeyword("LOW_QUALITY");
                Shader.DisableKeyword("MID_QUALITY");
                Shader.DisableKeyword("HIGH_QUALITY");
                break;
            case QualityLevel.Medium:
                Shader.DisableKeyword("LOW_QUALITY");
                Shader.EnableKeyword("MID_QUALITY");
                Shader.DisableKeyword("HIGH_QUALITY");
                break;
            case QualityLevel.High:
                Shader.DisableKeyword("LOW_QUALITY");
                Shader.EnableKeyword("MID_QUALITY");
                // High enables MID_QUALITY as well as HIGH_QUALITY.
                Shader.EnableKeyword("HIGH_QUALITY");
                break;
            default:
                Shader.EnableKeyword("LOW_QUALITY");
                Shader.DisableKeyword("MID_QUALITY");
                Shader.DisableKeyword("HIGH_QUALITY");
                break;
        }
    }
    
    public void SetQualityLevel(QualityLevel quality)
    {

        // Passing the current level again does nothing, so the setters are not re-run. Assigning
        // CurrentQualityLevel directly skips all of these updates.
        if (quality != CurrentQualityLevel)
        {
            CurrentQualityLevel = quality;
            SetShaderKeywordLevel(CurrentQualityLevel);
            SetProjectQualitySettingLevel(CurrentQualityLevel);
            SetQualitySetterLevel(CurrentQualityLevel);
            SetPostEffectQualitySetterLevel(CurrentQualityLevel);            
            SetShaderLOD(CurrentQualityLevel);
        }
    }
}
