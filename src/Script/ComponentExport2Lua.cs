using System;
using UnityEngine;
using LuaInterface;

namespace Script
{
    static class ComponentExport2Lua
    {
        public static void Reg(IntPtr L)
        {
        }
    }
}
