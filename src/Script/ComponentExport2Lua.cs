/*
 * Exposes seven Lua functions that reach UI components on GameObjects passed in from Lua. Six of
 * them fetch an existing component with GetComponent and call a single method on it.
 * CreateInputViewAdaptMobileKeyBoard instead creates its component from a root and a UIInput and
 * returns it to Lua. SetPageViewCount also wraps a Lua callback in a C# delegate that the page
 * view keeps. Each function catches exceptions and raises them in Lua through throwError.
 */
using System;
using UnityEngine;
using LuaInterface;

namespace Script
{
    // Lua functions that add and drive the UI components nothing else reaches.
    static class ComponentExport2Lua
    {
        // cs.SetItemToolTipData(go, [type]): lays out the UIItemToolTip's rows.
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetItemToolTipData(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                // type is 1 unless Lua passes a second argument.
                int type = 1;
                if (LuaDLL.lua_gettop(L) >= 2)
                {
                    translator.GetByType<int>(L, 2, out type);
                }
                // SetData runs on the UIItemToolTip already on go. Without one, GetComponent
                // yields null and the call throws into the catch block.
                go.GetComponent<UIItemToolTip>().SetData(type);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // cs.CreateInputViewAdaptMobileKeyBoard(root, input) -> the component (set its _adaptPanelRt).
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CreateInputViewAdaptMobileKeyBoard(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject root;
                translator.GetByType<GameObject>(L, 1, out root);
                UIInput input;
                translator.GetByType<UIInput>(L, 2, out input);
                // The component from Create is pushed as the one result, so Lua holds a reference
                // to it and can set its fields afterwards.
                translator.PushByType<CP_InputViewAdaptMobileKeyBoard>(L, CP_InputViewAdaptMobileKeyBoard.Create(root, input));
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // cs.SetDragPanelValidCount(go, count): UIDragPanelMonitor.SetValidCount.
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetDragPanelValidCount(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                int count;
                translator.GetByType<int>(L, 2, out count);
                // count reaches SetValidCount unchanged, with no range check here.
                go.GetComponent<UIDragPanelMonitor>().SetValidCount(count);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // cs.SetCheckboxCheck(go, bool): UICheckbox.SetCheck.
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetCheckboxCheck(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                bool check;
                translator.GetByType<bool>(L, 2, out check);
                go.GetComponent<UICheckbox>().SetCheck(check);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // cs.ShowAtlasTypography(go, "a|b|c", r, g, b): UIAtlasTypography.Show.
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ShowAtlasTypography(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                string names;
                translator.GetByType<string>(L, 2, out names);
                float r, g, b;
                translator.GetByType<float>(L, 3, out r);
                translator.GetByType<float>(L, 4, out g);
                translator.GetByType<float>(L, 5, out b);
                // names stays a single string here; any splitting of it happens inside Show. r, g
                // and b are passed as given.
                go.GetComponent<UIAtlasTypography>().Show(names, r, g, b);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // cs.SetPageViewCount(go, count, [fn(pageGo, index)]): CP_PageView.SetCount; fn fills new pages.
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetPageViewCount(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                int count;
                translator.GetByType<int>(L, 2, out count);
                CP_PageView view = go.GetComponent<CP_PageView>();
                // Only a third argument replaces mRefreshOne. Without it, the delegate set by an
                // earlier call stays in place and SetCount uses that one.
                if (LuaDLL.lua_gettop(L) >= 3)
                {
                    LuaFunction func;
                    translator.GetByType<LuaFunction>(L, 3, out func);
                    // The delegate captures func, so the same Lua function serves every later page
                    // refresh of this view, not only the pages from this call.
                    view.mRefreshOne = delegate(GameObject page, int index)
                    {
                        if (null != func && 0 < func.GetHashCode())
                        {
                            func.Call(page, index);
                        }
                    };
                }
                // mRefreshOne is assigned before SetCount, so any pages this SetCount fills
                // already use the new function.
                view.SetCount(count);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // cs.SetColorWrapperColor(go, Color): NGUIColorWrapper.SetColor (applied next Update).
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetColorWrapperColor(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                Color color;
                translator.GetByType<Color>(L, 2, out color);
                // The color is read as a Unity Color from the second argument and handed to the
                // wrapper.
                go.GetComponent<NGUIColorWrapper>().SetColor(color);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// Registration makes these functions callable from Lua; none of them is reachable before
        /// Reg runs on the state.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            LuaStatic.addMember(L, SetItemToolTipData);
            LuaStatic.addMember(L, CreateInputViewAdaptMobileKeyBoard);
            LuaStatic.addMember(L, SetDragPanelValidCount);
            LuaStatic.addMember(L, SetCheckboxCheck);
            LuaStatic.addMember(L, ShowAtlasTypography);
            LuaStatic.addMember(L, SetPageViewCount);
            LuaStatic.addMember(L, SetColorWrapperColor);
        }
    }
}
