using System;
using System.Collections.Generic;
using GaldeTro.Test;
using UnityEngine;
using XLua;
using Xunit;

namespace GaldeTro.Tests
{
    /// <summary>
    /// A module packed by the build, loaded the way the game loads it (TestSystem) and read
    /// through GameManager.GetVar.
    /// </summary>
    public class LuaTests
    {
        private const string Module = "test/values";

        public LuaTests()
        {
            Host.NewData();
            new GameObject("GameManager", typeof(TestSystem));
        }

        [Fact]
        public void TablesBecomeDictionariesAndArrays()
        {
            Dictionary<string, int> prices = GameManager.GetVar<Dictionary<string, int>>(Module, "Prices");
            Assert.Equal(100, prices["caocao"]);
            Assert.Equal(50, prices["liubei"]);
            Assert.Equal(new[] { new Vector2(1, 2), new Vector2(3, 4) }, GameManager.GetVar<Vector2[]>(Module, "Layout"));
            Assert.Equal(new[] { "jianxiong", "rende" }, GameManager.GetVar<string[]>(Module, "Skills"));
        }

        [Fact]
        public void FunctionsBecomeDelegatesWithArgumentsAndResults()
        {
            CardInfo card = GameManager.GetVar<GetCardByIdFunc>(Module, "CardById")(27);
            Assert.Equal(27, card.Id);
            Assert.Equal("sha", card.Name);
            Assert.Equal(2, card.Number);

            BoolAction<string> isTier = GameManager.GetVar<BoolAction<string>>(Module, "IsTier");
            Assert.True(isTier("SS"));
            Assert.False(isTier("S"));
        }

        [Fact]
        public void SystemGameAndItsEnumsAreReachedThroughTheirWraps()
        {
            new GameObject("SkillManager", typeof(SkillManager));
            SystemGame game = new SystemGame { m_TimeText = new TMPro.TextMeshProUGUI(), GameTime = 100 };
            Assert.Equal(120, GameManager.GetVar<IntAction<SystemGame>>(Module, "Sync")(game));
            Assert.Equal(Period.OutCard, game.Period);
            Assert.Equal("2 : 0", game.m_TimeText.text);
        }

        [Fact]
        public void ReloadLuaReadsTheChangedModule()
        {
            string text = Asset.lua[Module];
            try
            {
                Asset.lua[Module] = text + "\nSkills = { \"zhiheng\" }";
                GameManager.ReloadLua(Module);
                Assert.Equal(new[] { "zhiheng" }, GameManager.GetVar<string[]>(Module, "Skills"));
            }
            finally
            {
                Asset.lua[Module] = text;
                GameManager.ReloadLua(Module);
            }
        }

        [Fact]
        public void LuaErrorsReachCSharpWithTheirMessage()
        {
            Action broken = GameManager.GetVar<Action>(Module, "Broken");
            LuaException error = Assert.Throws<LuaException>(() => broken());
            Assert.Contains("no such card", error.Message);
        }
    }
}
