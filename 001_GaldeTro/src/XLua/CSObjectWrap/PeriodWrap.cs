/*
 * Exposes the Period enum to Lua. __Register fills the class table with four members and
 * __CastFrom. __CastFrom converts a Lua number or exact member name to a Period and pushes it, and
 * raises a Lua error otherwise.
 */
using System;
using XLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua.CSObjectWrap
{
    public class PeriodWrap 
    {
        public static void __Register(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Utils.BeginObjectRegister(typeof(Period), L, translator, 0, 0, 0, 0);
            
            Utils.EndObjectRegister(typeof(Period), L, translator, null, null,
                null, null, null);

            // The 5 is the four Period values below plus the __CastFrom function, which are the
            // class table's fields.
            Utils.BeginClassRegister(typeof(Period), L, null, 5, 0, 0);       
            
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "None", (object)Period.None);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "UseCard", (object)Period.UseCard);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "OutCard", (object)Period.OutCard);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "SelectTarget", (object)Period.SelectTarget);

            Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);

            Utils.EndClassRegister(typeof(Period), L, translator);
        }
        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        private static int __CastFrom(System.IntPtr L)
        {
		    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);

            LuaTypes lua_type = LuaAPI.lua_type(L, 1);
            if (lua_type == LuaTypes.LUA_TNUMBER)
            {
			    // Numbers are cast without validation, so an integer matching no member still
			    // yields a Period.
			    translator.PushPeriod(L, (Period)LuaAPI.xlua_tointeger(L, 1));
            }
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
                // Names are compared in the order None, UseCard, OutCard, SelectTarget, and only a
                // full exact match is pushed.
                if (LuaAPI.xlua_is_eq_str(L, 1, "None"))
                {
			        translator.PushPeriod(L, Period.None);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "UseCard"))
                {
			        translator.PushPeriod(L, Period.UseCard);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "OutCard"))
                {
			        translator.PushPeriod(L, Period.OutCard);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "SelectTarget"))
                {
			        translator.PushPeriod(L, Period.SelectTarget);
                }
                else
                {
                    // No value is pushed when the string names no member. The Lua error ends the
                    // call.
                    return LuaAPI.luaL_error(L, "invalid string for Period!");
                }
            }
            else 
            {
                // Only numbers and strings convert, so any other Lua type, a Period userdata
                // included, raises this error.
                return LuaAPI.luaL_error(L, "invalid lua type for Period! Expect number or string, got + " + lua_type);
            }

            return 1;
        }
    }
}
