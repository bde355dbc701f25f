/*
 * Routes the game's SDK requests to named native calls and copies the results into
 * ClientLogUploader. The constructor sets the data source from the channel type. After that, each
 * entry point checks the requested method; a method it doesn't handle does nothing, returns null
 * or returns -1.
 */
using UnityEngine;
using System.Collections;
using SdkUnifiedApi;

public class SdkInterface : SdkInterfaceBase<SdkInterface>
{
	public SdkInterface()
	{
		int SdkType = GetChannelType();
		Debug.Log(string.Format("channel: {0}", SdkType));
		Data = new SdkDataBase((SdkSource)SdkType);
	}

	public override void CallSdkMethod(SdkExtensionMethod methodName, params object[] args)
	{
		if(methodName == SdkExtensionMethod.GetLaunchTicket)
		{
			ClientLogUploader.Ticket = _CallSdkApiReturnString("GetTicket");
			Debug.Log("launch ticket received");
		}
		else if(methodName == SdkExtensionMethod.RefreshLaunchTicket)
		{
			// The refresh call runs before the read, so the stored ticket is the refreshed one.
			_CallSdkApi("RefreshTicket");
			ClientLogUploader.Ticket = _CallSdkApiReturnString("GetTicket");
			Debug.Log("launch ticket received");
		}
        else if (methodName == SdkExtensionMethod.Facebook)
        {
            _CallSdkApi("callExtendMethod","Facebook",string.Empty);
        }
        
    }

	public override string CallSdkMethodReturnString(SdkExtensionMethod methodName, params object[] args)
	{
		if (methodName == SdkExtensionMethod.GetDeviceInfo)
		{
			string jsonStr = _CallSdkApiReturnString("GetDeviceInfo");
            Debug.Log("A*A-" + jsonStr);

			// Missing keys come back from the Hashtable as null, and Convert.ToString turns those
			// into empty strings rather than throwing.
			Hashtable devinfoHt = MiniJSON.jsonDecode(jsonStr) as Hashtable;
			ClientLogUploader.Hid = System.Convert.ToString(devinfoHt["hid"]);
			ClientLogUploader.LocalId = System.Convert.ToString(devinfoHt["localid"]);
            Debug.Log("A*A-" + ClientLogUploader.Hid);
            Debug.Log("A*A-" + ClientLogUploader.LocalId);

            // Builds eleven pipe-separated fields: the first five are always -1, followed by imei,
            // mac address, Android id, brand, model and serial.
            ClientLogUploader.DeviceInfo = string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}|{9}|{10}",
                "-1",
                "-1",
                "-1",
                "-1",
                "-1",
                System.Convert.ToString(devinfoHt["imei"]),
                System.Convert.ToString(devinfoHt["macaddress"]),
                System.Convert.ToString(devinfoHt["androidid"]),
                System.Convert.ToString(devinfoHt["brand"]),
                System.Convert.ToString(devinfoHt["model"]),
                System.Convert.ToString(devinfoHt["serial"])
              );

            // The raw JSON is returned unchanged; the parsed fields go only to ClientLogUploader.
            return jsonStr;
		}
		else if (methodName == SdkExtensionMethod.GetUniqueDeviceId)
		{
			return _CallSdkApiReturnString("GetUniqueDeviceId");
		}
		
		return null;
    }

	public override int CallSdkMethodReturnInt(SdkExtensionMethod methodName, params object[] args)
	{
		if(methodName == SdkExtensionMethod.GetSubChannelId)
		{
			return _CallSdkApiReturnInt("GetSubChannelId");
		}
	
		// -1 is returned for every method except GetSubChannelId.
		return -1;
	}
}
