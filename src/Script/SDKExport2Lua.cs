/*
 * Exposes SDK state and calls to Lua: the login flag held by the SdkInterface singleton, a web
 * view opened through Platform, and a call by name to an SdkInterface method through reflection.
 * Every callback catches exceptions and turns them into Lua errors through reportException, which
 * returns 0 results.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using UnityEngine;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

using LuaInterface;


namespace Script {
	static class SDKExport2Lua {
		
		private static int reportException(ObjectTranslator trans, IntPtr L, Exception e) {
			trans.throwError(L, e);
			return 0;
		}

		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int IsSDKLogined(System.IntPtr L) {
			ObjectTranslator trans = ObjectTranslator.FromState(L);
			try {
				// The login flag is pushed as one value.
				trans.push( L, Singleton<SdkInterface>.Instance().Data.IsSdkLogined);
				return 1;
			}
			catch (Exception e){
				return reportException(trans, L, e);
			}
		}


        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int LoadWebview(System.IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                string url_ = null;
                trans.GetByType(L, 1, out url_);
                string callBackFunctionName_ = null;
                trans.GetByType(L, 2, out callBackFunctionName_);
                // If either argument is nil the call is skipped and Lua gets no value and no
                // error.
                if (url_ != null && callBackFunctionName_ != null)
                {
                    // Platform.LoadWebView takes the callback name first and the url second, the
                    // reverse of the Lua argument order.
                    Platform.LoadWebView(callBackFunctionName_, url_);
                }
                return 0;
            }
            catch (Exception e)
            {
                return reportException(trans, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CallSdkMethod(System.IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                string nameStr_ = string.Empty;
                trans.GetByType(L, 1, out nameStr_);
                int intParam_ = 0;
                trans.GetByType(L, 2, out intParam_);

                Type type = UnityTools.GetTypeByName("SdkInterface");
                // GetMethod returns null when no public method has this name and throws when the
                // name is overloaded; either way the failure ends in the catch block as a Lua
                // error.
                MethodInfo info = type.GetMethod(nameStr_);
                object obj = Singleton<SdkInterface>.Instance();
                // The method is invoked with exactly two arguments, the integer and the object
                // array popValues returns for stack position 2, so a target must take (int,
                // object[]).
                object[] args = trans.popValues(L, 2);
                object[] parameters = new object[] { intParam_, args };
                object ret = info.Invoke(obj, parameters);
                if (ret == null) {        //委托不返回参数时，ret为null
                    return 0;
                }
                // A non-null result is pushed as one value.
                trans.push(L, ret);
                return 1;
            }
            catch (Exception e)
            {
                return reportException(trans, L, e);
            }
        }
		
		public static void Reg(IntPtr L) {
			LuaStatic.addMember(L, IsSDKLogined);

            LuaStatic.addMember(L, CallSdkMethod);
            LuaStatic.addMember(L, LoadWebview);
		}
	}
}
