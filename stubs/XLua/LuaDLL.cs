// Part of the replacement of the xLua runtime on KeraLua (a real Lua 5.4), not xLua itself.
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace XLua
{
    /// <summary>Lua's basic types, numbered as in lua.h.</summary>
    public enum LuaTypes
    {
        LUA_TNONE = -1,
        LUA_TNIL = 0,
        LUA_TBOOLEAN = 1,
        LUA_TLIGHTUSERDATA = 2,
        LUA_TNUMBER = 3,
        LUA_TSTRING = 4,
        LUA_TTABLE = 5,
        LUA_TFUNCTION = 6,
        LUA_TUSERDATA = 7,
        LUA_TTHREAD = 8,
    }

    /// <summary>Marks a static method that native Lua calls back (needed by AOT compilers; informative here).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}

namespace XLua.LuaDLL
{
    /// <summary>A C# function that Lua calls: it reads its arguments from the stack of L and returns how many results it pushed.</summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int lua_CSFunction(IntPtr L);

    /// <summary>
    /// The xLua names of the Lua C API that the generated wraps call, mapped onto KeraLua.
    /// luaL_error does not jump out of the C# frame (a longjmp over managed frames is not safe on
    /// .NET): it pushes the message and returns a marker count that the dispatcher of every
    /// C# function turns into a real Lua error, raised from Lua code.
    /// </summary>
    public static class Lua
    {
        public const int LUA_REGISTRYINDEX = -1001000;
        public const int LUA_MULTRET = -1;
        /// <summary>What luaL_error returns; never a real result count.</summary>
        internal const int ErrorMarker = -1001;

        internal static KeraLua.Lua S(IntPtr L)
        {
            return KeraLua.Lua.FromIntPtr(L);
        }

        public static int luaL_error(IntPtr L, string message)
        {
            lua_pushstring(L, message ?? "error");
            return ErrorMarker;
        }

        public static int lua_gettop(IntPtr L)
        {
            return S(L).GetTop();
        }

        public static LuaTypes lua_type(IntPtr L, int index)
        {
            return (LuaTypes)S(L).Type(index);
        }

        public static bool lua_isnil(IntPtr L, int index)
        {
            return S(L).IsNil(index);
        }

        public static bool lua_toboolean(IntPtr L, int index)
        {
            return S(L).ToBoolean(index);
        }

        public static double lua_tonumber(IntPtr L, int index)
        {
            return S(L).ToNumber(index);
        }

        public static int xlua_tointeger(IntPtr L, int index)
        {
            KeraLua.Lua s = S(L);
            if (s.IsInteger(index))
            {
                return unchecked((int)s.ToInteger(index));
            }
            return (int)s.ToNumber(index);
        }

        /// <summary>The string (or number, as text) at index, UTF-8 decoded; null for any other type.</summary>
        public static string lua_tostring(IntPtr L, int index)
        {
            KeraLua.Lua s = S(L);
            KeraLua.LuaType t = s.Type(index);
            if (t != KeraLua.LuaType.String && t != KeraLua.LuaType.Number)
            {
                return null;
            }
            byte[] bytes = s.ToBuffer(index, false);
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        public static bool xlua_is_eq_str(IntPtr L, int index, string str)
        {
            return lua_type(L, index) == LuaTypes.LUA_TSTRING && lua_tostring(L, index) == str;
        }

        public static void xlua_pushinteger(IntPtr L, int value)
        {
            S(L).PushInteger(value);
        }

        public static void lua_pushstring(IntPtr L, string str)
        {
            if (str == null)
            {
                S(L).PushNil();
            }
            else
            {
                S(L).PushBuffer(Encoding.UTF8.GetBytes(str));
            }
        }

        public static void lua_pushboolean(IntPtr L, bool value)
        {
            S(L).PushBoolean(value);
        }
    }
}
