/*
 * Exposes the CardType enum to Lua in the same way. __Register fills a class table with the five
 * members and __CastFrom. __CastFrom turns a Lua number or an exact member name into a CardType
 * and pushes it, and raises a Lua error for anything else.
 */
using System;
using XLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua.CSObjectWrap
{
    public class CardTypeWrap 
    {
        public static void __Register(IntPtr L)
        {
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // With no instance members registered, a CardType value in Lua has no methods or
            // properties of its own.
            Utils.BeginObjectRegister(typeof(CardType), L, translator, 0, 0, 0, 0);
            
            Utils.EndObjectRegister(typeof(CardType), L, translator, null, null,
                null, null, null);

            // The 6 counts the five member values below plus __CastFrom, all written into the
            // class table.
            Utils.BeginClassRegister(typeof(CardType), L, null, 6, 0, 0);       
            
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "None", (object)CardType.None);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Basic", (object)CardType.Basic);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Trick", (object)CardType.Trick);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Delay", (object)CardType.Delay);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Equip", (object)CardType.Equip);

            Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);

            Utils.EndClassRegister(typeof(CardType), L, translator);
        }
        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        private static int __CastFrom(System.IntPtr L)
        {
		    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);

            LuaTypes lua_type = LuaAPI.lua_type(L, 1);
            if (lua_type == LuaTypes.LUA_TNUMBER)
            {
			    // A number is cast straight to CardType, so an integer outside the declared
			    // members still passes through unchanged.
			    translator.PushCardType(L, (CardType)LuaAPI.xlua_tointeger(L, 1));
            }
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
                // The string is checked against None, Basic, Trick, Delay and Equip in that order,
                // and the first exact match is pushed.
                if (LuaAPI.xlua_is_eq_str(L, 1, "None"))
                {
			        translator.PushCardType(L, CardType.None);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Basic"))
                {
			        translator.PushCardType(L, CardType.Basic);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Trick"))
                {
			        translator.PushCardType(L, CardType.Trick);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Delay"))
                {
			        translator.PushCardType(L, CardType.Delay);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Equip"))
                {
			        translator.PushCardType(L, CardType.Equip);
                }
                else
                {
                    // Any other string ends here with a Lua error, and no value is pushed.
                    return LuaAPI.luaL_error(L, "invalid string for CardType!");
                }
            }
            else 
            {
                // A CardType userdata passed in also lands here, because only numbers and strings
                // are accepted.
                return LuaAPI.luaL_error(L, "invalid lua type for CardType! Expect number or string, got + " + lua_type);
            }

            // One value is left on the stack for the Lua caller.
            return 1;
        }
    }
}
