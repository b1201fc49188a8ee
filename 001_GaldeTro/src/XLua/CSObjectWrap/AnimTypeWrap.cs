/*
 * Makes the AnimType enum usable from Lua through xLua. __Register builds an instance metatable
 * with no members, then a class table holding one value for each listed AnimType member plus the
 * __CastFrom function, so Lua can read AnimType.Sha or convert a value. __CastFrom reads one
 * argument from the Lua stack and accepts a number or an exact member name. It pushes the matching
 * enum value back through the translator, and any other input raises a Lua error. Neither method
 * keeps state: each looks up the translator from the Lua state pointer it is given.
 */
using System;
using XLua;
using XLua.LuaDLL;
using LuaAPI = XLua.LuaDLL.Lua;

namespace XLua.CSObjectWrap
{
    public class AnimTypeWrap 
    {
        public static void __Register(IntPtr L)
        {
            // Each Lua state has its own translator, so the lookup is keyed by L. __CastFrom
            // repeats it because a callback receives only the state pointer.
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            // The zero counts here and the nulls passed to EndObjectRegister give AnimType values
            // no instance methods, getters or setters in Lua.
            Utils.BeginObjectRegister(typeof(AnimType), L, translator, 0, 0, 0, 0);
            
            Utils.EndObjectRegister(typeof(AnimType), L, translator, null, null,
                null, null, null);

            // The 21 equals the 20 member values registered below plus __CastFrom, the number of
            // fields written into the class table. Keep it in step when members are added or
            // removed.
            Utils.BeginClassRegister(typeof(AnimType), L, null, 21, 0, 0);       
            
            // Each member is boxed to object, so the translator pushes it as an AnimType value
            // rather than as its bare integer.
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "None", (object)AnimType.None);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Sha", (object)AnimType.Sha);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Shan", (object)AnimType.Shan);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "HuoSha", (object)AnimType.HuoSha);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "LeiSha", (object)AnimType.LeiSha);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Tao", (object)AnimType.Tao);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Damage", (object)AnimType.Damage);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "DamageThunder", (object)AnimType.DamageThunder);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "DamageFire", (object)AnimType.DamageFire);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "BonusDamage", (object)AnimType.BonusDamage);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "BonusThunder", (object)AnimType.BonusThunder);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "BonusFire", (object)AnimType.BonusFire);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "Heal", (object)AnimType.Heal);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "JudgeBefore", (object)AnimType.JudgeBefore);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "JudgeSuccess", (object)AnimType.JudgeSuccess);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "JudgeFail", (object)AnimType.JudgeFail);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "JudgeBeforeSuccess", (object)AnimType.JudgeBeforeSuccess);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "JudgeBeforeFail", (object)AnimType.JudgeBeforeFail);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "DianKuang", (object)AnimType.DianKuang);
            Utils.RegisterObject(L, translator, Utils.CLS_IDX, "WuShuang", (object)AnimType.WuShuang);

            // Lua code converts with this hook, for example AnimType.__CastFrom("Heal") or
            // AnimType.__CastFrom(n) with an integer n.
            Utils.RegisterFunc(L, Utils.CLS_IDX, "__CastFrom", __CastFrom);

            // All RegisterObject and RegisterFunc calls must sit between BeginClassRegister and
            // this call, because they write into the class table at Utils.CLS_IDX that these two
            // calls open and close.
            Utils.EndClassRegister(typeof(AnimType), L, translator);
        }
        /// <summary>
        /// The attribute lets native Lua code call this static method under ahead-of-time
        /// compilation.
        /// </summary>
        [MonoPInvokeCallback(typeof(lua_CSFunction))]
        private static int __CastFrom(System.IntPtr L)
        {
		    ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);

            // Only stack index 1 is inspected, and any further arguments are ignored.
            LuaTypes lua_type = LuaAPI.lua_type(L, 1);
            if (lua_type == LuaTypes.LUA_TNUMBER)
            {
			    // The cast does no range check. A number that matches no declared member still
			    // yields an AnimType holding that number.
			    translator.PushAnimType(L, (AnimType)LuaAPI.xlua_tointeger(L, 1));
            }
            else if(lua_type == LuaTypes.LUA_TSTRING)
            {
                // Names are tested one at a time in this order until one matches exactly. "Sha"
                // and "Shan" are separate checks, so a string must equal a whole name to match.
                if (LuaAPI.xlua_is_eq_str(L, 1, "None"))
                {
			        translator.PushAnimType(L, AnimType.None);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Sha"))
                {
			        translator.PushAnimType(L, AnimType.Sha);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Shan"))
                {
			        translator.PushAnimType(L, AnimType.Shan);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "HuoSha"))
                {
			        translator.PushAnimType(L, AnimType.HuoSha);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "LeiSha"))
                {
			        translator.PushAnimType(L, AnimType.LeiSha);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Tao"))
                {
			        translator.PushAnimType(L, AnimType.Tao);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Damage"))
                {
			        translator.PushAnimType(L, AnimType.Damage);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "DamageThunder"))
                {
			        translator.PushAnimType(L, AnimType.DamageThunder);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "DamageFire"))
                {
			        translator.PushAnimType(L, AnimType.DamageFire);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "BonusDamage"))
                {
			        translator.PushAnimType(L, AnimType.BonusDamage);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "BonusThunder"))
                {
			        translator.PushAnimType(L, AnimType.BonusThunder);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "BonusFire"))
                {
			        translator.PushAnimType(L, AnimType.BonusFire);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "Heal"))
                {
			        translator.PushAnimType(L, AnimType.Heal);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "JudgeBefore"))
                {
			        translator.PushAnimType(L, AnimType.JudgeBefore);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "JudgeSuccess"))
                {
			        translator.PushAnimType(L, AnimType.JudgeSuccess);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "JudgeFail"))
                {
			        translator.PushAnimType(L, AnimType.JudgeFail);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "JudgeBeforeSuccess"))
                {
			        translator.PushAnimType(L, AnimType.JudgeBeforeSuccess);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "JudgeBeforeFail"))
                {
			        translator.PushAnimType(L, AnimType.JudgeBeforeFail);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "DianKuang"))
                {
			        translator.PushAnimType(L, AnimType.DianKuang);
                }
                else if (LuaAPI.xlua_is_eq_str(L, 1, "WuShuang"))
                {
			        translator.PushAnimType(L, AnimType.WuShuang);
                }
                else
                {
                    // This branch handles a string that names no member. luaL_error raises a Lua
                    // error, and the return only satisfies the int signature.
                    return LuaAPI.luaL_error(L, "invalid string for AnimType!");
                }
            }
            else 
            {
                // Nil, booleans, tables, functions and userdata all reach this branch. That
                // includes an AnimType value passed back in, since only numbers and strings are
                // converted.
                return LuaAPI.luaL_error(L, "invalid lua type for AnimType! Expect number or string, got + " + lua_type);
            }

            // A return value of 1 tells Lua that one result, the pushed enum value, is on the
            // stack.
            return 1;
        }
    }
}
