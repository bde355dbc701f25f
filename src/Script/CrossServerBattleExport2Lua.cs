using System;
using UnityEngine;
using LuaInterface;

namespace Script
{
    static class CrossServerBattleExport2Lua
    {
        public static void Reg(IntPtr L)
        {
        }
    }
}
