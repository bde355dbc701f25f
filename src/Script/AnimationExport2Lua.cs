using System;
using UnityEngine;
using LuaInterface;

namespace Script
{
    static class AnimationExport2Lua
    {
        public static void Reg(IntPtr L)
        {
        }
    }
}
