#if USE_UNI_LUA
using LuaAPI = UniLua.Lua;
using RealStatePtr = UniLua.ILuaState;
using LuaCSFunction = UniLua.CSharpFunctionDelegate;
#else
using LuaAPI = XLua.LuaDLL.Lua;
using RealStatePtr = System.IntPtr;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;
#endif

using XLua;
using System;


namespace XLua.CSObjectWrap
{
    public class SkillExtraWrap
    {
        public static void __Register(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
			System.Type type = typeof(SkillExtra);
			Utils.BeginObjectRegister(type, L, translator, 0, 0, 16, 16);
			
			
			
			
			
			Utils.RegisterFunc(L, Utils.GETTER_IDX, "Distance", _g_get_Distance);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "CardBan", _g_get_CardBan);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "UseOutBan", _g_get_UseOutBan);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "NoUseCount", _g_get_NoUseCount);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "AfterChoose", _g_get_AfterChoose);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "TargetNum", _g_get_TargetNum);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "CardAuto", _g_get_CardAuto);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "CardFilter", _g_get_CardFilter);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "LinkSelect", _g_get_LinkSelect);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "TargetBan", _g_get_TargetBan);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "TargetBanOther", _g_get_TargetBanOther);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "NoUseCountHero", _g_get_NoUseCountHero);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "ToGlobalRange", _g_get_ToGlobalRange);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "GlobalToRange", _g_get_GlobalToRange);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "InAtkRange", _g_get_InAtkRange);
            Utils.RegisterFunc(L, Utils.GETTER_IDX, "DiscardBan", _g_get_DiscardBan);
            
			Utils.RegisterFunc(L, Utils.SETTER_IDX, "Distance", _s_set_Distance);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "CardBan", _s_set_CardBan);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "UseOutBan", _s_set_UseOutBan);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "NoUseCount", _s_set_NoUseCount);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "AfterChoose", _s_set_AfterChoose);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "TargetNum", _s_set_TargetNum);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "CardAuto", _s_set_CardAuto);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "CardFilter", _s_set_CardFilter);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "LinkSelect", _s_set_LinkSelect);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "TargetBan", _s_set_TargetBan);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "TargetBanOther", _s_set_TargetBanOther);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "NoUseCountHero", _s_set_NoUseCountHero);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "ToGlobalRange", _s_set_ToGlobalRange);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "GlobalToRange", _s_set_GlobalToRange);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "InAtkRange", _s_set_InAtkRange);
            Utils.RegisterFunc(L, Utils.SETTER_IDX, "DiscardBan", _s_set_DiscardBan);
            
			Utils.EndObjectRegister(type, L, translator, null, null,
			    null, null, null);

		    Utils.BeginClassRegister(type, L, __CreateInstance, 1, 0, 0);
			
			
            
			
			Utils.EndClassRegister(type, L, translator);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int __CreateInstance(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                if(LuaAPI.lua_gettop(L) == 1)
                {
                    SkillExtra gen_ret = new SkillExtra();
                    translator.Push(L, gen_ret);
                    return 1;
                }
                
            }
            catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to SkillExtra constructor!");
        }
        
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_Distance(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.Distance);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_CardBan(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.CardBan);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_UseOutBan(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.UseOutBan);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_NoUseCount(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.NoUseCount);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_AfterChoose(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.AfterChoose);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_TargetNum(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.TargetNum);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_CardAuto(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.CardAuto);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_CardFilter(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.CardFilter);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_LinkSelect(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.LinkSelect);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_TargetBan(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.TargetBan);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_TargetBanOther(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.TargetBanOther);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_NoUseCountHero(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.NoUseCountHero);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_ToGlobalRange(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.ToGlobalRange);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_GlobalToRange(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.GlobalToRange);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_InAtkRange(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.InAtkRange);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _g_get_DiscardBan(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					translator.Push(L, gen_to_be_invoked.DiscardBan);
            
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 1;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_Distance(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.Distance = translator.GetDelegate<BoolAction<CanUseParam>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_CardBan(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.CardBan = translator.GetDelegate<BoolAction<CanUseParam>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_UseOutBan(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.UseOutBan = translator.GetDelegate<BoolAction<CanUseParam>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_NoUseCount(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.NoUseCount = translator.GetDelegate<BoolAction<CanUseParam>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_AfterChoose(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.AfterChoose = translator.GetDelegate<AfterChooseFunc>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_TargetNum(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.TargetNum = translator.GetDelegate<IntAction<CanUseParam, int>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_CardAuto(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.CardAuto = translator.GetDelegate<BoolAction<string>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_CardFilter(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.CardFilter = translator.GetDelegate<OverrideCardFilter>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_LinkSelect(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.LinkSelect = translator.GetDelegate<BoolAction<Player, Player>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_TargetBan(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.TargetBan = translator.GetDelegate<BoolAction<CanUseParam>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_TargetBanOther(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.TargetBanOther = translator.GetDelegate<BoolAction<CanUseParam>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_NoUseCountHero(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.NoUseCountHero = translator.GetDelegate<BoolAction<CanUseParam>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_ToGlobalRange(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.ToGlobalRange = translator.GetDelegate<IntAction<Player, Player, int>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_GlobalToRange(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.GlobalToRange = translator.GetDelegate<IntAction<Player, Player, int>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_InAtkRange(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.InAtkRange = translator.GetDelegate<BoolAction<Player, Player>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        static int _s_set_DiscardBan(RealStatePtr L)
        {
			ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            try {
                
					SkillExtra gen_to_be_invoked = (SkillExtra)translator.FastGetCSObj(L, 1);
					
					gen_to_be_invoked.DiscardBan = translator.GetDelegate<BoolAction<Card>>(L, 2);
                
            } catch(Exception gen_e) {
                return LuaAPI.luaL_error(L, "c# exception:" + gen_e);
            }
            return 0;
        }
        
		
		
		
		
    }
}
