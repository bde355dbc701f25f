/*
 * Holds one SDK channel's account state: init and login flags, session and user ids, name,
 * address, new-user marker, zone and a command-line visibility flag. The constructor sets flags
 * false, strings empty and zone 0. Only the channel type is fixed after construction, and only
 * subclasses can change it.
 */
using UnityEngine;

public class SdkDataBase
{
    public SdkDataBase(SdkSource channelType)
    {
        ChannelType = channelType;

        IsSdkInited = false;

        IsSdkLogined = false;

        SdkSessionId = string.Empty;

        SdkUId = string.Empty;

        ZoneId = 0;

        SdkUname = string.Empty;

        SdkIpv4 = string.Empty;

        SdkIsNewUser = string.Empty;

        IsCommandLineVisible = false;
    }

    public SdkSource ChannelType { get; protected set; }

    public bool IsSdkInited { get; set; }

    public bool IsSdkLogined { get; set; }

    public string SdkSessionId { get; set; }

    public string SdkUId { get; set; }

    public string SdkUname { get; set; }

    public string SdkIpv4 { get; set; }

    public string SdkIsNewUser { get; set; }

    public int ZoneId { get; set; }

	public bool IsCommandLineVisible { get; set; }
}
