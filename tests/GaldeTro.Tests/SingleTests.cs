/*
 * Tests the map mode reached from the Menu's map button: walking, NPC talk, fights, hero choice,
 * the map shop, equipment, fusion, tips, prizes and reconnecting. The constructor enters the Menu,
 * reads its three entry requests, clicks the map button and runs EnterTheMap. EnterTheMap reads
 * the map's (9,3) request and answers with the state and NPC replies, so each test starts on a
 * loaded map. Expect reads one message, checks its type pair and strings, and returns its ints for
 * comparison.
 */
using GaldeTro.Protobuf;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GaldeTro.Tests
{
    /// <summary>
    /// The map mode's jobs, from the Menu's map button on, against the server played by the test.
    /// </summary>
    public sealed class SingleTests : GameWithServer
    {
        private static SingleReference Ref => SingleManager.Instance.SingleReference;

        /// <summary>Logs in, opens the Menu, takes the map button and answers the map's request with its state and NPCs.</summary>
        public SingleTests()
        {
            EnterTheMenu(new[] { 100, 20, 3, 4, 2 }, "Alice", "caocao");
            // The Menu's entry requests are read and left unanswered before the map button is
            // clicked.
            for (int i = 0; i < 3; i++) Receive();
            Click("ZhengZhanButton");
            EnterTheMap();
        }

        private void EnterTheMap()
        {
            Expect(9, 3);
            // This reply gives the values EnterTheMapFromTheMenu checks: 50 coins, equips 1 and 3,
            // and items 2 and 4.
            Reply(9, 3, new[] { 1, 50, 1, 3, 0, 0, 0, 2, 4 }, "caocao", "jianxiong");
            Reply(9, 6, new[] { 1, 1, 2, 2, 3, 3 });
            // The wait needs both the mask gone and the third NPC named, so the (9,6) reply must
            // have been applied too.
            Assert.True(Host.StepUntil(() => !Ref.Mask.activeSelf && Ref.NPC[2].Name.text != ""));
        }

        private int[] Expect(int type, int subType, params string[] strings)
        {
            Message m = Receive();
            Assert.Equal((type, subType), (m.Type, m.SubType));
            Assert.Equal(strings, m.StrMsg);
            // Copies IntMsg to a plain array for Assert.Equal. Passing no strings requires StrMsg
            // to be empty.
            return new System.Collections.Generic.List<int>(m.IntMsg).ToArray();
        }

        [Fact]
        public void EnterTheMapFromTheMenu()
        {
            Assert.Equal(150, GameManager.status);
            Assert.Equal("caocao", SingleManager.Instance.Hero);
            Assert.Equal(new[] { "jianxiong", "", "" }, SingleManager.Instance.Skills);
            Assert.Equal("50", Ref.CoinText.text);
            Assert.Equal(new[] { "1", "3", "equip3" }, new[] { Ref.Equips[0].sprite.name, Ref.Equips[1].sprite.name, Ref.Equips[2].sprite.name });
            Assert.Equal(new[] { "2", "4", "item" }, new[] { Ref.Items[0].sprite.name, Ref.Items[1].sprite.name, Ref.Items[2].sprite.name });
            Assert.Equal(new[] { "村长", "商人", "山贼" }, new[] { Ref.NPC[0].Name.text, Ref.NPC[1].Name.text, Ref.NPC[2].Name.text });
        }

        [Fact]
        public void WalkByTheKeysAndThePadUntilANotGoAreaStops()
        {
            ConsoleInput.Execute("key A 150");
            // Holding A for 150 leaves the back layer's x between 204 and 215.
            Assert.InRange(Ref.Back.localPosition.x, 204, 215);
            // Facing the wall, no NPC: nothing is sent and the pad stays.
            Click("RightOp");
            Assert.True(Ref.LeftOp.gameObject.activeSelf);

            ConsoleInput.Execute("drag LeftOp 100 0 200");
            Click("RightOp");
            int[] act = Expect(9, 1);
            // After the drag, the action sends (9,1) with 2 at index 1 and a value between -165
            // and -150 at index 2.
            Assert.Equal(2, act[1]);
            Assert.InRange(act[2], -165, -150);
        }

        [Fact]
        public void FaceAnNpcThenFightAndComeBack()
        {
            Click("RightOp");
            // At the start position the action sends 1,1,0,0 and hides RightOp, and the (9,12)
            // reply opens the Game scene.
            Assert.Equal(new[] { 1, 1, 0, 0 }, Expect(9, 1));
            Assert.False(Ref.RightOp.gameObject.activeSelf);
            Reply(9, 12);
            Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Game"));
            // The fight's end (msg/game calls it): back to the map, which asks for its state again.
            Engine.Find("Canvas").GetComponent<SystemGame>().ZhengZhanEnd();
            // Coming back sends another (9,3) request, so the map entry is read and answered
            // again.
            EnterTheMap();
        }

        [Fact]
        public void ConfirmASpeechAndPickAnAnswer()
        {
            Reply(9, 1, new[] { 2, 0 }, "少侠，可愿相助？");
            Assert.True(Host.StepUntil(() => Ref.ShortText.text == "少侠，可愿相助？" && Ref.SayFace.gameObject.activeSelf));
            Click("SayConfirm");
            // Confirming the (9,1) speech sends (9,5) with 2.
            Assert.Equal(new[] { 2 }, Expect(9, 5));
            Reply(9, 2, new[] { 3 }, "愿意", "不了");
            Assert.True(Host.StepUntil(() => Ref.SelectGroup.activeSelf));
            Assert.False(Ref.Controls[2].gameObject.activeSelf);
            Click("Select2");
            // The sent ints are the reply's 3 followed by 1 for Select2. Control 2 was hidden
            // while the answers showed.
            Assert.Equal(new[] { 3, 1 }, Expect(9, 2));
        }

        [Fact]
        public void ChooseTheRunsHero()
        {
            Reply(9, 10, new[] { 4 }, "请选择武将", "caocao", "liubei");
            Assert.True(Host.StepUntil(() => Ref.HeroList.Count == 2));
            Assert.Equal("请选择武将", Ref.HeroTip.text);
            // No card shows a mark before a pick.
            Assert.DoesNotContain(Ref.HeroList, p => p.m_Select.activeSelf || p.m_Mask.activeSelf || p.m_Link.activeSelf);
            ConsoleInput.Click(Engine.Find("PlayerPrefab(Clone)#2"));
            Click("ConfirmChooseButton");
            // Picking the second card sends (9,4) with the reply's 4 and liubei. The (9,11) reply
            // closes the window and clears the list.
            Assert.Equal(new[] { 4 }, Expect(9, 4, "liubei"));
            Reply(9, 11, new[] { 5 });
            Assert.True(Host.StepUntil(() => !Ref.ChooseHeroWindow.activeSelf && Ref.HeroList.Count == 0));
        }

        [Fact]
        public void BuyInTheShopThenLeaveIt()
        {
            Reply(9, 8, new[] { 5, 2, 30, 6, 80, 10, 50 });
            Assert.True(Host.StepUntil(() => Ref.ShopWindow.gameObject.activeSelf));
            // Label 1 shows the 80 from the reply.
            Assert.Equal("铁甲（身体） 售价：80", Ref.ShopItemLable[1].text);
            ConsoleInput.Click(Engine.Find("ShopItemList/2/E1"));
            Click("BuyConfirm");
            // Buying slot 2 sends 5,2. The (9,5) reply with 3,6 puts item 6 in the third bag slot.
            // Cancel sends 5,4.
            Assert.Equal(new[] { 5, 2 }, Expect(9, 7));
            Reply(9, 5, new[] { 3, 6 });
            Assert.True(Host.StepUntil(() => Ref.Items[2].sprite.name == "6"));
            Click("CancelBuyButton");
            Assert.Equal(new[] { 5, 4 }, Expect(9, 7));
            Assert.False(Ref.ShopWindow.gameObject.activeSelf);
        }

        [Fact]
        public void ShowTheEquipmentAndEquipFromTheBag()
        {
            Click("EquipButton");
            ConsoleInput.Click(Engine.Find("E1"));
            Assert.Equal("铁剑（武器）", Ref.EquipTitle.text);
            Assert.Equal("装上后攻击范围+1。", Ref.EquipTipWindowText.text);
            // Steps 60 frames without condition, since the lambda is never true and the result is
            // ignored.
            Host.StepUntil(() => false, 60);
            ConsoleInput.Click(Engine.Find("ItemParent/2"));
            // Bag slot 2 sends (9,6) with 1,1. The (9,4) and (9,5) replies set equip slot 2 to 4
            // and bag slot 2 to 3.
            Assert.Equal(new[] { 1, 1 }, Expect(9, 6));
            Reply(9, 4, new[] { 2, 4 });
            Reply(9, 5, new[] { 2, 3 });
            Assert.True(Host.StepUntil(() => Ref.Equips[1].sprite.name == "4" && Ref.Items[1].sprite.name == "3"));
            Click("CloseEquipButton");
            Assert.False(Ref.EquipWindow.gameObject.activeSelf);
        }

        [Fact]
        public void FuseTwoBagItemsButNotOne()
        {
            Click("RongHeOpenButton");
            ConsoleInput.Click(Engine.Find("RongHeParent/1"));
            // One pick: refused, nothing is sent (the next message is the fusion of two).
            Click("RongHeButton");
            ConsoleInput.Click(Engine.Find("RongHeParent/2"));
            Click("RongHeButton");
            // Two picks send (9,8) with 1, 1 and 2. The reply puts 9 in the third fusion slot and
            // resets RongHe1 to 0.
            Assert.Equal(new[] { 1, 1, 2 }, Expect(9, 8));
            Reply(9, 5, new[] { 1, 0, 2, 0, 3, 9 });
            Assert.True(Host.StepUntil(() => Ref.RongHeItems[2].sprite.name == "9" && SingleManager.Instance.RongHe1 == 0));
        }

        [Fact]
        public void CloseTheTipAndThePrizeReconnectAndLeave()
        {
            Reply(9, 13, null, "征战规则");
            Reply(9, 9, new[] { 30, 5, 0, 0 }, "获得奖励");
            Assert.True(Host.StepUntil(() => Ref.TipWindow.activeSelf && Ref.PrizeWindow.activeSelf));
            // The (9,9) prize of 30 raises the coins from 50 to 80.
            Assert.Equal("80", Ref.CoinText.text);
            Click("TipWindowButton");
            Click("ClosePrizeButton");
            Assert.False(Ref.TipWindow.activeSelf || Ref.PrizeWindow.activeSelf);

            // The server drops: the client logs in again silently and stays on the map.
            server.Close();
            // Closing and clearing the server connection makes the client connect again. The test
            // checks the (1,9) login strings, answers (1,1) and waits for dataComplete and send.
            server = null;
            Assert.True(Host.StepUntil(() => listener.Pending(), 1500));
            Accept();
            Expect(1, 9, "alice12345", "abc12345");
            Reply(1, 1, new[] { 100, 20, 3, 4, 2 }, "Alice", "caocao");
            Assert.True(Host.StepUntil(() => GameManager.dataComplete && GameManager.send));
            // Status stays 150, so the client is still on the map after the silent login.
            Assert.Equal(150, GameManager.status);

            Click("ExitButton");
            // Exit from the map returns to the Menu scene.
            Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Menu"));
        }
    }
}
