/*
 * Each test brings the Game scene to a known table, then plays the server. Reply sends framed
 * messages that the client handles in arrival order, Host.StepUntil advances frames until the UI
 * reflects them, and Expect checks what the client sends back. Because replies only queue on the
 * socket, a test asserts on UI state only after a StepUntil whose condition holds once the last
 * relevant message is handled. Clicks go through named scene objects, so the asserted names and
 * clone suffixes are part of what each test pins down.
 */
using System.Linq;
using GaldeTro.Net;
using GaldeTro.Protobuf;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GaldeTro.Tests
{
    /// <summary>
    /// The Game scene's jobs, reached from the Menu, against the server played by the test.
    /// </summary>
    public sealed class GameTests : GameTable
    {
        [Fact]
        public void ReconnectRestoresAnIdentityTable()
        {
            // The scene starts waiting for a reconnect restore, so the first game request carries
            // no ints and the reconnect text stays up until the restore finishes.
            EnterGame(14);
            Assert.Equal(0, Expect(5, 4).IntMsg.Count);
            Assert.True(Reference.ReconnectText.activeSelf);
            // The second int, 2, reappears below as the seat that Room.Instance.Self must be.
            Reply(5, 1, new[] { 6, 2 });
            string[] heroes = { "lvbu", "zhugeliang", "caocao", "xiaoqiao", "sunquan" };
            for (int seat = 1; seat <= 5; seat++)
            {
                // There is one reply per seat. The first int is the seat, and 3 and 4 come back as
                // seat 2's HP and MaxHP. The fourth int is 1 only for seat 3, whose sprite must
                // become caocao_1, and the fifth is 1 only for seat 5, which must end up dead. The
                // hero is heroes[seat - 1], so seat 2 gets zhugeliang.
                Reply(5, 2, new[] { seat, 3, 4, seat == 3 ? 1 : 0, seat == 5 ? 1 : 0 }, "P" + seat, heroes[seat - 1]);
            }
            // This sets seat 1's identity, checked below as the izhu sprite on its Iden child.
            Reply(5, 3, new[] { 1 }, "zhu");
            // Card replies are told apart by their first string: "h" lands in the hand list, "e"
            // on seat 2's equipment (its third int 4 matches the "4/Text" slot checked below), and
            // "j" in seat 3's judge cards.
            Reply(7, 1, new[] { 2, 31, 2, 1 }, "h", "tao");
            Reply(7, 1, new[] { 2, 33, 4, 9 }, "e", "chitu");
            Reply(7, 1, new[] { 3, 35, 3, 10 }, "j", "bingliangcunduan");
            // These three ints come back below as GameTime (at least 400), pile text "60" and
            // round text "第 5 轮".
            Reply(7, 2, new[] { 400, 60, 5 });
            // The reconnect text hides only after the restore is handled, so every assert below
            // waits on this step.
            Assert.True(Host.StepUntil(() => !Reference.ReconnectText.activeSelf));

            Assert.Equal(5, Room.Instance.PlayerNum);
            Assert.Same(Room.Instance.Self, Seat(2));
            // The exact position pins the seat layout for five players with self at seat 2, so any
            // change to the seating math fails here.
            Assert.Equal(new Vector3(760, 60, 0), Seat(3).transform.localPosition);
            Assert.Equal(("zhugeliang", 3, 4), (Seat(2).Hero, (int)Seat(2).HP, (int)Seat(2).MaxHP));
            // The skin sprite loads over several frames, so this polls instead of asserting once.
            Assert.True(Host.StepUntil(() => Seat(3).m_Image.sprite?.name == "caocao_1"));
            Assert.True(Seat(5).IsDead);
            Assert.Equal("izhu", Seat(1).transform.Find("Iden").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal("tao", Assert.Single(CardManager.Instance.list).Name);
            Assert.Equal("赤兔", Seat(2).m_EquipList.Find("4/Text").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("bingliangcunduan", Assert.Single(Seat(3).JudgeCard).ConvertName);
            Assert.Equal(("60", "第 5 轮"), (Game.m_PileNum.text, Game.m_RoundText.text));
            // The check uses >= because game time keeps running while frames are stepped after the
            // reply.
            Assert.True(Game.GameTime >= 400);
            Assert.True(Reference.LeftButtons.activeSelf);
        }

        [Fact]
        public void ChooseAHeroThenTheSeatsShowTheirHeroes()
        {
            // This opening omits the reconnect step, so the table is built from the hero choice
            // onward.
            EnterGame();
            // The third int, 4, is the only teammate Room.Instance.Teammates must hold at the end.
            Reply(5, 1, new[] { 1, 2, 4 });
            // The last int, 3, splits the five heroes: the first three fill HeroMeList and the
            // other two fill HeroOtherList. The leading 7 is also the first int of every
            // hero-choice message the client sends back.
            Reply(5, 4, new[] { 7, 30, 1, 1, 0, 3 }, "请选择武将", "caocao", "liubei", "zhaoyun", "sunquan", "zhouyu");
            Assert.True(Host.StepUntil(() => Reference.ChooseHeroWindow.activeSelf && Reference.HeroMeList.Count == 3));
            Assert.Equal(new[] { "caocao", "liubei", "zhaoyun" }, Reference.HeroMeList.Select(p => p.Hero));
            Assert.Equal(new[] { "sunquan", "zhouyu" }, Reference.HeroOtherList.Select(p => p.Hero));

            // A "#2" suffix picks the second clone under that list, here zhouyu.
            ConsoleInput.Click(Engine.Find("ChooseHeroOtherList/PlayerPrefab(Clone)#2"));
            Click("ChooseHeroHelpButton");
            // The second int tells the three requests apart: 1 for help on another player's hero,
            // 0 for prepare, 2 for confirm.
            Message help = Expect(5, 3);
            Assert.Equal(new[] { 7, 1 }, help.IntMsg);
            Assert.Equal("zhouyu", help.StrMsg[0]);
            ConsoleInput.Click(Engine.Find("ChooseHeroMeList/PlayerPrefab(Clone)#2"));
            Click("ChooseHeroPrepareButton");
            Message prepare = Expect(5, 3);
            Assert.Equal(new[] { 7, 0 }, prepare.IntMsg);
            Assert.Equal("liubei", prepare.StrMsg[0]);
            // Once the server acknowledges the prepared hero, that entry's tip reads "已预选".
            Reply(5, 6, new[] { 0 }, "liubei");
            // The server's recommendation tip goes on the named hero in the other list. The wait
            // also needs the confirm button to become interactable.
            Reply(5, 5, null, "zhouyu", "推荐");
            Assert.True(Host.StepUntil(() => Reference.ChooseHeroConfirmButton.interactable && Reference.HeroOtherList[1].m_ChooseHeroTipText.text == "推荐"));
            Assert.Equal("已预选", Reference.HeroMeList[1].m_ChooseHeroTipText.text);

            // Another hero picked than the one prepared is refused; prepared, it is sent.
            ConsoleInput.Click(Engine.Find("ChooseHeroMeList/PlayerPrefab(Clone)#3"));
            // zhaoyun is selected while liubei is still the prepared hero, so confirm raises an
            // alert and sends nothing.
            Click("ChooseHeroConfirmButton");
            AssertAlert("选择角色与预选角色不一致");
            Click("ChooseHeroPrepareButton");
            Assert.Equal("zhaoyun", Expect(5, 3).StrMsg[0]);
            Reply(5, 6, new[] { 0 }, "zhaoyun");
            // ChooseHeroMe changes only when the server acknowledges the new prepare, so confirm
            // has to wait for it.
            Assert.True(Host.StepUntil(() => Reference.ChooseHeroMe.Hero == "zhaoyun"));
            Click("ChooseHeroConfirmButton");
            Message confirm = Expect(5, 3);
            Assert.Equal(new[] { 7, 2 }, confirm.IntMsg);
            Assert.Equal("zhaoyun", confirm.StrMsg[0]);

            // After this reply the choose window is expected to be closed.
            Reply(5, 7);
            Reply(5, 2, new[] { 2, 4, 4, 0, 0 }, "Alice", "zhaoyun");
            Reply(5, 2, new[] { 4, 4, 4, 0, 0 }, "Dave", "caocao");
            Assert.True(Host.StepUntil(() => Seat(4).Hero == "caocao"));
            Assert.False(Reference.ChooseHeroWindow.activeSelf);
            Assert.Equal(new[] { 4 }, Room.Instance.Teammates);
            Assert.Equal(new Vector3(0, 330, 0), Seat(4).transform.localPosition);
            // True names show the heroes' Chinese names, not the ids sent in the replies.
            Assert.Equal(("赵云", "曹操"), (Seat(2).m_TrueNameText.text, Seat(4).m_TrueNameText.text));
            // The skill list is rebuilt from the chosen hero, so zhaoyun's longdan must be
            // present.
            Assert.NotNull(Engine.Find("m_SkillList/longdan"));
        }

        [Fact]
        public void ChatRefusesAnEmptyLineAndShowsTheReply()
        {
            SetTable();
            Click("ChatOpenButton");
            // Sending with an empty input raises an alert and puts nothing on the socket, so the
            // next expected message is the typed line.
            Click("ChatButton");
            AssertAlert("不可输入空内容");
            Type("ChatInput", "大家好");
            Click("ChatButton");
            Message chat = Expect(5, 1);
            Assert.Equal((0, "大家好"), (chat.IntMsg[0], chat.StrMsg[0]));
            // The int is the speaking seat. The text shows in that seat's bubble, and the log line
            // is built as player name, the hero's Chinese name in brackets, two spaces, the text
            // and a newline.
            Reply(5, 11, new[] { 3 }, "你好");
            Assert.True(Host.StepUntil(() => Seat(3).ChatWindow.activeSelf));
            Assert.Equal("你好", Seat(3).ChatText.text);
            Assert.Equal("Carol(周瑜)  你好\n", Reference.ChatText.text);
        }

        [Fact]
        public void ChangeTheSkinThenTheCoolDown()
        {
            SetTable();
            Click("SkinButton");
            // The skin list holds two entries with skins 0 and 1 in child order.
            Assert.Equal(new[] { 0, 1 }, Enumerable.Range(0, 2).Select(i => (int)Reference.SkinList.GetChild(i).GetComponent<Player>().Skin));
            ConsoleInput.Click(Engine.Find("SkinList/PlayerPrefab(Clone)#2"));
            // Picking the second entry sends its skin, 1, and closes the window before the server
            // answers.
            Assert.Equal(1, Expect(8, 101).IntMsg[0]);
            Assert.False(Reference.SkinWindow.gameObject.activeSelf);
            // The ints are the seat and the skin: seat 2 with skin 1 gives self the liubei_1
            // sprite.
            Reply(5, 12, new[] { 2, 1 });
            Assert.True(Host.StepUntil(() => Room.Instance.Self.m_Image.sprite?.name == "liubei_1"));

            Click("SkinButton");
            ConsoleInput.Click(Engine.Find("SkinList/PlayerPrefab(Clone)#2"));
            // Re-picking the skin already worn is refused locally with an alert.
            AssertAlert("当前已经是该皮肤了，无需更换");
            Click("SkinButton");
            ConsoleInput.Click(Engine.Find("SkinList/PlayerPrefab(Clone)"));
            // A different skin picked right after the change is refused for frequency, which shows
            // a cooldown starting at the accepted change.
            AssertAlert("更换皮肤过于频繁！");
        }

        [Fact]
        public void ThrowAnEggAtASeat()
        {
            SetTable();
            Click("EggButton");
            // Child 1 of m_PlayerList is seat 3 (the identity test below confirms it), so the egg
            // request carries 3.
            ConsoleInput.Hold(Engine.Find("m_PlayerList/1"), "0.1");
            Assert.Equal(3, Expect(8, 104).IntMsg[0]);
            Assert.False(Reference.EggWindow.activeSelf);
            // Seat 2 throws at seat 3. The thrown image appears under ThrowParent after some
            // frames.
            Reply(5, 13, new[] { 2, 3, 1 });
            Assert.True(Host.StepUntil(() => Engine.Find("ThrowParent/Egg_Throw") != null));
            Assert.Equal("egg", Engine.Find("ThrowParent/Egg_Throw").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal(7, Game.ThrowingNum);
        }

        [Fact]
        public void SurrenderOnlyAfterTwoMinutesAndTheTeammatesDeath()
        {
            SetTable();
            Click("GameSettingButton");
            // With no game time passed, the settings window gives the two-minute rule as the
            // reason.
            Assert.Equal("游戏时长大于2分钟才可投降", Reference.TouXiangTip.text);
            Click("CloseSettingButton");
            // 130 seconds passes the 120-second threshold, so the tip that follows names the other
            // rule.
            Reply(5, 8, new[] { 130 });
            Assert.True(Host.StepUntil(() => Game.GameTime >= 130));
            Click("GameSettingButton");
            Assert.Equal("全部队友阵亡后才可投降", Reference.TouXiangTip.text);
            Assert.False(Reference.TouXiangButton.interactable);
            Click("CloseSettingButton");
            // The fifth int 1 marks seat 4, the teammate, as dead. That is the last condition
            // before surrender opens.
            Reply(5, 2, new[] { 4, 0, 4, 0, 1 }, "Dave", "caocao");
            Assert.True(Host.StepUntil(() => Seat(4).IsDead));
            Click("GameSettingButton");
            Click("TouXiangButton");
            Click("TouXiangYesButton");
            // Surrender sends a message with no ints, and the scene stays until the server's
            // reply.
            Assert.Equal(0, Expect(8, MessageType.TIMEIO_BREAK_DOWN).IntMsg.Count);
            // This reply returns the client to the Menu scene.
            Reply(5, 17);
            Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Menu"));
        }

        [Fact]
        public void LeaveAfterTheConfirm()
        {
            SetTable();
            Click("LeaveRoomButton");
            // "No" only closes the confirm window. The later "Yes" is the only path that sends
            // LEAVE.
            Click("LeaveNoButton");
            Assert.False(Reference.LeaveConfirmWindow.gameObject.activeSelf);
            Click("LeaveRoomButton");
            Click("LeaveYesButton");
            Expect(5, RoomParam.LEAVE);
            Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Menu"));
        }

        [Fact]
        public void InspectTheTable()
        {
            SetTable();
            // Seat 3 gets identity "none", which the last step replaces through the identity
            // chooser.
            Reply(5, 3, new[] { 3 }, "none");
            // Log lines mark players and cards with -<...>- tags. The record view below shows the
            // second line as <p3> rendered as a hero name and <syingzi> as the skill name.
            Reply(5, 16, null, "-<p1>-对-<p2>-使用了-<csha>-");
            Reply(5, 16, null, "-<p3>-发动了-<syingzi>-");
            Reply(7, 1, new[] { 2, 21, 2, 6 }, "j", "lebusishu");
            Reply(7, 1, new[] { 3, 23, 1, 13 }, "h", "shan");
            // The ints are the seat and the card id 21 dealt to seat 2's judge area above. The
            // window shows the card's Chinese name and its sprite.
            Reply(5, 20, new[] { 2, 21 }, "lebusishu");
            Assert.True(Host.StepUntil(() => Game.m_JudgeWindow.activeSelf));
            Assert.Equal(("乐不思蜀", "lebusishu"), (Game.m_JudgeLable.text, Game.m_OriginJudge.m_Image.sprite.name));

            // A hidden window opens again from m_OpenWindow.
            Click("m_JudgeWindow/HideButton");
            Assert.False(Game.m_JudgeWindow.activeSelf);
            Click("m_OpenWindow");
            Assert.True(Game.m_JudgeWindow.activeSelf);
            // While the window is shown, the reopen button is disabled.
            Assert.False(ButtonGame.Instance.m_OpenWindow.interactable);
            Reply(5, 22);
            // This is seat 2's card 21 against seat 3's card 23. Seat 2 is self, so the left label
            // reads "你", and the right side shows seat 3's hero and its shan.
            Reply(5, 19, new[] { 2, 21, 3, 23 }, "拼点");
            Assert.True(Host.StepUntil(() => Reference.PinDianWindow.activeSelf && !Game.m_JudgeWindow.activeSelf));
            Assert.Equal(("你", "周瑜", "shan"), (Reference.PinDianLeftText.text, Reference.PinDianRightText.text, Reference.PinDianRightCard.m_Image.sprite.name));

            Click("ExtraInfoButton");
            // The extra-info panel slides in over frames until it reaches x = -890.
            Assert.True(Host.StepUntil(() => ButtonGame.Instance.m_ExtraInfoWindow.localPosition.x == -890));
            ConsoleInput.Click(Engine.Find("m_HeadList/PlayerHead(Clone)#3"));
            Assert.Equal("周瑜的装备", Engine.Find("InfoContent/ExtraCardWindowPrefab(Clone)/NameText").GetComponent<TMPro.TextMeshProUGUI>().text);
            Click("RecordButton");
            ConsoleInput.Click(Engine.Find("m_RecordHeadList/PlayerHead(Clone)#4"));
            // The record text refreshes a frame later, so this polls.
            Assert.True(Host.StepUntil(() => ExtraInfoWindow.Instance.RecordText.text == "\n<b>周瑜</b>发动了英姿"));

            // Holding a seat shows its tip: hero, current player and skills.
            ConsoleInput.Hold(Engine.Find("m_PlayerList/1"), "1");
            Assert.StartsWith("<b>周瑜</b>    <i>当前玩家：Carol</i>\n<b>英姿</b>", Reference.TipWindowText.text);
            ConsoleInput.Click(Engine.Find("m_PlayerList/1/Iden"));
            Assert.True(Reference.SetIdenWindow.gameObject.activeSelf);
            ConsoleInput.Click(Engine.Find("Iden_fan"));
            // Picking a guess identity only changes the local icon, here seat 3's Iden sprite to
            // ifan.
            Assert.Equal("ifan", Seat(3).transform.Find("Iden").GetComponent<UnityEngine.UI.Image>().sprite.name);
        }

        [Fact]
        public void DebugButtonsPlayAndSend()
        {
            SetTable();
            Click("FuntionButton");
            Assert.True(Game.m_SkAnimMain.gameObject.activeSelf);
            Click("CreateRoomButton");
            // The create request carries GameRule.FirstHelp as its second int, and the enter
            // request carries a single 0.
            Assert.Equal(new[] { 0, GameRule.FirstHelp, 0, 0 }, Expect(RoomProtocol.CREATE_ROOM, RoomMessageType.CREATE_ROOM).IntMsg);
            Click("EnterRoomButton");
            Assert.Equal(new[] { 0 }, Expect(RoomProtocol.CREATE_ROOM, RoomMessageType.ENTER_ROOM).IntMsg);
        }

        [Fact]
        public void RangesAndUsesFollowTheHorsesWeaponsAndLimits()
        {
            SetTable();
            // Horses go to seat 2 (chitu, third int 3) and seat 4 (dilu, third int 2).
            Reply(7, 1, new[] { 2, 31, 3, 5 }, "e", "chitu");
            Reply(7, 1, new[] { 4, 32, 2, 5 }, "e", "dilu");
            // The wait is on dilu's slot because it was sent last, so both horses are in place
            // once it fills.
            Assert.True(Host.StepUntil(() => Seat(4).EquipCard[2] != null));
            Room room = Room.Instance;
            // The results are asymmetric: seat 2 reaches 3 at 1 and 4 at 2, while 4 reaches 2 at
            // 2.
            Assert.Equal((1, 2, 2), (room.GetRange(Seat(2), Seat(3)), room.GetRange(Seat(2), Seat(4)), room.GetRange(Seat(4), Seat(2))));
            Assert.False(room.InAtkRange(Seat(2), Seat(4)));
            Reply(7, 1, new[] { 2, 33, 4, 5 }, "e", "qinglongyanyuedao");
            // The weapon arrives by reply, so the range is polled until it takes effect.
            Assert.True(Host.StepUntil(() => room.InAtkRange(Seat(2), Seat(4))));

            Assert.False(room.CanUse(new CanUseParam { cardname = "tao" }));
            // A sha aimed at self is refused.
            Assert.False(room.CanUse(new CanUseParam { cardname = "sha", target = Seat(2) }));
            Assert.True(room.CanUse(new CanUseParam { cardname = "sha" }));
            // A use count of 1 for sha makes the limited check refuse it. With limit = false the
            // same card passes.
            room.Self.Skills["sha"] = 1;
            Assert.False(room.CanUse(new CanUseParam { cardname = "sha" }));
            Assert.True(room.CanUse(new CanUseParam { cardname = "sha", limit = false }));
        }
    }
}
