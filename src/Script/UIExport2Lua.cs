/*
 * Exposes NGUI widgets, wrap and scroll lists, textures, labels, cameras, capture requests and
 * server-list data to Lua as static LuaCSFunction callbacks, and Reg hands every public wrapper to
 * LuaStatic.addMember for a given Lua state. Each wrapper reads its arguments by 1-based stack
 * position through the state's ObjectTranslator, changes or queries Unity objects, pushes its
 * results and returns how many values it pushed. Listener wrappers store closures over LuaFunction
 * handles on NGUI events or component delegates, so the Lua function runs later, whenever the
 * component raises the event. Wrap-view callbacks and lookups shift indices between C#'s 0-based
 * and Lua's 1-based numbering, while UIWrapContent callbacks pass indices unchanged. Many wrappers
 * catch exceptions and pass them to translator.throwError, directly or through reportException,
 * and a few have no try/catch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
namespace Script
{
    static class UIExport2Lua
    {
        /// <summary>
        /// Static LuaCSFunction delegate fields whose names are m_RL_ followed by the names of the
        /// wrapper methods below.
        /// </summary>
        static LuaCSFunction m_RL_InitWrapContent; 
		static LuaCSFunction m_RL_SetWrapContentCapacity; 
		static LuaCSFunction m_RL_UpdateAllItems; 
		static LuaCSFunction m_RL_UpdateAllItemsNew; 
		static LuaCSFunction m_RL_ReInitializeWrapContent; 
		static LuaCSFunction m_RL_SetWrapViewUpdateMode; 
		static LuaCSFunction m_RL_InitWrapView; 
        static LuaCSFunction m_RL_IsWrapViewInitialized; 
		static LuaCSFunction m_RL_ResizeWrapItemCount; 
		static LuaCSFunction m_RL_ResetWrapItemPosition; 
		static LuaCSFunction m_RL_UpdateWrapItems; 
		static LuaCSFunction m_RL_FindWrapItemByIndex; 
		static LuaCSFunction m_RL_FindWrapItemByRealIndex; 
		static LuaCSFunction m_RL_MoveWrapToItem; 
		static LuaCSFunction m_RL_AddWrapItemClick; 
		static LuaCSFunction m_RL_AddWrapItemPress; 
		static LuaCSFunction m_RL_AddWrapItemLongPress; 
		static LuaCSFunction m_RL_AddChange; 
        static LuaCSFunction m_RL_AddOnCenterCallback;

        static LuaCSFunction m_RL_AddUIInputDelegate;
        static LuaCSFunction m_RL_SetUIInputSelect;
        static LuaCSFunction m_RL_SetUIInputSelectAllTextOnFocus;
        static LuaCSFunction m_RL_AddUIInputSubmitDelegate;
       
		static LuaCSFunction m_RL_GetTexture2DSize; 
        static LuaCSFunction m_RL_SetUIScriptParam;

        static LuaCSFunction m_RL_SetGray;
        static LuaCSFunction m_RL_SetGreyed;

        static LuaCSFunction m_RL_SetLabelColorText;
        static LuaCSFunction m_RL_SetLabelGradientColor;

		static LuaCSFunction m_RL_SetScrollView; 
		static LuaCSFunction m_RL_GetScrollViewDragAmount; 
		static LuaCSFunction m_RL_AddScrollViewDragStart; 
		static LuaCSFunction m_RL_AddScrollViewDragFinished; 
		static LuaCSFunction m_RL_AddScrollViewStopMoving; 
		static LuaCSFunction m_RL_GetSpringPanelTarget;
        static LuaCSFunction m_RL_ResetScrollViewPosition;
		static LuaCSFunction m_RL_SetTextureSize; 
        static LuaCSFunction m_RL_SetUITextureMaterialProperty;  
		static LuaCSFunction m_RL_SetDepth; 
		static LuaCSFunction m_RL_GetDepth; 
		static LuaCSFunction m_RL_SetPanelOffest; 

        static LuaCSFunction m_RL_SetUITexture;
		static LuaCSFunction m_RL_SetUIMainTexture; 
		static LuaCSFunction m_RL_SetAlpha; 
		static LuaCSFunction m_RL_SetUITextureUV; 
		static LuaCSFunction m_RL_MoveRelative; 
		static LuaCSFunction m_RL_ListenerForWrapContent_OnInitializeItem; 

		static LuaCSFunction m_RL_InitNewWrapContent; 
		static LuaCSFunction m_RL_SetWrapContentMinIndex; 
		static LuaCSFunction m_RL_SetWrapContentMaxIndex; 
		static LuaCSFunction m_RL_SetWrapContentItemCount; 
		static LuaCSFunction m_RL_SetSpringPanelStrength; 
		static LuaCSFunction m_RL_SetSpringPanelTargetPos; 

		static LuaCSFunction m_RL_GetPixelByUV; 
		static LuaCSFunction m_RL_GetWidgetSize; 
		static LuaCSFunction m_RL_SetWidgetSize; 
		static LuaCSFunction m_RL_SetWidgetDepth; 
		static LuaCSFunction m_RL_SetProgressValue; 
        static LuaCSFunction m_RL_SetBtnScaleSelectedState;
        static LuaCSFunction m_RL_SetUIColor;
        static LuaCSFunction m_RL_SetUIHexColor;
        static LuaCSFunction m_RL_SetTextureFillAmount; 
        static LuaCSFunction m_RL_SetUITableRepositionNow;
        private static LuaCSFunction m_RL_SetGridWidth;
        private static LuaCSFunction m_RL_SetGridHeight;
        private static LuaCSFunction m_RL_SetGridDir;
        private static LuaCSFunction m_RL_SetGridColumn;
        private static LuaCSFunction m_RL_SetGridHideInActive;
		static LuaCSFunction m_RL_SetUIPosFrom3DPos; 

		static LuaCSFunction m_RL_AddSetUIPosFrom3DPos; 

		static LuaCSFunction m_RL_AddUITexture; 

		static LuaCSFunction m_RL_AddUILabel; 

		static LuaCSFunction m_RL_AddGameObject; 

		static LuaCSFunction m_RL_SetMaterialShader; 

		static LuaCSFunction m_RL_GetUrlAtPosition; 
		static LuaCSFunction m_RL_GetUIPosition; 
		static LuaCSFunction m_RL_GetClampedUIPosition; 
		static LuaCSFunction m_RL_GetClampedWorldPositionOffset; 

		static LuaCSFunction m_RL_ActiveWildCamFollowMode; 

		static LuaCSFunction m_RL_WorldToViewportPosition; 

		static LuaCSFunction m_RL_SetEnableUIRendering;
        static LuaCSFunction m_RL_SetUICameraEnable;
        static LuaCSFunction m_RL_GetScreenSize;

		static LuaCSFunction m_RL_CloneUi; 

		static LuaCSFunction m_RL_LoadUITexture; 
        static LuaCSFunction m_RL_LoadUITextureColored;
        static LuaCSFunction m_RL_LoadUITextureMaterial;
        static LuaCSFunction m_RL_SetSpriteName;
		static LuaCSFunction m_RL_LoadUIResources; 

		static LuaCSFunction m_RL_AddUISliderOnChanged; 
		static LuaCSFunction m_RL_RefreshWidgetAlpha; 
		static LuaCSFunction m_RL_AddParticleScale; 
        static LuaCSFunction m_RL_SetParticleStartDelay;
        static LuaCSFunction m_RL_SetParticleLifetime;

		static LuaCSFunction m_RL_AddCustomWidget; 
		static LuaCSFunction m_RL_SetLabelFontSize; 
        static LuaCSFunction m_RL_SetLabelRebind;
		static LuaCSFunction m_RL_AddSlideJudgmentCheck; 
		static LuaCSFunction m_RL_SetLabelAlignment; 
        private static LuaCSFunction m_RL_TurnNewspaper;

        private static LuaCSFunction m_RL_CaptureCamera;
        private static LuaCSFunction m_RL_InitCaptureCamera;
        private static LuaCSFunction m_RL_GetCaptureTexture;
        private static LuaCSFunction m_RL_CaptureFullScreen;

        private static LuaCSFunction m_RL_SetAnchor;

        private static LuaCSFunction m_RL_SetLabelPivot;

        private static LuaCSFunction m_RL_AddZoomInOutHandler;

        private static LuaCSFunction m_RL_PlayTweenPosition;
        private static LuaCSFunction m_RL_PlayTweenScale;

        private static LuaCSFunction m_RL_AddUIEvent;

        private static LuaCSFunction m_RL_SetScrollViewContentPivot;

        private static LuaCSFunction m_RL_GetSplinePoints;

        private static LuaCSFunction m_RL_GetServersInfo;
        private static LuaCSFunction m_RL_GetServersInfoVersion;
        private static LuaCSFunction m_RL_SetSelectServer;
        private static LuaCSFunction m_RL_NotifyUpdateUAB;
        private static LuaCSFunction m_RL_SetLabelEffectStyle;
        private static LuaCSFunction m_RL_SetLabelEffectColor;
        private static LuaCSFunction m_RL_SetLabelEffectHexColor;

        private static LuaCSFunction m_RL_SetWidgetColor;
        private static LuaCSFunction m_RL_SetMeshRendererAlphaFollow;
        /// <summary>
        /// Collects the Lua arguments from stack position fromPos up to the top into an object
        /// array, converting each one through ObjectTranslator.getObject. Listener wrappers call it
        /// once, at registration, and the closure then replays that same array every time the event
        /// fires, so the values Lua sees are the ones passed when the listener was added.
        /// </summary>
        static object[] popArgs(IntPtr L, ObjectTranslator trans, int fromPos)
        {
            // Stays null when the stack holds fewer than fromPos values, so a call without extra
            // arguments yields null rather than an empty array.
            object[] result = null;
            // lua_gettop is the index of the top value, which equals the number of arguments
            // passed to this call.
            int n = LuaDLL.lua_gettop(L);
            if (n >= fromPos)
            {
                // The size counts positions from fromPos to n inclusive: with five arguments and
                // fromPos 3 the array holds positions 3, 4 and 5 at indexes 0, 1 and 2.
                result = new object[n - fromPos + 1];
                for (int i = fromPos; i <= n; ++i)
                {
                    result[i - fromPos] = trans.getObject(L, i);
                }
            }
            return result;
        }

        /// <summary>
        /// Hands the exception to throwError for this state and returns 0, so a catch block can
        /// report the error and produce the wrapper's result count in one return statement.
        /// </summary>
        static int reportException(ObjectTranslator trans, IntPtr L, Exception e)
        {
            trans.throwError(L, e);
            return 0;
        }

        //修改ProgressBar的值时回调
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddChange(IntPtr L)
        {
            // Registers a Lua function on the onChange list of the UIProgressBar on the GameObject
            // at position 1; the function at position 2 is called with the extra arguments from
            // position 3 onward each time the bar's value changes.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaFunction luaFunc;
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                translator.GetByType<LuaFunction>(L, 2, out luaFunc);
                // The extra arguments are captured here, once, so later calls replay the values
                // they had at registration, not current ones.
                object[] args = popArgs(L, translator, 3);

                // GetComponent returns null when the object has no UIProgressBar; reading
                // progress.onChange on the next statement then throws, and the catch block reports
                // it through throwError.
                UIProgressBar progress = go.GetComponent<UIProgressBar>();

                // EventDelegate.Add appends a fresh anonymous delegate to NGUI's onChange list;
                // nothing in this class removes it, so the callback stays for the life of the
                // progress bar.
                EventDelegate.Add(progress.onChange, delegate()
                {
                    // The Lua function runs only when the handle is non-null and its GetHashCode()
                    // is positive; otherwise the event is ignored without any error.
                    if (null != luaFunc && 0 < luaFunc.GetHashCode())
                    {
                        luaFunc.Call(args);
                    }
                });

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// 监听IndputText的Change
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddUIInputDelegate(IntPtr L)
        {
            // Same pattern as AddChange but on the UIInput's onChange list: the Lua function at
            // position 2 receives the arguments captured from position 3 onward each time NGUI
            // raises onChange for the input. A GameObject without UIInput makes reading
            // uiInput.onChange throw, which is reported through throwError.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaFunction luaFunc;
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                translator.GetByType<LuaFunction>(L, 2, out luaFunc);
                object[] args = popArgs(L, translator, 3);

                UIInput uiInput = go.GetComponent<UIInput>();

                EventDelegate.Add(uiInput.onChange, delegate()
                {
                    if (null != luaFunc && 0 < luaFunc.GetHashCode())
                    {
                        luaFunc.Call(args);
                    }
                });

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// 设置UIInput某个对象进入选择状态
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetUIInputSelect(IntPtr L)
        {
            // Sets isSelected on the UIInput of the GameObject at position 1 from the bool at
            // position 2. An object without UIInput is skipped without error, while a nil
            // GameObject throws in GetComponent and the error is reported through throwError.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                bool isSelected;
                translator.GetByType<bool>(L, 2, out isSelected); 
                UIInput uiInput = go.GetComponent<UIInput>();
                if (null != uiInput)
                {
                    uiInput.isSelected = isSelected;
                }
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// 设置UIInput是否获得焦点时选中文本
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetUIInputSelectAllTextOnFocus(IntPtr L)
        {
            // Writes selectAllTextOnFocus on the UIInput of the GameObject at position 1 from the
            // bool at position 2, with the same quiet skip as SetUIInputSelect when the component
            // is missing.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                bool isOn;
                translator.GetByType<bool>(L, 2, out isOn); 
                UIInput uiInput = go.GetComponent<UIInput>();
                if (null != uiInput)
                {
                    uiInput.selectAllTextOnFocus = isOn;
                }
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// The MonoPInvokeCallback attribute marks these static methods as callable from native
        /// code, which ahead-of-time compiled platforms need for delegates handed to the Lua C
        /// library. This one adds a handler to UICenterOnChild.onCenter on the GameObject at
        /// position 1; the Lua function at position 2 receives only the child GameObject that was
        /// centered. Handlers are added with +=, so repeated calls stack and each one fires on
        /// every centering.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddOnCenterCallback(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaFunction luaFunc;
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                translator.GetByType<LuaFunction>(L, 2, out luaFunc);
                object[] args = popArgs(L, translator, 3);
                UICenterOnChild centerOnChild = go.GetComponent<UICenterOnChild>();
                centerOnChild.onCenter += delegate(GameObject centeredObject)
                {
                    if (null != luaFunc)
                    {
                        luaFunc.Call(centeredObject);
                    }
                };
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// Stores the values at positions 2, 3 and 4 as untyped objects in param1, param2 and
        /// param3 of the UIScript component on the GameObject at position 1. The three values are
        /// read before the null test, and a nil GameObject then returns with no result.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetUIScriptParam(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                System.Object param1;
                translator.GetByType<System.Object>(L, 2, out param1);
                System.Object param2;
                translator.GetByType<System.Object>(L, 3, out param2);
                System.Object param3;
                translator.GetByType<System.Object>(L, 4, out param3);

                if (go == null)
                {
                    return 0;
                }

                if (go != null)
                {
                    // A GameObject without UIScript makes the assignments below throw, and
                    // reportException passes the error to Lua.
                    UIScript script = go.GetComponent<UIScript>();
                    script.param1 = param1;
                    script.param2 = param2;
                    script.param3 = param3;
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 监听UIInput的用户是否输入确定了
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddUIInputSubmitDelegate(IntPtr L)
        {
            // Registers on UIInput.onSubmit with the AddChange pattern; the Lua function at
            // position 2 receives the arguments captured from position 3 onward each time NGUI
            // raises onSubmit for the input.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaFunction luaFunc;
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                translator.GetByType<LuaFunction>(L, 2, out luaFunc);
                object[] args = popArgs(L, translator, 3);

                UIInput uiInput = go.GetComponent<UIInput>();

                EventDelegate.Add(uiInput.onSubmit, delegate()
                {
                    if (null != luaFunc && 0 < luaFunc.GetHashCode())
                    {
                        luaFunc.Call(args);
                    }
                });

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        /// <summary>
        /// Points the UIDragScrollView at position 1 to the UIScrollView at position 2, so drags
        /// received by the first object are passed to the second. Passing nil at position 2 clears
        /// the link, while a nil drag component throws and is reported.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetScrollView(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIDragScrollView uidragview;
                translator.GetByType<UIDragScrollView>(L, 1, out uidragview);
                UIScrollView uiview;
                translator.GetByType<UIScrollView>(L, 2, out uiview);
                uidragview.scrollView = uiview;
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 获取scrollview x,y方向的值
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetScrollViewDragAmount(IntPtr L)
        {
            // Returns two numbers, the horizontal then the vertical value that
            // UIScrollView.GetDragAmount reports for the view at position 1; a nil view throws,
            // nothing is pushed and the error is reported.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIScrollView uiview;
                translator.GetByType<UIScrollView>(L, 1, out uiview);
                float x = 0.5f;
                float y = 0.5f;
                uiview.GetDragAmount(out x, out y);
                LuaDLL.lua_pushnumber(L, x);
                LuaDLL.lua_pushnumber(L, y);
                return 2;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 监听scrollview drag开始
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddScrollViewDragStart(IntPtr L)
        {
            // Subscribes the Lua function at position 2 to onDragStarted of the UIScrollView at
            // position 1; it is called with no arguments. Because += is used, every call adds
            // another handler and nothing here unsubscribes, so registering twice runs the Lua
            // function twice per drag.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaFunction luaFunc;
                UIScrollView uiview;
                translator.GetByType<UIScrollView>(L, 1, out uiview);
                translator.GetByType<LuaFunction>(L, 2, out luaFunc);
                uiview.onDragStarted += delegate()
                {
                    if (luaFunc != null)
                    {
                        luaFunc.Call();
                    }
                };
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 监听scrollview drag结束
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddScrollViewDragFinished(IntPtr L)
        {
            // Same subscription as AddScrollViewDragStart, on onDragFinished, with a no-argument
            // call to the Lua function each time the scroll view raises that event.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaFunction luaFunc;
                UIScrollView uiview;
                translator.GetByType<UIScrollView>(L, 1, out uiview);
                translator.GetByType<LuaFunction>(L, 2, out luaFunc);
                uiview.onDragFinished += delegate()
                {
                    if (luaFunc != null)
                    {
                        luaFunc.Call();
                    }
                };
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 监听scrollview 停止移动 
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddScrollViewStopMoving(IntPtr L)
        {
            // Same subscription pattern on onStoppedMoving, the scroll view's event for when it
            // stops moving; the Lua function gets no arguments.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaFunction luaFunc;
                UIScrollView uiview;
                translator.GetByType<UIScrollView>(L, 1, out uiview);
                translator.GetByType<LuaFunction>(L, 2, out luaFunc);
                uiview.onStoppedMoving += delegate()
                {
                    if (luaFunc != null)
                    {
                        luaFunc.Call();
                    }
                };
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 获取spring panel的target
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetSpringPanelTarget(IntPtr L)
        {
            // Pushes the target position of the SpringPanel on the GameObject at position 1 and
            // returns 1; when the object has no SpringPanel nothing is pushed and a Lua assignment
            // from the call reads nil.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                SpringPanel panel = go.GetComponent<SpringPanel>();
                if (panel == null)
                {
                    return 0;
                }
                translator.push(L, panel.target);
                return 1;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 重设scrollview的位置
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ResetScrollViewPosition(IntPtr L)
        {
            // Calls UIScrollView.ResetPosition on the view at position 1; nil is ignored and no
            // value is returned.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIScrollView uiview;
                translator.GetByType<UIScrollView>(L, 1, out uiview);

                if (uiview != null)
                {
                    uiview.ResetPosition();
                }

                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetTextureSize(IntPtr L)
        {
            // Sets the UITexture widget's width and height from the integers at positions 2 and 3.
            // The values are written as given, with no range check; a nil texture throws and is
            // reported.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UITexture uitexture;
                translator.GetByType<UITexture>(L, 1, out uitexture);
                int width;
                translator.GetByType<int>(L, 2, out width);
                int height;
                translator.GetByType<int>(L, 3, out height);
                uitexture.width = width;
                uitexture.height = height;
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        ///  设置panel的深度
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetDepth(IntPtr L)
        {
            // Sets the UIPanel depth on the GameObject at position 1; an object without UIPanel is
            // ignored. Panel depth orders whole panels, while SetWidgetDepth orders one widget
            // inside its panel.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                int depth;
                translator.GetByType<GameObject>(L, 1, out go);
                translator.GetByType<int>(L, 2, out depth);
                UIPanel panel = go.GetComponent<UIPanel>();
                if (panel != null)
                {
                    panel.depth = depth;
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetDepth(IntPtr L)
        {
            // Pushes exactly one integer whenever no exception occurs: the UIPanel depth, or 0
            // when the object has no UIPanel, so a result of 0 can't tell a missing panel from a
            // panel at depth 0.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                UIPanel panel = go.GetComponent<UIPanel>();
                if (panel != null)
                {
                    LuaDLL.lua_pushinteger(L, panel.depth);
                }
                else
                {
                    LuaDLL.lua_pushinteger(L, 0);
                }
                return 1;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetPanelOffest(IntPtr L)
        {
            // Sets the UIPanel clipOffset to (x, y) from positions 2 and 3. The numbers are read
            // only after the panel is found, so a call on an object without UIPanel does nothing
            // even if they are missing.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                UIPanel panel = go.GetComponent<UIPanel>();
                if (panel != null)
                {
                    float x;
                    float y;
                    translator.GetByType<float>(L, 2, out x);
                    translator.GetByType<float>(L, 3, out y);
                    panel.clipOffset = new Vector2(x,y);
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int InitWrapView(IntPtr L)
        {
            // Wires a UT_UIScrollView at position 1: stores the template item from position 2 and
            // an optional background object from position 5 on the view, then subscribes Lua
            // functions for item updates (position 3) and item destruction (position 4). Update
            // callbacks receive the item GameObject and a 1-based index.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UT_UIScrollView scriptWarpView;
                translator.GetByType<UT_UIScrollView>(L, 1, out scriptWarpView);
                GameObject cloneitem;
                translator.GetByType<GameObject>(L, 2, out cloneitem);
                LuaFunction onUpdateItemFunction;
                translator.GetByType<LuaFunction>(L, 3, out onUpdateItemFunction);
                LuaFunction onDestroyFunction;
                translator.GetByType<LuaFunction>(L, 4, out onDestroyFunction);
                GameObject defaultItemBG = null;
                // Position 5 is optional; with four or fewer arguments mDefaultItemBG is set to
                // null, replacing any earlier value.
                if (LuaDLL.lua_gettop(L) > 4)
                {
                    translator.GetByType<GameObject>(L, 5, out defaultItemBG);
                }
                scriptWarpView.mCloneItem = cloneitem;
                scriptWarpView.mDefaultItemBG = defaultItemBG;
                // realIndex from the view is 0-based; adding 1 gives Lua's numbering, so the first
                // item arrives as 1. The handler is added with +=, so calling InitWrapView again
                // on the same view adds a second pair of handlers beside the first.
                scriptWarpView.onUpdateItem += delegate(GameObject go, int realIndex)
                {
                    if (null != onUpdateItemFunction)
                    {
                        onUpdateItemFunction.Call(go, realIndex + 1);
                    }

                };
                // Destroy callbacks receive only the GameObject being removed, with no index.
                scriptWarpView.onDestoryGo += delegate(GameObject go)
                {
                    if (null != onDestroyFunction)
                    {
                        onDestroyFunction.Call(go);
                    }
                };
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }

            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWrapViewUpdateMode(IntPtr L)
        {
            // Writes a static flag on UT_UIScrollView, so the mode applies to the type as a whole
            // rather than to one view; the bool comes from position 1 and no view argument is
            // taken.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                bool onceUpdate;
                translator.GetByType<bool>(L, 1, out onceUpdate);
                UT_UIScrollView.mUpdateOnce = onceUpdate;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int IsWrapViewInitialized(IntPtr L)
        {
            // Pushes the view's mItemLoaded flag; a nil view falls through to return 0, so Lua
            // gets no value, which reads as nil, not false.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UT_UIScrollView scriptWarpView;
                translator.GetByType<UT_UIScrollView>(L, 1, out scriptWarpView);
                if (null != scriptWarpView)
                {
                    translator.PushByType<bool>(L, scriptWarpView.mItemLoaded);
                    return 1;                    
                }                
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        /// <summary>
        /// Resizes the item count.
        /// </summary>
        /// <param name="L">L.</param>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ResizeWrapItemCount(IntPtr L)
        {
            // Passes the count at position 2 to ResizeItemCount unchanged; it is a count, not an
            // index, so no 1-based shift is applied. A nil view is ignored.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UT_UIScrollView scriptWarpView;
                translator.GetByType<UT_UIScrollView>(L, 1, out scriptWarpView);
                int itemCount;
                translator.GetByType<int>(L, 2, out itemCount);
                if (null != scriptWarpView)
                {
                    scriptWarpView.ResizeItemCount(itemCount);
                }

            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }

            return 0;
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ResetWrapItemPosition(IntPtr L)
        {
            // Forwards to the view's ResetPosition; a nil view is ignored and nothing is returned.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UT_UIScrollView scriptWarpView;
                translator.GetByType<UT_UIScrollView>(L, 1, out scriptWarpView);
                if (null != scriptWarpView)
                {
                    scriptWarpView.ResetPosition();
                }

            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int UpdateWrapItems(IntPtr L)
        {
            // Forwards to UT_UIScrollView.UpdateAllItems for the view at position 1; nil is
            // ignored. The wrapper named UpdateAllItems further down targets UIWrapContent
            // instead.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UT_UIScrollView scriptWarpView;
                translator.GetByType<UT_UIScrollView>(L, 1, out scriptWarpView);
                if (null != scriptWarpView)
                {
                    scriptWarpView.UpdateAllItems();
                }
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int FindWrapItemByIndex(IntPtr L)
        {
            // Looks up an item by row and column, both given 1-based from Lua and reduced by 1
            // before FindItem, so (1, 1) queries FindItem(0, 0). The lookup result is pushed as a
            // GameObject; a nil view returns no value.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UT_UIScrollView scriptWarpView;
                translator.GetByType<UT_UIScrollView>(L, 1, out scriptWarpView);
                int row;
                translator.GetByType<int>(L, 2, out row);
                row -= 1;
                int column;
                translator.GetByType<int>(L, 3, out column); 
                column -= 1;
                if (null != scriptWarpView)
                {
                    translator.PushByType<GameObject>(L, scriptWarpView.FindItem(row, column)); 
                    return 1;
                }
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int FindWrapItemByRealIndex(IntPtr L)
        {
            // Converts the 1-based index at position 2 to 0-based before FindRealItem: Lua index 3
            // asks for realIndex 2, matching the +1 added when the view reports realIndex to Lua
            // callbacks.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UT_UIScrollView scriptWarpView;
                translator.GetByType<UT_UIScrollView>(L, 1, out scriptWarpView);
                int realIindex;
                translator.GetByType<int>(L, 2, out realIindex);
                realIindex -= 1;
                if (null != scriptWarpView)
                {
                    translator.PushByType<GameObject>(L, scriptWarpView.FindRealItem(realIindex));
                    return 1;
                }
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddWrapItemClick(IntPtr L)
        {
            // Subscribes the Lua function at position 2 to onClickItem; it receives the clicked
            // item and its realIndex plus 1. A nil view skips the subscription without error, and
            // += lets repeated calls add more handlers.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UT_UIScrollView scriptWarpView;
                LuaFunction onClickFunction;
                translator.GetByType<UT_UIScrollView>(L, 1, out scriptWarpView);
                translator.GetByType<LuaFunction>(L, 2, out onClickFunction);
                if (null != scriptWarpView)
                {
                    scriptWarpView.onClickItem += delegate(GameObject go, int realIndex)
                    {
                        if (null != onClickFunction)
                        {
                            onClickFunction.Call(go, realIndex + 1);
                        }

                    };
                }
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddWrapItemPress(IntPtr L)
        {
            // Same as AddWrapItemClick for onPressItem, passing the item, the pressed flag and the
            // 1-based index, in that order.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UT_UIScrollView scriptWarpView;
                LuaFunction onPressFunction;
                translator.GetByType<UT_UIScrollView>(L, 1, out scriptWarpView);
                translator.GetByType<LuaFunction>(L, 2, out onPressFunction);
                if (null != scriptWarpView)
                {
                    scriptWarpView.onPressItem += delegate(GameObject go, bool isPressed, int realIndex)
                    {
                        if (null != onPressFunction)
                        {
                            onPressFunction.Call(go, isPressed, realIndex + 1);
                        }

                    };
                }
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddWrapItemLongPress(IntPtr L)
        {
            // Subscribes to onLongPressItem, passing the item and its 1-based index with the same
            // shift as the click handler.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UT_UIScrollView scriptWarpView;
                translator.GetByType<UT_UIScrollView>(L, 1, out scriptWarpView);
                LuaFunction func;
                translator.GetByType<LuaFunction>(L, 2, out func);
                if (null != scriptWarpView)
                {
                    scriptWarpView.onLongPressItem += delegate(GameObject go, int realIndex)
                    {
                        if (null != func)
                        {
                            func.Call(go, realIndex + 1);
                        }

                    };
                }
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int MoveWrapToItem(IntPtr L)
        {
            // Scrolls the wrap view to the row given 1-based at position 2 (row 1 becomes
            // MoveTo(0, …)), with the bool at position 3 passed as MoveTo's second argument. There
            // is no null test, so a nil view throws and is reported through reportException.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UT_UIScrollView scriptWarpView;
                translator.GetByType<UT_UIScrollView>(L, 1, out scriptWarpView);
                int row;
                translator.GetByType<int>(L, 2, out row);
                row = row - 1;
                bool isInit;
                translator.GetByType<bool>(L, 3, out isInit);
                scriptWarpView.MoveTo(row, isInit);
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int InitWrapContent(IntPtr L)
        {
            // Builds the children of a UIWrapContent: clones the template at position 2 under the
            // GameObject at position 1, routes clicks, long presses and presses on the clones to
            // the Lua functions at positions 5 to 7, installs the initialize callback from
            // position 4, enables the component and returns the number of clones made. Optional
            // strings from position 8 on name descendants of each clone that receive the handlers
            // instead of the clone root.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                UIWrapContent uw = go.GetComponent<UIWrapContent>();
                // A GameObject without UIWrapContent returns with no result before any argument
                // past position 1 is read and before minIndex is touched.
                if (uw == null)
                {
                    return 0;
                }
                //启用滚动的同时支持负数索引
                uw.minIndex = -1;
                GameObject cloneitem;
                translator.GetByType<GameObject>(L, 2, out cloneitem);
                int createcount;
                translator.GetByType<int>(L, 3, out createcount);
                LuaFunction onInitFunction;
                translator.GetByType<LuaFunction>(L, 4, out onInitFunction);
                LuaFunction onClickFunction;
                translator.GetByType<LuaFunction>(L, 5, out onClickFunction);
                LuaFunction onLongPressFunction;
                translator.GetByType<LuaFunction>(L, 6, out onLongPressFunction);
                LuaFunction onPressFunction;
                translator.GetByType<LuaFunction>(L, 7, out onPressFunction);
                // The requested count is rounded down to a whole multiple of uw.itemCount by
                // integer division: 10 requested with itemCount 3 gives 10 / 3 = 3, times 3 = 9
                // clones, and any request below itemCount gives 0. An itemCount of 0 throws
                // DivideByZeroException, reported through reportException after minIndex has
                // already been set to -1.
                createcount = (createcount / uw.itemCount) * uw.itemCount;

                // Each handler asks the component at event time which row and column the clone
                // holds, and passes them to Lua exactly as FindChildIndex returns them, without
                // the +1 shift used by the UT_UIScrollView wrappers. The click handler also passes
                // the name of the object actually clicked, which can be a named descendant rather
                // than the clone.
                UIEventListener.ObjectDelegate onClick =delegate (GameObject parent,GameObject go)
                {
                    if(null != onClickFunction)
                    {   
                        int row;
                        int column;
                        uw.FindChildIndex(parent, out row, out column);                      
                        onClickFunction.Call(row, column, go.name);
                    }
                };

                // Long-press handler: same row and column lookup, called with no name.
                UIEventListener.VoidDelegate onLongPress = delegate(GameObject parent)
                {
                    if(null != onLongPressFunction)
                    {           
                        int row;
                        int column;
                        uw.FindChildIndex(parent, out row, out column);  
                        onLongPressFunction.Call(row, column);
                    }
                };

                // Press handler: passes the pressed state after row and column.
                UIEventListener.BoolDelegate onPress = delegate(GameObject parent, bool state)
                {
                    if(null != onPressFunction)
                    {           
                        int row;
                        int column;
                        uw.FindChildIndex(parent, out row, out column);  
                        onPressFunction.Call(row, column, state);
                    }
                };
                // The template is activated before cloning and deactivated again after the loop,
                // so each clone starts active while the template ends hidden.
                cloneitem.SetActive(true);
                //生成child
                for (int i = 0; i < createcount; i++)
                {
                    // tempgo is declared inside the loop body, so every closure below captures its
                    // own clone; the handlers pass that clone, not the clicked descendant, to
                    // FindChildIndex.
                    GameObject tempgo = NGUITools.AddChild(go, cloneitem);
                    //FindTargetInChildrenWithName不能搜索无效的对象要改用先激活对象再查找
                    //cloneitem是个无效目标无法查找所以用NGUITools.AddChild重新克隆一个
                    if (LuaDLL.lua_gettop(L) > 7)
                    {
                        // The arguments from position 8 to the top are read again for every clone;
                        // a nil name is skipped, and a name not found under the clone gets no
                        // handler.
                        for (int j = 8; j <= LuaDLL.lua_gettop(L); j++)
                        {
                            string name;
                            translator.GetByType<string>(L, j, out name);
                            if (name != null)
                            {
                                GameObject childGo = UnityTools.FindRecursive(tempgo, name);
                                if (null != childGo)
                                {
                                    // onClick is added with +=, while onLongPress below is
                                    // assigned, replacing any long-press handler already on that
                                    // descendant. This branch attaches no press handler, so the
                                    // function at position 7 is used only when no names are given.
                                    UIEventListener.Get(childGo).onClick += delegate(GameObject o){
                                        onClick(tempgo, o);
                                    };
                                    UIEventListener.Get(childGo).onLongPress = delegate(GameObject o){
                                        onLongPress(tempgo);
                                    };
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without names, the clone root gets all three handlers; click adds to any
                        // existing handler, long press and press replace theirs.
                        UIEventListener.Get(tempgo).onClick += delegate(GameObject o){
                            onClick(tempgo, o);
                        };
                        UIEventListener.Get(tempgo).onLongPress = delegate(GameObject o){
                            onLongPress(tempgo);
                        };
                        UIEventListener.Get(tempgo).onPress = delegate(GameObject o, bool state){
                            onPress(tempgo, state);
                        };
                    }
                }
                // Assigning onInitializeItem replaces any earlier handler, including ones chained
                // by ListenerForWrapContent_OnInitializeItem, so that wrapper has to be called
                // after this one to keep its callback. wrapIndex and realIndex reach Lua
                // unchanged.
                uw.onInitializeItem = delegate(GameObject goo, int wrapIndex, int realIndex)
                {
                    if (null != onInitFunction && 0 < onInitFunction.GetHashCode())
                    {
                            onInitFunction.Call(goo, wrapIndex, realIndex);
                    }
                };
                // The component is enabled only after the clones and callbacks exist, and the
                // clone count pushed below lets Lua know how many items were actually built after
                // rounding.
                uw.enabled = true;
                cloneitem.SetActive(false);
                LuaDLL.lua_pushinteger(L, createcount);
                return 1;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int InitNewWrapContent(IntPtr L)
        {
            // Attaches a refresh callback to the UINewWrapContent of the GameObject at position 2
            // and enables the component. The Lua table at position 1 is passed back as the
            // callback's first argument, ahead of the item, wrapIndex and realIndex, so a Lua
            // function defined with a colon receives it as self.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaTable table;
                translator.GetByType<LuaTable>(L, 1, out table);

                GameObject go;
                translator.GetByType<GameObject>(L, 2, out go);
                LuaFunction refreshCallback;
                translator.GetByType<LuaFunction>(L, 3, out refreshCallback);
                UINewWrapContent uw = go.GetComponent<UINewWrapContent>();
                // A GameObject without UINewWrapContent returns quietly and the component stays as
                // it was.
                if (uw == null)
                {
                    return 0;
                }

                // Assignment replaces any previous initialize handler on this component; the
                // indices are passed without any shift.
                uw.onInitializeItem = delegate(GameObject goo, int wrapIndex, int realIndex)
                {
                    if (null != refreshCallback && 0 < refreshCallback.GetHashCode())
                    {
                        refreshCallback.Call(table, goo, wrapIndex, realIndex);
                    }
                };
                uw.enabled = true;
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 设置WrapContent的容量
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWrapContentCapacity(IntPtr L)
        {
            // Resizes the index range of a UIWrapContent to fit count items, growing toward
            // negative indices: maxIndex is fixed at 0 and minIndex goes down one step for each
            // row of itemCount items.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                UIWrapContent uw = go.GetComponent<UIWrapContent>();
                if (uw == null)
                {
                    return 0;
                }
                int count;
                translator.GetByType<int>(L, 2, out count);

                // count * 1d forces floating division so Math.Ceiling counts a partly filled row:
                // count 10 with itemCount 3 gives ceil(3.33) = 4 rows and minIndex 1 - 4 = -3,
                // covering indexes -3 to 0.
                int minIndex = 1 -  (int)Math.Ceiling(count * 1d / uw.itemCount);
                // Small counts would give 0 or 1 (count 0 gives 1 - 0 = 1, count 3 gives 1 - 1 =
                // 0), so minIndex is capped at -1, the same value InitWrapContent sets.
                if (minIndex > -1) minIndex = -1;
                // isLess is true when the new minIndex is higher than the old one, that is, the
                // range shrank: going from -5 to -3 gives -3 > -5. Only then is WrapContent run
                // before child positions are reset.
                bool isLess = minIndex > uw.minIndex;
                uw.minIndex = minIndex;
                uw.maxIndex = 0;

                // Disabling before and enabling after brackets WrapContent and
                // ResetChildPositions; the component ends enabled whatever its earlier state was.
                uw.enabled = false;
                if(isLess)
                {
                    uw.WrapContent();
                }
                uw.ResetChildPositions();
                uw.enabled = true;
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int UpdateAllItems(IntPtr L)
        {
            // Forwards to UIWrapContent.UpdateAllItems on the GameObject at position 1; a missing
            // component is a no-op.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                UIWrapContent uw = go.GetComponent<UIWrapContent>();
                if (uw == null)
                {
                    return 0;
                }
                uw.UpdateAllItems();
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int UpdateAllItemsNew(IntPtr L)
        {
            // UINewWrapContent counterpart of UpdateAllItems, for components set up by
            // InitNewWrapContent; a missing component is a no-op.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                UINewWrapContent uw = go.GetComponent<UINewWrapContent>();
                if (uw == null)
                {
                    return 0;
                }
                uw.UpdateAllItems();
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ReInitializeWrapContent(IntPtr L)
        {
            // Forwards to the component's ReInitialze method; no argument beyond the GameObject is
            // read, and a missing UIWrapContent returns quietly.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                UIWrapContent uw = go.GetComponent<UIWrapContent>();
                if (uw == null)
                {
                    return 0;
                }
                uw.ReInitialze();
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }
        /// <summary>
        /// 设置最小索引
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWrapContentMinIndex(IntPtr L)
        {
            // Writes minIndex directly on the UIWrapContent passed at position 1, with no null
            // test, no cap and no repositioning, unlike SetWrapContentCapacity, which derives the
            // value and then resets child positions.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIWrapContent uw;
                translator.GetByType<UIWrapContent>(L, 1, out uw);
                int minIndex;
                translator.GetByType<int>(L, 2, out minIndex);
                uw.minIndex = minIndex;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }
        /// <summary>
        /// 设置最大索引
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWrapContentMaxIndex(IntPtr L)
        {
            // Writes maxIndex directly; SetWrapContentCapacity sets it back to 0, so calling that
            // wrapper afterwards discards this value.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIWrapContent uw;
                translator.GetByType<UIWrapContent>(L, 1, out uw);
                int maxIndex;
                translator.GetByType<int>(L, 2, out maxIndex);
                uw.maxIndex = maxIndex;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }
        /// <summary>
        /// 设置数量
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetWrapContentItemCount(IntPtr L)
        {
            // Sets itemCount, the divisor InitWrapContent and SetWrapContentCapacity use for
            // rounding and row counting, so a change here affects the results of their later
            // calls.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIWrapContent uw;
                translator.GetByType<UIWrapContent>(L, 1, out uw);
                int itemCount;
                translator.GetByType<int>(L, 2, out itemCount);
                uw.itemCount = itemCount;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetSpringPanelStrength(IntPtr L)
        {
            // Sets the strength of the SpringPanel at position 1 from the number at position 2; a
            // nil panel throws and is reported.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                SpringPanel sp;
                translator.GetByType<SpringPanel>(L, 1, out sp);
				float strength;
                translator.GetByType<float>(L, 2, out strength);
                sp.strength = strength;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetSpringPanelTargetPos(IntPtr L)
        {
            // Builds the SpringPanel target from three numbers at positions 2 to 4 and assigns it
            // as a Vector3.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                SpringPanel sp;
                translator.GetByType<SpringPanel>(L, 1, out sp);
				float x;
                translator.GetByType<float>(L, 2, out x);
                float y;
                translator.GetByType<float>(L, 3, out y);
                float z;
                translator.GetByType<float>(L, 4, out z);
                sp.target = new Vector3(x,y,z);
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
            return 0;
        }

        /// <summary>
        /// 注册初始化函数
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ListenerForWrapContent_OnInitializeItem(IntPtr L)
        {
            // Chains another Lua initialize callback onto the UIWrapContent at position 1 with +=,
            // so it runs alongside the one InitWrapContent assigned, provided it is registered
            // after that assignment. Indices go to Lua unchanged, behind the same positive
            // GetHashCode test.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIWrapContent uw;
                translator.GetByType<UIWrapContent>(L, 1, out uw);
                LuaFunction onInitFunction;
                translator.GetByType<LuaFunction>(L, 2, out onInitFunction);

                uw.onInitializeItem += delegate(GameObject go, int wrapIndex, int realIndex)
                {
                    if (null != onInitFunction && 0 < onInitFunction.GetHashCode())
                    {
                        onInitFunction.Call(go, wrapIndex, realIndex);
                    }
                };

                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetTexture2DSize(IntPtr L)
        {
            // Returns the pixel width and height of the UITexture's main texture as two numbers.
            // The as-cast gives null when the texture is not a Texture2D, for example a
            // RenderTexture, or when none is set, and then nothing is returned.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UITexture uiTexture;
                translator.GetByType<UITexture>(L, 1, out uiTexture);

                Texture2D texture = uiTexture.mainTexture as Texture2D;
                if (null != texture)
                {
                    LuaDLL.lua_pushnumber(L, texture.width);
                    LuaDLL.lua_pushnumber(L, texture.height);
                    return 2;
                }
                else
                {
                    return 0;
                }
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 设置Texture
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetUITexture(IntPtr L)
        {
            // Assigns a Texture object from Lua to the UITexture at position 1; if either value is
            // nil the call does nothing.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UITexture uitexture;
                translator.GetByType<UITexture>(L, 1, out uitexture);
                Texture texture;
                translator.GetByType<Texture>(L, 2, out texture);

                if (uitexture != null && texture != null)
                {
                    uitexture.mainTexture = texture;

                    //尝试锁定宽度，按比例缩放
                    if (LuaDLL.lua_gettop(L) >= 3)
                    {
                        bool bMakePixelPerfect = true;
                        translator.GetByType<bool>(L, 3, out bMakePixelPerfect);

                        // MakePixelPerfect resizes the widget to the texture; it runs only when
                        // position 3 is present and true, so a two-argument call keeps the
                        // widget's current size.
                        if (bMakePixelPerfect)
                        {
                            uitexture.MakePixelPerfect();
                        }
                    }    
                    return 0;
                }
                else
                {
                    return 0;
                }
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 设置MainTexture
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetUIMainTexture(IntPtr L)
        {
            // Like SetUITexture but takes a resource path at position 2 and assigns whatever
            // ResourceMgr.SyncLoadTexture returns for it; a nil path or nil texture component does
            // nothing.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UITexture uitexture;
                translator.GetByType<UITexture>(L, 1, out uitexture);
                string szTexturePath;
                translator.GetByType<string>(L, 2, out szTexturePath);
               
                if (uitexture != null && szTexturePath != null)
                {
                    uitexture.mainTexture = ResourceMgr.SyncLoadTexture(szTexturePath, true);

                    //尝试锁定宽度，按比例缩放
                    if (LuaDLL.lua_gettop(L) >= 3)
                    {
                        bool bMakePixelPerfect = true;
                        translator.GetByType<bool>(L, 3, out bMakePixelPerfect);

                        // Same optional pixel-perfect step as SetUITexture, read from position 3
                        // only when it is present.
                        if (bMakePixelPerfect)
                        {
                            uitexture.MakePixelPerfect();
                        }
                    }
                    return 0;
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetAlpha(IntPtr L)
        {
            // Applies one alpha to every active UIWidget under the GameObject at position 1,
            // itself included, and to the m_fAlpha field of every active CPWidgetAlphaController
            // there. GetComponentsInChildren without arguments skips inactive objects, so widgets
            // under hidden children keep their old alpha and show it when reactivated.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject obj;
                translator.GetByType<GameObject>(L, 1, out obj);
                float alpha;
                translator.GetByType<float>(L, 2, out alpha);
                // The null test comes after the alpha is read, so a nil object returns with no
                // error.
                if (obj == null)
                {
                    return 0;
                }
                UIWidget[] ws = obj.GetComponentsInChildren<UIWidget>();
                for (int i = 0; i < ws.Length; i++)
                {
                    ws[i].alpha = alpha;
                }

                CPWidgetAlphaController[] corrective_ws = obj.GetComponentsInChildren<CPWidgetAlphaController>();
                for (int i = 0; i < corrective_ws.Length; i++)
                {
                    corrective_ws[i].m_fAlpha = alpha;
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 设置UITexture的UV
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetUITextureUV(IntPtr L)
        {
            // Moves only the offset of the UITexture's uvRect to (x, y) from positions 2 and 3,
            // keeping the current width and height: an existing rect (0, 0, 0.5, 1) with x 0.5 and
            // y 0 becomes (0.5, 0, 0.5, 1), showing the right half of the texture.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UITexture uitexture;
                translator.GetByType<UITexture>(L, 1, out uitexture);

                if (uitexture == null)
                {
                    return 0;
                }

                float x;
                float y;
                translator.GetByType<float>(L, 2, out x);
                translator.GetByType<float>(L, 3, out y);
                uitexture.uvRect = new Rect(x, y, uitexture.uvRect.width, uitexture.uvRect.height);

                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetGray(IntPtr L)
        {
            // Tints every active UIWidget under the object grey (0.5) or white. A three-component
            // Color has alpha 1, so this also sets each widget fully opaque and discards any other
            // tint; SetGreyed below writes the Greyed property instead of the color.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObj;
                translator.GetByType<GameObject>(L, 1, out gameObj);
                bool isGray;
                translator.GetByType<bool>(L, 2, out isGray);                
                UIWidget[] widgets = gameObj.GetComponentsInChildren<UIWidget>();
                if (null != widgets)
                {
                    for (int i = 0; i < widgets.Length; i++)
                    {
                        if (isGray)
                        {
                            widgets[i].color = new Color(0.5f, 0.5f, 0.5f);
                        }
                        else
                        {
                            widgets[i].color = new Color(1.0f, 1.0f, 1.0f);
                        }
                    }
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetGreyed(IntPtr L)
        {
            // Sets the Greyed property on every widget found by GetComponentsInChildren, so
            // widgets under inactive children are left as they are.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObj;
                translator.GetByType<GameObject>(L, 1, out gameObj);
                bool isGray;
                translator.GetByType<bool>(L, 2, out isGray);    
                UIWidget[] widgets = gameObj.GetComponentsInChildren<UIWidget>();
                if (null != widgets)
                {
                    for (int i = 0; i < widgets.Length; i++)
                    {
                        widgets[i].Greyed  = isGray; 
                    }
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 设置Label的渐变字颜色
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetLabelColorText(IntPtr L)
        {
            // Sets a label's three gradient colors from nine numbers at positions 3 to 11, read as
            // top, middle and bottom RGB triples, each with alpha 1. A type of 3 selects the
            // three-color gradient and any other value selects two; applyGradient itself is not
            // changed here.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UILabel uilabel;
                translator.GetByType<UILabel>(L, 1, out uilabel);
                // A nil label skips everything, including reading the remaining arguments, and
                // returns no result.
                if (null != uilabel)
                {
                    int type;
                    translator.GetByType<int>(L, 2, out type);
                   
                    float r, g, b,r1,g1,b1,r2,g2,b2;               
                    translator.GetByType<float>(L, 3, out r);
                    translator.GetByType<float>(L, 4, out g);
                    translator.GetByType<float>(L, 5, out b);
                    translator.GetByType<float>(L, 6, out r1);
                    translator.GetByType<float>(L, 7, out g1);
                    translator.GetByType<float>(L, 8, out b1);
                    translator.GetByType<float>(L, 9, out r2);
                    translator.GetByType<float>(L, 10, out g2);
                    translator.GetByType<float>(L, 11, out b2);
                    uilabel.gradientTop = new Color(r, g, b);
                    uilabel.gradientMiddle = new Color(r1, g1, b1);
                    uilabel.gradientBottom = new Color(r2, g2, b2);

                    if (type==3)
                    {
                        uilabel.applyMiddleGradient = UILabel.GradientType.Three;
                    }
                    else
                    {
                        uilabel.applyMiddleGradient = UILabel.GradientType.Two;
                    }
                }               
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetLabelGradientColor(IntPtr L)
        {
            // Turns on the label's gradient and sets its colors from hex strings, each parsed from
            // offset 0 by NGUIText.ParseColor24 as six RRGGBB digits. Type 2 sets top and bottom
            // with a two-color gradient, type 3 also reads a fifth string and selects three
            // colors, and any other type sets only the top color. The body has no try/catch, so an
            // error such as a nil label is not passed through throwError.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            UILabel uilabel;
            translator.GetByType<UILabel>(L, 1, out uilabel);
            int type;
            translator.GetByType<int>(L, 2, out type);
            string topHex;
            translator.GetByType<string>(L, 3, out topHex);
            string bottomHex;
            translator.GetByType<string>(L, 4, out bottomHex);
          
            uilabel.applyGradient = true;
            uilabel.gradientTop = NGUIText.ParseColor24(topHex, 0);
            if(type == 2)
            {
                uilabel.applyMiddleGradient = UILabel.GradientType.Two; 
                uilabel.gradientBottom = NGUIText.ParseColor24(bottomHex, 0);
            }
            if(type == 3)
            {
                string middleHex;
                translator.GetByType<string>(L, 5, out middleHex);
                uilabel.applyMiddleGradient = UILabel.GradientType.Three; 
                uilabel.gradientMiddle = NGUIText.ParseColor24(bottomHex, 0);
                uilabel.gradientBottom = NGUIText.ParseColor24(middleHex, 0);
            }
            return 0;
        }
        /// <summary>
        /// 获取Widget的宽度和高度
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetWidgetSize(IntPtr L)
        {
            // Returns the widget's localSize as two numbers, x then y; a GameObject without
            // UIWidget returns nothing, and a nil GameObject throws and is reported.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                UIWidget widget = go.GetComponent<UIWidget>();
                if (null != widget)
                {
                    LuaDLL.lua_pushnumber(L, widget.localSize.x);
                    LuaDLL.lua_pushnumber(L, widget.localSize.y);
                    return 2;
                }
                else
                {
                    return 0;
                }
              
            }
            catch (System.Exception e)
            {
                translator.throwError(L,e);
	            return 0;
            }
        }
        /// <summary>
        /// 设置Widget的宽度和高度
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetWidgetSize(IntPtr L)
        {
            // Sets the UIWidget width and height from integers at positions 2 and 3; a missing
            // widget is ignored, while a nil GameObject throws in GetComponent and is reported.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                int width;
                translator.GetByType<int>(L, 2, out width);
                int height;
                translator.GetByType<int>(L, 3, out height);
                UIWidget widget = go.GetComponent<UIWidget>();
                if (null != widget)
                {
                    widget.width = width;
                    widget.height = height;
                }

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L,e);
	            return 0;
            }
        }
        /// <summary>
        /// 设置Widget的显示优先级
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetWidgetDepth(IntPtr L)
        {
            // Sets one widget's depth, which orders it among widgets drawn by the same panel; both
            // a nil object and a missing widget are ignored.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                int depth;
                translator.GetByType<int>(L, 2, out depth);
                if (null != go)
                {
                    UIWidget widget = go.GetComponent<UIWidget>();
                    if (null != widget)
                    {
                       widget.depth = depth;
                    }
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }
        /// <summary>
        /// 强制设置进度条的刻度
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetProgressValue(IntPtr L)
        {
            // Calls UIProgressBar.ForceSetValue with the number at position 2; a missing bar is
            // ignored.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                float val;
                translator.GetByType<float>(L, 2, out val);
                UIProgressBar script = go.GetComponent<UIProgressBar>();
                if (null != script)
                {
                    script.ForceSetValue(val);
                }
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L,e);
	            return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetPixelByUV(IntPtr L)
        {
            // Samples the UITexture's main texture with bilinear filtering at normalized
            // coordinates u and v from positions 2 and 3 and returns the Color. Unity's
            // GetPixelBilinear needs a readable texture and throws otherwise, and a main texture
            // that is not a Texture2D leaves texture null; either error goes to throwError.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UITexture uiTexture;
                translator.GetByType<UITexture>(L, 1, out uiTexture);
                float u;
                float v;
                translator.GetByType<float>(L, 2, out u);
                translator.GetByType<float>(L, 3, out v);
                if (null != uiTexture)
                {
                    Texture2D texture = uiTexture.mainTexture as Texture2D;
                    translator.PushByType<Color>(L, texture.GetPixelBilinear(u, v));
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (System.Exception e)
            {
                translator.throwError(L,e);
	            return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetEnableUIRendering(IntPtr L)
        {
            // Sets both the Camera and the UICamera component on the object tagged "UICamera" to
            // the bool at position 1, so while disabled the UI is neither drawn nor handled as
            // input; SetUICameraEnable changes only the input side.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                bool isEnable;
                translator.GetByType<bool>(L, 1, out isEnable);
                // Unity throws when the tag is not defined, which is reported through throwError;
                // a defined tag with no object gives null and the call does nothing.
                GameObject uiCameraObj = GameObject.FindGameObjectWithTag("UICamera");
                if (null != uiCameraObj)
                {
                    Camera uicamera = uiCameraObj.GetComponent<Camera>();
                    if (null != uicamera)
                    {
                        uicamera.enabled = isEnable;
                    }
                    UICamera script = uiCameraObj.GetComponent<UICamera>();
                    if (null != script)
                    {
                        script.enabled = isEnable;
                    }
                }

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        //获取屏幕宽,高
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetScreenSize(IntPtr L)
        {
            // Returns Screen.width and Screen.height, the current screen size in pixels, pushed as
            // two floats.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                translator.PushByType<float>(L, Screen.width);
                translator.PushByType<float>(L, Screen.height);
                return 2;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }

        }

        //自动根据选中的3D对象移动UIWidget，此函数记录的对象在切换场景时会自动还原
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetUIPosFrom3DPos(IntPtr L)
        {
            // Places a UI object over a 3D object once per call: the target's world position,
            // raised by offsetY, is projected to the screen by the main camera and back into world
            // space by the game's UI camera, and the UI object moves there if the point lies
            // inside the bounds. Returns true when it moved and false otherwise.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject selectedObj;
                translator.GetByType<GameObject>(L, 1, out selectedObj);
                GameObject uiObj;
                translator.GetByType<GameObject>(L, 2, out uiObj);
                float offsetY;
                translator.GetByType<float>(L, 3, out offsetY);
                float clampX;
                translator.GetByType<float>(L, 4, out clampX);
                float clampZ;
                translator.GetByType<float>(L, 5, out clampZ);


                // Any missing piece returns false without moving anything: no current UI camera or
                // a disabled one, no main camera, a nil or inactive target, or a nil UI object.
                // activeSelf looks only at the target's own flag, so a target under an inactive
                // parent still passes.
                if ((null == UICamera.currentCamera) || (UICamera.currentCamera.enabled) == false || null == Camera.main || null == selectedObj || selectedObj.activeSelf == false ||   null == uiObj)
                {
                    translator.PushByType<bool>(L, false);    
                    return 1;
                }

                //1.Screen Point = < value.x * camera rect width + camera rect x , value.y * camera rect height + camera rect y >
                Vector3 hudPos = selectedObj.transform.position;
                hudPos.y += offsetY;
                Vector3 screenPos = Camera.main.WorldToScreenPoint(hudPos);
                // The conversion back uses Game.Instance().UiCamera, while the test above looks at
                // UICamera.currentCamera; both have to be available for the call to work.
                Vector3 uiV3 = Game.Instance().UiCamera.ScreenToWorldPoint(screenPos);
                bool isInCamera = false;
                // x and y share the bound clampX and z must lie between 0 and clampZ: with clampX
                // 1 and clampZ 10, a point at (0.4, -0.2, 5) passes and the object moves to (0.4,
                // -0.2, 1), while (1.3, 0, 5) fails and the object stays where it was.
                if (uiV3.x > clampX || uiV3.y > clampX || uiV3.x < -clampX || uiV3.y < -clampX || uiV3.z > clampZ || uiV3.z < 0)
                {
                    isInCamera = false;
                }
                else
                {
                    isInCamera = true;
                    // Only the world x and y are copied; z is set to 1 in world space.
                    uiObj.transform.position = new Vector3(uiV3.x, uiV3.y, 1);     
                }

                translator.PushByType<bool>(L, isInCamera);
                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        //自动根据选中的3D对象移动UIWidget,提供延时处理功能防止目标模型还未加载完毕引起跳动
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddSetUIPosFrom3DPos(IntPtr L)
        {
            // Hands the follow work to a UINameManage component on the 3D object rather than
            // moving anything in this call, passing offsetY, clampX, depth, delay, update count,
            // scale ratio and parent name read from positions 3 to 9. Returns true once the data
            // is set, false when either object is nil.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject selectedObj;
                translator.GetByType<GameObject>(L, 1, out selectedObj);
                GameObject uiObj;
                translator.GetByType<GameObject>(L, 2, out uiObj);
                float offsetY;
                translator.GetByType<float>(L, 3, out offsetY);
                float clampX;
                translator.GetByType<float>(L, 4, out clampX);
                int depth;                
                translator.GetByType<int>(L, 5, out depth);
                long delayTime;                
                translator.GetByType<long>(L, 6, out delayTime);
                int updateCount;                
                translator.GetByType<int>(L, 7, out updateCount);
                float scaleRational;
                translator.GetByType<float>(L, 8, out scaleRational);
                string parentName;                
                translator.GetByType<string>(L, 9, out parentName);

                if (null == selectedObj || null == uiObj)
                {
                    translator.PushByType<bool>(L, false);    
                    return 1;
                }

                // An existing UINameManage is reused, so repeated calls on the same object go to
                // one component instead of adding another.
                UINameManage uiCom= selectedObj.GetComponent<UINameManage>();
                if(null == uiCom)
                {
                    uiCom = selectedObj.AddComponent<UINameManage>();
                }
                if(depth == 1)
                {
                    Debug.Log(selectedObj); 
                }
                uiCom.SetData(delayTime, depth, uiObj, offsetY, clampX, updateCount, scaleRational, parentName);
                
                translator.PushByType<bool>(L, true); 
                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        //添加一个ui texture控件并选择渲染模式
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddUITexture(IntPtr L)
        {
            // Creates a child GameObject named by position 5 under the parent at position 1, adds
            // a UITexture, loads the asset at position 6 with the unlit transparent colored
            // material type, sizes it with MakePixelPerfect and places it at (x, y, z) in the
            // parent's local space. Nothing is returned to Lua.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject parentObj;
                translator.GetByType<GameObject>(L, 1, out parentObj);
                if (null == parentObj)
                {
                    // A nil parent returns before anything is created.
                    return 0;
                }
                float x;
                translator.GetByType<float>(L, 2, out x);
                float y;
                translator.GetByType<float>(L, 3, out y);
                float z;
                translator.GetByType<float>(L, 4, out z);
                String name;
                translator.GetByType<String>(L, 5, out name);
                String assertPath;
                translator.GetByType<String>(L, 6, out assertPath);


                GameObject go = new GameObject();

                if (null == go)
                {
                    return 0;
                }

                // Parenting comes before localPosition is set so the coordinates are relative to
                // the parent; assigning transform.parent keeps the world transform, and localScale
                // is not reset in this wrapper.
                go.transform.parent = parentObj.transform;
                go.name = name;
                // Cameras select what they draw by layer, so the child takes the parent's layer to
                // be drawn by the same camera.
                go.layer = parentObj.layer;

                UITexture script = go.AddComponent<UITexture>();

                RenderUtility.LoadUITexture(script, assertPath, RenderUtility.MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED, null, false);

                script.MakePixelPerfect();

                go.transform.localPosition = new Vector3(x, y, z);

                return 0; 
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddUILabel(IntPtr L)
        {
            // Creates a GameObject with a UILabel, optionally under a parent, sets its font from
            // UIFontPool.GetFont(font_path), its size, depth and text, makes it pixel-perfect and
            // returns the UILabel. Positions 2 to 9 are x, y, z, font size, depth, name, text and
            // font path.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject parentObj;
                translator.GetByType<GameObject>(L, 1, out parentObj);
                float x;
                translator.GetByType<float>(L, 2, out x);
                float y;
                translator.GetByType<float>(L, 3, out y);
                float z;
                translator.GetByType<float>(L, 4, out z);
                int size;
                translator.GetByType<int>(L, 5, out size);
                int depth;
                translator.GetByType<int>(L, 6, out depth);
                String name;
                translator.GetByType<String>(L, 7, out name); 
                String strText;
                translator.GetByType<String>(L, 8, out strText); 
                String font_path;
                translator.GetByType<String>(L, 9, out font_path); 
               
                GameObject go = new GameObject();

                if (null == go)
                {
                    return 0;
                }
                go.name = name;
                // Without a parent the object stays at the scene root on its default layer, and
                // the position set below is then a world position.
                if (null != parentObj)
                {
                    go.transform.parent = parentObj.transform;
                    go.layer = parentObj.layer;
                }

                go.transform.localPosition = new Vector3(x, y, z);

                UILabel script = go.AddComponent<UILabel>(); 
               
                if (null != script)
                {
                    script.trueTypeFont =  UIFontPool.GetFont(font_path); 
                    script.fontSize = size;
                    script.depth = depth;
                    script.text = strText;

                    //设置显示规则
                    script.MakePixelPerfect();
                }

                // The label component is returned, not its GameObject.
                translator.PushByType<UILabel>(L, script);

                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddGameObject(IntPtr L)
        {
            // Creates an empty named GameObject, optionally parented and given the parent's layer,
            // at local position (x, y, z) with scale 1, and returns it to Lua.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject parentObj;
                translator.GetByType<GameObject>(L, 1, out parentObj);
                float x;
                translator.GetByType<float>(L, 2, out x);
                float y;
                translator.GetByType<float>(L, 3, out y);
                float z;
                translator.GetByType<float>(L, 4, out z);
                String name;
                translator.GetByType<String>(L, 5, out name); 
              
                GameObject go = new GameObject();

                if (null == go)
                {
                    return 0;
                }
                go.name = name;
                if (null != parentObj)
                {
                    go.transform.parent = parentObj.transform;
                    go.layer = parentObj.layer;
                }

                go.transform.localPosition = new Vector3(x, y, z);
                // Assigning transform.parent keeps the world transform, so under a parent scaled
                // by 2 the kept world scale of 1 would leave localScale at 0.5; setting it to 1
                // makes the child take on the parent's scale.
                go.transform.localScale = new Vector3(1, 1, 1);

                translator.PushByType<GameObject>(L, go);

                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetMaterialShader(IntPtr L)
        {
            // Replaces the material of the first Renderer found on the object or its active
            // children with a new Material that uses the shader named at position 3 and the
            // texture loaded from the path at position 2. A missing renderer or a texture that
            // fails to load leaves the renderer unchanged.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject gameObj;
                translator.GetByType<GameObject>(L, 1, out gameObj);
                String assertPath;
                translator.GetByType<String>(L, 2, out assertPath);
                String shaderName;
                translator.GetByType<String>(L, 3, out shaderName); 

                UnityEngine.Renderer render = gameObj.GetComponentInChildren<UnityEngine.Renderer>();

                if(null == render)
                {
                    return 0;
                }

                Texture texture = ResourceMgr.SyncLoadTexture(assertPath, true);

                if(null != texture)
                {
                    // A new Material is created on each call and set as sharedMaterial, so only
                    // this renderer is affected and its previous material is replaced rather than
                    // edited.
                    Material new_mat = new Material(Shader.Find(shaderName));
                    new_mat.mainTexture = texture;

                    render.sharedMaterial = new_mat;
                }

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// 设置眼睛开关贴图选择状态
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetBtnScaleSelectedState(IntPtr L)
        {
            // Sets isSelected on the UIButtonScale passed at position 1; a nil component throws
            // and is reported.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIButtonScale btnScale;
                translator.GetByType<UIButtonScale>(L, 1, out btnScale);
                bool selected;
                translator.GetByType<bool>(L, 2, out selected);
                btnScale.isSelected = selected; 
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// 设置UIWidget的颜色
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetUIColor(IntPtr L)
        {
            // Sets a widget's RGB from positions 2 to 4 and, when the number at position 5 is
            // above 0, its alpha. new Color(r, g, b) carries alpha 1, so a of 0 or below leaves
            // the widget opaque: a = 0.5 gives alpha 0.5, a = 0 gives alpha 1.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIWidget widget;
                translator.GetByType<UIWidget>(L, 1, out widget);
                float r;
                translator.GetByType<float>(L, 2, out r);
                float g;
                translator.GetByType<float>(L, 3, out g);
                float b;
                translator.GetByType<float>(L, 4, out b);
                float a;
                translator.GetByType<float>(L, 5, out a);

                widget.color = new Color(r, g, b);

                if (a > 0)
                {
                    widget.alpha = a;
                }

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        /// <summary>
        /// 设置UIWidget的颜色 []
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetUIHexColor(IntPtr L)
        {
            // Picks the parser by string length: six hex digits go through ParseColor24 as RRGGBB
            // with alpha 1, eight through ParseColor32 as RRGGBBAA. Any other length leaves the
            // color unchanged, and a nil string throws on Length and is reported.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIWidget widget;
                translator.GetByType<UIWidget>(L, 1, out widget);
                string hex;
                translator.GetByType<string>(L, 2, out hex);
                if (hex.Length == 6)
                {
                    widget.color = NGUIText.ParseColor24(hex, 0);
                }
                else if (hex.Length == 8)
                {
                    widget.color = NGUIText.ParseColor32(hex, 0);
                }
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// 设置UITexture的fill amount
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetTextureFillAmount(IntPtr L)
        {
            // Writes UITexture.fillAmount from the number at position 2; a nil texture throws and
            // is reported.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UITexture uitexture;
                translator.GetByType<UITexture>(L, 1, out uitexture);

                float amount;
                translator.GetByType<float>(L, 2, out amount);

                uitexture.fillAmount = amount;

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetUITableRepositionNow(IntPtr L)
        {
            // Sets repositionNow on the UITable at position 1; NGUI's UITable arranges its
            // children on a later update, not inside this call. There is no try/catch here, so an
            // error such as a nil table is not passed through throwError.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            UITable uiTable;
            translator.GetByType<UITable>(L, 1, out uiTable);
            uiTable.repositionNow = true;
            return 0;
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetUITextureMaterialProperty(IntPtr L)
        {
            // Sets a float shader property, named at position 2, on the UITexture's material; a
            // nil texture or a texture without material returns before the name and value are
            // read. There is no try/catch.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            UITexture uitexture;
            translator.GetByType<UITexture>(L,1, out uitexture);
            if (null == uitexture)
            {
                return 0; 
            }
            Material material = uitexture.material; 
            if(null == material)
            {
                return 0;
            }
            string propertyName;
            translator.GetByType<string>(L, 2, out propertyName);
            float value;
            translator.GetByType<float>(L, 3, out value);

            material.SetFloat(propertyName, value);
            
            return 0;
        }
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetGridWidth(IntPtr L)
        {
            // Sets UIGrid.cellWidth from the number at position 2; the grid is not repositioned in
            // this call.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIGrid grid;
                translator.GetByType<UIGrid>(L, 1, out grid);
				float width;
                translator.GetByType<float>(L, 2, out width);
                grid.cellWidth = width;

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetGridHeight(IntPtr L)
        {
            // Sets UIGrid.cellHeight in the same way, without repositioning.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIGrid grid;
                translator.GetByType<UIGrid>(L, 1, out grid);
				float height;
                translator.GetByType<float>(L, 2, out height);
                grid.cellHeight = height;

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetGridDir(IntPtr L)
        {
            // Maps 1 to the Horizontal and 2 to the Vertical arrangement; any other number leaves
            // the arrangement as it was.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIGrid grid;
                translator.GetByType<UIGrid>(L, 1, out grid);
                int dir;
                translator.GetByType<int>(L, 2, out dir);
				if(dir==1)
				{
					grid.arrangement = UIGrid.Arrangement.Horizontal;
				}
				if (dir == 2)
				{
					grid.arrangement = UIGrid.Arrangement.Vertical;
				}
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetGridColumn(IntPtr L)
        {
            // Sets maxPerLine, the number of cells per line; with a horizontal arrangement it is
            // the column count, and NGUI treats 0 as no limit.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIGrid grid;
                translator.GetByType<UIGrid>(L, 1, out grid);
                int columns;
                translator.GetByType<int>(L, 2, out columns);
                grid.maxPerLine = columns;
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetGridHideInActive(IntPtr L)
        {
            // Sets hideInactive, which tells the grid whether to leave inactive children out of
            // its layout.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIGrid grid;
                translator.GetByType<UIGrid>(L, 1, out grid);
                bool hideInActive;
                translator.GetByType<bool>(L, 2, out hideInActive);
                grid.hideInactive = hideInActive;
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int MoveRelative(IntPtr L)
        {
            // Moves the content of the UIScrollView on the GameObject at position 1 by (x, y, z)
            // from positions 2 to 4 through UIScrollView.MoveRelative. A missing scroll view
            // returns early, and there is no try/catch.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            GameObject go;
            translator.GetByType<GameObject>(L, 1, out go);
            UIScrollView script = go.GetComponent<UIScrollView>();
            if (null == script)
            {
                return 0;
            }
            float x;
            translator.GetByType<float>(L, 2, out x);
            float y;
            translator.GetByType<float>(L, 3, out y);
            float z;
            translator.GetByType<float>(L, 4, out z);
            script.MoveRelative(new Vector3(x,y,z));
            return 0;
        }

        //获取某个坐标上的链接
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetUrlAtPosition(IntPtr L)
        {
            // Returns the link of the label at UICamera.lastWorldPosition, NGUI's world position
            // of the latest touch or click, so the result depends on the most recent input event
            // rather than on any argument.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UILabel uiLabel;
                translator.GetByType<UILabel>(L, 1, out uiLabel);
                if (null != uiLabel)
                {
                    string url = uiLabel.GetUrlAtPosition(UICamera.lastWorldPosition);

                    // An empty or missing link pushes nil; a nil label returns no value, which Lua
                    // also reads as nil.
                    if(String.IsNullOrEmpty(url))
                    {
                        LuaDLL.lua_pushnil(L);
                    }
                    else
                    {
                        LuaDLL.lua_pushstring(L, url);
                    }
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        /// <summary>
        /// 获取Widget的坐标
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetUIPosition(IntPtr L)
        {
            // Builds a Vector3 from three numbers and returns UnityTools.GetUIPosition of it as a
            // Vector3; the out arguments write straight into the fields of the local struct.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                Vector3 position = new Vector3();
                translator.GetByType<float>(L, 1, out position.x);
                translator.GetByType<float>(L, 2, out position.y);
                translator.GetByType<float>(L, 3, out position.z);

                translator.PushByType<Vector3>(L, UnityTools.GetUIPosition(position));

                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int WorldToViewportPosition(IntPtr L)
        {
            // Same shape as GetUIPosition, returning UnityTools.GetViewportPosition for the point.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                Vector3 position = new Vector3();
                translator.GetByType<float>(L, 1, out position.x);
                translator.GetByType<float>(L, 2, out position.y);
                translator.GetByType<float>(L, 3, out position.z);
                translator.PushByType<Vector3>(L, UnityTools.GetViewportPosition(position));
                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetClampedUIPosition(IntPtr L)
        {
            // Reads the point from positions 1 to 3 and the bounds as minX, maxX, minY, maxY from
            // positions 4 to 7, then returns UnityTools.GetClampedUIPosition as a Vector3.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                Vector3 worldPosition = new Vector3();
                translator.GetByType<float>(L, 1, out worldPosition.x);
                translator.GetByType<float>(L, 2, out worldPosition.y);
                translator.GetByType<float>(L, 3, out worldPosition.z);


                float minX = 0.0f;
                float maxX = 0.0f;
                float minY = 0.0f;
                float maxY = 0.0f;

                translator.GetByType<float>(L, 4, out minX);
                translator.GetByType<float>(L, 5, out maxX);
                translator.GetByType<float>(L, 6, out minY);
                translator.GetByType<float>(L, 7, out maxY);

                // Rect.MinMaxRect takes xmin, ymin, xmax, ymax, so the bounds are reordered here
                // from the Lua argument order.
                translator.PushByType<Vector3>(L, UnityTools.GetClampedUIPosition(worldPosition, Rect.MinMaxRect(minX, minY, maxX, maxY)));

                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetClampedWorldPositionOffset(IntPtr L)
        {
            // Computes the ground-plane distance between a world point and the point the main
            // camera shows at its clamped viewport position. The viewport position is clamped to
            // [minX, maxX] and [minY, maxY]; if that changed it, a ray through the clamped
            // viewport point is cast onto the plane y = 0, and the x and z differences between the
            // point and the hit are returned as two numbers.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                float worldPositionX;
                float worldPositionY;
                float worldPositionZ;
                translator.GetByType<float>(L, 1, out worldPositionX);
                translator.GetByType<float>(L, 2, out worldPositionY);
                translator.GetByType<float>(L, 3, out worldPositionZ);
                float minX;
                float maxX;
                float minY;
                float maxY;

                translator.GetByType<float>(L, 4, out minX);
                translator.GetByType<float>(L, 5, out maxX);
                translator.GetByType<float>(L, 6, out minY);
                translator.GetByType<float>(L, 7, out maxY);

                Vector3 viewportPos = Camera.main.WorldToViewportPoint(new Vector3(worldPositionX,worldPositionY,worldPositionZ));
                Vector3 clampedVP = viewportPos;
                clampedVP.x = Mathf.Clamp(clampedVP.x, minX, maxX);
                clampedVP.y = Mathf.Clamp(clampedVP.y, minY, maxY);

                float offsetX = 0;
                float offsetY = 0;

                // Unity compares Vector3 values approximately, so a clamp that moved the point by
                // a negligible amount counts as unchanged. An unchanged point, or a ray that
                // misses the plane, returns (0, 0).
                if (clampedVP != viewportPos)
                {
                    // A plane through the origin with an upward normal, i.e. the horizontal ground
                    // at y 0.
                    Plane groundPlane = new Plane(Vector3.up, Vector3.zero );
                    Ray lframeCenterRay = Camera.main.ViewportPointToRay( clampedVP );
                    float dist;
                    if ( groundPlane.Raycast( lframeCenterRay, out dist ) )
                    {
                        Vector3 hit = lframeCenterRay.GetPoint( dist );
                        // The second result comes from the z coordinates. Example: viewport x 1.2
                        // is clamped to 0.9; if the ray through 0.9 hits the ground at x 8 while
                        // the point's x is 10, the first result is 2.
                        offsetX = worldPositionX - hit.x;
                        offsetY = worldPositionZ - hit.z;
                    }
                }
                
                translator.PushByType<float>(L, offsetX);
                translator.PushByType<float>(L, offsetY);

                return 2;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ActiveWildCamFollowMode(IntPtr L)
        {
            // Passes a Y rotation angle and an offset Vector3 to
            // FixedRotCameraCtrl.ActiveFollowMode for the controller at position 1; a nil
            // controller throws and is reported.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                FixedRotCameraCtrl fixCam;
                translator.GetByType<FixedRotCameraCtrl>(L, 1, out fixCam);
                float eulerY;
                translator.GetByType<float>(L, 2, out eulerY);

                Vector3 offsetPos;
                translator.GetByType<Vector3>(L, 3, out offsetPos);
                fixCam.ActiveFollowMode(eulerY, offsetPos);

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// 设置UI渲染相机的开启状态
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetUICameraEnable(IntPtr L)
        {
            // Enables or disables only the UICamera input component on the object of
            // UICamera.currentCamera; the Camera itself keeps drawing, unlike
            // SetEnableUIRendering. Nothing happens when there is no current camera or no UICamera
            // on it.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                bool isEnable;
                translator.GetByType<bool>(L, 1, out isEnable);

                //activeSelf会在不激活物体的情况下在源代码中更新激活状态，enabled则不会
                if(null != UICamera.currentCamera)
                { 
                    //禁用UI不响应输出
                    UICamera uiCamera = UICamera.currentCamera.GetComponent<UICamera>();
                    if (null != uiCamera && uiCamera.enabled != isEnable)
                    {
                        uiCamera.enabled = isEnable;
                    }
                }
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        //克隆ui对象
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CloneUi(IntPtr L)
        {
            // Clones the object at position 2 under the parent at position 1 with
            // NGUITools.AddChild and returns the clone. With exactly three arguments the bool at
            // position 3 sets the clone's active state; with two, or with more than three, the
            // clone is activated.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject parent;
                translator.GetByType<GameObject>(L, 1, out parent);
                GameObject go;
                translator.GetByType<GameObject>(L, 2, out go);

                GameObject cloned_go = NGUITools.AddChild(parent, go);

                // A null clone returns no value.
                if (null == cloned_go)
                {
                    return 0;
                }

                if (LuaDLL.lua_gettop(L) == 3)
                {
                    bool isEnable;
                    translator.GetByType<bool>(L, 3, out isEnable);
                    cloned_go.SetActive(isEnable);
                }
                else
                {
                    cloned_go.SetActive(true);
                }

                translator.PushByType<GameObject>(L, cloned_go);

                return 1;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int LoadUITexture(IntPtr L)
        {
            // Loads the texture at the path into the UITexture with the material type given as a
            // number, cast straight to RenderUtility.MATERIALTYPE, so Lua passes that enum's
            // numeric values. Returns the load result as a boolean.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UITexture tex;
                translator.GetByType<UITexture>(L, 1, out tex);
                String path;
                translator.GetByType<String>(L, 2, out path);
                int type;
                translator.GetByType<int>(L, 3, out type);
                bool bMakePixelPerfect;

                // The pixel-perfect flag is read only when exactly four arguments are passed, and
                // applied only if the load reported success.
                if (LuaDLL.lua_gettop(L) == 4)
                {
                    translator.GetByType<bool>(L, 4, out bMakePixelPerfect );
                }
                else
                {
                    bMakePixelPerfect = false;
                }

                bool ret = RenderUtility.LoadUITexture(tex,path, (RenderUtility.MATERIALTYPE)type);
                if (ret && bMakePixelPerfect)
                {
                    tex.MakePixelPerfect();
                }
                LuaDLL.lua_pushboolean(L, ret);
                return 1;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int LoadUITextureColored(IntPtr L)
        {
            // Loads with the fixed material type MT_UNLIT_TRANSPARENT_COLORED, passing null and
            // true as the last two arguments to RenderUtility.LoadUITexture, and returns the load
            // result. The pixel-perfect step here does not depend on that result.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UITexture tex;
                translator.GetByType<UITexture>(L, 1, out tex);
                string path;
                translator.GetByType<String>(L, 2, out path);

                bool ret = RenderUtility.LoadUITexture(tex, path, RenderUtility.MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED,null, true);

                //尝试锁定宽度，按比例缩放
                if (LuaDLL.lua_gettop(L) >= 4)
                {
                    bool bMakePixelPerfect = false;
                    translator.GetByType<bool>(L, 4, out bMakePixelPerfect);

                    if (bMakePixelPerfect)
                    {
                        tex.MakePixelPerfect();
                    }
                }
                

                
                LuaDLL.lua_pushboolean(L, ret);
                return 1;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        //设置图标
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetSpriteName(IntPtr L)
        {
            // Sets a UISprite's sprite name, turning nil into an empty string, and when the bool
            // at position 3 is true resizes it with MakePixelPerfect. A nil sprite skips the name
            // assignment.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UISprite uiSprit;
                translator.GetByType<UISprite>(L, 1, out uiSprit);
                String spriteID;
                translator.GetByType<String>(L, 2, out spriteID);
                if (null != uiSprit)
                {
                    uiSprit.spriteName = spriteID?? String.Empty;
                }

                //尝试锁定宽度，按比例缩放
                if (LuaDLL.lua_gettop(L) >= 3)
                {
                    bool bMakePixelPerfect = false;
                    translator.GetByType<bool>(L, 3, out bMakePixelPerfect);

                    if (bMakePixelPerfect)
                    {
                        uiSprit.MakePixelPerfect();
                    }
                }
                
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int LoadUITextureMaterial(IntPtr L)
        {
            // Applies only a material, chosen by a numeric RenderUtility.MATERIALTYPE, to the
            // UITexture at position 1 and returns RenderUtility's success flag.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UITexture tex;
                translator.GetByType<UITexture>(L, 1, out tex);
                int type;
                translator.GetByType<int>(L, 2, out type);

                bool ret = RenderUtility.LoadUITextureMaterial(tex, (RenderUtility.MATERIALTYPE)type);
                LuaDLL.lua_pushboolean(L, ret);
                return 1;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int LoadUIResources(IntPtr L)
        {
            // Loads a UI resource by path through ResourceMgr.LoadUIResources and returns the
            // GameObject it gives. The object's active state is set to the bool at position 2, or
            // to false when only the path is passed, so a one-argument call returns a hidden
            // object. A null result returns no value.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                String path;
                translator.GetByType<string>(L, 1, out path);
                bool isEnable;

                if (LuaDLL.lua_gettop(L) >= 2)
                {
                    translator.GetByType<bool>(L, 2, out isEnable);
                }
                else
                {
                    isEnable = false;
                }

                GameObject go = ResourceMgr.LoadUIResources(path, true);

                if (null != go)
                {
                    go.SetActive(isEnable);

                    translator.PushByType<GameObject>(L, go);

                    return 1;
                }

                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// slider添加监听事件
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddUISliderOnChanged(IntPtr L)
        {
            // Adds a Lua callback to the UISlider's onChange list; it receives slider.value read
            // when the event fires, so it sees the value at that moment. A GameObject without
            // UISlider returns quietly.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaFunction Callback;
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                translator.GetByType<LuaFunction>(L, 2, out Callback);

                UISlider slider = go.GetComponent<UISlider>();

                if(null == slider )
                {
                    return 0;
                }

                EventDelegate.Add(slider.onChange, delegate()
                {
                    if (null != Callback && 0 < Callback.GetHashCode())
                    {
                        Callback.Call(slider.value);
                    }
                });

                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 刷新自身和孩子组件的透明度组件
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int RefreshWidgetAlpha(IntPtr L)
        {
            // Calls Refresh on the UIWidgetAlphaCtrl of the GameObject at position 1; a nil object
            // or a missing component is ignored. Only the component on the object itself is used,
            // not ones on its children.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                if (null != go)
                {
                    UIWidgetAlphaCtrl script = go.GetComponent<UIWidgetAlphaCtrl>();
                    if(null != script)
                    { 
                        script.Refresh(); 
                    }
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        ///在物体上添加生成粒子特效支持
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddParticleScale(IntPtr L)
        {
            // Makes sure the GameObject has a ParticleScale, adding one only if absent, then sets
            // Scale from position 2 and ScalingWithParentLocalScale from position 3 when those
            // arguments exist. An omitted argument leaves an existing component's value as it was.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                if (null != go)
                {                    
                    ParticleScale script = go.GetComponent<ParticleScale>();
                    if (null == script)
                    {
                        script = go.AddComponent<ParticleScale>();
                    }
                    if (null != script)
                    {
                        if (LuaDLL.lua_gettop(L) >= 2)
                        {
                            float scale;
                            translator.GetByType<float>(L, 2, out scale);
                            script.Scale = scale;
                        }
                        if (LuaDLL.lua_gettop(L) >= 3)
                        {
                            bool scalingWithParentLocalScale;
                            translator.GetByType<bool>(L, 3, out scalingWithParentLocalScale);
                            script.ScalingWithParentLocalScale = scalingWithParentLocalScale;
                        }
                    }                    
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetParticleStartDelay(IntPtr L)
        {
            // Sets startDelay on the ParticleSystem of the object itself; particle systems on
            // children are not touched, and the number is read only when the component exists.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                if (null != go)
                {
                    ParticleSystem script = go.GetComponent<ParticleSystem>();

                    if(null != script)
                    {
                        float countDown;
                        translator.GetByType<float>(L, 2, out countDown);

                        script.startDelay = countDown;
                    }
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetParticleLifetime(IntPtr L)
        {
            // Sets startLifetime on the object's own ParticleSystem, with the same rules as
            // SetParticleStartDelay.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                if (null != go)
                {
                    ParticleSystem script = go.GetComponent<ParticleSystem>();

                    if(null != script)
                    {
                        float lifeTime;
                        translator.GetByType<float>(L, 2, out lifeTime);

                        script.startLifetime = lifeTime;
                    }
                    
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        ///添加自定义的widget(其宽高如若由填充的子节点自动决定，则不必使用此功能)
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddCustomWidget(IntPtr L)
        {
            // Adds a new UICustomWidget to the GameObject and sets its depth from position 2.
            // Unlike AddParticleScale, it does not look for an existing component first.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                if (null != go)
                {
                    
                    UICustomWidget script = go.AddComponent<UICustomWidget>();

                    if (null != script)
                    {
                        int depth;
                        translator.GetByType<int>(L, 2, out depth);

                        script.depth = depth;
                    }

                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }
        /// <summary>
        /// 设置label的字体大小
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetLabelFontSize(IntPtr L)
        {
            // Sets the label's fontSize from position 2; a nil label is ignored.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UILabel uilabel;
                translator.GetByType<UILabel>(L, 1, out uilabel);

                int fontSize;
                translator.GetByType<int>(L, 2, out fontSize);

                if (null != uilabel)
                {                  
                    uilabel.fontSize = fontSize;
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 重新获取label的字体
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetLabelRebind(IntPtr L)
        {
            // Calls getFont on a UILabelRebind on the label's GameObject; labels without one are
            // left as they are.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UILabel uilabel;
                translator.GetByType<UILabel>(L, 1, out uilabel);

                if (null != uilabel)
                {
                    UILabelRebind rebind = uilabel.gameObject.GetComponent<UILabelRebind>();
                    if (null != rebind)
                    {
                        rebind.getFont();
                    }
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        ///扫描方向判断
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int AddSlideJudgmentCheck(IntPtr L)
        {
            // Adds a UISlideJudgment to the GameObject and forwards its onSlide events to the Lua
            // function at position 2 with the direction converted to its integer enum value.
            // Optional positions 3 to 5 set the movement type as a numeric EMovementType,
            // triggerValue and checkInterval; omitted ones keep the new component's initial
            // values.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                LuaFunction func;
                translator.GetByType<LuaFunction>(L, 2, out func);

                // Both a GameObject and a function are required; otherwise nothing is added and
                // the call returns quietly.
                if (null != go && null != func )
                {
                    UISlideJudgment script = go.AddComponent<UISlideJudgment>();

                    if (null != script)
                    {

                        script.onSlide += delegate(EDirectionType direction)
                            {
                                func.Call((int)direction);
                            };

                        if (LuaDLL.lua_gettop(L) >= 3)
                        {
                            int type;
                            translator.GetByType<int>(L, 3, out type);
                            script.movementType = (EMovementType)type;
                        }

                        if (LuaDLL.lua_gettop(L) >= 4)
                        {
                            float triggerValue;
                            translator.GetByType<float>(L, 4, out triggerValue);

                            script.triggerValue = triggerValue;
                        }

                        if (LuaDLL.lua_gettop(L) >= 5)
                        {
                            float checkInterval;
                            translator.GetByType<float>(L, 5, out checkInterval);

                            script.checkInterval = checkInterval;
                        }
                    }
                }

                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        /// <summary>
        /// 设置label的排列方式
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int SetLabelAlignment(IntPtr L)
        {
            // Casts the integer at position 2 to NGUIText.Alignment, so Lua passes that enum's
            // numeric values; a nil label is ignored.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UILabel uilabel;
                translator.GetByType<UILabel>(L, 1, out uilabel);

                int alignment;
                translator.GetByType<int>(L, 2, out alignment);

                if (null != uilabel)
                {
                    uilabel.alignment = (NGUIText.Alignment)alignment;
                }
                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int TurnNewspaper(IntPtr L)
        {
            // Plays a page turn: puts the Texture2D from position 3 on the first shared material
            // of the object's MeshRenderer as _MainTex, plays the forward or backward animator
            // state chosen by the bool at position 2 from its start, then resets the
            // MegaPointCache and runs MegaModifyObject.ModifyObject. All four components and at
            // least one shared material are required; otherwise the call does nothing.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject newspaperGo;
                translator.GetByType<GameObject>(L, 1, out newspaperGo);
                if(null != newspaperGo)
                {
                    MegaPointCache pCache = newspaperGo.GetComponent<MegaPointCache>();

                    Animator animator = newspaperGo.GetComponent<Animator>();

                    MegaModifyObject modifyObj = newspaperGo.GetComponent<MegaModifyObject>();
                    if(null != pCache && null != animator && null != modifyObj)
                    {
                        MeshRenderer render = newspaperGo.GetComponent<MeshRenderer>();
                        if(null != render && null != render.sharedMaterials && render.sharedMaterials.Length > 0)
                        {
                            bool isTurnForawrd;
                            translator.GetByType<bool>(L, 2, out isTurnForawrd);
                            Texture2D texture;
                            translator.GetByType<Texture2D>(L, 3, out texture); 

                            // sharedMaterials refers to the material asset itself, so every
                            // renderer that shares that material shows the new texture too.
                            render.sharedMaterials[0].SetTexture("_MainTex", texture);
                            if(isTurnForawrd)
                            {
                                // Layer -1 plays the first state with that name in any layer, and
                                // normalized time 0 starts it from the beginning.
                                animator.Play("pageturnforward", -1, 0f);
                            }
                            else
                            {
                                animator.Play("PageTurnBack", -1, 0f);
                            }

                            
                            pCache.Reset(true);
                            modifyObj.ModifyObject();
                        }
                    }
                    
                }
                return 0;
            }
            catch(System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int CaptureCamera(IntPtr L)
        {
            // Packs the plane object, the size as a Vector2, the file path, type and key into a
            // UT_CaptureCameraParam and broadcasts it as MN_CAPTURE_SCREEN. No capture happens in
            // this call and nothing is returned; any result comes from whatever handles that
            // message.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject planeObj;
                translator.GetByType<GameObject>(L, 1, out planeObj);
                int width;
                translator.GetByType<int>(L, 2, out width);

                int height;
                translator.GetByType<int>(L, 3, out height);
                
                string key;
                translator.GetByType<string>(L, 4, out key);
                int type;
                translator.GetByType<int>(L, 5, out type);
                string filePath;
                translator.GetByType<string>(L, 6, out filePath);

                UT_CaptureCameraParam param = new UT_CaptureCameraParam(planeObj, new Vector2(width, height), filePath, type, key);
                MessageHelper.Broadcast<UT_CaptureCameraParam>(MessageName.MN_CAPTURE_SCREEN, param);

                return 0; 
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int InitCaptureCamera(IntPtr L)
        {
            // Adds a UT_CaptureCamera component to the GameObject at position 1 on every call; nil
            // is ignored.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject cameraObj;
                translator.GetByType<GameObject>(L, 1, out cameraObj);
              
                if (null != cameraObj)
                {
                    cameraObj.AddComponent<UT_CaptureCamera>();
                }

                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetCaptureTexture(IntPtr L)
        {
            // Looks up a Texture2D by the key at position 1 through the static
            // UT_CaptureCamera.GetCaptureTexture and returns it, or nothing when the lookup gives
            // null.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string key;
                translator.GetByType<string>(L, 1, out key);


                Texture2D tex = UT_CaptureCamera.GetCaptureTexture(key);
               
                if (null != tex)
                {
                    translator.PushByType<Texture2D>(L, tex);
                    return 1;
                }

                return 0;
            }
            catch (System.Exception e)
            {
                return reportException(translator, L, e);
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int CaptureFullScreen(IntPtr L)
        {
            // Broadcasts MN_CAPTURE_FULLSCREEN with the file path, type, key and an optional
            // Camera from position 4, which defaults to null; nothing is returned.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                string key;
                translator.GetByType<string>(L, 1, out key);

                int type;
                translator.GetByType<int>(L, 2, out type);

                string filePath;
                translator.GetByType<string>(L, 3, out filePath);

                Camera cameraToCatch = null;

                if(LuaDLL.lua_gettop(L) >= 4)
                {
                    translator.GetByType<Camera>(L, 4, out cameraToCatch);
                }

                // The broadcast order is filePath, type, key, camera, while Lua passes key, type,
                // filePath; handlers receive the broadcast order.
                MessageHelper.Broadcast<string, int, string, Camera>(MessageName.MN_CAPTURE_FULLSCREEN, filePath, type, key, cameraToCatch);

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// 设置widget的锚点参考
        /// </summary>
        /// <param name="L"></param>
        /// <returns></returns>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetAnchor(IntPtr L)
        {
            // Anchors the UIWidget on the GameObject at position 1 to the transform of the
            // GameObject at position 2, side by side. Positions 3 to 14 come in four groups of
            // three, for left, right, top and bottom: a bool enabling the side, a relative float
            // and an absolute integer offset. Position 15, if given, is the update mode as a
            // numeric UIRect.AnchorUpdate.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);

                GameObject relative;
                translator.GetByType<GameObject>(L, 2, out relative);

                if (null != go && null != relative)
                {
                    UIWidget widget = go.GetComponent<UIWidget>();

                    if (null != widget)
                    {
                        // leftAnchor.target is set before any flag is read, so it holds the
                        // relative transform even when the left side is turned off; the other
                        // sides get a target only when enabled.
                        widget.leftAnchor.target = relative.transform;

                        bool isLeftWidgetValid;
                        translator.GetByType<bool>(L, 3, out isLeftWidgetValid);
                        widget.leftAnchor.hasTarget = isLeftWidgetValid;

                        // relative and absolute are read for every side, enabled or not, so a
                        // caller still fills all three slots of a disabled side to keep the later
                        // positions in place. Example: left enabled with 0.5 and 10 places the
                        // left edge half way across the target plus 10.
                        float leftRelativeW;
                        translator.GetByType<float>(L, 4, out leftRelativeW);

                        int leftAbsoluteX;
                        translator.GetByType<int>(L, 5, out leftAbsoluteX);

                        if (isLeftWidgetValid)
                        {
                            widget.leftAnchor.target = relative.transform;
                            widget.leftAnchor.relative = leftRelativeW;
                            widget.leftAnchor.absolute = leftAbsoluteX;
                        }

                        bool isRightWidgetValid;
                        translator.GetByType<bool>(L, 6, out isRightWidgetValid);
                        widget.rightAnchor.hasTarget = isRightWidgetValid;

                        float rightRelativeW;
                        translator.GetByType<float>(L, 7, out rightRelativeW);

                        int rightAbsoluteX;
                        translator.GetByType<int>(L, 8, out rightAbsoluteX);

                        if (isRightWidgetValid)
                        {
                            widget.rightAnchor.target = relative.transform;
                            widget.rightAnchor.relative = rightRelativeW;
                            widget.rightAnchor.absolute = rightAbsoluteX;
                        }

                        bool isTopWidgetValid;
                        translator.GetByType<bool>(L, 9, out isTopWidgetValid);
                        widget.topAnchor.hasTarget = isTopWidgetValid;

                        float topRelativeY;
                        translator.GetByType<float>(L, 10, out topRelativeY);

                        int topAbsoluteY;
                        translator.GetByType<int>(L, 11, out topAbsoluteY);

                        if (isTopWidgetValid)
                        {
                            widget.topAnchor.target = relative.transform;
                            widget.topAnchor.relative = topRelativeY;
                            widget.topAnchor.absolute = topAbsoluteY;
                        }

                        bool isBottomWidgetValid;
                        translator.GetByType<bool>(L, 12, out isBottomWidgetValid);
                        widget.bottomAnchor.hasTarget = isBottomWidgetValid;

                        float bottomRelativeY;
                        translator.GetByType<float>(L, 13, out bottomRelativeY);

                        int bottomAbsoluteY;
                        translator.GetByType<int>(L, 14, out bottomAbsoluteY);

                        if (isBottomWidgetValid)
                        {
                            widget.bottomAnchor.target = relative.transform;
                            widget.bottomAnchor.relative = bottomRelativeY;
                            widget.bottomAnchor.absolute = bottomAbsoluteY;
                        }

                        // The update mode is optional; without a fifteenth argument the widget
                        // keeps its current setting.
                        if (LuaDLL.lua_gettop(L) >= 15)
                        {
                            int updateAnchors;
                            translator.GetByType<int>(L, 15, out updateAnchors);
                            widget.updateAnchors = (UIRect.AnchorUpdate)updateAnchors;
                        }

                    }
                }

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        /// <summary>
        /// 设置label的轴心
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetLabelPivot(IntPtr L)
        {
            // Casts the integer at position 2 to UIWidget.Pivot and sets the label's pivot; a nil
            // label returns before the number is read.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UILabel widget;
                translator.GetByType<UILabel>(L, 1, out widget);

                if (null == widget)
                {
                    return 0;
                }

                int pivot;
                translator.GetByType<int>(L, 2, out pivot);

                widget.pivot = (UIWidget.Pivot)pivot;
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddZoomInOutHandler(IntPtr L)
        {
            // Assigns, rather than adds, the onZoomInOut callback of the UIAreaMapZoomCheck at
            // position 1, so only the latest Lua function is called, with a bool for zoom in or
            // out. A nil component or function logs an error and returns.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIAreaMapZoomCheck zoomCheck;
                translator.GetByType<UIAreaMapZoomCheck>(L, 1, out zoomCheck);

                if (null == zoomCheck)
                {
                    Debug.LogError("AddZoomInOutHandler fail, CP_ZoomInOut is null");
                    return 0;
                }

                float blendTimeOrPercent;
                translator.GetByType<float>(L, 2, out blendTimeOrPercent);

                LuaFunction func;
                translator.GetByType<LuaFunction>(L, 3, out func);

                if (null == func)
                {
                    Debug.LogError("AddZoomInOutHandler fail, func is null");
                    return 0;
                }

                zoomCheck.onZoomInOut = delegate(bool bZoomIn)
                {
                    func.Call(bZoomIn);
                };

                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int PlayTweenPosition(IntPtr L)
        {
            // Restarts a TweenPosition from wherever it is now to the Vector3 at position 2. The
            // duration at position 3 is optional and falls back to the tween's own duration;
            // either way it is written back to the tween.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                TweenPosition tp;
                translator.GetByType<TweenPosition>(L, 1, out tp);

                Vector3 tv;
                translator.GetByType<Vector3>(L, 2, out tv);

                float duration = tp.duration;

                if (LuaDLL.lua_gettop(L) >= 3)
                {
                    translator.GetByType<float>(L, 3, out duration);
                }

                // from takes the current value, so a tween interrupted part-way continues from its
                // present position instead of jumping back.
                tp.from = tp.value;
                tp.to = tv;
                tp.duration = duration;

                // A duration of 0 or less jumps straight to the end: Sample(1, true) applies the
                // target and the tween is disabled. Otherwise ResetToStart rewinds it and enabling
                // it starts playback from the new from value. Example: duration 0 moves the object
                // to the target at once.
                if (duration <= 0f)
                {
                    tp.Sample(1f, true);
                    tp.enabled = false;
                }
                else
                {
                    tp.ResetToStart();
                    tp.enabled = true;
                }
      
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int PlayTweenScale(IntPtr L)
        {
            // Same as PlayTweenPosition for a TweenScale: from the current scale to the Vector3 at
            // position 2, jumping to it when the duration is 0 or below.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                TweenScale tp;
                translator.GetByType<TweenScale>(L, 1, out tp);
                Vector3 tv;
                translator.GetByType<Vector3>(L, 2, out tv);
                float duration = tp.duration;
                if (LuaDLL.lua_gettop(L) >= 3)
                {
                    translator.GetByType<float>(L, 3, out duration);
                }
                
                tp.from = tp.value;
                tp.to = tv;
                tp.duration = duration;

                if (duration <= 0f)
                {
                    tp.Sample(1f, true);
                    tp.enabled = false;
                }
                else
                {
                    tp.ResetToStart();
                    tp.enabled = true;
                }
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetScrollViewContentPivot(IntPtr L)
        {
            // Casts the integer at position 2 to UIWidget.Pivot and sets the scroll view's
            // contentPivot; a nil scroll view throws and is reported.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                UIScrollView scrollView;
                translator.GetByType<UIScrollView>(L, 1, out scrollView);
                int pivot;
                translator.GetByType<int>(L, 2, out pivot);
                scrollView.contentPivot = (UIWidget.Pivot)pivot;
                return 0;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int AddUIEvent(IntPtr L)
        {
            // Obtains the UIEventListenerLua for the GameObject through its static Get, registers
            // the event type given as a number and cast to UIEventType, and returns the integer
            // AddListen gives back.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject go;
                translator.GetByType<GameObject>(L, 1, out go);
                int type;
                translator.GetByType<int>(L, 2, out type);
                translator.PushByType<int>(L, UIEventListenerLua.Get(go).AddListen((UIEventType)type));
                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }
        //解析贝塞尔曲线模拟点
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetSplinePoints(IntPtr L)
        {
            // Turns a Lua list of 2D control points into Bezier spline segments and returns them
            // as nested Lua tables: result[i][j] = {x, y}, with i numbering segments and j points
            // within a segment, both from 1. step and factor go unchanged to GetSegmentedPoints_t.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                LuaTable table;
                translator.GetByType<LuaTable>(L, 1, out table);
                float step;
                translator.GetByType<float>(L, 2, out step);
                float factor;
                translator.GetByType<float>(L, 3, out factor);

                List<Vector3> pointList = new List<Vector3>();

                // Entries that are not tables are skipped; each point's x and y are read with
                // GetFloatValue using the string keys "1" and "2", and the two-argument Vector3
                // constructor sets z to 0.
                System.Collections.IEnumerator itor = table.Values.GetEnumerator();
                String xString = "1";
                String yString = "2";
                while (itor.MoveNext())
                {
                    LuaTable top = itor.Current as LuaTable;
                    if (top != null)
                    {
                        pointList.Add(new Vector3(top.GetFloatValue(xString), top.GetFloatValue(yString)));
                    }
                }

                MathUtility.BezierSpline spline = new MathUtility.BezierSpline();
                spline.SetPoints(pointList.ToArray());

                var splineArr = spline.GetSegmentedPoints_t(step, factor);

                // Per point, the outer and segment tables sit below; pushing j+1 and a new table,
                // then 1 and x, lets rawset(L, -3) store point[1] = x and pop both, the same is
                // done for y, and the next rawset(L, -3) stores segment[j+1] = point. After the
                // inner loop, rawset(L, -3) stores outer[i+1] = segment, leaving the outer table
                // on top.
                LuaDLL.lua_newtable(L); 
                for (int i = 0; i < splineArr.Count; i++)
                {
                    var list = splineArr[i];

                    LuaDLL.lua_pushnumber(L, i + 1);
                    LuaDLL.lua_newtable(L);
                    for (int j = 0; j < list.Count; j++)
                    {
                        var point = list[j];

                        LuaDLL.lua_pushnumber(L, j + 1);
                        LuaDLL.lua_newtable(L);

                        LuaDLL.lua_pushnumber(L, 1);
                        LuaDLL.lua_pushnumber(L, point.x);
                        LuaDLL.lua_rawset(L, -3);

                        LuaDLL.lua_pushnumber(L, 2);
                        LuaDLL.lua_pushnumber(L, point.y);
                        LuaDLL.lua_rawset(L, -3);

                        LuaDLL.lua_rawset(L, -3);
                    }
                    LuaDLL.lua_rawset(L, -3);
                };
                // Returning 1 hands Lua the table on top of the stack; only x and y are written,
                // so z never reaches Lua.
                return 1;
            }
            catch (System.Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // 获取服务器列表
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetServersInfo(IntPtr L)
        {
            // Returns one table with default_server, last_server and select_server ids, plus
            // server_list when the server system supplies a list. Only raw Lua API calls are used,
            // with no translator and no try/catch.
            LuaDLL.lua_newtable(L);
            {
                // 默认服务器
                {
                    LuaDLL.lua_pushstring(L, "default_server");
                    LuaDLL.lua_pushnumber(L, Singleton<SYSServerSystem>.Instance().DefaultServerId);
                    LuaDLL.lua_rawset(L, -3);
                }

                // 上次登录的服务器
                {
                    LuaDLL.lua_pushstring(L, "last_server");
                    // last_server is read from the saved account configuration, not from the
                    // server system.
                    LuaDLL.lua_pushnumber(L, ConfigSystem.Instance().GetInt(ConfigSystem.ConfigType.Account_GameServerID));
                    LuaDLL.lua_rawset(L, -3);
                }

                // server da chon
                {
                    LuaDLL.lua_pushstring(L, "select_server");
                    LuaDLL.lua_pushnumber(L, Singleton<SYSServerSystem>.Instance().SelectServerID);
                    LuaDLL.lua_rawset(L, -3);
                }

                // 服务器列表
                {
                    List<OneServerInfo> serverList = Singleton<SYSServerSystem>.Instance().GetRealServerList();
                    // When GetRealServerList returns null the server_list key is left out, so Lua
                    // sees nil rather than an empty table; an empty list gives an empty table.
                    if (serverList != null)
                    {
                        // Init mang
                        LuaDLL.lua_pushstring(L, "server_list");
                        LuaDLL.lua_newtable(L);

                        // nIndex starts at 1 so entries land at Lua array positions 1, 2, … in
                        // list order.
                        int nIndex = 1;
                        foreach (var server in serverList)
                        {
                            // Init server table
                            LuaDLL.lua_pushnumber(L, nIndex);
                            // Each entry is an array-style table {id, name, state} at keys 1, 2
                            // and 3.
                            LuaDLL.lua_newtable(L);

                            {
                                LuaDLL.lua_pushnumber(L, 1);
                                LuaDLL.lua_pushnumber(L, server.id);
                                LuaDLL.lua_rawset(L, -3);

                                LuaDLL.lua_pushnumber(L, 2);
                                LuaDLL.lua_pushstring(L, server.name);
                                LuaDLL.lua_rawset(L, -3);

                                LuaDLL.lua_pushnumber(L, 3);
                                LuaDLL.lua_pushnumber(L, server.state);
                                LuaDLL.lua_rawset(L, -3);
                            }
                            LuaDLL.lua_rawset(L, -3);

                            ++nIndex;
                        }
                        // Pops the "server_list" key and the list table and stores the list in the
                        // result table.
                        LuaDLL.lua_rawset(L, -3);
                    }
                }
            }

            return 1;
        }

        // 获取服务器列表的版本
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int GetServersInfoVersion(IntPtr L)
        {

            // Pushes SYSServerSystem's Version as a number and reads no arguments.
            LuaDLL.lua_pushnumber(L, Singleton<SYSServerSystem>.Instance().Version);

            return 1;
        }

        //设置选择的服务器
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetSelectServer(IntPtr L)
        {
            // Stores the selected server id, then broadcasts MN_SELECT_SERVER; the id is set
            // first, so handlers reading SelectServerID during the broadcast see the new value.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            int serverId;
            translator.GetByType<int>(L, 1, out serverId);
            Singleton<SYSServerSystem>.Instance().SelectServerID = serverId;
            MessageHelper.Broadcast(MessageName.MN_SELECT_SERVER);

            return 0;
        }
        //通知更新uab
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int NotifyUpdateUAB(IntPtr L)
        {
            // Broadcasts MN_NOTIFY_UPDATE_UAB with no data and reads no arguments.
            MessageHelper.Broadcast(MessageName.MN_NOTIFY_UPDATE_UAB);
            return 0;
        }
        /// <summary>
        /// label字体效果
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetLabelEffectStyle(IntPtr L)
        {
            // Casts the integer at position 2 to UILabel.Effect, so Lua passes that enum's numeric
            // values; there is no try/catch.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            UILabel widget;
            translator.GetByType<UILabel>(L, 1, out widget);

            int effectType;
            translator.GetByType<int>(L, 2, out effectType);

            widget.effectStyle = (UILabel.Effect)effectType;

            return 0;
        }
        //设置label效果颜色
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetLabelEffectColor(IntPtr L)
        {
            // Takes a Color converted by the translator from position 2 and sets it as the label's
            // effect color.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            UILabel widget;
            translator.GetByType<UILabel>(L, 1, out widget);
            Color color;
            translator.GetByType<Color>(L, 2, out color);
            widget.effectColor = color;
            return 0;
        }
        //设置label效果颜色十六进制 "242424"
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetLabelEffectHexColor(IntPtr L)
        {
            // Parses six hex digits from offset 0 with ParseColor24, so the effect color gets
            // alpha 1.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            UILabel widget;
            translator.GetByType<UILabel>(L, 1, out widget);
            string hex;
            translator.GetByType<string>(L, 2, out hex);
            widget.effectColor = NGUIText.ParseColor24(hex, 0);
            return 0;
        }

        /// <summary>
        /// 设置wdiget的颜色控制
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetWidgetColor(IntPtr L)
        {
            // Sets a widget's full color, alpha included, from a Color at position 2, unlike
            // SetUIColor, which takes separate numbers.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            UIWidget widget;
            translator.GetByType<UIWidget>(L, 1, out widget);
            Color color;
            translator.GetByType<Color>(L, 2, out color);
            widget.color = color;
            return 0;
        }

        /// <summary>
        /// 设置MeshRenderer Alpha Follow
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaFunction))]
        public static int SetMeshRendererAlphaFollow(IntPtr L)
        {
            // Links the CPMeshRendererAlphaController on the object at position 1 to the
            // UIWidgetAlphaCtrl of the object at position 2, or passes null to SetFollowCtrl when
            // only one argument is given.
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            GameObject targetGameObject;
            translator.GetByType<GameObject>(L, 1, out targetGameObject);
            var meshRenderCtrl = targetGameObject.GetComponent<CPMeshRendererAlphaController>();

            if (LuaDLL.lua_gettop(L) >= 2)
            {
                GameObject followGameObject;
                translator.GetByType<GameObject>(L, 2, out followGameObject);

                meshRenderCtrl.SetFollowCtrl(followGameObject.GetComponent<UIWidgetAlphaCtrl>());
            }
            else
            {
                meshRenderCtrl.SetFollowCtrl(null); 
            }
            return 0;
        }
        /// <summary>
        /// Passes every public wrapper above to LuaStatic.addMember for the state L, one call per
        /// wrapper; the helpers popArgs and reportException are not registered.
        /// </summary>
        public static void Reg(IntPtr L)
        {
            LuaStatic.addMember(L, InitWrapContent);
            LuaStatic.addMember(L, SetWrapContentCapacity);
            LuaStatic.addMember(L, UpdateAllItems);
            LuaStatic.addMember(L, UpdateAllItemsNew);
            LuaStatic.addMember(L, ReInitializeWrapContent);
            LuaStatic.addMember(L, SetWrapViewUpdateMode);
            LuaStatic.addMember(L, InitWrapView);
            LuaStatic.addMember(L, IsWrapViewInitialized);
            LuaStatic.addMember(L, ResizeWrapItemCount);
            LuaStatic.addMember(L, ResetWrapItemPosition);
            LuaStatic.addMember(L, UpdateWrapItems);
            LuaStatic.addMember(L, FindWrapItemByIndex);
            LuaStatic.addMember(L, FindWrapItemByRealIndex);
            LuaStatic.addMember(L, MoveWrapToItem);
            LuaStatic.addMember(L, AddWrapItemClick);
            LuaStatic.addMember(L, AddWrapItemPress);
            LuaStatic.addMember(L, AddWrapItemLongPress);
            LuaStatic.addMember(L, AddChange);
            LuaStatic.addMember(L, AddOnCenterCallback);
            LuaStatic.addMember(L, AddUIInputDelegate);
            LuaStatic.addMember(L, SetUIInputSelect);
            LuaStatic.addMember(L, SetUIInputSelectAllTextOnFocus);
            LuaStatic.addMember(L, AddUIInputSubmitDelegate);
            LuaStatic.addMember(L, GetTexture2DSize);
            LuaStatic.addMember(L, SetUIScriptParam);
          
            LuaStatic.addMember(L, SetGray);
            LuaStatic.addMember(L, SetGreyed);
            LuaStatic.addMember(L, SetLabelColorText);
            LuaStatic.addMember(L, SetLabelGradientColor);
            LuaStatic.addMember(L, SetScrollView);
            LuaStatic.addMember(L, GetScrollViewDragAmount);
            LuaStatic.addMember(L, AddScrollViewDragStart);
            LuaStatic.addMember(L, AddScrollViewDragFinished);
            LuaStatic.addMember(L, AddScrollViewStopMoving);
            LuaStatic.addMember(L, GetSpringPanelTarget);
            LuaStatic.addMember(L, ResetScrollViewPosition);
            LuaStatic.addMember(L, SetTextureSize);
            LuaStatic.addMember(L, SetUITextureMaterialProperty);
            LuaStatic.addMember(L, SetDepth);
            LuaStatic.addMember(L, GetDepth);
            LuaStatic.addMember(L, SetPanelOffest); 
            LuaStatic.addMember(L, SetUITexture);
            LuaStatic.addMember(L, SetUIMainTexture);
            LuaStatic.addMember(L, SetAlpha);
            LuaStatic.addMember(L, SetUITextureUV);
            LuaStatic.addMember(L, MoveRelative);
            LuaStatic.addMember(L, ListenerForWrapContent_OnInitializeItem);
            LuaStatic.addMember(L, InitNewWrapContent);//简易版的wrapContent
            LuaStatic.addMember(L, SetWrapContentMinIndex);
            LuaStatic.addMember(L, SetWrapContentMaxIndex);
            LuaStatic.addMember(L, SetWrapContentItemCount);
			LuaStatic.addMember(L, SetSpringPanelStrength);
			LuaStatic.addMember(L, SetSpringPanelTargetPos);
            LuaStatic.addMember(L, GetPixelByUV);
            LuaStatic.addMember(L, GetWidgetSize);
            LuaStatic.addMember(L, SetWidgetSize);
            LuaStatic.addMember(L, SetWidgetDepth);
            LuaStatic.addMember(L, SetProgressValue);
            LuaStatic.addMember(L, SetBtnScaleSelectedState);
            LuaStatic.addMember(L, SetUIColor);
            LuaStatic.addMember(L, SetUIHexColor);
            LuaStatic.addMember(L, SetTextureFillAmount);
            LuaStatic.addMember(L, SetUITableRepositionNow);
            LuaStatic.addMember(L, SetGridWidth);
            LuaStatic.addMember(L, SetGridHeight);
            LuaStatic.addMember(L, SetGridDir);
            LuaStatic.addMember(L, SetGridColumn);
            LuaStatic.addMember(L, SetGridHideInActive);
            LuaStatic.addMember(L, SetUIPosFrom3DPos);
            LuaStatic.addMember(L, AddSetUIPosFrom3DPos);
            LuaStatic.addMember(L, AddUITexture);
            LuaStatic.addMember(L, AddUILabel);
            LuaStatic.addMember(L, AddGameObject);
            LuaStatic.addMember(L, SetMaterialShader);
            LuaStatic.addMember(L, GetUrlAtPosition);
            LuaStatic.addMember(L, GetUIPosition);
            LuaStatic.addMember(L, GetClampedUIPosition);
            LuaStatic.addMember(L, GetClampedWorldPositionOffset);
            LuaStatic.addMember(L, ActiveWildCamFollowMode);
            LuaStatic.addMember(L, WorldToViewportPosition);
            LuaStatic.addMember(L, SetEnableUIRendering);
            LuaStatic.addMember(L, SetUICameraEnable);
            LuaStatic.addMember(L, CloneUi);
            LuaStatic.addMember(L, LoadUITexture);
            LuaStatic.addMember(L, LoadUITextureColored);
            LuaStatic.addMember(L, LoadUITextureMaterial);
            LuaStatic.addMember(L, SetSpriteName);
            LuaStatic.addMember(L, LoadUIResources);
            LuaStatic.addMember(L, AddUISliderOnChanged);
            LuaStatic.addMember(L, RefreshWidgetAlpha);
            LuaStatic.addMember(L, AddParticleScale);
            LuaStatic.addMember(L, SetParticleStartDelay);
            LuaStatic.addMember(L, SetParticleLifetime);
            LuaStatic.addMember(L, AddCustomWidget);
            LuaStatic.addMember(L, SetLabelFontSize);
            LuaStatic.addMember(L, AddSlideJudgmentCheck);
            LuaStatic.addMember(L, SetLabelAlignment);
            LuaStatic.addMember(L, CaptureCamera);
            LuaStatic.addMember(L, InitCaptureCamera);
            LuaStatic.addMember(L, TurnNewspaper);
            LuaStatic.addMember(L, GetCaptureTexture);
            LuaStatic.addMember(L, CaptureFullScreen);
            LuaStatic.addMember(L, SetAnchor);
            LuaStatic.addMember(L, SetLabelPivot);
            LuaStatic.addMember(L, AddZoomInOutHandler);
            LuaStatic.addMember(L, PlayTweenPosition);
            LuaStatic.addMember(L, PlayTweenScale);
            LuaStatic.addMember(L, AddUIEvent);
            LuaStatic.addMember(L, SetScrollViewContentPivot);
            LuaStatic.addMember(L, GetSplinePoints);
            LuaStatic.addMember(L, GetScreenSize);
            LuaStatic.addMember(L, GetServersInfo);
            LuaStatic.addMember(L, GetServersInfoVersion);
            LuaStatic.addMember(L, SetSelectServer);
            LuaStatic.addMember(L, NotifyUpdateUAB);
            LuaStatic.addMember(L, SetLabelEffectStyle);
            LuaStatic.addMember(L, SetLabelEffectColor);
            LuaStatic.addMember(L, SetLabelEffectHexColor);
            LuaStatic.addMember(L, SetWidgetColor);
            LuaStatic.addMember(L, SetMeshRendererAlphaFollow);
            LuaStatic.addMember(L, SetLabelRebind); 
        }
    }
}
