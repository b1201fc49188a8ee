/*
 * Exposes the Sex enum to Lua. __Register fills the class table with the four members and
 * __CastFrom. __CastFrom turns a Lua number or member name into a Sex and pushes it, and raises a
 * Lua error for anything else.
 */
using System;
using XLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua.CSObjectWrap
{
    public class SexWrap 
    {
        public static void __Register(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Utils.BeginObjectRegister(typeof(Sex), L, translator, 0, 0, 0, 0);
            
            Utils.EndObjectRegister(typeof(Sex), L, translator, null, null,
                null, null, null);

            // The 5 counts the four Sex values below plus the __CastFrom function.
            Utils.BeginClassRegister(typeof(Sex), L, null, 5, 0, 0);       
            
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "None", (object)Sex.None);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Male", (object)Sex.Male);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Female", (object)Sex.Female);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Both", (object)Sex.Both);

            Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);

            Utils.EndClassRegister(typeof(Sex), L, translator);
        }
        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        private static int __CastFrom(System.IntPtr L)
        {
		    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);

            LuaTypes lua_type = LuaAPI.lua_type(L, 1);
            if (lua_type == LuaTypes.LUA_TNUMBER)
            {
			    // A number is cast directly, so an integer with no matching member still produces
			    // a Sex value.
			    translator.PushSex(L, (Sex)LuaAPI.xlua_tointeger(L, 1));
            }
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
                // Strings are matched exactly against None, Male, Female and Both in that order.
                if (LuaAPI.xlua_is_eq_str(L, 1, "None"))
                {
			        translator.PushSex(L, Sex.None);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Male"))
                {
			        translator.PushSex(L, Sex.Male);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Female"))
                {
			        translator.PushSex(L, Sex.Female);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Both"))
                {
			        translator.PushSex(L, Sex.Both);
                }
                else
                {
                    return LuaAPI.luaL_error(L, "invalid string for Sex!");
                }
            }
            else 
            {
                // Any argument that is neither number nor string, including a Sex value, raises
                // this Lua error instead of pushing a result.
                return LuaAPI.luaL_error(L, "invalid lua type for Sex! Expect number or string, got + " + lua_type);
            }

            return 1;
        }
    }
}
