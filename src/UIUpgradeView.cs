/*
 * Shows an upgrade banner whose button requests a game update. If the configured banner URL has a
 * slash, its last segment names a cache file under persistentDataPath. The cached file is shown
 * first; otherwise a download starts, which saves the bytes and shows them if nothing is shown
 * yet. If the request is still pending after 1.5 s, Update switches to the bundled texture once
 * and then stops checking.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class UIUpgradeView : MonoBehaviour
{
    public UILabel ButtonLabel;
    public GameObject ButtonUpgrade;
    public UITexture UpgradeViewTexture;

    string _fileName;
    float _startDownloadTime;
    bool _isDownloading;
    bool _displayedInternalView;

    void Start()
    {
        UIEventListener.Get(ButtonUpgrade).onClick += OnUpgrade;

        if (IsLegalUrl(Singleton<GameCfgManager>.Instance().UpgradeViewUrl))
        {
            LoadExternalTexture();
        }
        else
        {
            UpgradeViewTexture.mainTexture = ResourceMgr.SyncLoadTexture("UI/Texture/Bg/Upgrade", false);
        }
    }

    void Update()
    {
        if (_displayedInternalView)
        {
            return;
        }
        // _isDownloading is set only by the coroutine and cleared only on success, so both a slow
        // request and a failed one fall back to the bundled texture after 1.5 s.
        if (Time.time - _startDownloadTime > 1.5f && _isDownloading)
        {
            UpgradeViewTexture.mainTexture = ResourceMgr.SyncLoadTexture("UI/Texture/Bg/Upgrade", false);
            _displayedInternalView = true;
        }
    }


    public void SetLabel(string text)
    {
        ButtonLabel.text = text;
    }

    void OnUpgrade(GameObject go)
    {
        Game.Instance().RequestUpdateGame(0);
    }

    bool IsLegalUrl(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("upgrade url not set.");
            return false;
        }

        // For example "a/b/banner.png" gives "banner.png", and a trailing slash gives an empty
        // name.
        int index = url.LastIndexOf("/");
        if (index < 0)
        {
            Debug.LogError("illegal upgrade url: " + url);
            return false;
        }
        _fileName = url.Substring(index + 1);
        return true;
    }

    void LoadExternalTexture()
    {
        LoadFromLocal();
        // A cached file that fails to decode leaves the texture null, so a download still runs.
        if (UpgradeViewTexture.mainTexture == null)
            StartCoroutine(DownloadAndLoad());
    }

    void LoadFromLocal()
    {
        string path = Path.Combine(Application.persistentDataPath, _fileName);
        if (!File.Exists(path))
        {
            return;
        }

        byte[] bytes = File.ReadAllBytes(path);
        LoadFromBytes(bytes);
        Debug.Log("load from local.");
    }

    void LoadFromBytes(byte[] bytes)
    {
        // LoadImage resizes this 1x1 placeholder to the decoded image's dimensions.
        Texture2D texture = new Texture2D(1, 1);
        if (texture.LoadImage(bytes))
        {
            UpgradeViewTexture.mainTexture = texture;
        }
    }

    IEnumerator DownloadAndLoad()
    {
        // The using block disposes the request when the coroutine ends or is stopped.
        using (HttpRequest request = new HttpRequest(Singleton<GameCfgManager>.Instance().UpgradeViewUrl, HttpRequest.RequestMethod.GET, null, 10))
        {
            _startDownloadTime = Time.time;
            _isDownloading = true;
            yield return request.Send();
            if (request.Success)
            {
                _isDownloading = false;
                byte[] bytes = request.Data;
                // Skipped when the fallback is already displayed, but the bytes are still saved so
                // the next Start can load them locally.
                if (UpgradeViewTexture.mainTexture == null)
                {
                    LoadFromBytes(bytes);
                }
                // save
                using (FileStream stream = new FileStream(Path.Combine(Application.persistentDataPath, _fileName), FileMode.Create))
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                Debug.Log("download new.");
            }
        }
    }
}
