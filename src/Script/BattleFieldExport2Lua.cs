using System;
using UnityEngine;
using LuaInterface;

namespace Script
{
    static class BattleFieldExport2Lua
    {
        public static void Reg(IntPtr L)
        {
        }
    }
}
