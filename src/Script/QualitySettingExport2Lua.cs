using System;
using System.Diagnostics;
using UnityEngine;
using Object = UnityEngine.Object;
using Debug = UnityEngine.Debug;

using LuaInterface;

namespace Script
{
    static class QualitySettingExport2Lua
    {

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetSystemInfoStr(System.IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            trans.PushByType<string>(L, SystemInfoPrinter.PrintSystemInfo());
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetGPUName(System.IntPtr L)
        {
            LuaDLL.lua_pushstring(L, UnityEngine.SystemInfo.graphicsDeviceName);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetMainSystemInfo(System.IntPtr L)
        {
            LuaDLL.lua_pushinteger(L, UnityEngine.SystemInfo.graphicsMemorySize);
            LuaDLL.lua_pushinteger(L, UnityEngine.SystemInfo.processorCount);
            LuaDLL.lua_pushinteger(L, UnityEngine.SystemInfo.processorFrequency);
            LuaDLL.lua_pushinteger(L, UnityEngine.SystemInfo.systemMemorySize);
            return 4;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetCurrentQualityLevel(System.IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            trans.PushByType<int>(L, (int)Singleton<QualityManager>.Instance().GetQualityLevel());
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetQualityLevel(System.IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                int level;
                trans.GetByType<int>(L, 1, out level);
                Singleton<QualityManager>.Instance().SetQualityLevel((QualityLevel)level);
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetResolution(System.IntPtr L)
        {
            QualityLevel level = Singleton<QualityManager>.Instance().GetQualityLevel();
            QualityManager.SetResolution(level);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetPlatform(System.IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
#if UNITY_IOS
            trans.PushByType<string>(L, "iOS");
#elif UNITY_ANDROID
            trans.PushByType<string>(L, "Android");
#elif UNITY_IPHONE
            trans.PushByType<string>(L, "Iphone");
#else
            trans.PushByType<string>(L, "Window");
#endif

            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetSleepTimeOut(System.IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            trans.PushByType<int>(L, UnityEngine.Screen.sleepTimeout);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetSleepTimeOut(System.IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                int time;
                trans.GetByType<int>(L, 1, out time);
                UnityEngine.Screen.sleepTimeout = time;
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetTargetFramerate(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                int framerate;
                trans.GetByType<int>(L, 1, out framerate);
                UnityEngine.Application.targetFrameRate = framerate;
            }
            catch (Exception ex)
            {
                trans.throwError(L, ex);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetQualitySetterLevel(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                int index;
                trans.GetByType(L, 1, out index);
                QualityLevel level = (QualityLevel)index;
                QualityManager.SetQualitySetterLevel(level);
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetProjectQualitySettingLevel(IntPtr L)
        {
            ObjectTranslator trans = ObjectTranslator.FromState(L);
            try
            {
                int index;
                trans.GetByType(L, 1, out index);
                QualityLevel level = (QualityLevel)index;
                QualityManager.SetProjectQualitySettingLevel(level);
            }
            catch (Exception e)
            {
                trans.throwError(L, e);
            }
            return 0;
        }

        public static void Reg(IntPtr L)
        {
            LuaStatic.addMember(L, GetCurrentQualityLevel);
            LuaStatic.addMember(L, SetQualityLevel);
            LuaStatic.addMember(L, SetResolution);
            LuaStatic.addMember(L, SetQualitySetterLevel);
            LuaStatic.addMember(L, SetProjectQualitySettingLevel);
            LuaStatic.addMember(L, GetSystemInfoStr);
            LuaStatic.addMember(L, GetGPUName);
            LuaStatic.addMember(L, GetMainSystemInfo);
            LuaStatic.addMember(L, GetPlatform);
            LuaStatic.addMember(L, GetSleepTimeOut);
            LuaStatic.addMember(L, SetSleepTimeOut);
            LuaStatic.addMember(L, SetTargetFramerate);
        }
    }
}
