// Stand-in for the game's Java helper class (com.alveto.papasg.Utils) that Platform calls, on a
// device with no dialog, avatar picker, speech recognition, sharing, customer service, web view or
// granted permission: each request that has a callback gets the "nothing done" answer.
using System;
using UnityEngine;

public class UtilsJava : AndroidJavaHandler
{
    public override object Call(AndroidJavaObject obj, string methodName, Type returnType, object[] args)
    {
        switch (methodName)
        {
            case "ShowAlertDialogOkCancel":
                AndroidDevice.Answer("OnAlertDialogReturn", "1");
                break;
            case "AndroidTakeUserAvatar":
                AndroidDevice.Answer("OnTakeUserAvatarReturned", "");
                break;
            case "RecognizeAudio":
                AndroidDevice.Answer("OnRecognizeReturned", "");
                break;
            case "sharePictureToWX":
                AndroidDevice.Answer("OnWechatShareReturned", "-1");
                break;
            case "RequestPermission":
                return false;
        }
        return null;
    }
}
