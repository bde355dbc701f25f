/*
 * Base of the SDK bridge (SdkInterface): calls the channel SDK's Java class and holds its account
 * data. The SDK answers the views it opens (login, logout, payment, exit) later, through
 * UnitySendMessage to "CallbackObject" (SdkCallback), with the result codes below.
 */
using System.Collections;
using UnityEngine;

namespace SdkUnifiedApi
{
    public enum SdkInitResult { Success = 0, Failed = 1 }
    public enum SdkLoginResult { Success = 0, Failed = 1, Canceled = 2 }
    public enum SdkPlayerCenterResult { Success = 0, Failed = 1 }
    public enum SdkOrderResult { Success = 0, Failed = 1, Canceled = 2 }
    public enum SdkRemainingBalanceResult { Success = 0, NotSupported = 1 }
    public enum SdkLogoutResult { Success = 0, Failed = 1 }
    public enum SdkExitResult { ConfirmExit = 0, CancelExit = 1 }

    /// <summary>
    /// T is the derived bridge class that Singleton&lt;T&gt; hands out. Its four virtual CallSdk
    /// members default to doing nothing, returning null, returning -1 and yielding nothing, so only
    /// overrides give them effect.
    /// </summary>
    public class SdkInterfaceBase<T> : Singleton<T> where T : class, new()
    {
        /// <summary>
        /// Every call into the SDK goes to this Java class.
        /// </summary>
        const string SDK_JAVA_CLASS = "com.alveto.papasg.SdkUnifiedApi";

        /// <summary>
        /// Only derived classes can set Data; IsLogined reads it without a null check, so it must
        /// be set before that call.
        /// </summary>
        public SdkDataBase Data { get; protected set; }

        /// <summary>
        /// ShowLoginView and OrderGoods set it to true before opening an SDK view; no member of
        /// this class sets it back to false.
        /// </summary>
        public bool InSdkView { get; set; }

        /// <summary>
        /// The channel type is whatever int the Java method "GetChannelType" returns.
        /// </summary>
        public int GetChannelType()
        {
            return _CallSdkApiReturnInt("GetChannelType");
        }

        public virtual void CallSdkMethod(SdkExtensionMethod methodName, params object[] args)
        {
        }

        public virtual string CallSdkMethodReturnString(SdkExtensionMethod methodName, params object[] args)
        {
            return null;
        }

        public virtual int CallSdkMethodReturnInt(SdkExtensionMethod methodName, params object[] args)
        {
            return -1;
        }

        public virtual IEnumerator CallEnumerableSdkMethod()
        {
            yield break;
        }

        /// <summary>
        /// Each call creates a new instance of the Java class, calls the named method with the
        /// arguments, and disposes the instance when the using block ends.
        /// </summary>
        protected void _CallSdkApi(string apiName, params object[] args)
        {
            using (AndroidJavaObject obj = new AndroidJavaObject(SDK_JAVA_CLASS))
            {
                obj.Call(apiName, args);
            }
        }

        /// <summary>
        /// Same as _CallSdkApi, but returns the Java method's result converted to R; the string,
        /// int and bool calls all pass through here.
        /// </summary>
        R _CallSdkApiReturn<R>(string apiName, params object[] args)
        {
            using (AndroidJavaObject obj = new AndroidJavaObject(SDK_JAVA_CLASS))
            {
                return obj.Call<R>(apiName, args);
            }
        }

        protected string _CallSdkApiReturnString(string apiName, params object[] args)
        {
            return _CallSdkApiReturn<string>(apiName, args);
        }

        protected int _CallSdkApiReturnInt(string apiName, params object[] args)
        {
            return _CallSdkApiReturn<int>(apiName, args);
        }

        /// <summary>
        /// Throws a NullReferenceException if Data was never set.
        /// </summary>
        public bool IsLogined()
        {
            return Data.IsSdkLogined;
        }

        public void ShowLoginView()
        {
            // The flag is raised before the SDK call, so it is already up while the login view
            // opens.
            InSdkView = true;
            _CallSdkApi("Login");
        }

        public void Logout()
        {
            _CallSdkApi("Logout");
        }

        public bool HasExit()
        {
            return _CallSdkApiReturn<bool>("HasExit");
        }

        public void PreExit()
        {
            _CallSdkApi("Exit");
        }

        public void ShowOrHideFloatingIcon(bool show)
        {
            // The flag goes to the Java method "ShowFloatingIcon" as its only argument.
            _CallSdkApi("ShowFloatingIcon", show);
        }

        public void PostResumeGame()
        {
            _CallSdkApi("ResumeGame");
        }

        public void InstallNewGame()
        {
            _CallSdkApi("InstallNewGame");
        }

        public void SubmitPlayerInfo(string info0, string info1, string info2, string info3, string info4, string info5, string info6, string info7, string info8, string info9, int gold, int level, int combatPower, int serverId)
        {
            // The Java method receives all fourteen values in exactly this order, so both sides
            // must list them alike.
            _CallSdkApi("SubmitPlayerInfo", info0, info1, info2, info3, info4, info5, info6, info7, info8, info9, gold, level, combatPower, serverId);
        }

        public void OrderGoods(string productId, double price, string currency, int gold, string goldExchange, string cbUrl)
        {
            InSdkView = true;
            // Payment raises InSdkView just as login does; the outcome comes back later as an
            // SdkOrderResult.
            _CallSdkApi("OrderGoods", productId, price, currency, gold, goldExchange, cbUrl);
        }
    }
}
