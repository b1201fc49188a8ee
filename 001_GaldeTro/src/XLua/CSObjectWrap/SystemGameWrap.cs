/*
 * Exposes the SystemGame class to Lua through xLua. __Register fills the instance method, getter
 * and setter tables, then a class table that carries a constructor and the static Instance
 * property. Each instance callback looks up the ObjectTranslator for the calling Lua state, takes
 * the SystemGame at stack position 1 and reads its arguments from position 2 onward. Overloaded
 * calls are chosen by exact argument count and Lua type, and omitted trailing arguments are
 * replaced by fixed defaults. Any C# exception inside a callback goes to Fail, so the failure
 * reaches Lua as an error carrying the exception text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Spine.Unity;
using Google.Protobuf.Collections;
using AOT;
using XLua;
using LuaAPI = XLua.LuaDLL.Lua;
using LuaCSFunction = XLua.LuaDLL.lua_CSFunction;
using LuaState = System.IntPtr;

namespace XLua.CSObjectWrap
{
    /// <summary>
    /// Holds no mutable state. Every member is a static callback or helper, so a SystemGame object
    /// is reached only through the Lua stack on each call, and the same callbacks serve every Lua
    /// state that registers them.
    /// </summary>
    public class SystemGameWrap
    {
        /// <summary>
        /// These are stack positions counted from the top, for the tables that BeginObjectRegister
        /// leaves there: methods three below the top, getters two below, setters at the top.
        /// RegisterFunc writes into the table at the position it is given. Nothing may be pushed
        /// between the Begin and End calls, because a push would shift these slots and send
        /// functions into the wrong table.
        /// </summary>
        private const int MethodIndex = -3;
        private const int GetterIndex = -2;
        private const int SetterIndex = -1;

        /// <summary>
        /// Binds SystemGame to one Lua state. The object phase must be closed with
        /// EndObjectRegister before BeginClassRegister starts, because both phases address their
        /// tables through the same top-of-stack slots held in the constants above.
        /// </summary>
        public static void __Register(LuaState L)
        {
            // The translator found here is passed to both Begin and End calls, so the whole
            // registration works against one translator.
            ObjectTranslator translator = ObjectTranslatorPool.Instance.Find(L);
            Type type = typeof(SystemGame);
            // The 43, 49 and 49 equal the number of methods, getters and setters registered below.
            // Keep them in step when a member is added or removed. The leading 0 matches the fact
            // that no metamethod is registered for this type.
            Utils.BeginObjectRegister(type, L, translator, 0, 43, 49, 49, -1);
            // Lua sees the C# member names unchanged. A Lua call such as game:ThrowAnim(a, b,
            // true) reaches _m_ThrowAnim with game at position 1, a at 2, b at 3 and true at 4.
            Utils.RegisterFunc(L, MethodIndex, "ThrowAnim", _m_ThrowAnim);
            Utils.RegisterFunc(L, MethodIndex, "InitChooseHeroWindow", _m_InitChooseHeroWindow);
            Utils.RegisterFunc(L, MethodIndex, "SetChooseHero", _m_SetChooseHero);
            Utils.RegisterFunc(L, MethodIndex, "Alert", _m_Alert);
            Utils.RegisterFunc(L, MethodIndex, "ChooseHeroEnd", _m_ChooseHeroEnd);
            Utils.RegisterFunc(L, MethodIndex, "SetChooseHeroList", _m_SetChooseHeroList);
            Utils.RegisterFunc(L, MethodIndex, "ZhengZhanEnd", _m_ZhengZhanEnd);
            Utils.RegisterFunc(L, MethodIndex, "GameOver", _m_GameOver);
            Utils.RegisterFunc(L, MethodIndex, "SetChatMsg", _m_SetChatMsg);
            Utils.RegisterFunc(L, MethodIndex, "SetTipWindow", _m_SetTipWindow);
            Utils.RegisterFunc(L, MethodIndex, "SetTime", _m_SetTime);
            Utils.RegisterFunc(L, MethodIndex, "PlayAnim", _m_PlayAnim);
            Utils.RegisterFunc(L, MethodIndex, "GetLineIndex", _m_GetLineIndex);
            Utils.RegisterFunc(L, MethodIndex, "DrawLine", _m_DrawLine);
            Utils.RegisterFunc(L, MethodIndex, "ClearLine", _m_ClearLine);
            Utils.RegisterFunc(L, MethodIndex, "RemoveSelectCard", _m_RemoveSelectCard);
            Utils.RegisterFunc(L, MethodIndex, "SetTip", _m_SetTip);
            Utils.RegisterFunc(L, MethodIndex, "CreateLayout", _m_CreateLayout);
            Utils.RegisterFunc(L, MethodIndex, "WaitChooseCardToUse", _m_WaitChooseCardToUse);
            Utils.RegisterFunc(L, MethodIndex, "StopWait", _m_StopWait);
            Utils.RegisterFunc(L, MethodIndex, "StopAllWait", _m_StopAllWait);
            Utils.RegisterFunc(L, MethodIndex, "ReconnectSuccess", _m_ReconnectSuccess);
            Utils.RegisterFunc(L, MethodIndex, "SetDoubleHero", _m_SetDoubleHero);
            Utils.RegisterFunc(L, MethodIndex, "WaitChooseSpecialCardUse", _m_WaitChooseSpecialCardUse);
            Utils.RegisterFunc(L, MethodIndex, "WaitChoose", _m_WaitChoose);
            Utils.RegisterFunc(L, MethodIndex, "AddTempCards", _m_AddTempCards);
            Utils.RegisterFunc(L, MethodIndex, "SetAllCardSelectable", _m_SetAllCardSelectable);
            Utils.RegisterFunc(L, MethodIndex, "CreateOptions", _m_CreateOptions);
            Utils.RegisterFunc(L, MethodIndex, "CreateChooseOptions", _m_CreateChooseOptions);
            Utils.RegisterFunc(L, MethodIndex, "CreateActionOptions", _m_CreateActionOptions);
            Utils.RegisterFunc(L, MethodIndex, "AfterChooseToUse", _m_AfterChooseToUse);
            Utils.RegisterFunc(L, MethodIndex, "AfterChoose", _m_AfterChoose);
            Utils.RegisterFunc(L, MethodIndex, "ClearOptions", _m_ClearOptions);
            Utils.RegisterFunc(L, MethodIndex, "ClearEvent", _m_ClearEvent);
            Utils.RegisterFunc(L, MethodIndex, "GetSelectTarget", _m_GetSelectTarget);
            Utils.RegisterFunc(L, MethodIndex, "GetSelectTargetCount", _m_GetSelectTargetCount);
            Utils.RegisterFunc(L, MethodIndex, "WaitSelectTarget", _m_WaitSelectTarget);
            Utils.RegisterFunc(L, MethodIndex, "OpenPinDianWindow", _m_OpenPinDianWindow);
            Utils.RegisterFunc(L, MethodIndex, "OpenJudgeWindow", _m_OpenJudgeWindow);
            Utils.RegisterFunc(L, MethodIndex, "SetJudgeAnim", _m_SetJudgeAnim);
            Utils.RegisterFunc(L, MethodIndex, "CloseJudgeWindow", _m_CloseJudgeWindow);
            Utils.RegisterFunc(L, MethodIndex, "ResetPlayerSelectable", _m_ResetPlayerSelectable);
            Utils.RegisterFunc(L, MethodIndex, "StopAllClock", _m_StopAllClock);

            // Getters and setters are registered in pairs under identical names and in the same
            // order. Every field that Lua can read here can also be written from Lua through the
            // matching setter further down.
            Utils.RegisterFunc(L, GetterIndex, "GameTime", _g_get_GameTime);
            Utils.RegisterFunc(L, GetterIndex, "PileNum", _g_get_PileNum);
            Utils.RegisterFunc(L, GetterIndex, "RoundNum", _g_get_RoundNum);
            Utils.RegisterFunc(L, GetterIndex, "Period", _g_get_Period);
            Utils.RegisterFunc(L, GetterIndex, "Reference", _g_get_Reference);
            Utils.RegisterFunc(L, GetterIndex, "ReferenceSe", _g_get_ReferenceSe);
            Utils.RegisterFunc(L, GetterIndex, "SetBuffPlayer", _g_get_SetBuffPlayer);
            Utils.RegisterFunc(L, GetterIndex, "TiaoZhan", _g_get_TiaoZhan);
            Utils.RegisterFunc(L, GetterIndex, "PlayerPrefab", _g_get_PlayerPrefab);
            Utils.RegisterFunc(L, GetterIndex, "OptionPrefab", _g_get_OptionPrefab);
            Utils.RegisterFunc(L, GetterIndex, "m_PlayerList", _g_get_m_PlayerList);
            Utils.RegisterFunc(L, GetterIndex, "m_OptionsList", _g_get_m_OptionsList);
            Utils.RegisterFunc(L, GetterIndex, "m_JudgeWindow", _g_get_m_JudgeWindow);
            Utils.RegisterFunc(L, GetterIndex, "m_OriginJudge", _g_get_m_OriginJudge);
            Utils.RegisterFunc(L, GetterIndex, "m_JudgeCard", _g_get_m_JudgeCard);
            Utils.RegisterFunc(L, GetterIndex, "m_JudgeAnimLeft", _g_get_m_JudgeAnimLeft);
            Utils.RegisterFunc(L, GetterIndex, "m_JudgeAnimRight", _g_get_m_JudgeAnimRight);
            Utils.RegisterFunc(L, GetterIndex, "m_JudgeLable", _g_get_m_JudgeLable);
            Utils.RegisterFunc(L, GetterIndex, "m_NormalJudgeCard", _g_get_m_NormalJudgeCard);
            Utils.RegisterFunc(L, GetterIndex, "m_NormalAnim", _g_get_m_NormalAnim);
            Utils.RegisterFunc(L, GetterIndex, "m_CardJudgeObj", _g_get_m_CardJudgeObj);
            Utils.RegisterFunc(L, GetterIndex, "m_NormalJudgeObj", _g_get_m_NormalJudgeObj);
            Utils.RegisterFunc(L, GetterIndex, "m_PileNum", _g_get_m_PileNum);
            Utils.RegisterFunc(L, GetterIndex, "m_Tip", _g_get_m_Tip);
            Utils.RegisterFunc(L, GetterIndex, "m_TipBack", _g_get_m_TipBack);
            Utils.RegisterFunc(L, GetterIndex, "m_TimeText", _g_get_m_TimeText);
            Utils.RegisterFunc(L, GetterIndex, "m_RoundText", _g_get_m_RoundText);
            Utils.RegisterFunc(L, GetterIndex, "m_Progress", _g_get_m_Progress);
            Utils.RegisterFunc(L, GetterIndex, "m_SkAnim", _g_get_m_SkAnim);
            Utils.RegisterFunc(L, GetterIndex, "m_SkAnimMain", _g_get_m_SkAnimMain);
            Utils.RegisterFunc(L, GetterIndex, "m_AnimManager", _g_get_m_AnimManager);
            Utils.RegisterFunc(L, GetterIndex, "PlayerHeadBack", _g_get_PlayerHeadBack);
            Utils.RegisterFunc(L, GetterIndex, "PlayerHeadSelect", _g_get_PlayerHeadSelect);
            Utils.RegisterFunc(L, GetterIndex, "targetCache", _g_get_targetCache);
            Utils.RegisterFunc(L, GetterIndex, "cardCache", _g_get_cardCache);
            Utils.RegisterFunc(L, GetterIndex, "tipCache", _g_get_tipCache);
            Utils.RegisterFunc(L, GetterIndex, "targetRange", _g_get_targetRange);
            Utils.RegisterFunc(L, GetterIndex, "cardRange", _g_get_cardRange);
            Utils.RegisterFunc(L, GetterIndex, "isFinish", _g_get_isFinish);
            Utils.RegisterFunc(L, GetterIndex, "Options", _g_get_Options);
            Utils.RegisterFunc(L, GetterIndex, "tempCard", _g_get_tempCard);
            Utils.RegisterFunc(L, GetterIndex, "ControlIndex", _g_get_ControlIndex);
            Utils.RegisterFunc(L, GetterIndex, "CardManager", _g_get_CardManager);
            Utils.RegisterFunc(L, GetterIndex, "m_LineRenderer", _g_get_m_LineRenderer);
            Utils.RegisterFunc(L, GetterIndex, "Egg2", _g_get_Egg2);
            Utils.RegisterFunc(L, GetterIndex, "ThrowingNum", _g_get_ThrowingNum);
            Utils.RegisterFunc(L, GetterIndex, "IsEgg", _g_get_IsEgg);
            Utils.RegisterFunc(L, GetterIndex, "ChooseFilter", _g_get_ChooseFilter);
            Utils.RegisterFunc(L, GetterIndex, "chat", _g_get_chat);

            // Each setter overwrites the C# field or property directly with the converted Lua
            // value. No check is made beyond what the conversion itself performs.
            Utils.RegisterFunc(L, SetterIndex, "GameTime", _s_set_GameTime);
            Utils.RegisterFunc(L, SetterIndex, "PileNum", _s_set_PileNum);
            Utils.RegisterFunc(L, SetterIndex, "RoundNum", _s_set_RoundNum);
            Utils.RegisterFunc(L, SetterIndex, "Period", _s_set_Period);
            Utils.RegisterFunc(L, SetterIndex, "Reference", _s_set_Reference);
            Utils.RegisterFunc(L, SetterIndex, "ReferenceSe", _s_set_ReferenceSe);
            Utils.RegisterFunc(L, SetterIndex, "SetBuffPlayer", _s_set_SetBuffPlayer);
            Utils.RegisterFunc(L, SetterIndex, "TiaoZhan", _s_set_TiaoZhan);
            Utils.RegisterFunc(L, SetterIndex, "PlayerPrefab", _s_set_PlayerPrefab);
            Utils.RegisterFunc(L, SetterIndex, "OptionPrefab", _s_set_OptionPrefab);
            Utils.RegisterFunc(L, SetterIndex, "m_PlayerList", _s_set_m_PlayerList);
            Utils.RegisterFunc(L, SetterIndex, "m_OptionsList", _s_set_m_OptionsList);
            Utils.RegisterFunc(L, SetterIndex, "m_JudgeWindow", _s_set_m_JudgeWindow);
            Utils.RegisterFunc(L, SetterIndex, "m_OriginJudge", _s_set_m_OriginJudge);
            Utils.RegisterFunc(L, SetterIndex, "m_JudgeCard", _s_set_m_JudgeCard);
            Utils.RegisterFunc(L, SetterIndex, "m_JudgeAnimLeft", _s_set_m_JudgeAnimLeft);
            Utils.RegisterFunc(L, SetterIndex, "m_JudgeAnimRight", _s_set_m_JudgeAnimRight);
            Utils.RegisterFunc(L, SetterIndex, "m_JudgeLable", _s_set_m_JudgeLable);
            Utils.RegisterFunc(L, SetterIndex, "m_NormalJudgeCard", _s_set_m_NormalJudgeCard);
            Utils.RegisterFunc(L, SetterIndex, "m_NormalAnim", _s_set_m_NormalAnim);
            Utils.RegisterFunc(L, SetterIndex, "m_CardJudgeObj", _s_set_m_CardJudgeObj);
            Utils.RegisterFunc(L, SetterIndex, "m_NormalJudgeObj", _s_set_m_NormalJudgeObj);
            Utils.RegisterFunc(L, SetterIndex, "m_PileNum", _s_set_m_PileNum);
            Utils.RegisterFunc(L, SetterIndex, "m_Tip", _s_set_m_Tip);
            Utils.RegisterFunc(L, SetterIndex, "m_TipBack", _s_set_m_TipBack);
            Utils.RegisterFunc(L, SetterIndex, "m_TimeText", _s_set_m_TimeText);
            Utils.RegisterFunc(L, SetterIndex, "m_RoundText", _s_set_m_RoundText);
            Utils.RegisterFunc(L, SetterIndex, "m_Progress", _s_set_m_Progress);
            Utils.RegisterFunc(L, SetterIndex, "m_SkAnim", _s_set_m_SkAnim);
            Utils.RegisterFunc(L, SetterIndex, "m_SkAnimMain", _s_set_m_SkAnimMain);
            Utils.RegisterFunc(L, SetterIndex, "m_AnimManager", _s_set_m_AnimManager);
            Utils.RegisterFunc(L, SetterIndex, "PlayerHeadBack", _s_set_PlayerHeadBack);
            Utils.RegisterFunc(L, SetterIndex, "PlayerHeadSelect", _s_set_PlayerHeadSelect);
            Utils.RegisterFunc(L, SetterIndex, "targetCache", _s_set_targetCache);
            Utils.RegisterFunc(L, SetterIndex, "cardCache", _s_set_cardCache);
            Utils.RegisterFunc(L, SetterIndex, "tipCache", _s_set_tipCache);
            Utils.RegisterFunc(L, SetterIndex, "targetRange", _s_set_targetRange);
            Utils.RegisterFunc(L, SetterIndex, "cardRange", _s_set_cardRange);
            Utils.RegisterFunc(L, SetterIndex, "isFinish", _s_set_isFinish);
            Utils.RegisterFunc(L, SetterIndex, "Options", _s_set_Options);
            Utils.RegisterFunc(L, SetterIndex, "tempCard", _s_set_tempCard);
            Utils.RegisterFunc(L, SetterIndex, "ControlIndex", _s_set_ControlIndex);
            Utils.RegisterFunc(L, SetterIndex, "CardManager", _s_set_CardManager);
            Utils.RegisterFunc(L, SetterIndex, "m_LineRenderer", _s_set_m_LineRenderer);
            Utils.RegisterFunc(L, SetterIndex, "Egg2", _s_set_Egg2);
            Utils.RegisterFunc(L, SetterIndex, "ThrowingNum", _s_set_ThrowingNum);
            Utils.RegisterFunc(L, SetterIndex, "IsEgg", _s_set_IsEgg);
            Utils.RegisterFunc(L, SetterIndex, "ChooseFilter", _s_set_ChooseFilter);
            Utils.RegisterFunc(L, SetterIndex, "chat", _s_set_chat);
            // All five optional callbacks are null. Lookups on a SystemGame object therefore rely
            // only on the tables filled above and on the library's default handling.
            Utils.EndObjectRegister(type, L, translator, null, null, null, null, null);

            // The class table gets __CreateInstance as its constructor and one static property,
            // Instance. In this phase the -2 and -1 slots address the class getter and setter
            // tables, so the same constants can be reused.
            Utils.BeginClassRegister(type, L, __CreateInstance, 1, 1, 1);
            Utils.RegisterFunc(L, GetterIndex, "Instance", _g_get_Instance);
            Utils.RegisterFunc(L, SetterIndex, "Instance", _s_set_Instance);
            Utils.EndClassRegister(type, L, translator);
        }

        /// <summary>
        /// Finds the ObjectTranslator bound to the calling Lua state. Every callback repeats this
        /// lookup instead of caching a translator, so a callback works with whichever state invoked
        /// it.
        /// </summary>
        private static ObjectTranslator Translator(LuaState L)
        {
            return ObjectTranslatorPool.Instance.Find(L);
        }

        /// <summary>
        /// Position 1 holds the receiver for colon-style calls and for field access from Lua. If
        /// that slot holds a C# object of another type, the cast throws. A null result passes the
        /// cast and fails at the first member access instead. Both exceptions end in the callback's
        /// catch block and reach Fail.
        /// </summary>
        private static SystemGame Self(ObjectTranslator translator, LuaState L)
        {
            return (SystemGame)translator.FastGetCSObj(L, 1);
        }

        /// <summary>
        /// Shortcut for callbacks that need no other translator work. It performs its own pool
        /// lookup.
        /// </summary>
        private static SystemGame Self(LuaState L)
        {
            return Self(Translator(L), L);
        }

        /// <summary>
        /// Raises a Lua error. The text is the prefix followed by the exception's ToString output,
        /// so the exception type, message and stack trace all reach the Lua side. Callers return
        /// this result directly, which gives each catch block a single exit toward the Lua runtime.
        /// </summary>
        private static int Fail(LuaState L, Exception e)
        {
            return LuaAPI.luaL_error(L, "c# exception:" + e);
        }

        /// <summary>
        /// Nil also passes, so an overload that takes an optional string accepts nil and then reads
        /// it with lua_tostring as null. A number fails this test even though Lua could turn it
        /// into text. For example, game:CreateChooseOptions(5) matches no branch and ends in the
        /// argument error.
        /// </summary>
        private static bool IsStringOrNil(LuaState L, int index)
        {
            return LuaAPI.lua_isnil(L, index) || LuaAPI.lua_type(L, index) == LuaTypes.LUA_TSTRING;
        }

        /// <summary>
        /// Only a real Lua boolean passes, and nil does not. An overload that expects a flag in
        /// this slot is therefore not chosen when nil is passed there.
        /// </summary>
        private static bool IsBoolean(LuaState L, int index)
        {
            return LuaAPI.lua_type(L, index) == LuaTypes.LUA_TBOOLEAN;
        }

        /// <summary>
        /// Tests only the Lua type tag, so integer and float values both pass. The callbacks then
        /// read the value with xlua_tointeger.
        /// </summary>
        private static bool IsNumber(LuaState L, int index)
        {
            return LuaAPI.lua_type(L, index) == LuaTypes.LUA_TNUMBER;
        }

        /// <summary>
        /// Backs calls to SystemGame() on the class table. An argument count of exactly 1 is the
        /// only shape accepted. Any extra argument skips the branch and falls through to the
        /// constructor error below.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int __CreateInstance(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                if (LuaAPI.lua_gettop(L) == 1)
                {
                    SystemGame game = new SystemGame();
                    // The new object is pushed as one return value, so the Lua caller receives the
                    // created SystemGame.
                    translator.Push(L, game);
                    return 1;
                }
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
            // Reached only when no branch matched and nothing threw. The message names the
            // constructor, so the Lua error shows which call was refused.
            return LuaAPI.luaL_error(L, "invalid arguments to SystemGame constructor!");
        }

        #region Methods

        /// <summary>
        /// Fixed-arity callback: neither the argument count nor the Lua types are checked.
        /// Positions 2 and 3 are converted to Player, position 4 is read as a flag, and the call
        /// returns 0 because nothing is pushed back to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_ThrowAnim(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                Player player = (Player)translator.GetObject(L, 2, typeof(Player));
                Player target = (Player)translator.GetObject(L, 3, typeof(Player));
                // lua_toboolean treats nil and false as false and any other value as true.
                // game:ThrowAnim(p, t) with the flag omitted therefore passes false, while passing
                // 0 passes true, because Lua counts 0 as true.
                bool isEgg = LuaAPI.lua_toboolean(L, 4);
                game.ThrowAnim(player, target, isEgg);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Reads its three arguments in the order isMiddle, isOpenAll, delay. An omitted flag reads
        /// as false.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_InitChooseHeroWindow(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                bool isMiddle = LuaAPI.lua_toboolean(L, 2);
                bool isOpenAll = LuaAPI.lua_toboolean(L, 3);
                // lua_tonumber yields a double that is narrowed to float. A missing or non-numeric
                // delay reads as 0, and a numeric string such as "1.5" becomes 1.5.
                float delay = (float)LuaAPI.lua_tonumber(L, 4);
                game.InitChooseHeroWindow(isMiddle, isOpenAll, delay);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Both names are read with lua_tostring, so a Lua number arrives as its text form and nil
        /// arrives as null. SetChooseHero receives them in the same order they were passed.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_SetChooseHero(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                string name = LuaAPI.lua_tostring(L, 2);
                string heroName = LuaAPI.lua_tostring(L, 3);
                game.SetChooseHero(name, heroName);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Passes the text at position 2 straight to Alert and returns nothing to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_Alert(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                string chat = LuaAPI.lua_tostring(L, 2);
                game.Alert(chat);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Takes no arguments besides the receiver. Extra Lua arguments are never read, so they are
        /// ignored.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_ChooseHeroEnd(LuaState L)
        {
            try
            {
                Self(L).ChooseHeroEnd();
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Position 2 must convert to List&lt;string&gt;. Which Lua values the translator accepts
        /// for that type is decided by the translator, not here. The flag and the chat text follow
        /// at positions 3 and 4.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_SetChooseHeroList(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                List<string> names = (List<string>)translator.GetObject(L, 2, typeof(List<string>));
                bool isRemove = LuaAPI.lua_toboolean(L, 3);
                string chat = LuaAPI.lua_tostring(L, 4);
                game.SetChooseHeroList(names, isRemove, chat);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Same shape as ChooseHeroEnd: receiver only, nothing returned.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_ZhengZhanEnd(LuaState L)
        {
            try
            {
                Self(L).ZhengZhanEnd();
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Receiver only. Any exception raised inside GameOver surfaces in Lua through Fail.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GameOver(LuaState L)
        {
            try
            {
                Self(L).GameOver();
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// The player index is read as an integer from position 2 and the message from position 3.
        /// The index is not range-checked here, so any bounds handling rests with SetChatMsg.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_SetChatMsg(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                int playerIndex = LuaAPI.xlua_tointeger(L, 2);
                string chat = LuaAPI.lua_tostring(L, 3);
                game.SetChatMsg(playerIndex, chat);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Forwards one string. nil arrives as null because lua_tostring is used.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_SetTipWindow(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                string tip = LuaAPI.lua_tostring(L, 2);
                game.SetTipWindow(tip);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// The time is read as an integer. Any range rule belongs to SetTime itself.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_SetTime(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                int time = LuaAPI.xlua_tointeger(L, 2);
                game.SetTime(time);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Overloaded by argument count. Four values (receiver, AnimType, SkeletonGraphic, boolean)
        /// supply an explicit loop flag, and three values select loop = false. Each branch requires
        /// an exact count, so a bad value in any slot rejects the whole call instead of dropping to
        /// the shorter form.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_PlayAnim(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                // The count includes the receiver, so a top of 3 means two real arguments.
                int top = LuaAPI.lua_gettop(L);
                // The enum slot is tested with Assignable<AnimType> and then read with
                // translator.Get, which fills the out variable from the Lua value at position 2.
                if (top == 4 && translator.Assignable<AnimType>(L, 2) && translator.Assignable<SkeletonGraphic>(L, 3) && IsBoolean(L, 4))
                {
                    AnimType animType;
                    translator.Get(L, 2, out animType);
                    SkeletonGraphic graphic = (SkeletonGraphic)translator.GetObject(L, 3, typeof(SkeletonGraphic));
                    bool loop = LuaAPI.lua_toboolean(L, 4);
                    game.PlayAnim(animType, graphic, loop);
                    return 0;
                }
                // Example: game:PlayAnim(t, g) has a top of 3 and runs PlayAnim(t, g, false).
                // game:PlayAnim(t, g, nil) has a top of 4 but fails IsBoolean, and it also fails
                // this branch's count test, so it ends in the error below.
                if (top == 3 && translator.Assignable<AnimType>(L, 2) && translator.Assignable<SkeletonGraphic>(L, 3))
                {
                    AnimType animType;
                    translator.Get(L, 2, out animType);
                    SkeletonGraphic graphic = (SkeletonGraphic)translator.GetObject(L, 3, typeof(SkeletonGraphic));
                    game.PlayAnim(animType, graphic, false);
                    return 0;
                }
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
            // Reached for any other count or type mix, including a call with the receiver alone.
            return LuaAPI.luaL_error(L, "invalid arguments to SystemGame.PlayAnim!");
        }

        /// <summary>
        /// Pushes the integer returned by GetLineIndex and returns 1, the number of values Lua
        /// receives.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetLineIndex(LuaState L)
        {
            try
            {
                int index = Self(L).GetLineIndex();
                LuaAPI.xlua_pushinteger(L, index);
                return 1;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Reads the line index first, then two Vector3 values at positions 3 and 4 through
        /// translator.Get, and forwards them in that order as the start and end points.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_DrawLine(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                int index = LuaAPI.xlua_tointeger(L, 2);
                Vector3 start;
                // The out parameters are always written by translator.Get, so these locals need no
                // initial value.
                translator.Get(L, 3, out start);
                Vector3 end;
                translator.Get(L, 4, out end);
                game.DrawLine(index, start, end);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Takes a single integer index, in the same first position that DrawLine uses for its
        /// index.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_ClearLine(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                int index = LuaAPI.xlua_tointeger(L, 2);
                game.ClearLine(index);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Position 2 is converted to Card by the translator before RemoveSelectCard runs.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_RemoveSelectCard(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                Card card = (Card)translator.GetObject(L, 2, typeof(Card));
                game.RemoveSelectCard(card);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Forwards one string to SetTip. It is read the same way as SetTipWindow's argument.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_SetTip(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                string tip = LuaAPI.lua_tostring(L, 2);
                game.SetTip(tip);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// The count is read as an integer with no range check. Its meaning is left to
        /// CreateLayout.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_CreateLayout(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                int count = LuaAPI.xlua_tointeger(L, 2);
                game.CreateLayout(count);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Returns an IEnumerator to Lua instead of performing the wait. The callback builds the
        /// enumerator and pushes it with PushAny, but never advances it, so the Lua side decides
        /// when and how it is driven.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_WaitChooseCardToUse(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                int top = LuaAPI.lua_gettop(L);
                // A single boolean after the receiver is passed through as isOpenAll.
                if (top == 2 && IsBoolean(L, 2))
                {
                    bool isOpenAll = LuaAPI.lua_toboolean(L, 2);
                    IEnumerator routine = game.WaitChooseCardToUse(isOpenAll);
                    // PushAny pushes the returned object without a fixed static type, which is how
                    // an IEnumerator reaches Lua as one return value.
                    translator.PushAny(L, routine);
                    return 1;
                }
                // Called with the receiver alone, the flag defaults to true, so false must be
                // passed explicitly. A non-boolean second argument matches neither branch.
                if (top == 1)
                {
                    IEnumerator routine = game.WaitChooseCardToUse(true);
                    translator.PushAny(L, routine);
                    return 1;
                }
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
            // Reached with more than one argument after the receiver, or with a single argument
            // that is not a boolean.
            return LuaAPI.luaL_error(L, "invalid arguments to SystemGame.WaitChooseCardToUse!");
        }

        /// <summary>
        /// Receiver only. It is forwarded to StopWait with no arguments.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_StopWait(LuaState L)
        {
            try
            {
                Self(L).StopWait();
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Receiver only, like StopWait. Nothing is returned to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_StopAllWait(LuaState L)
        {
            try
            {
                Self(L).StopAllWait();
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Receiver only. Exceptions from ReconnectSuccess reach Lua through Fail.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_ReconnectSuccess(LuaState L)
        {
            try
            {
                Self(L).ReconnectSuccess();
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Reads an integer player index, then two strings. The order matches SetChooseHero's two
        /// names with the index put in front.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_SetDoubleHero(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                int playerIndex = LuaAPI.xlua_tointeger(L, 2);
                string name = LuaAPI.lua_tostring(L, 3);
                string heroName = LuaAPI.lua_tostring(L, 4);
                game.SetDoubleHero(playerIndex, name, heroName);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Same pattern as WaitChooseCardToUse with a leading string. The string may be nil, the
        /// flag defaults to true, and the resulting IEnumerator is pushed to Lua without being
        /// advanced here.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_WaitChooseSpecialCardUse(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                int top = LuaAPI.lua_gettop(L);
                // The string test runs before the flag test, and both must hold along with a count
                // of exactly 3.
                if (top == 3 && IsStringOrNil(L, 2) && IsBoolean(L, 3))
                {
                    string action = LuaAPI.lua_tostring(L, 2);
                    bool isOpenAll = LuaAPI.lua_toboolean(L, 3);
                    IEnumerator routine = game.WaitChooseSpecialCardUse(action, isOpenAll);
                    translator.PushAny(L, routine);
                    return 1;
                }
                // Example: game:WaitChooseSpecialCardUse(nil) has a top of 2, passes
                // IsStringOrNil, and calls WaitChooseSpecialCardUse(null, true).
                if (top == 2 && IsStringOrNil(L, 2))
                {
                    string action = LuaAPI.lua_tostring(L, 2);
                    IEnumerator routine = game.WaitChooseSpecialCardUse(action, true);
                    translator.PushAny(L, routine);
                    return 1;
                }
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to SystemGame.WaitChooseSpecialCardUse!");
        }

        /// <summary>
        /// Accepts two to five arguments after the receiver. Each shorter form fills the missing
        /// tail with 0 for the integers and null for the extra parameter, so passing trailing zeros
        /// from Lua gives the same call as leaving them out.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_WaitChoose(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                int top = LuaAPI.lua_gettop(L);
                // All four integer slots must hold Lua numbers, and the sixth must be assignable
                // to ChooseExtraParam. Only then is the extra parameter converted and passed.
                if (top == 6 && IsNumber(L, 2) && IsNumber(L, 3) && IsNumber(L, 4) && IsNumber(L, 5) && translator.Assignable<ChooseExtraParam>(L, 6))
                {
                    int first = LuaAPI.xlua_tointeger(L, 2);
                    int second = LuaAPI.xlua_tointeger(L, 3);
                    int firstTarget = LuaAPI.xlua_tointeger(L, 4);
                    int secondTarget = LuaAPI.xlua_tointeger(L, 5);
                    ChooseExtraParam extraParam = (ChooseExtraParam)translator.GetObject(L, 6, typeof(ChooseExtraParam));
                    IEnumerator routine = game.WaitChoose(first, second, firstTarget, secondTarget, extraParam);
                    translator.PushAny(L, routine);
                    return 1;
                }
                // With five values, the extra parameter is passed as null.
                if (top == 5 && IsNumber(L, 2) && IsNumber(L, 3) && IsNumber(L, 4) && IsNumber(L, 5))
                {
                    int first = LuaAPI.xlua_tointeger(L, 2);
                    int second = LuaAPI.xlua_tointeger(L, 3);
                    int firstTarget = LuaAPI.xlua_tointeger(L, 4);
                    int secondTarget = LuaAPI.xlua_tointeger(L, 5);
                    IEnumerator routine = game.WaitChoose(first, second, firstTarget, secondTarget, null);
                    translator.PushAny(L, routine);
                    return 1;
                }
                // Example: game:WaitChoose(1, 2, 3) has a top of 4 and calls WaitChoose(1, 2, 3,
                // 0, null).
                if (top == 4 && IsNumber(L, 2) && IsNumber(L, 3) && IsNumber(L, 4))
                {
                    int first = LuaAPI.xlua_tointeger(L, 2);
                    int second = LuaAPI.xlua_tointeger(L, 3);
                    int firstTarget = LuaAPI.xlua_tointeger(L, 4);
                    IEnumerator routine = game.WaitChoose(first, second, firstTarget, 0, null);
                    translator.PushAny(L, routine);
                    return 1;
                }
                // The shortest form supplies only the first two integers, and both target values
                // become 0.
                if (top == 3 && IsNumber(L, 2) && IsNumber(L, 3))
                {
                    int first = LuaAPI.xlua_tointeger(L, 2);
                    int second = LuaAPI.xlua_tointeger(L, 3);
                    IEnumerator routine = game.WaitChoose(first, second, 0, 0, null);
                    translator.PushAny(L, routine);
                    return 1;
                }
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
            // A string in any integer slot, fewer than two integers, or more than five arguments
            // lands here.
            return LuaAPI.luaL_error(L, "invalid arguments to SystemGame.WaitChoose!");
        }

        /// <summary>
        /// Three forms chosen by argument count, with defaults isAmple = true and optionChat =
        /// null. In every form, position 2 must be assignable to CardInfo[] before the array is
        /// converted.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_AddTempCards(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                int top = LuaAPI.lua_gettop(L);
                // The optional text may be nil, which IsStringOrNil accepts and lua_tostring reads
                // as null.
                if (top == 4 && translator.Assignable<CardInfo[]>(L, 2) && IsBoolean(L, 3) && IsStringOrNil(L, 4))
                {
                    CardInfo[] cardInfos = (CardInfo[])translator.GetObject(L, 2, typeof(CardInfo[]));
                    bool isAmple = LuaAPI.lua_toboolean(L, 3);
                    string optionChat = LuaAPI.lua_tostring(L, 4);
                    game.AddTempCards(cardInfos, isAmple, optionChat);
                    return 0;
                }
                // Example: game:AddTempCards(infos, false) calls AddTempCards(infos, false, null).
                if (top == 3 && translator.Assignable<CardInfo[]>(L, 2) && IsBoolean(L, 3))
                {
                    CardInfo[] cardInfos = (CardInfo[])translator.GetObject(L, 2, typeof(CardInfo[]));
                    bool isAmple = LuaAPI.lua_toboolean(L, 3);
                    game.AddTempCards(cardInfos, isAmple, null);
                    return 0;
                }
                // With only the array, isAmple defaults to true. That is the opposite of what an
                // omitted boolean reads as in the fixed-arity callbacks, where nil becomes false.
                if (top == 2 && translator.Assignable<CardInfo[]>(L, 2))
                {
                    CardInfo[] cardInfos = (CardInfo[])translator.GetObject(L, 2, typeof(CardInfo[]));
                    game.AddTempCards(cardInfos, true, null);
                    return 0;
                }
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to SystemGame.AddTempCards!");
        }

        /// <summary>
        /// No count check is made. Omitting the flag passes false, because nil reads as false.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_SetAllCardSelectable(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                bool value = LuaAPI.lua_toboolean(L, 2);
                game.SetAllCardSelectable(value);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Fixed arity, with no type test before the conversion.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_CreateOptions(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                // Position 2 is converted to a protobuf RepeatedField<string>. Which Lua values
                // convert successfully is decided by the translator.
                RepeatedField<string> options = (RepeatedField<string>)translator.GetObject(L, 2, typeof(RepeatedField<string>));
                game.CreateOptions(options);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Five forms, with one to five arguments after the receiver. Omitted booleans default to
        /// true and an omitted count to 0. Checks go from the longest form down, each requiring an
        /// exact top, so a bad type in any slot rejects the call.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_CreateChooseOptions(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                int top = LuaAPI.lua_gettop(L);
                // Six values supply the text, all three flags and the count.
                if (top == 6 && IsStringOrNil(L, 2) && IsBoolean(L, 3) && IsBoolean(L, 4) && IsBoolean(L, 5) && IsNumber(L, 6))
                {
                    string optChat = LuaAPI.lua_tostring(L, 2);
                    bool isMine = LuaAPI.lua_toboolean(L, 3);
                    bool isOnlyAlive = LuaAPI.lua_toboolean(L, 4);
                    bool allOption = LuaAPI.lua_toboolean(L, 5);
                    int count = LuaAPI.xlua_tointeger(L, 6);
                    game.CreateChooseOptions(optChat, isMine, isOnlyAlive, allOption, count);
                    return 0;
                }
                // Five values: the count defaults to 0.
                if (top == 5 && IsStringOrNil(L, 2) && IsBoolean(L, 3) && IsBoolean(L, 4) && IsBoolean(L, 5))
                {
                    string optChat = LuaAPI.lua_tostring(L, 2);
                    bool isMine = LuaAPI.lua_toboolean(L, 3);
                    bool isOnlyAlive = LuaAPI.lua_toboolean(L, 4);
                    bool allOption = LuaAPI.lua_toboolean(L, 5);
                    game.CreateChooseOptions(optChat, isMine, isOnlyAlive, allOption, 0);
                    return 0;
                }
                // Four values: allOption defaults to true and the count to 0.
                if (top == 4 && IsStringOrNil(L, 2) && IsBoolean(L, 3) && IsBoolean(L, 4))
                {
                    string optChat = LuaAPI.lua_tostring(L, 2);
                    bool isMine = LuaAPI.lua_toboolean(L, 3);
                    bool isOnlyAlive = LuaAPI.lua_toboolean(L, 4);
                    game.CreateChooseOptions(optChat, isMine, isOnlyAlive, true, 0);
                    return 0;
                }
                // Example: game:CreateChooseOptions("x", false) calls CreateChooseOptions("x",
                // false, true, true, 0).
                if (top == 3 && IsStringOrNil(L, 2) && IsBoolean(L, 3))
                {
                    string optChat = LuaAPI.lua_tostring(L, 2);
                    bool isMine = LuaAPI.lua_toboolean(L, 3);
                    game.CreateChooseOptions(optChat, isMine, true, true, 0);
                    return 0;
                }
                // Text only: all three flags are true and the count is 0.
                if (top == 2 && IsStringOrNil(L, 2))
                {
                    string optChat = LuaAPI.lua_tostring(L, 2);
                    game.CreateChooseOptions(optChat, true, true, true, 0);
                    return 0;
                }
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to SystemGame.CreateChooseOptions!");
        }

        /// <summary>
        /// Unlike most optional flags in this class, isSecond defaults to false when it is omitted.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_CreateActionOptions(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                int top = LuaAPI.lua_gettop(L);
                // A second argument must be a real boolean. A number or nil there matches no
                // branch and raises the error below.
                if (top == 2 && IsBoolean(L, 2))
                {
                    bool isSecond = LuaAPI.lua_toboolean(L, 2);
                    game.CreateActionOptions(isSecond);
                    return 0;
                }
                if (top == 1)
                {
                    game.CreateActionOptions(false);
                    return 0;
                }
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to SystemGame.CreateActionOptions!");
        }

        /// <summary>
        /// Receiver only, and nothing is pushed back to Lua.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_AfterChooseToUse(LuaState L)
        {
            try
            {
                Self(L).AfterChooseToUse();
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// The flag defaults to true when omitted, matching WaitChooseCardToUse. A non-boolean
        /// argument is rejected with an error rather than read as false.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_AfterChoose(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                int top = LuaAPI.lua_gettop(L);
                if (top == 2 && IsBoolean(L, 2))
                {
                    bool isOpenAll = LuaAPI.lua_toboolean(L, 2);
                    game.AfterChoose(isOpenAll);
                    return 0;
                }
                if (top == 1)
                {
                    game.AfterChoose(true);
                    return 0;
                }
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to SystemGame.AfterChoose!");
        }

        /// <summary>
        /// Receiver only. It is forwarded to ClearOptions with no arguments.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_ClearOptions(LuaState L)
        {
            try
            {
                Self(L).ClearOptions();
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Receiver only. It is forwarded to ClearEvent with no arguments.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_ClearEvent(LuaState L)
        {
            try
            {
                Self(L).ClearEvent();
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Pushes the int[] returned by GetSelectTarget through the translator as a single return
        /// value. What Lua receives for a null array is decided by Push.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetSelectTarget(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                int[] targets = Self(translator, L).GetSelectTarget();
                translator.Push(L, targets);
                return 1;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Pushes the integer result directly and returns 1.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_GetSelectTargetCount(LuaState L)
        {
            try
            {
                int count = Self(L).GetSelectTargetCount();
                LuaAPI.xlua_pushinteger(L, count);
                return 1;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Position 3 is turned into a C# Action with GetDelegate, so a Lua function can be handed
        /// to WaitSelectTarget. The count defaults to 1 when omitted, and the resulting IEnumerator
        /// goes back to Lua without being advanced.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_WaitSelectTarget(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                int top = LuaAPI.lua_gettop(L);
                // The button and the callback must both pass Assignable before anything is
                // converted, so an unconvertible value never reaches GetObject in this branch.
                if (top == 4 && translator.Assignable<Button>(L, 2) && translator.Assignable<Action>(L, 3) && IsNumber(L, 4))
                {
                    Button button = (Button)translator.GetObject(L, 2, typeof(Button));
                    Action action = translator.GetDelegate<Action>(L, 3);
                    int count = LuaAPI.xlua_tointeger(L, 4);
                    IEnumerator routine = game.WaitSelectTarget(button, action, count);
                    translator.PushAny(L, routine);
                    return 1;
                }
                if (top == 3 && translator.Assignable<Button>(L, 2) && translator.Assignable<Action>(L, 3))
                {
                    Button button = (Button)translator.GetObject(L, 2, typeof(Button));
                    Action action = translator.GetDelegate<Action>(L, 3);
                    // Example: game:WaitSelectTarget(btn, fn) has a top of 3 and calls
                    // WaitSelectTarget(btn, action, 1).
                    IEnumerator routine = game.WaitSelectTarget(button, action, 1);
                    translator.PushAny(L, routine);
                    return 1;
                }
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
            return LuaAPI.luaL_error(L, "invalid arguments to SystemGame.WaitSelectTarget!");
        }

        /// <summary>
        /// Fixed arity: four integers from positions 2 to 5 and a string at position 6 are
        /// forwarded in order. None of the slots is type-checked before it is read.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_OpenPinDianWindow(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                int firstValue = LuaAPI.xlua_tointeger(L, 2);
                int secondValue = LuaAPI.xlua_tointeger(L, 3);
                int thirdValue = LuaAPI.xlua_tointeger(L, 4);
                int fourthValue = LuaAPI.xlua_tointeger(L, 5);
                string text = LuaAPI.lua_tostring(L, 6);
                game.OpenPinDianWindow(firstValue, secondValue, thirdValue, fourthValue, text);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// The Lua argument order is player, title, integer value, text, which matches the C#
        /// parameter order exactly.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_OpenJudgeWindow(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                Player player = (Player)translator.GetObject(L, 2, typeof(Player));
                string title = LuaAPI.lua_tostring(L, 3);
                int value = LuaAPI.xlua_tointeger(L, 4);
                string text = LuaAPI.lua_tostring(L, 5);
                game.OpenJudgeWindow(player, title, value, text);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// The enum at position 2 is read with translator.Get, the same way PlayAnim reads it,
        /// followed by an integer index.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_SetJudgeAnim(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                AnimType animType;
                translator.Get(L, 2, out animType);
                int index = LuaAPI.xlua_tointeger(L, 3);
                game.SetJudgeAnim(animType, index);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Receiver only. It is forwarded to CloseJudgeWindow with no arguments.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_CloseJudgeWindow(LuaState L)
        {
            try
            {
                Self(L).CloseJudgeWindow();
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// Receiver only. It is forwarded to ResetPlayerSelectable with no arguments.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_ResetPlayerSelectable(LuaState L)
        {
            try
            {
                Self(L).ResetPlayerSelectable();
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        /// <summary>
        /// The flag is read with lua_toboolean, so omitting it passes false and passing 0 passes
        /// true.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _m_StopAllClock(LuaState L)
        {
            try
            {
                SystemGame game = Self(L);
                bool value = LuaAPI.lua_toboolean(L, 2);
                game.StopAllClock(value);
                return 0;
            }
            catch (Exception e)
            {
                return Fail(L, e);
            }
        }

        #endregion

        #region Getters

        /// <summary>
        /// Every getter has one shape: read the instance at position 1, push one value, and return
        /// 1 as the result count. Integer members use xlua_pushinteger directly instead of going
        /// through the translator.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_GameTime(LuaState L)
        {
            try { LuaAPI.xlua_pushinteger(L, Self(L).GameTime); }
            catch (Exception e) { return Fail(L, e); }
            // The return count sits after the try block, so it is reached only when the push
            // succeeded. Failures return through Fail instead.
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_PileNum(LuaState L)
        {
            try { LuaAPI.xlua_pushinteger(L, Self(L).PileNum); }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_RoundNum(LuaState L)
        {
            try { LuaAPI.xlua_pushinteger(L, Self(L).RoundNum); }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        /// <summary>
        /// Period goes through the translator's dedicated PushPeriod rather than the generic Push,
        /// and its setter reads it back with translator.Get.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_Period(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.PushPeriod(L, Self(translator, L).Period);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        /// <summary>
        /// Static property: no receiver is read, and the current SystemGame.Instance is pushed as
        /// it is.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_Instance(LuaState L)
        {
            try { Translator(L).Push(L, SystemGame.Instance); }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        /// <summary>
        /// Object-typed members are pushed through the translator instead of a raw Lua push, so Lua
        /// receives them in the translator's representation.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_Reference(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).Reference);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_ReferenceSe(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).ReferenceSe);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_SetBuffPlayer(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).SetBuffPlayer);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        /// <summary>
        /// Pushed as an integer. The matching setter reads any Lua number with xlua_tointeger.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_TiaoZhan(LuaState L)
        {
            try { LuaAPI.xlua_pushinteger(L, Self(L).TiaoZhan); }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_PlayerPrefab(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).PlayerPrefab);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_OptionPrefab(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).OptionPrefab);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        /// <summary>
        /// The value pushed is a Transform, the same type that the matching setter converts to.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_PlayerList(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_PlayerList);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_OptionsList(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_OptionsList);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_JudgeWindow(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_JudgeWindow);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_OriginJudge(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_OriginJudge);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_JudgeCard(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_JudgeCard);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_JudgeAnimLeft(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_JudgeAnimLeft);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_JudgeAnimRight(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_JudgeAnimRight);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_JudgeLable(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_JudgeLable);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_NormalJudgeCard(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_NormalJudgeCard);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_NormalAnim(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_NormalAnim);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_CardJudgeObj(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_CardJudgeObj);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_NormalJudgeObj(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_NormalJudgeObj);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        /// <summary>
        /// Although named like PileNum, this member holds a TextMeshProUGUI, as its setter shows,
        /// while PileNum itself is an integer.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_PileNum(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_PileNum);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_Tip(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_Tip);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_TipBack(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_TipBack);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_TimeText(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_TimeText);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_RoundText(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_RoundText);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_Progress(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_Progress);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_SkAnim(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_SkAnim);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_SkAnimMain(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_SkAnimMain);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_AnimManager(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_AnimManager);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_PlayerHeadBack(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).PlayerHeadBack);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_PlayerHeadSelect(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).PlayerHeadSelect);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_targetCache(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).targetCache);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_cardCache(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).cardCache);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        /// <summary>
        /// String members use lua_pushstring directly, without the translator.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_tipCache(LuaState L)
        {
            try { LuaAPI.lua_pushstring(L, Self(L).tipCache); }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        /// <summary>
        /// The Vector2Int is boxed into an object before the push. Lua therefore gets a copy of the
        /// struct, and changing it from Lua does not alter targetRange; only the setter can replace
        /// it.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_targetRange(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                object range = Self(translator, L).targetRange;
                translator.Push(L, range);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        /// <summary>
        /// Same copy behaviour as targetRange: the struct is boxed, and the field can be replaced
        /// only through the setter.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_cardRange(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                object range = Self(translator, L).cardRange;
                translator.Push(L, range);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        /// <summary>
        /// Boolean members are pushed with lua_pushboolean, so Lua sees true or false.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_isFinish(LuaState L)
        {
            try { LuaAPI.lua_pushboolean(L, Self(L).isFinish); }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_Options(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).Options);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_tempCard(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).tempCard);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        /// <summary>
        /// Pushed as an integer. The setter narrows values back to short.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_ControlIndex(LuaState L)
        {
            try { LuaAPI.xlua_pushinteger(L, Self(L).ControlIndex); }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_CardManager(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).CardManager);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_m_LineRenderer(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).m_LineRenderer);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_Egg2(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).Egg2);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_ThrowingNum(LuaState L)
        {
            try { LuaAPI.xlua_pushinteger(L, Self(L).ThrowingNum); }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_IsEgg(LuaState L)
        {
            try { LuaAPI.lua_pushboolean(L, Self(L).IsEgg); }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        /// <summary>
        /// Pushes the current delegate, which may be one that the setter created from a Lua
        /// function.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_ChooseFilter(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                translator.Push(L, Self(translator, L).ChooseFilter);
            }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        /// <summary>
        /// Pushed with lua_pushstring, like tipCache.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _g_get_chat(LuaState L)
        {
            try { LuaAPI.lua_pushstring(L, Self(L).chat); }
            catch (Exception e) { return Fail(L, e); }
            return 1;
        }

        #endregion

        #region Setters

        /// <summary>
        /// Every setter reads the instance at position 1 and the new value at position 2, then
        /// returns 0 because nothing is pushed back.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_GameTime(LuaState L)
        {
            try { Self(L).GameTime = LuaAPI.xlua_tointeger(L, 2); }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_PileNum(LuaState L)
        {
            try { Self(L).PileNum = LuaAPI.xlua_tointeger(L, 2); }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_RoundNum(LuaState L)
        {
            try { Self(L).RoundNum = LuaAPI.xlua_tointeger(L, 2); }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        /// <summary>
        /// Reads the enum with translator.Get into a local first, then assigns it in one step.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_Period(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                Period period;
                translator.Get(L, 2, out period);
                game.Period = period;
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        /// <summary>
        /// Static setter: there is no receiver on the stack, so the new value sits at position 1,
        /// unlike the instance setters, which read position 2.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_Instance(LuaState L)
        {
            try { SystemGame.Instance = (SystemGame)Translator(L).GetObject(L, 1, typeof(SystemGame)); }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_Reference(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                // The value must convert to ReferenceGame. If the translator returns another type,
                // the cast throws and the error goes through Fail.
                Self(translator, L).Reference = (ReferenceGame)translator.GetObject(L, 2, typeof(ReferenceGame));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_ReferenceSe(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                // Same as Reference, but the value must convert to ReferenceSeGame.
                Self(translator, L).ReferenceSe = (ReferenceSeGame)translator.GetObject(L, 2, typeof(ReferenceSeGame));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_SetBuffPlayer(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).SetBuffPlayer = (Player)translator.GetObject(L, 2, typeof(Player));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_TiaoZhan(LuaState L)
        {
            try { Self(L).TiaoZhan = LuaAPI.xlua_tointeger(L, 2); }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        /// <summary>
        /// PlayerPrefab is typed Player, so the Lua value must convert to a Player, not to a
        /// general object.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_PlayerPrefab(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).PlayerPrefab = (Player)translator.GetObject(L, 2, typeof(Player));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_OptionPrefab(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                // OptionPrefab is typed Button, which is the same type that WaitSelectTarget takes
                // as its first argument.
                Self(translator, L).OptionPrefab = (Button)translator.GetObject(L, 2, typeof(Button));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_PlayerList(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                // Replaces the Transform reference. The object it pointed to before is left as it
                // is.
                Self(translator, L).m_PlayerList = (Transform)translator.GetObject(L, 2, typeof(Transform));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_OptionsList(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_OptionsList = (Transform)translator.GetObject(L, 2, typeof(Transform));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_JudgeWindow(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_JudgeWindow = (GameObject)translator.GetObject(L, 2, typeof(GameObject));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_OriginJudge(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_OriginJudge = (Card)translator.GetObject(L, 2, typeof(Card));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_JudgeCard(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_JudgeCard = (Card)translator.GetObject(L, 2, typeof(Card));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_JudgeAnimLeft(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_JudgeAnimLeft = (SkeletonGraphic)translator.GetObject(L, 2, typeof(SkeletonGraphic));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_JudgeAnimRight(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_JudgeAnimRight = (SkeletonGraphic)translator.GetObject(L, 2, typeof(SkeletonGraphic));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_JudgeLable(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_JudgeLable = (TextMeshProUGUI)translator.GetObject(L, 2, typeof(TextMeshProUGUI));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_NormalJudgeCard(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_NormalJudgeCard = (Card)translator.GetObject(L, 2, typeof(Card));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_NormalAnim(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_NormalAnim = (SkeletonGraphic)translator.GetObject(L, 2, typeof(SkeletonGraphic));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_CardJudgeObj(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_CardJudgeObj = (GameObject)translator.GetObject(L, 2, typeof(GameObject));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_NormalJudgeObj(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_NormalJudgeObj = (GameObject)translator.GetObject(L, 2, typeof(GameObject));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_PileNum(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_PileNum = (TextMeshProUGUI)translator.GetObject(L, 2, typeof(TextMeshProUGUI));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_Tip(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_Tip = (TextMeshProUGUI)translator.GetObject(L, 2, typeof(TextMeshProUGUI));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_TipBack(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_TipBack = (GameObject)translator.GetObject(L, 2, typeof(GameObject));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_TimeText(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_TimeText = (TextMeshProUGUI)translator.GetObject(L, 2, typeof(TextMeshProUGUI));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_RoundText(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_RoundText = (TextMeshProUGUI)translator.GetObject(L, 2, typeof(TextMeshProUGUI));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_Progress(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_Progress = (Slider)translator.GetObject(L, 2, typeof(Slider));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_SkAnim(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_SkAnim = (SkeletonGraphic)translator.GetObject(L, 2, typeof(SkeletonGraphic));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_SkAnimMain(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_SkAnimMain = (SkeletonGraphic)translator.GetObject(L, 2, typeof(SkeletonGraphic));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_AnimManager(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).m_AnimManager = (AnimManager)translator.GetObject(L, 2, typeof(AnimManager));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_PlayerHeadBack(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).PlayerHeadBack = (Sprite)translator.GetObject(L, 2, typeof(Sprite));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_PlayerHeadSelect(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).PlayerHeadSelect = (Sprite)translator.GetObject(L, 2, typeof(Sprite));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_targetCache(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                // Replaces the whole list reference with what the translator returns for position
                // 2. Existing items are not merged into the new list.
                Self(translator, L).targetCache = (List<int>)translator.GetObject(L, 2, typeof(List<int>));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_cardCache(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                // Same replace-not-merge rule as targetCache, for a List<Card>.
                Self(translator, L).cardCache = (List<Card>)translator.GetObject(L, 2, typeof(List<Card>));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_tipCache(LuaState L)
        {
            // lua_tostring also accepts a number and stores its text form, and nil stores null.
            try { Self(L).tipCache = LuaAPI.lua_tostring(L, 2); }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        /// <summary>
        /// Uses the generic Get&lt;Vector2Int&gt; to read the struct from position 2, then assigns
        /// it whole. This is the only way to change the range from Lua, since the getter hands out
        /// copies.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_targetRange(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                Vector2Int range;
                translator.Get<Vector2Int>(L, 2, out range);
                game.targetRange = range;
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_cardRange(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                SystemGame game = Self(translator, L);
                Vector2Int range;
                translator.Get<Vector2Int>(L, 2, out range);
                game.cardRange = range;
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_isFinish(LuaState L)
        {
            // Any value other than nil and false stores true, so setting isFinish = 0 from Lua
            // stores true.
            try { Self(L).isFinish = LuaAPI.lua_toboolean(L, 2); }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_Options(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                // Replaces the whole List<Button> reference, just as the other list setters do.
                Self(translator, L).Options = (List<Button>)translator.GetObject(L, 2, typeof(List<Button>));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_tempCard(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).tempCard = (List<Card>)translator.GetObject(L, 2, typeof(List<Card>));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_ControlIndex(LuaState L)
        {
            // The integer is cast to short without a range check, in C#'s default unchecked
            // context, so only the low 16 bits survive. For example, 40000 becomes 40000 - 65536 =
            // -25536.
            try { Self(L).ControlIndex = (short)LuaAPI.xlua_tointeger(L, 2); }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_CardManager(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                // The value must convert to CardManager. A different type makes the cast throw and
                // ends in Fail.
                Self(translator, L).CardManager = (CardManager)translator.GetObject(L, 2, typeof(CardManager));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_m_LineRenderer(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                // This field is typed Transform, as the cast shows, even though its name mentions
                // a renderer.
                Self(translator, L).m_LineRenderer = (Transform)translator.GetObject(L, 2, typeof(Transform));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_Egg2(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                Self(translator, L).Egg2 = (Sprite)translator.GetObject(L, 2, typeof(Sprite));
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_ThrowingNum(LuaState L)
        {
            try { Self(L).ThrowingNum = LuaAPI.xlua_tointeger(L, 2); }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_IsEgg(LuaState L)
        {
            try { Self(L).IsEgg = LuaAPI.lua_toboolean(L, 2); }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_ChooseFilter(LuaState L)
        {
            try
            {
                ObjectTranslator translator = Translator(L);
                // GetDelegate turns the Lua function at position 2 into an
                // Action<ChooseExtraParam>, replacing any filter set before.
                Self(translator, L).ChooseFilter = translator.GetDelegate<Action<ChooseExtraParam>>(L, 2);
            }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        private static int _s_set_chat(LuaState L)
        {
            // Stored via lua_tostring, so a number becomes its text and nil becomes null.
            try { Self(L).chat = LuaAPI.lua_tostring(L, 2); }
            catch (Exception e) { return Fail(L, e); }
            return 0;
        }

        #endregion
    }
}
