using System;
using UnityEngine;
using LuaInterface;

namespace Script
{
    static class FriendCircleExport2Lua
    {
        public static void Reg(IntPtr L)
        {
        }
    }
}
