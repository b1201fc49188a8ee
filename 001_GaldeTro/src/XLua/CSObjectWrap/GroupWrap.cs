/*
 * Exposes the Group enum to Lua. __Register puts the nine members and a __CastFrom converter in
 * the class table, and gives instances no members. __CastFrom accepts a number or a member name
 * from the first Lua argument, pushes the corresponding Group through the per-state translator,
 * and raises a Lua error for other input.
 */
using System;
using XLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua.CSObjectWrap
{
    public class GroupWrap 
    {
        public static void __Register(IntPtr L)
        {
            // The translator is found per Lua state, and __CastFrom finds it again the same way on
            // every call.
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Utils.BeginObjectRegister(typeof(Group), L, translator, 0, 0, 0, 0);
            
            Utils.EndObjectRegister(typeof(Group), L, translator, null, null,
                null, null, null);

            // The 10 counts the nine Group values registered below plus the __CastFrom function.
            Utils.BeginClassRegister(typeof(Group), L, null, 10, 0, 0);       
            
            // Boxing makes the translator push each entry as a Group value instead of a raw
            // integer.
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "None", (object)Group.None);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Shu", (object)Group.Shu);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Wei", (object)Group.Wei);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Wu", (object)Group.Wu);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Qun", (object)Group.Qun);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Zhan", (object)Group.Zhan);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Wen", (object)Group.Wen);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Huan", (object)Group.Huan);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Shen", (object)Group.Shen);

            Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);

            Utils.EndClassRegister(typeof(Group), L, translator);
        }
        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        private static int __CastFrom(System.IntPtr L)
        {
		    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);

            LuaTypes lua_type = LuaAPI.lua_type(L, 1);
            if (lua_type == LuaTypes.LUA_TNUMBER)
            {
			    // The integer is cast with no check against the declared members, so every number
			    // converts.
			    translator.PushGroup(L, (Group)LuaAPI.xlua_tointeger(L, 1));
            }
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
                // Each branch compares the argument with one member name, in the order the members
                // are registered above, and stops at the first exact match.
                if (LuaAPI.xlua_is_eq_str(L, 1, "None"))
                {
			        translator.PushGroup(L, Group.None);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Shu"))
                {
			        translator.PushGroup(L, Group.Shu);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Wei"))
                {
			        translator.PushGroup(L, Group.Wei);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Wu"))
                {
			        translator.PushGroup(L, Group.Wu);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Qun"))
                {
			        translator.PushGroup(L, Group.Qun);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Zhan"))
                {
			        translator.PushGroup(L, Group.Zhan);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Wen"))
                {
			        translator.PushGroup(L, Group.Wen);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Huan"))
                {
			        translator.PushGroup(L, Group.Huan);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Shen"))
                {
			        translator.PushGroup(L, Group.Shen);
                }
                else
                {
                    // A string that matches none of the nine names raises a Lua error. luaL_error
                    // does not return normally.
                    return LuaAPI.luaL_error(L, "invalid string for Group!");
                }
            }
            else 
            {
                // Tables, booleans, nil and userdata, including a Group value itself, are rejected
                // here.
                return LuaAPI.luaL_error(L, "invalid lua type for Group! Expect number or string, got + " + lua_type);
            }

            // The single pushed Group is the function's one return value in Lua.
            return 1;
        }
    }
}
