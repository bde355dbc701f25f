/*
 * Takes screenshots on request through messages, either of a region around a scene object or of
 * the whole screen. It renders a camera into an offscreen texture and copies the pixels into a
 * Texture2D. Results are kept under a caller key in a static dictionary shared by all instances,
 * can be saved as PNG under the persistent data path, and are announced by a message and by a Lua
 * call. Enabling the component registers its handlers; disabling it unregisters them and destroys
 * every stored texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UT_CaptureCamera : MonoBehaviour
{
    private static bool we_flag = true;  //是否开启截屏功能

    /// <summary>
    /// 需要截成图片的摄像机
    /// 在摄像机中调用Render时，会调用OnWillRenderObject
    /// 如果不指定摄像机，会默认使用UI摄像机
    /// </summary>
    public Camera cam;

    //自定义的截图集合
    static public Dictionary<string, Texture2D> dic = new Dictionary<string, Texture2D>();

    private void Awake()
    {
        if (cam == null)
        {
            // Region captures, and full-screen captures that pass no camera, fall back to the UI
            // camera when none is assigned.
            cam = Game.Instance().UiCamera.GetComponent<Camera>();
        }
    }

    void OnEnable()
    {
        MessageHelper.AddListener<UT_CaptureCameraParam>(MessageName.MN_CAPTURE_SCREEN, OnRecvCaptureCamera);
        MessageHelper.AddListener<string, int, string, Camera>(MessageName.MN_CAPTURE_FULLSCREEN, OnRecvCaptureFullScreen);
    }

    void OnDisable() 
    {
        MessageHelper.RemoveListener<UT_CaptureCameraParam>(MessageName.MN_CAPTURE_SCREEN, OnRecvCaptureCamera);
        MessageHelper.RemoveListener<string, int, string, Camera>(MessageName.MN_CAPTURE_FULLSCREEN, OnRecvCaptureFullScreen);
        // The dictionary is static, so disabling any instance destroys all stored captures,
        // including textures that callers still hold.
        foreach (var item in dic)
        {
            if (item.Value != null)
            {
                Destroy(item.Value);
            }
        }
        dic.Clear();
    }

    #region 截业务游戏里摄像机视野范围
    /// <summary>
    /// 通过广播
    /// </summary>
    /// <param name="param"></param>
    public void OnRecvCaptureCamera(UT_CaptureCameraParam param)
    {
        if (param != null)
        {
            CaptureCamera(param.go, param.size, param.filename, param.mask, param.key);
        }
    }
    /// <summary>
    /// 截摄像机视角范围内的图片
    /// 摄像机的渲染中心为摄像机的主角位置。
    /// </summary>
    /// <param name="go">场景内的一个对象，通过匹配它和Size来决定截图中的范围。</param>
    /// <param name="size">截屏范围。</param>
    /// <param name="filename">截屏生成的图片放到本地的路径</param>
    /// <param name="mask">遮罩层</param>
    /// <param name="key">截图成功反馈的key</param>
    public void CaptureCamera(GameObject go, Vector2 size, string filename, int mask, string key)
    {        
        string filepath = string.Empty;
        if (!string.IsNullOrEmpty(filename))
        {
            //需要把图片保存本地
            filepath = Application.persistentDataPath + "/" + filename;
        }
        // The rect is computed now from go's current position, and the pixels are read later at
        // the end of the frame.
        Rect rect = GetRect(go.transform, size);
        StartCoroutine(_captureCamera(rect, filepath, mask, key, null));
    }
    #endregion

    #region 截屏
	public void OnRecvCaptureFullScreen(string filename, int mask, string key, Camera camera)
	{
		CaptureFullScreen (filename, mask, key, camera);
	}
	
	/// <summary>
	/// 截全屏图片
	/// </summary>
	/// <param name="filename">截屏生成的图片放到本地的路径</param>
	/// <param name="mask">遮罩层</param>
	/// <param name="key">截图成功反馈的key</param>
	/// <param name="camera">使用camera</param>
	public void CaptureFullScreen(string filename, int mask, string key, Camera camera)
	{        
        string filepath = string.Empty;
        if (!string.IsNullOrEmpty(filename))
        {
            //需要把图片保存本地
            filepath = Application.persistentDataPath + "/" + filename;
        }
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        StartCoroutine(_captureCamera(rect, filepath, mask, key, camera));
	}
    #endregion

    #region 找出游戏场景中对象的矩形范围

    /// <summary>
    /// 通过游戏场景中的GameObject和自定义截图的长宽属性，计算创建出一个与屏幕坐标系一致的矩形范围
    /// 矩形范围用于截图使用
    /// </summary>
    /// <param name="trans"></param>在游戏场景中出现的对象
    /// <param name="size"></param>与trans同大小，但坐标系在屏幕坐标系中
    /// <returns></returns>与trans的中心位置在屏幕坐标系中同坐标的矩形范围
    private Rect GetRect(Transform trans, Vector2 size)
    {       
        //保存物体的位置
        Vector3 cPos = new Vector3(size.x, size.y);
        // size is in the same local units as trans.localPosition. The object is briefly moved to
        // two opposite corners so the camera can project them, then put back in place.
        Vector3 localPos = trans.localPosition;

        //按cPos 存放截图的尺寸，根据角色的位置去算摄像机的 范围
        Vector3 v1 = localPos - cPos / 2;
        trans.localPosition = v1;
        Vector3 Vp1 = cam.WorldToScreenPoint(trans.position);

        Vector3 v2 = localPos + cPos / 2;
        trans.localPosition = v2;
        Vector3 Vp2 = cam.WorldToScreenPoint(trans.position);

        //恢复物体的位置
        trans.localPosition = localPos;

        //将摄像机的范围范围后物体的位置，以矩形的形式报存
        Vector3 cutPos = Vp2 - Vp1;
        Vector2 cutCenter;  //用于存放截图区域的左下角坐标
        cutCenter = new Vector2();
        cutCenter.x = Vp1.x;
        // WorldToScreenPoint and ReadPixels both measure y from the bottom. Corners at (100,200)
        // and (300,500) give the rect (100,200,200,300).
        cutCenter.y = Vp1.y;

        return new Rect(cutCenter.x, cutCenter.y, cutPos.x, cutPos.y);
    }
    #endregion

    #region 截图协同
    /// <summary>
    /// 针对摄像机截图或者截屏的协同
    /// </summary>
    /// <param name="rect">Texture的截出来的范围</param>
    /// <param name="filepath">截图保存到文件的路径</param>
    /// <param name="mask">截图过滤的遮罩</param>
    /// <param name="key">可以标记截图,回调函数会返回该Key</param>
    /// <param name="selfCamera">如果是截全屏会使用这个参数</param>
    /// <returns></returns>
    IEnumerator _captureCamera(Rect rect, string filepath, int mask, string key, Camera selfCamera)
    {
        // Waiting for the end of the frame lets the current frame finish rendering before the
        // camera is redirected.
        yield return new WaitForEndOfFrame();
		Camera useCamera = selfCamera;
		if(useCamera == null)
		{
        	useCamera =cam;
		}
        //创建渲染贴图
        RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 0);

        //把摄像机设置为需要截图的内容，此时摄像机视野将会并不在屏幕中显示，
        //在摄像机中调用Render，会调用OnWillRenderObject。
        useCamera.targetTexture = rt;
        //仅仅渲染该camera的遮罩内的内容，因为在每次截图的时候可能环境上有差异（如有的时候要带场景，有的时候不带）
        int oriMask = useCamera.cullingMask;
        // mask is a layer bitmask, so only those layers are drawn for this capture, and the
        // camera's own mask is restored right after.
        useCamera.cullingMask = mask;
        useCamera.Render();
        useCamera.cullingMask = oriMask;

        //激活Render来的Texture
        RenderTexture.active = rt;
        //创建新的Texture，用于接收转换出来的图片内容,
        //这里指定过该Texture的大小，实际上可以在外面定制，或者指定为Screen的大小
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();
        //重置相关参数，以使用camera继续在屏幕上显示
        useCamera.targetTexture = null;
        // Clearing both sends the camera back to drawing on screen before rt is destroyed.
        RenderTexture.active = null;

		UnityEngine.Object.Destroy(rt);
		//如果存在同样的key值，则把前一个数据从中去除
		if (dic.ContainsKey(key))
        {
            // A repeated key replaces and destroys its older texture. key must not be null,
            // because the dictionary rejects null keys.
            Texture2D ori = dic[key];
            dic.Remove(key);
            UnityEngine.Object.Destroy(ori);
        }
        dic.Add(key, screenShot);
        // 截图保存到本地
        if (!string.IsNullOrEmpty(filepath))
        {
            // Any existing file is overwritten, and the path sent to Lua below is empty when
            // nothing was saved.
            System.IO.File.WriteAllBytes(filepath, screenShot.EncodeToPNG());
        }

        //反馈给UI层
        MessageHelper.Broadcast(MessageName.MN_CAPTURE_SCREEN_SUCCESS, key);
        //反馈给LUA层
        Singleton<ScriptMgr>.Instance().CallLua("CallSystem", new object[]{"system_misc",
															"capture_camera_success",
															key,
															filepath});
		
    }

    /// <summary>
    /// Returns the stored texture, or null when the key is unknown. The dictionary keeps ownership,
    /// so a later capture with the same key can destroy the texture.
    /// </summary>
    static public Texture2D GetCaptureTexture(string key)
    {
        if (dic == null)
        {
            return null;
        }
        if (dic.ContainsKey(key))
        {
            return dic[key];
        }
        return null;
    }
    #endregion
}

/// <summary>
/// 截屏的参数
/// </summary>
public class UT_CaptureCameraParam
{
    public GameObject go;       //物件
    public Vector2 size;       //截图的大小
    public string filename;     //截图保存本地的名字
    public int mask;            //遮罩层
    public string key;          //截图的关键字
    /// <summary>
    /// Bundles the region-capture arguments so they travel as one message payload.
    /// </summary>
    public UT_CaptureCameraParam(GameObject go, Vector2 size, string filename, int mask, string key)
    {
        this.go = go;
        this.size = size;
        this.filename = filename;
        this.mask = mask;
        this.key = key;
    }
}
