/*
 * Calls the Android Java helper class for dialogs, the avatar picker, speech recognition, picture
 * sharing, customer service, web views and permissions. Native code reports results through the
 * public OnNativeOS... methods, which pass them to callbacks stored in static fields. Each feature
 * keeps one callback, so a new request replaces the one still waiting. Battery level is read
 * straight from the Android sticky battery intent.
 */
using System;
using UnityEngine;
using LuaInterface;

public class Platform
{
	const string IOS_NAME = "iOS";
	const string ANDROID_NAME = "Android";
	const string WP8_NAME = "WP8";

	public delegate void ShowAlertDelegate(int result);

	/// <summary>
	/// Set by ShowAlertBoxOkCancel; nothing shown here invokes it, so the receiver of the dialog
	/// result must read this field.
	/// </summary>
	public static ShowAlertDelegate ShowAlertCallback;

	public static string PLATFORM_NAME {
		// Always "Android", whatever the device.
		get { return ANDROID_NAME; }
	}

	public static string GetSystemTime ()
	{
		// Local time formatted with the current culture, not a fixed format.
		return DateTime.Now.ToString ();
	}

	const string UTILS_JAVA_CLASS = "com.alveto.papasg.Utils";
  public static string PERMISSION_RECORD_AUDIO = "android.permission.RECORD_AUDIO";


  /// <summary>
  /// Builds a new instance of the Java helper class for every call and disposes of it afterwards,
  /// so no Java-side state carries over between calls through this object.
  /// </summary>
  private static void _CallSdkApi (string apiName, params object[] args) {
		using (AndroidJavaObject obj = new AndroidJavaObject (UTILS_JAVA_CLASS)) {
			obj.Call (apiName, args);
		}
	}

	private static int _CallSdkApiReturnInt (string apiName, params object[] args) {
		using (AndroidJavaObject obj = new AndroidJavaObject(UTILS_JAVA_CLASS)) {
			return obj.Call<int>(apiName, args);
		}
	}

	private static bool _CallSdkApiReturnBool (string apiName, params object[] args) {
		using (AndroidJavaObject obj = new AndroidJavaObject(UTILS_JAVA_CLASS)) {
			return obj.Call<bool>(apiName, args);
		}
	}
 

	// 弹出对话框
	public static void ShowAlertBoxOkCancel (string title, string msg, string ok, string cancel, ShowAlertDelegate callback) {
		ShowAlertCallback = callback;
		_CallSdkApi ("ShowAlertDialogOkCancel", title, msg, ok, cancel);
	}

	public static void ShowAlertBoxAndExit (ShowAlertDelegate callback) {
		// Empty title and empty OK label; "Exit" is the cancel label, so the callback result shows
		// which button was pressed.
		ShowAlertBoxOkCancel (string.Empty, "Network failure!", string.Empty, "Exit", callback);
	}

	public static void TakeUserAvatar (string op, LuaFunction callback = null) {
		takeUserAvatarCallback = callback;
		_CallSdkApi ("AndroidTakeUserAvatar", op);
	}

	private static LuaFunction takeUserAvatarCallback;
	// 由原生调用的方法
	public static void OnNativeOSTakeUserAvatarReturned (string result) {
		if (takeUserAvatarCallback != null) {
			takeUserAvatarCallback.Call(result);
		}
	}

	public static bool RequestPermission(string permission) {
		return _CallSdkApiReturnBool ("RequestPermission", permission);
	}

	// 语音识别
	// callback参数是lua回调函数，lua回调函数的参数是识别结果
	private static LuaFunction recognizeCallback;
	public static void NativeOSRecognizeAudio(byte[] data, string fq, LuaFunction callback) {
		recognizeCallback = callback;
		// Sends the byte count with the array so that the Java side gets the length explicitly.
		_CallSdkApi ("RecognizeAudio", data, data.Length, fq);
	}

	// 由原生调用的方法
	public static void OnNativeOSRecognizeReturned(string result) {
		if (recognizeCallback != null) {
			recognizeCallback.Call (result);
		}
	}

	// 微信分享图片
	private static LuaFunction wxShareCallback;
	public static void WechatSharePicture(int targetScene, string picPath, LuaFunction callback = null) {
		Debug.Log("WechatSharePicture : targetScene = " + targetScene + " picPath = " + picPath);
		wxShareCallback = callback;
		_CallSdkApi("sharePictureToWX", targetScene, picPath);
	}

	/// <summary>
	/// The result code reaches Lua as is; its meaning is defined on the Java side.
	/// </summary>
	public static void OnNativeOSWechatShareReturned(int resultCode) {
		Debug.Log("OnNativeOSWechatShareReturned : resultCode = " + resultCode);
		if (wxShareCallback != null) {
			wxShareCallback.Call(resultCode);
		}
	}

	//打开客服
	public static void OpenCustomService() {
		Debug.Log("OpenCustomService");
		_CallSdkApi("openCustomService");
	}

	//展示Webview
	public static void LoadWebView(string methodName, string url){
		Debug.Log ("LoadWebViewmethodName: " + methodName + " url: " + url);
		_CallSdkApi ("loadWebView", methodName, url);
	}

	public static float GetBatteryLevel() {
		try {
			float batteryPct = 0;
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				if (unityPlayer != null) {

					using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity")) {
						if (currentActivity != null) {

							using (AndroidJavaObject ifilter = new AndroidJavaObject ("android.content.IntentFilter", "android.intent.action.BATTERY_CHANGED")) {
								// With a null receiver, registerReceiver only returns the last
								// sticky BATTERY_CHANGED intent, and no listener stays registered.
								using (AndroidJavaObject batteryStatus = currentActivity.Call<AndroidJavaObject> ("registerReceiver", null, ifilter)) {
									int level = batteryStatus.Call<int> ("getIntExtra", "level", -1);
									int scale = batteryStatus.Call<int> ("getIntExtra", "scale", -1);
									if (level == -1 || scale == -1) {
										return 0.0f;
									}
									// Example: level 45 of scale 100 gives 0.45. A missing extra
									// gives -1, and any failure gives 0.
									batteryPct = ((float)level / (float)scale);
									return batteryPct;
								}
							}
						}
					}
				}
			}
		} catch (Exception e) {
			Debug.LogError ("get battery level fail;  " + e.Message);
		}
		return 0.0f;
	}
}
