/*
 * Collects statistics text for each pair of log type and detail type and sends it to the
 * configured client-log URL as a GET request. AddContent appends pieces to a pending entry. Upload
 * starts a coroutine on the Game instance that builds a signed query string from the entry and the
 * static account fields, and a successful request drops the entry. For the game-start flow each
 * detail step is sent once: Upload records the step, and later AddContent and Upload calls for it
 * are ignored until RemoveContent clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClientLogUploader
{
    public class LogInfomation
    {
        public string Content;
        public float CostTime;

        public LogInfomation(string content, float costTime)
        {
            Content = content;
            CostTime = costTime;
        }

        public LogInfomation()
            : this(null, 0.0f)
        {
        }
    }

    /// <summary>
    /// These static account values start empty and go into every upload URL as they stand at send
    /// time.
    /// </summary>
    public static string Ticket = string.Empty; // 登陆ticket
    public static string Hid = string.Empty;    // 用户号,考拉账号
    public static string LocalId = string.Empty; // 考拉Sdk特有字段
    public static string DeviceInfo = string.Empty; // MSDK特有参数 Game Start

    /// <summary>
    /// Pending text keyed by _GetMask; an entry stays here after a failed request, and further
    /// content is appended to it.
    /// </summary>
    private Dictionary<int, LogInfomation> _pendingMap = new Dictionary<int, LogInfomation>();
    /// <summary>
    /// Detail types of ECLT_GAMESTART_FLOW already passed to Upload.
    /// </summary>
    private List<EClientDetailLogType> _gameInitStepList = new List<EClientDetailLogType>();

    public void Reload()
    {

    }

    //Game Flow [移除主要日志回报，其他请按照时间顺序排列]

    public void RemoveContent(EClientLogType type, EClientDetailLogType detailType)
    {
        int mask = _GetMask(type, detailType);
        if (_pendingMap.ContainsKey(mask))
            _pendingMap.Remove(mask);

        if (_gameInitStepList.Contains(detailType))
        {
            _gameInitStepList.Remove(detailType);
        }
    }

    public void AddContent(EClientLogType type, EClientDetailLogType detailType, string content)
    {
        if (type == EClientLogType.ECLT_GAMESTART_FLOW && _gameInitStepList.Contains(detailType))
        {
            return;
        }

        int mask = _GetMask(type, detailType);
        if (!_pendingMap.ContainsKey(mask))
            _pendingMap.Add(mask, new LogInfomation());

        // Pieces are joined with '|': adding "a" then "b" leaves "a|b".
        string separator = string.IsNullOrEmpty(_pendingMap[mask].Content) ? string.Empty : "|";
        _pendingMap[mask].Content += separator + content;
    }

    public void AddContent(int type, int detailType, string content)
    {
        AddContent((EClientLogType)type, (EClientDetailLogType)detailType, content);
    }

    public void AddContent(EClientLogType type, string content)
    {
        AddContent(type, EClientDetailLogType.None, content);
    }

    public void AddContent(int type, string content)
    {
        AddContent(type, 0, content);
    }

    public void Upload(EClientLogType type, EClientDetailLogType detailType = EClientDetailLogType.None)
    {
        if (type == EClientLogType.ECLT_GAMESTART_FLOW && _gameInitStepList.Contains(detailType))
        {
            return;
        }
        Game.Instance().StartCoroutine(_Upload(type, detailType));

        // The step is recorded even when the coroutine finds no content or the request fails.
        if (type == EClientLogType.ECLT_GAMESTART_FLOW)
            _gameInitStepList.Add(detailType);
    }

    public void Upload(int type, int detailType = 0)
    {
        Upload((EClientLogType)type, (EClientDetailLogType)detailType);
    }

    private IEnumerator _Upload(EClientLogType type, EClientDetailLogType detailType)
    {
        int mask = _GetMask(type, detailType);
        if (!_pendingMap.ContainsKey(mask))
        {
            Debug.LogError(string.Format("no content. {0}|{1}", type, detailType));
            yield break;
        }

        // A zero CostTime stays zero; any other value is treated as a start time and replaced by
        // the seconds elapsed since then.
        _pendingMap[mask].CostTime = _pendingMap[mask].CostTime == 0.0f ? 0.0f : (Time.realtimeSinceStartup - _pendingMap[mask].CostTime);

        string url = _GetCombinedUrl(type, detailType,_pendingMap[mask].Content);
        Debug.Log(string.Format("upload client log {0}|{1}", type, detailType));

        using (var request = new HttpRequest(url, HttpRequest.RequestMethod.GET, null, 10))
        {
            yield return request.Send();
            if (request.Success)
            {
                _pendingMap.Remove(mask);
            }
        }
    }

    private string _GetCombinedUrl(EClientLogType logType, EClientDetailLogType detailType, string content)
    {
        string statType = ((int)logType).ToString();
        string platform =
            ((int)Singleton<SdkInterface>.Instance().Data.ChannelType).ToString();
        // The sign covers the log type number, the detail type number and the content,
        // concatenated in that order.
        string sign =
            Md5Sum.Calc(statType + ((int)detailType).ToString() + content);

        return string.Format("{0}?stat_type={1}&platform={2}&uid={3}&pid={4}&svrid={5}&stat_info={6}&sign={7}&hid={8}&localid={9}&ticket={10}&time={11}{12}",
                Singleton<GameCfgManager>.Instance().ClientLogUrl,
                statType,
                platform,
                Game.Instance().m_iUID,
                Singleton<ConfigSystem>.Instance().GetInt(ConfigSystem.ConfigType.Account_PID),
                Singleton<ConfigSystem>.Instance().GetInt(ConfigSystem.ConfigType.Account_GameServerID),
                Uri.EscapeDataString(content),
                sign,
                Uri.EscapeDataString(Hid),
                Uri.EscapeDataString(LocalId),
                Uri.EscapeDataString(Ticket ?? string.Empty),
                System.DateTime.Now.ToString("yyyyMMddHHmmss"),
                logType == EClientLogType.ECLT_GAMESTART_FLOW ? "&device_info=" + Uri.EscapeDataString(DeviceInfo) : string.Empty
                );
    }

    private int _GetMask(EClientLogType type, EClientDetailLogType detailType)
    {
        // Type 3 with detail 12 gives 3012; detail values must stay below 1000 for distinct pairs
        // to get distinct keys.
        return (int)type * 1000 + (int)detailType;
    }

}
