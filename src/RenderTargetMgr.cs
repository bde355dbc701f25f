/*
 * Renders every camera into one offscreen RenderTexture and copies it to the screen each frame.
 * Awake creates a screen-sized texture, preferring RGB565 when supported, and hooks
 * Camera.onPreRender so each camera targets it. Every Update starts a coroutine that, at the end
 * of the frame, clears all cameras' targets and blits the texture to the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RenderTargetMgr : MonoBehaviour
{
    RenderTexture _currentTarget;
    RenderTextureFormat _format;

    int _width;
    int _height;

    Camera[] _allCameras;

    static int CameraCompareFunc(Camera left, Camera right)
    {
        // Orders higher depth first and never returns 0.
        return left.depth > right.depth ? -1 : 1;
    }


    void Awake()
    {
        _width = Screen.width;
        _height = Screen.height;
        _format = RenderTextureFormat.Default;

        if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565))
        {
            _format = RenderTextureFormat.RGB565;
        }
        
        Debug.Log("Use Color Format " + _format);

        _currentTarget = new RenderTexture(_width, _height, 24, _format);
        _currentTarget.antiAliasing = 1;
        _currentTarget.autoGenerateMips = false;

        // The event is static, so OnDestroy must remove this handler again.
        Camera.onPreRender += OnCameraRenderBegin;
    }

    public void OnCameraRenderBegin(Camera cam)
    {
        cam.targetTexture = _currentTarget;
    }

    void Update()
    {
        // Starts one coroutine per Update, each finishing at that frame's end.
        StartCoroutine(OnFrameEnd());
    }

    IEnumerator OnFrameEnd()
    {
        yield return new WaitForEndOfFrame();
        
        _allCameras = Camera.allCameras;
        for (int i = 0, cnt = _allCameras.Length; i < cnt; i++)
        {
            _allCameras[i].targetTexture = null;
        }
        Graphics.Blit(_currentTarget, (RenderTexture)null);
    }

    void OnDestroy()
    {
        if (_currentTarget.IsCreated())
        {
            _currentTarget.Release();
        }
        _currentTarget = null;

        Camera.onPreRender -= OnCameraRenderBegin;
    }

    /// <summary>
    /// Affects only textures created afterwards, as in SetResolution.
    /// </summary>
    public void SetFormat(RenderTextureFormat format)
    {
        if (SystemInfo.SupportsRenderTextureFormat(format))
            _format = format;
    }

    public void SetResolution(float factor)
    {
        if(_currentTarget != null)
        {
            _currentTarget.Release();
            // The cast truncates: a factor of 0.5 on 1920x1080 gives 960x540, and 0.333 gives
            // 639x359.
            _width = (int)(Screen.width * factor);
            _height = (int)(Screen.height * factor);
            _currentTarget = new RenderTexture(_width, _height, 24, _format);
        }
    }
}
