/*
 * Exposes the RangeLimit enum to Lua. __Register registers the five members and a __CastFrom
 * converter in the class table, with no instance members. __CastFrom maps a Lua number or exact
 * member name to a RangeLimit pushed through the translator, and raises a Lua error on any other
 * input.
 */
using System;
using XLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua.CSObjectWrap
{
    public class RangeLimitWrap 
    {
        public static void __Register(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // The zero counts and null callbacks here give RangeLimit values no methods or
            // properties in Lua.
            Utils.BeginObjectRegister(typeof(RangeLimit), L, translator, 0, 0, 0, 0);
            
            Utils.EndObjectRegister(typeof(RangeLimit), L, translator, null, null,
                null, null, null);

            // The 6 equals the five RangeLimit values below plus __CastFrom.
            Utils.BeginClassRegister(typeof(RangeLimit), L, null, 6, 0, 0);       
            
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "None", (object)RangeLimit.None);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Range1", (object)RangeLimit.Range1);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "AtkRange", (object)RangeLimit.AtkRange);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Own", (object)RangeLimit.Own);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "LuLiTongXin", (object)RangeLimit.LuLiTongXin);

            Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);

            Utils.EndClassRegister(typeof(RangeLimit), L, translator);
        }
        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        private static int __CastFrom(System.IntPtr L)
        {
		    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);

            LuaTypes lua_type = LuaAPI.lua_type(L, 1);
            if (lua_type == LuaTypes.LUA_TNUMBER)
            {
			    // The cast accepts any integer, even one that is not a declared RangeLimit member.
			    translator.PushRangeLimit(L, (RangeLimit)LuaAPI.xlua_tointeger(L, 1));
            }
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
                // The five names are tried in registration order, and the first exact match
                // decides the pushed value.
                if (LuaAPI.xlua_is_eq_str(L, 1, "None"))
                {
			        translator.PushRangeLimit(L, RangeLimit.None);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Range1"))
                {
			        translator.PushRangeLimit(L, RangeLimit.Range1);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "AtkRange"))
                {
			        translator.PushRangeLimit(L, RangeLimit.AtkRange);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Own"))
                {
			        translator.PushRangeLimit(L, RangeLimit.Own);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "LuLiTongXin"))
                {
			        translator.PushRangeLimit(L, RangeLimit.LuLiTongXin);
                }
                else
                {
                    // An unknown name raises a Lua error, and luaL_error does not return normally.
                    return LuaAPI.luaL_error(L, "invalid string for RangeLimit!");
                }
            }
            else 
            {
                // Values of types other than number or string, such as nil, a table or a
                // RangeLimit userdata, are rejected here.
                return LuaAPI.luaL_error(L, "invalid lua type for RangeLimit! Expect number or string, got + " + lua_type);
            }

            // Returning 1 hands the single pushed RangeLimit back to Lua.
            return 1;
        }
    }
}
