/*
 * Receives string callbacks from the native platform SDK. JSON callbacks go through
 * _ParseJsonData, which yields code, msg and data, and code is compared with the matching result
 * enum. A successful init or login writes into SdkInterface's shared Data. A successful logout is
 * forwarded to Game, and exit may quit the application. The plain-string callbacks parse an int or
 * pass the text straight to Platform.
 */
using UnityEngine;
using LitJson;
using SdkUnifiedApi;

public class SdkCallback : MonoBehaviour
{
    #region  SDK callback
    public void OnWechatShareReturned(string resultCode)
    {
        Debug.Log(string.Format("SdkCallback - OnWechatShareReturned: resultCode={0}", resultCode));

        // The result code must be numeric text; int.Parse throws otherwise.
        Platform.OnNativeOSWechatShareReturned(int.Parse(resultCode));
    }

    public void OnAlertDialogReturn(string msg)
    {
        Debug.Log(string.Format("SdkCallback - OnAlertDialogReturn: msg={0}", msg));
        // msg must likewise be integer text.
        Platform.ShowAlertCallback(int.Parse(msg));
    }

    public void OnTakeUserAvatarReturned(string result)
    {
        Debug.Log(string.Format("OnTakeUserAvatarReturned, result = {0}", result));

        Platform.OnNativeOSTakeUserAvatarReturned(result);
    }

    public void OnRecognizeReturned(string result)
    {
        Debug.Log(string.Format("OnRecognizeReturned, result = {0}", result));

        Platform.OnNativeOSRecognizeReturned(result);
    }

    public void OnSdkInitResult(string json)
    {
        Debug.Log(string.Format("SdkCallback - OnSdkInitResult: {0}", json));

        int code;
        string msg;
        JsonData data;
        _ParseJsonData(json, out code, out msg, out data);

        Debug.Log(string.Format("SdkCallback - OnSdkInitResult: code={0}, msg={1}", code, msg));

        if (code == (int)SdkInitResult.Success)
        {
            Debug.Log("Init SDK succeeded.");

            // Only success sets the flag; a failed init leaves it unchanged.
            Singleton<SdkInterface>.Instance().Data.IsSdkInited = true;

        }
        else
        {
            Debug.LogError("Init SDK failed!");
        }
    }

    public void OnSdkLoginResult(string json)
    {
        Debug.Log(string.Format("SdkCallback - OnSdkLoginResult: {0}", json));

        int code;
        string msg;
        JsonData data;
        _ParseJsonData(json, out code, out msg, out data);

        Debug.Log(string.Format("SdkCallback - OnSdkLoginResult: code={0}, msg={1}", code, msg));

        if (code == (int)SdkLoginResult.Success)
        {
            Debug.Log("SDK login succeded.");

            // data must hold "uid" and "sid" as strings, since the LitJson string cast throws on
            // other types.
            string uid = (string)data["uid"];
            string sid = (string)data["sid"];
            Singleton<SdkInterface>.Instance().Data.IsSdkLogined = true;
            Singleton<SdkInterface>.Instance().Data.SdkUId = uid;
            Singleton<SdkInterface>.Instance().Data.SdkSessionId = sid;
			// These three fields are set to fixed placeholders on every successful login,
			// replacing earlier values.
			Singleton<SdkInterface>.Instance().Data.SdkUname = "unknown";
			Singleton<SdkInterface>.Instance().Data.SdkIpv4 = "127.0.0.1";
			Singleton<SdkInterface>.Instance().Data.SdkIsNewUser = "unknown";
        }
        else if (code == (int)SdkLoginResult.Canceled)
        {
            Debug.Log("Exit SDK login UI, back to game UI.");
        }
        else
        {
            Debug.LogError("SDK login failed!");
        }

        // The login log is sent for every outcome, cancel included; its success flag is true only
        // for Success.
        Singleton<GameInit>.Instance().SendGameInitLog(EClientDetailLogType.Login, 1f, (code == (int)SdkLoginResult.Success), string.Empty, true);
      
    }

    public void OnSdkPlayerCenterShown(string json)
    {
        int code;
        string msg;
        JsonData data;
        _ParseJsonData(json, out code, out msg, out data);

        Debug.Log(string.Format("SdkCallback - OnSdkPlayerCenterShown: code={0}, msg={1}", code, msg));

        if (code == (int)SdkPlayerCenterResult.Success)
        {
            Debug.Log("Show SDK player center succeeded.");
        }
        else
        {
            Debug.LogError("Show SDK player center failed!");
        }
    }

    public void OnSdkOrderResult(string json)
    {
        int code;
        string msg;
        JsonData data;
        _ParseJsonData(json, out code, out msg, out data);

        Debug.Log(string.Format("SdkCallback - OnSdkOrderResult: code={0}, msg={1}", code, msg));

        if (code == (int)SdkOrderResult.Success)
        {
            Debug.Log("SDK order succeeded.");
        }
        else
        {
            Debug.LogError("SDK order failed!");
        }
    }

    public void OnSdkGetRemainingBalance(string json)
    {
        int code;
        string msg;
        JsonData data;
        _ParseJsonData(json, out code, out msg, out data);

        Debug.Log(string.Format("SdkCallback - OnSdkGetRemainingBalance: code={0}, msg={1}", code, msg));

        if (code == (int)SdkRemainingBalanceResult.Success)
        {
            // The balance is converted to float only for logging and is not stored.
            float balance = (long)data["balance"];
            Debug.Log("Remaining balance is " + balance.ToString());
        }
        else
        {
            // Any non-success code is reported as unsupported.
            Debug.Log("SDK doesn't support remaining balance!");
        }
    }

    public void OnSdkLogout(string json)
    {
        int code;
        string msg;
        JsonData data;
        _ParseJsonData(json, out code, out msg, out data);

        Debug.Log(string.Format("SdkCallback - OnSdkLogout: code={0}, msg={1}", code, msg));

        if (code == (int)SdkLogoutResult.Success)
        {
            Debug.Log("SDK logout succeded.");
            Game.Instance().OnUserLogout();
        }
        else
        {
            Debug.LogError("SDK logout failed!");
        }
    }

    public void OnSdkExit(string json)
    {
        // With an SDK exit API, the game quits only on ConfirmExit and keeps running for any other
        // code. Without one, it quits at once.
        if (Singleton<SdkInterface>.Instance().HasExit())
        {
            int code;
            string msg;
            JsonData data;
            _ParseJsonData(json, out code, out msg, out data);

            Debug.Log(string.Format("SdkCallback - OnSdkExit: code={0}, msg={1}", code, msg));

            if (code == (int)SdkExitResult.ConfirmExit)
            {
                Application.Quit();
            }
            else
            {

            }
        }
        else
        {
            // If there is not Exit Api, developer should send exit command here.
            Application.Quit();
        }
    }
    #endregion


    #region Json utility
    /// <summary>
    /// The outer JSON holds an integer "code" and a "data" string that itself contains JSON and is
    /// parsed a second time. For example, {"code":1,"data":"{\"msg\":\"ok\"}"} yields code 1 and
    /// msg "ok". msg is empty when the inner parse gives null.
    /// </summary>
    void _ParseJsonData(string json, out int code, out string msg, out JsonData data)
    {
        JsonData jd = JsonMapper.ToObject(json);
        code = (int)jd["code"];
        data = JsonMapper.ToObject((string)jd["data"]);
        msg = data == null ? string.Empty : (string)data["msg"];
    }
    #endregion
}
