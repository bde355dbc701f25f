/*
 * Exposes two Lua-facing groups for the cross-server map. Route functions build or clear the
 * PathManager singleton's navigation mesh and, given city ids, return a position along a route or
 * a route's length. A missing route yields a fixed fallback value instead of an error. City-label
 * functions create, fetch, refresh and delete labels and attack flags through the CityUIManager
 * singleton, which identifies each item by a long id returned to Lua. CreateCrossServerLine hands
 * Lua a new line object to drive itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using CrossServerBattle;

namespace Script
{
    static class CrossServerBattleExport2Lua
    {
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int BuildCrossServerPath(IntPtr L)
        {
            // Building and clearing act on the same PathManager singleton that the route queries
            // below read.
            Singleton<PathManager>.Instance().BuildNavMesh();
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ClearCrossServerPath(IntPtr L)
        {
            Singleton<PathManager>.Instance().Clear();
            return 0;
        }

        // (progress, {city ids of the route}) -> Vector3
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetCrossServerPosByProgress(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                float fProgress;
                translator.GetByType<float>(L, 1, out fProgress);
                LuaTable table;
                translator.GetByType<LuaTable>(L, 2, out table);

                // A nil table gives an empty city list instead of an error. Convert.ToInt32
                // accepts whatever numeric type a Lua number arrives as, but a value it cannot
                // convert throws into the catch block.
                List<int> arCity = new List<int>();
                if (table != null)
                {
                    // Cities are added in the order LuaTable.Values enumerates them.
                    foreach (object id in table.Values)
                    {
                        arCity.Add(Convert.ToInt32(id));
                    }
                }
                translator.PushByType<Vector3>(L, Singleton<PathManager>.Instance().GetPosByProgress(fProgress, arCity));
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // (src city, target city, distance) -> Vector3
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetCrossServerPosByDistance(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int iSrcCityId;
                translator.GetByType<int>(L, 1, out iSrcCityId);
                int iTarCityId;
                translator.GetByType<int>(L, 2, out iTarCityId);
                float fDistance;
                translator.GetByType<float>(L, 3, out fDistance);

                Path pPath = Singleton<PathManager>.Instance().GetPath(iSrcCityId, iTarCityId);
                // A missing route yields PathManager.INVAILED_POINT instead of a Lua error, so Lua
                // must compare the result against that point to detect the case.
                translator.PushByType<Vector3>(L, pPath == null ? PathManager.INVAILED_POINT : pPath.GetPosByDistance(fDistance));
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // (src city, target city) -> length of the route, 0 when there is none
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetCrossServerPathLength(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int iSrcCityId;
                translator.GetByType<int>(L, 1, out iSrcCityId);
                int iTarCityId;
                translator.GetByType<int>(L, 2, out iTarCityId);

                // The route is looked up again on every call; nothing is cached between queries.
                Path pPath = Singleton<PathManager>.Instance().GetPath(iSrcCityId, iTarCityId);
                translator.PushByType<float>(L, pPath == null ? 0.0f : pPath.GetLength());
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // (type, width, height, parent) -> the line; Lua then calls its Begin, AddPoint, End and DestroyLine
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CreateCrossServerLine(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                int nType;
                translator.GetByType<int>(L, 1, out nType);
                float fWidth;
                translator.GetByType<float>(L, 2, out fWidth);
                float fHeight;
                translator.GetByType<float>(L, 3, out fHeight);
                GameObject parent;
                translator.GetByType<GameObject>(L, 4, out parent);

                // The fourth constructor argument is always null from here. The new line is pushed
                // as the only result.
                translator.PushByType<CrossServerBattleLine>(L, new CrossServerBattleLine(nType, fWidth, fHeight, null, parent));
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        // (parent, world pos) -> id of a city label (0 when none is free)
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CreateCityItem(IntPtr L)
        {
            // Both create functions share _CreateCityItem. The flag only chooses between
            // CreateAttackItem and CreateItem.
            return _CreateCityItem(L, false);
        }

        // (parent, world pos) -> id of an attack flag (0 when none is free)
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int CreateCityAttackItem(IntPtr L)
        {
            return _CreateCityItem(L, true);
        }

        static int _CreateCityItem(IntPtr L, bool bAttackFlag)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                GameObject parent;
                translator.GetByType<GameObject>(L, 1, out parent);
                Vector3 pos;
                translator.GetByType<Vector3>(L, 2, out pos);

                CityUIManager manager = CityUIManager.Instance();
                // The manager's id is returned to Lua as a long. It is later passed back to
                // GetCityItem, RefreshCityItem or one of the two delete functions.
                translator.PushByType<long>(L, bAttackFlag ? manager.CreateAttackItem(parent, pos) : manager.CreateItem(parent, pos));
                return 1;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int DeleteCityItem(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            long id;
            translator.GetByType<long>(L, 1, out id);
            CityUIManager.Instance().DeleteItem(id);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int DeleteCityAttackItem(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            long id;
            translator.GetByType<long>(L, 1, out id);
            // Attack-flag ids go to DeleteAttackFlagItem, not DeleteItem, so each id must be
            // deleted through the function that matches the create call that made it.
            CityUIManager.Instance().DeleteAttackFlagItem(id);
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GetCityItem(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            long id;
            translator.GetByType<long>(L, 1, out id);
            GameObject go = CityUIManager.Instance().GetItem(id);
            // When no item matches the id, zero results are returned, which Lua receives as nil.
            if (go == null)
            {
                return 0;
            }
            translator.PushByType<GameObject>(L, go);
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int RefreshCityItem(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslator.FromState(L);
            try
            {
                long id;
                translator.GetByType<long>(L, 1, out id);
                CityUIManager.Instance().Refresh(id);
                return 0;
            }
            catch (Exception e)
            {
                translator.throwError(L, e);
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int ClearCityItems(IntPtr L)
        {
            // Clear takes no arguments and is called on the same CityUIManager singleton that
            // holds the items.
            CityUIManager.Instance().Clear();
            return 0;
        }

        public static void Reg(IntPtr L)
        {
            // Both route functions and city-item functions are registered on the same state by
            // this one call.
            LuaStatic.addMember(L, BuildCrossServerPath);
            LuaStatic.addMember(L, ClearCrossServerPath);
            LuaStatic.addMember(L, GetCrossServerPosByProgress);
            LuaStatic.addMember(L, GetCrossServerPosByDistance);
            LuaStatic.addMember(L, GetCrossServerPathLength);
            LuaStatic.addMember(L, CreateCrossServerLine);
            LuaStatic.addMember(L, CreateCityItem);
            LuaStatic.addMember(L, CreateCityAttackItem);
            LuaStatic.addMember(L, DeleteCityItem);
            LuaStatic.addMember(L, DeleteCityAttackItem);
            LuaStatic.addMember(L, GetCityItem);
            LuaStatic.addMember(L, RefreshCityItem);
            LuaStatic.addMember(L, ClearCityItems);
        }
    }
}
