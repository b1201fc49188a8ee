// Part of the replacement of the xLua runtime on KeraLua (a real Lua 5.4), not xLua itself.
// What xLua's code generator would emit beside the wraps: the initialiser that registers every
// wrap in each new LuaEnv, and the per-enum pushers the wraps call.
using System;

namespace XLua.CSObjectWrap
{
    public class XLua_Gen_Initer_Register__
    {
        static void wrapInit0(LuaEnv luaenv, ObjectTranslator translator)
        {
            translator.DelayWrapLoader(typeof(SystemGame), SystemGameWrap.__Register);
            translator.DelayWrapLoader(typeof(SkillExtra), SkillExtraWrap.__Register);
            translator.DelayWrapLoader(typeof(Sex), SexWrap.__Register);
            translator.DelayWrapLoader(typeof(Group), GroupWrap.__Register);
            translator.DelayWrapLoader(typeof(Period), PeriodWrap.__Register);
            translator.DelayWrapLoader(typeof(CardType), CardTypeWrap.__Register);
            translator.DelayWrapLoader(typeof(RangeLimit), RangeLimitWrap.__Register);
            translator.DelayWrapLoader(typeof(AnimType), AnimTypeWrap.__Register);
        }

        static void Init(LuaEnv luaenv, ObjectTranslator translator)
        {
            wrapInit0(luaenv, translator);
        }

        static XLua_Gen_Initer_Register__()
        {
            XLua.LuaEnv.AddIniter(Init);
        }
    }
}

namespace XLua
{
    public partial class ObjectTranslator
    {
        static XLua.CSObjectWrap.XLua_Gen_Initer_Register__ s_gen_reg_dumb_obj = new XLua.CSObjectWrap.XLua_Gen_Initer_Register__();

        public void PushSex(IntPtr L, Sex val)
        {
            Push(L, val);
        }

        public void PushGroup(IntPtr L, Group val)
        {
            Push(L, val);
        }

        public void PushPeriod(IntPtr L, Period val)
        {
            Push(L, val);
        }

        public void PushCardType(IntPtr L, CardType val)
        {
            Push(L, val);
        }

        public void PushRangeLimit(IntPtr L, RangeLimit val)
        {
            Push(L, val);
        }

        public void PushAnimType(IntPtr L, AnimType val)
        {
            Push(L, val);
        }
    }
}
