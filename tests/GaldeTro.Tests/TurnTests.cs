/*
 * Each test sends the server's Type 6 prompts and pushes to a seated table with Reply, steps
 * frames until the UI shows them, taps or clicks the way a player would, and reads the client's
 * Type 8 answer with Expect to check its int and string fields. Every answer starts with the
 * prompt's id. Card and target answers then list the chosen card ids, a -1, and the chosen seats,
 * as in 32, 11, 12, -1, 1, 3.
 */
using System.Collections.Generic;
using System.Linq;
using GaldeTro.Protobuf;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GaldeTro.Tests
{
    /// <summary>
    /// The turn: the server's Type 6 prompts and pushes on the 2v2 table, and what the answers send.
    /// </summary>
    public sealed class TurnTests : GameTable
    {
        /// <summary>
        /// Hand keeps the order of the deal push, so after the usual deal Hand[0] and Hand[1] are
        /// cards 11 and 12.
        /// </summary>
        private static List<Card> Hand => CardManager.Instance.list;
        private static Window W => Window.Instance;

        private static void Tap(Component c) => Tap(c.gameObject);

        private static void Tap(GameObject o)
        {
            ConsoleInput.Click(o);
            Engine.Step();
        }

        private static void AssertOpen(Transform window)
        {
            // Both conditions must hold: a window that is already W.Now but not yet at local y 0
            // does not count as open.
            Assert.True(Host.StepUntil(() => W.Now == window && window.localPosition.y == 0));
        }

        [Fact]
        public void PlayACardAtASeatInRangeThenEndThePlay()
        {
            SetTable();
            // After the seat, each card takes three ints beginning with its id, and the names pair
            // up in order: seat 2 is dealt 11 sha, 12 shan and 13 tao.
            Reply(6, 22, new[] { 2, 11, 3, 7, 12, 2, 5, 13, 2, 3 }, "sha", "shan", "tao");
            Reply(6, 20, new[] { 2, 1 });
            Reply(6, 1, new[] { 21 });
            // Pushes are handled over several frames, so the wait needs both the play period and
            // all three cards.
            Assert.True(Host.StepUntil(() => Game.Period == Period.UseCard && Hand.Count == 3));
            // No shan in my play phase, no tao at full HP; seat 4 is out of the sha's range.
            Assert.Equal(new[] { true, false, false }, Hand.Select(c => c.Selectable));
            Tap(Hand[0]);
            Assert.Equal((true, true, false), (Seat(1).Selectable, Seat(3).Selectable, Seat(4).Selectable));
            // Seat 4 is out of range, so this tap changes nothing and seat 3 becomes the target,
            // the 3 after -1 below.
            Tap(Seat(4));
            Tap(Seat(3));
            Click("m_OptionsList/0");
            Message use = Expect(8, 1);
            // 21 echoes the prompt, 11 is the sha played, -1 ends the cards and 3 is the target
            // seat.
            Assert.Equal(new[] { 21, 11, -1, 3 }, use.IntMsg);
            Assert.Equal(new[] { "sha", "0", "", "0" }, use.StrMsg);

            // The sha used counts: another is refused this turn.
            Reply(6, 23, new[] { 2, -1, 11, -1, 3 }, "sha");
            Reply(6, 22, new[] { 2, 14, 1, 9 }, "sha");
            Reply(6, 1, new[] { 22 });
            // Hand is back to three cards after the sha left and card 14, another sha, came in.
            Assert.True(Host.StepUntil(() => Game.Period == Period.UseCard && Hand.Count == 3));
            Assert.Equal(1, Room.Instance.Self.Skills["sha"]);
            Assert.False(Hand[2].Selectable);
            Click("m_OptionsList/1");
            Message end = Expect(8, 1);
            // Ending the play sends only the prompt id, with one empty string.
            Assert.Equal(new[] { 22 }, end.IntMsg);
            Assert.Equal("", end.StrMsg.Single());
        }

        [Fact]
        public void AnAskedCardIsOneOfThoseNamed()
        {
            SetTable();
            Reply(6, 22, new[] { 2, 11, 3, 7, 12, 2, 5 }, "sha", "shan");
            Reply(6, 2, new[] { 31, 1 }, "请打出一张-<cshan>-", "shan");
            // Card 11 is a sha and card 12 the asked shan, so only the second can be picked.
            Assert.True(Host.StepUntil(() => Game.Period == Period.OutCard && Hand.Count == 2));
            Assert.Equal(new[] { false, true }, Hand.Select(c => c.Selectable));
            Tap(Hand[1]);
            Click("m_OptionsList/0");
            // No targets were chosen, so nothing follows the -1.
            Assert.Equal(new[] { 31, 12, -1 }, Expect(8, 2).IntMsg);

            Reply(6, 2, new[] { 32, 0 }, "请使用一张-<ctao>-", "tao");
            Assert.True(Host.StepUntil(() => Game.Period == Period.UseCard));
            // Neither card is a tao, so nothing can be picked, and option 1 answers with the bare
            // prompt id.
            Assert.Equal(new[] { false, false }, Hand.Select(c => c.Selectable));
            Click("m_OptionsList/1");
            Assert.Equal(new[] { 32 }, Expect(8, 1).IntMsg);
        }

        [Fact]
        public void AnswerAnOptionPrompt()
        {
            SetTable();
            Reply(6, 3, new[] { 30 }, "是否发动-<sjijiang>-？", "确定", "取消");
            Assert.True(Host.StepUntil(() => Game.Options.Count(o => o.gameObject.activeSelf) == 2));
            // The tip shows the prompt with its -<s...>- tag replaced by the skill's display name.
            Assert.Equal("是否发动激将？", Game.m_Tip.text);
            Click("m_OptionsList/1");
            Assert.Equal(new[] { 30, 1 }, Expect(8, 11).IntMsg);
            // The int after the prompt id is the index of the option clicked, and answering hides
            // the options.
            Assert.False(Game.Options[1].gameObject.activeSelf);
        }

        [Fact]
        public void ChooseCardsAndTargetsByTheCountRules()
        {
            SetTable();
            Reply(6, 22, new[] { 2, 11, 3, 7, 12, 2, 5, 13, 2, 3 }, "sha", "shan", "tao");
            // Rule 1: a target for each card chosen.
            Reply(6, 4, new[] { 32, 1, 2, 0, 0, 1, 1, 0 }, "交给等量的角色各一张牌", "h");
            Assert.True(Host.StepUntil(() => Card.IsChoose && Hand.Count == 3));
            Tap(Hand[0]);
            Tap(Hand[1]);
            Assert.True(Host.StepUntil(() => Seat(1).Selectable));
            Tap(Seat(1));
            // Two cards chosen call for exactly two targets, so with one seat picked the range is
            // (2, 2) and confirm stays off.
            Assert.True(Host.StepUntil(() => Game.targetRange.Equals(new Vector2Int(2, 2))));
            Assert.False(Game.Options[0].interactable);
            Tap(Seat(3));
            Click("m_OptionsList/0");
            // Cards 11 and 12, then -1, then seats 1 and 3.
            Assert.Equal(new[] { 32, 11, 12, -1, 1, 3 }, Expect(8, 3).IntMsg);

            // Rule 2, hearts: 一键选择 picks every card, the spade keeps 确定 off; 取消.
            Reply(6, 4, new[] { 33, 1, 5, 0, 0, 1, 2, 2 }, "弃置红桃牌", "h");
            Assert.True(Host.StepUntil(() => Card.IsChoose && Game.Options.Count(o => o.gameObject.activeSelf) == 3));
            Click("m_OptionsList/2");
            // The select-all option fills cardCache with all three hand cards; one more step runs
            // before confirm is checked.
            Assert.True(Host.StepUntil(() => Game.cardCache.Count == 3));
            Engine.Step();
            Assert.False(Game.Options[0].interactable);
            Click("m_OptionsList/1");
            // Cancelling a card choice answers with the prompt id and -1 alone.
            Assert.Equal(new[] { 33, -1 }, Expect(8, 3).IntMsg);
        }

        [Fact]
        public void RendeGivesTheCardsChosenToAnotherSeat()
        {
            SetTable();
            Reply(6, 22, new[] { 2, 11, 3, 7, 12, 2, 5 }, "sha", "shan");
            Reply(6, 20, new[] { 2, 1 });
            Reply(6, 1, new[] { 30 });
            // The skill button is the thing to wait on, because it turns interactable once play
            // prompt 30 has been handled.
            Assert.True(Host.StepUntil(() => Engine.Find("m_SkillList/rende").GetComponent<Button>().interactable));
            Click("m_SkillList/rende");
            Tap(Hand[0]);
            Tap(Hand[1]);
            // The choice spans a heartbeat: it goes out, and the link holds after the choice.
            AnswerHeartbeats(5);
            Assert.True(Host.StepUntil(() => Seat(4).Selectable));
            Tap(Room.Instance.Self);
            // Tapping yourself does not make you a target.
            Assert.False(Room.Instance.Self.IsSelect);
            Tap(Seat(4));
            Click("m_OptionsList/0");
            Message use = Expect(8, 1);
            // Cards 11 and 12, then -1, then seat 4; StrMsg[2] carries the skill clicked.
            Assert.Equal(new[] { 30, 11, 12, -1, 4 }, use.IntMsg);
            Assert.Equal("rende", use.StrMsg[2]);
            AnswerHeartbeats(5);
            Assert.False(listener.Pending());
        }

        /// <summary>Steps SECONDS of frames, answering the client's heartbeats (its other messages are passed over).</summary>
        private void AnswerHeartbeats(float seconds)
        {
            // end is fixed once from Time.time, and each Engine.Step moves the game clock on, so
            // the loop covers about SECONDS of game time.
            for (float end = Time.time + seconds; Time.time < end; Engine.Step())
            {
                // A message is read only once at least two bytes wait; each message read is
                // consumed, and a Type 2 is answered with Reply(2, 0).
                if (server.Available >= 2 && Read().Type == 2)
                {
                    Reply(2, 0);
                }
            }
        }

        [Fact]
        public void PickCardsInTheCardWindows()
        {
            SetTable();
            Reply(6, 22, new[] { 3, 21, 1, 2, 22, 1, 3 }, "sha", "shan");
            Reply(6, 28, new[] { 3, 23, 4, 9 }, "chitu");
            // Cancelling the middle card window answers with just the prompt id and -1.
            Reply(6, 5, new[] { 40, 3, 1, 1, 1, 0 }, "顺手牵羊", "选择一张手牌");
            AssertOpen(W.ChooseMiddleCardWindow);
            Click("ChooseMiddleCardWindow/Cancel");
            Assert.Equal(new[] { 40, -1 }, Expect(8, 3).IntMsg);

            Reply(6, 6, new[] { 41, 3, 0, 1, 2, 1 }, "过河拆桥", "选择一至两张牌", "he");
            AssertOpen(W.ChooseFullCardWindow);
            // Confirm stays off until a card is picked.
            Assert.False(W.ConfirmButton.interactable);
            Tap(Engine.Find("ChooseFullCardWindow/Equip/CardPrefab(Clone)"));
            Tap(W.FullCardWindowHand.list[0]);
            Click("ChooseFullCardWindow/Confirm");
            // Equip card 23 was tapped before hand card 21, yet the answer lists 21 first.
            Assert.Equal(new[] { 41, 21, 23, -1 }, Expect(8, 3).IntMsg);

            Reply(6, 7, new[] { 42, 0, 1, 1, 51, 2, 1, 52, 3, 12 }, "五谷丰登", "选择一张牌", "tao", "wuzhongshengyou");
            AssertOpen(W.ChooseLittleCardWindow);
            Tap(Engine.Find("ChooseLittleCardWindow/List/CardPrefab(Clone)#2"));
            // The second card is 52, and a tap here answers at once, with no confirm.
            Assert.Equal(new[] { 42, 52, -1 }, Expect(8, 3).IntMsg);

            Reply(6, 8, new[] { 43, 2, 1, 1, 1, 1, 0, 0, 0, 1, 61, 2, 1, 62, 3, 5 }, "观星", "选择一张", "牌堆顶", "牌堆底", "tao", "sha");
            AssertOpen(W.ChooseDoubleCardWindow);
            Tap(W.DoubleDown[0]);
            // DoubleDown[0] is card 62, and tapping it answers at once.
            Assert.Equal(new[] { 43, 62, -1 }, Expect(8, 3).IntMsg);

            Reply(6, 9, new[] { 44, 3, 4 }, "乾坤大挪移", "选择一张牌移动", "23");
            AssertOpen(W.MoveCardWindow);
            Tap(Engine.Find("MoveCardWindow/Equip1/CardPrefab(Clone)"));
            // Equip2 then holds a card.
            Assert.NotNull(Engine.Find("MoveCardWindow/Equip2/CardPrefab(Clone)"));
            Click("MoveCardWindow/Confirm");
            Assert.Equal(new[] { 44, 23, -1 }, Expect(8, 3).IntMsg);
        }

        [Fact]
        public void PickInTheControlMultiAndSortWindows()
        {
            SetTable();
            Reply(6, 10, new[] { 50, 1, 1 }, "选择一项", "请选择", "摸一张牌", "回复一点体力");
            AssertOpen(W.ControlWindow);
            Click("ControlWindowList/*/Button#2");
            // Button#n is the nth button and answers n - 1, so Button#2 sends 1.
            Assert.Equal(new[] { 50, 1 }, Expect(8, 11).IntMsg);

            Reply(6, 10, new[] { 51, 2, 2 }, "选择两项", "请选择", "摸牌", "回血", "弃牌");
            Assert.True(Host.StepUntil(() => W.ConfirmButton.gameObject.activeSelf && W.ControlWindowList.childCount == 3));
            Click("ControlWindowList/*/Button#1");
            // Two picks are needed, so one pick leaves confirm off; Button#1 and Button#3 answer 0
            // and 2.
            Assert.False(W.ConfirmButton.interactable);
            Click("ControlWindowList/*/Button#3");
            Click("ControlWindow/Confirm");
            Assert.Equal(new[] { 51, 0, 2 }, Expect(8, 11).IntMsg);

            Reply(6, 11, new[] { 52, 2, 1, 1, 1 }, "选择一种花色", "请选择", "红桃", "方块", "@", "黑桃", "梅花", "@");
            AssertOpen(W.MultiWindow);
            // Indexes run across rows with the @ entries left out, so the second button of row 2
            // is the fourth suit listed, index 3.
            Click("MultiWindowList/2/*/Button#2");
            Assert.Equal(new[] { 52, 3 }, Expect(8, 11).IntMsg);

            // One group of two may be chosen: the second pick is refused.
            Reply(6, 12, new[] { 53, 2, 1, 1, 1, 1, 2, 1, 1, 71, 1, 2, 72, 2, 3 }, "选择一组", "请选择", "第一组", "第二组", "sha", "shan");
            AssertOpen(Reference.SortCardWindow);
            Tap(Reference.SortLists[0]);
            Tap(Reference.SortLists[1]);
            Assert.Equal((true, false), (Reference.SortLists[0].IsSelect, Reference.SortLists[1].IsSelect));
            Click("SortCardWindow/Confirm");
            Assert.Equal(new[] { 53, 0 }, Expect(8, 11).IntMsg);
            Reply(6, 12, new[] { 54, 2, 1, 1, 1, 1, 1, 1, 71, 1, 2 }, "选择一组", "请选择", "第一组", "sha");
            AssertOpen(Reference.SortCardWindow);
            Click("SortCardWindow/Cancel");
            // Cancel sends the prompt id alone.
            Assert.Equal(new[] { 54 }, Expect(8, 11).IntMsg);
        }

        [Fact]
        public void ChooseAHeroWithASkillThenSkills()
        {
            SetTable();
            Reply(6, 13, new[] { 55, 2, 1, 1, 1 }, "化身", "选择一名武将及其一项技能", "caocao", "zuoci", "sunquan");
            AssertOpen(W.ChooseHeroWindow);
            // The lord's skills and skill/config's HuaShenBan are left out.
            string[] Skills(string hero)
            {
                Tap(Engine.Find("HeroWindowHeroList/" + hero));
                Engine.Step();
                Transform list = Reference.HeroWindowSkillList;
                // Skills taps a hero, steps once and returns the names of the skill items the
                // window lists for that hero.
                return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).name).ToArray();
            }
            Assert.Equal(new[] { "jianxiong" }, Skills("caocao"));
            Assert.Empty(Skills("zuoci"));
            Assert.Equal(new[] { "zhiheng" }, Skills("sunquan"));
            Assert.False(W.ConfirmButton.interactable);
            Click("HeroWindowSkillList/zhiheng");
            Click("HeroWindow/Confirm");
            Message hero = Expect(8, 8);
            Assert.Equal(55, hero.IntMsg.Single());
            // The hero and skill chosen go back as strings, and IntMsg holds only the prompt id.
            Assert.Equal(new[] { "sunquan", "zhiheng" }, hero.StrMsg);

            Reply(6, 14, new[] { 57, 2, 1, 1 }, "选择技能", "请选择一项技能", "caocao:jianxiong", "hujia", "zhaoyun:longdan");
            AssertOpen(W.ChooseSkillWindow);
            // Only the entries with a hero before the colon add a hero row, which makes two of the
            // three.
            Assert.Equal(2, W.ChooseSkillHeroList.childCount);
            Click("ChooseSkillList/longdan");
            Click("ChooseSkillWindow/Confirm");
            Message skill = Expect(8, 8);
            Assert.Equal((57, "longdan"), (skill.IntMsg.Single(), skill.StrMsg.Single()));
        }

        [Fact]
        public void DistributeThenSwapCards()
        {
            SetTable();
            Reply(6, 15, new[] { 58, 2, 1, 2, 81, 1, 2, 82, 2, 3 }, "遗计", "分配这些牌", "遗计牌", "Bob", "Dave", "sha", "shan");
            AssertOpen(W.FenPeiWindow);
            // Dragging card 81 by (300, -200) drops it on target 2, and the answer is prompt id,
            // card, target.
            ConsoleInput.Drag(W.FenPeiCard.list[0].gameObject, "300 -200");
            Assert.Equal(new[] { 58, 81, 2 }, Expect(8, MSG.RequestType.DistributeCard).IntMsg);
            Reply(6, 16, new[] { 2, 81, 2 });
            // The card shows in the second row once the server's push with the same card and
            // target has been handled.
            Assert.True(Host.StepUntil(() => W.FenPeiCard2.list.Count == 1));
            Click("FenPeiWindow/Confirm");
            Assert.Equal(new[] { 58 }, Expect(8, 10).IntMsg);

            // A tap moves a card to the other row, a drag swaps it with the card it is dropped on.
            Reply(6, 8, new[] { 59, 2, 1, 0, 3, 0, 0, 0, 0, 1, 61, 2, 1, 62, 3, 5, 63, 1, 7 }, "观星", "调整顺序", "牌堆顶", "牌堆底", "tao", "sha", "shan");
            AssertOpen(W.ChooseDoubleCardWindow);
            Tap(W.DoubleUp[0]);
            // Tapping DoubleUp[0], card 61, asks to move it to the other row, with -1 for no
            // partner card.
            Assert.Equal(new[] { 59, 61, -1 }, Expect(8, MSG.RequestType.SwapCard).IntMsg);
            Reply(6, 17, new[] { 2, 61, -1 });
            // The row change waits for the server's push, after which DoubleDown holds three
            // cards.
            Assert.True(Host.StepUntil(() => W.DoubleDown.Count == 3));
            ConsoleInput.Drag(W.DoubleDown[0].gameObject, "170 0");
            // Dragged 170 to the right, card 62 lands on 63 and the answer names both.
            Assert.Equal(new[] { 59, 62, 63 }, Expect(8, MSG.RequestType.SwapCard).IntMsg);
            Reply(6, 17, new[] { 2, 62, 63 });
            // Card 63 leads the row once the push is handled.
            Assert.True(Host.StepUntil(() => W.DoubleDown[0].Id == 63));
            Click("ChooseDoubleCardWindow/Confirm");
            Assert.Equal(new[] { 59 }, Expect(8, 10).IntMsg);
        }

        [Fact]
        public void TheTableFollowsThePushes()
        {
            SetTable();
            Reply(6, 22, new[] { 3, 21, 1, 2 }, "sha");
            Reply(6, 28, new[] { 3, 23, 4, 9 }, "chitu");
            Reply(6, 29, new[] { 3, 24, 3, 10 }, "bingliangcunduan");
            Reply(6, 23, new[] { 3, -3, 23, 24 });
            Reply(6, 24, new[] { 2, 3, 21, 0 });
            Reply(6, 25, new[] { 3, 2, 2, 0 });
            Reply(6, 26, new[] { 3, 3 });
            Reply(6, 27, new[] { 4 }, "zhong");
            Reply(6, 31, new[] { 2, 1 }, "zhiheng");
            // Wait on the last push's skill button before checking what the earlier pushes did.
            Assert.True(Host.StepUntil(() => Engine.Find("m_SkillList/zhiheng") != null));
            Player carol = Seat(3);
            // Carol ends with no hand or judge cards and HP 3, and her equip slot 3 is empty and
            // hidden.
            Assert.Equal((0, 0, 3), (carol.HandCard.Count, carol.JudgeCard.Count, (int)carol.HP));
            Assert.Null(carol.EquipCard[3]);
            Assert.False(carol.Equip[3].activeSelf);
            // Cards 23 and 24, pushed to Carol just before, are now in the discard list in that
            // order.
            Assert.Equal(new[] { 23, 24 }, CardManager.Instance.ClearCardList.list.Select(c => c.Id));
            // Carol draws the discarded 23 and an unseen card: only 23 flies face up.
            Reply(6, 22, new[] { 3, 23, 4, 9, 31, 1, 2 }, "chitu", "sha");
            Transform flying = CardManager.Instance.m_CardList;
            // Drawn finds an active card with that id among the flying cards, or returns null.
            Card Drawn(int id) => Enumerable.Range(0, flying.childCount).Select(k => flying.GetChild(k).GetComponent<Card>()).FirstOrDefault(c => c.gameObject.activeSelf && c.Id == id);
            Assert.True(Host.StepUntil(() => Drawn(31) != null));
            // Card 23 shows its face, and card 31 shows the card back.
            Assert.Equal((false, true), (Drawn(23).m_Image.sprite == Reference.CardBack, Drawn(31).m_Image.sprite == Reference.CardBack));
            // Card 21, dealt to Carol first, is now the only card in Hand.
            Assert.Equal(21, Hand.Single().Id);
            Assert.True(Seat(4).IsDead);

            // A buff shows its badge and side-panel line until it ends; a card buff shows its cards.
            List<ExtraWdBase> panel = ExtraInfoWindow.Instance.Cache[3];
            Reply(6, 30, new[] { 3, 1 }, "jiu");
            Assert.True(Host.StepUntil(() => carol.m_BuffSimple.activeSelf));
            Assert.Equal("酒", carol.m_BuffSimpleText.text);
            // Seat 3's side panel gets one status line ending in +1.
            Assert.EndsWith("+1", panel.OfType<ExtraStatusWindow>().Single().Text);
            Reply(6, 30, new[] { 3 }, "jiu");
            // The same buff sent without a value removes both the badge and the status line.
            Assert.True(Host.StepUntil(() => !carol.m_BuffSimple.activeSelf));
            Assert.Empty(panel.OfType<ExtraStatusWindow>());
            Reply(6, 30, new[] { 2, 21 }, "muniuliuma");
            // A card buff on seat 2 adds a card window holding one card to that seat's panel.
            Assert.True(Host.StepUntil(() => ExtraInfoWindow.Instance.Cache[2].OfType<ExtraCardWindow>().Any(w => w.CardList.list.Count == 1)));
        }
    }
}
