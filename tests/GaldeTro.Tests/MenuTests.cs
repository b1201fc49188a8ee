/*
 * Checks the Menu's login data display, avatar change, friends, invites, custom rooms,
 * matchmaking, help tips, scene changes and reconnect by clicking and answering the client's
 * messages with Reply. Most tests begin with StartRequests, which reads the three requests sent on
 * entry and checks their order, so later Next calls line up with what each test's clicks send.
 * Next prints a message as type, subtype, ints and strings on one line, while Text and AssertAlert
 * read TMP labels and the alert window. Replies are queued first, and Host.StepUntil then advances
 * frames until the UI reflects them.
 */
using System.Linq;
using GaldeTro.Net;
using GaldeTro.Protobuf;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace GaldeTro.Tests
{
    /// <summary>
    /// The Menu scene's jobs from clicks, against the server played by the test.
    /// </summary>
    public sealed class MenuTests : GameWithServer
    {
        private static ReferenceMenu Menu => SystemMenu.Instance.Reference;

        public MenuTests()
        {
            // Unlike MenuShopTests, the entry requests are not read here. Each test that talks to
            // the server calls StartRequests first.
            EnterTheMenu(new[] { 100, 20, 3, 4, 2 }, "Alice", "caocao", "liubei");
        }

        /// <summary>The client's next message, written as the server stand-in prints it.</summary>
        private string Next()
        {
            Message m = Receive();
            return $"{m.Type} {m.SubType} {string.Join(",", m.IntMsg)} | {string.Join(",", m.StrMsg)}";
        }

        private void StartRequests()
        {
            // Only the type pairs are compared, and they must come in exactly this order.
            Assert.Equal(new[] { (4, 13), (1, 11), (1, 12) }, new[] { Receive(), Receive(), Receive() }.Select(m => (m.Type, m.SubType)));
        }

        private static string Text(string name) => Engine.Find(name).GetComponent<TMPro.TMP_Text>().text;

        private static void AssertAlert(string text)
        {
            Assert.True(Host.StepUntil(() => Menu.AlertWindow.gameObject.activeSelf && Menu.AlertText.text == text), Menu.AlertText.text);
        }

        [Fact]
        public void OpenTheMenuAfterLogin()
        {
            StartRequests();
            // The assertions below show where the replies land: 150 and 25 as money and box
            // counts, 7 and 8 as shop mint and gem counts. zhaoyun goes into XianMian, skin 1 into
            // caocao's list, and a ban on liubei.
            Reply(4, 13, new[] { 1, 1, 21 }, "zhaoyun", "caocao_1", "liubei");
            Reply(1, 11, new[] { 150, 25 });
            Reply(1, 12, new[] { 7, 8 });
            // Waiting on the gem count, set by the last reply, before reading the other labels.
            Assert.True(Host.StepUntil(() => Text("ShopGemCount") == "8"));
            Assert.Equal(("Alice", "150", "25", "7"), (Text("PlayerName"), Text("MoneyCount"), Text("BaoHeCount"), Text("ShopMintCount")));
            Assert.Equal("shen_machao", Menu.PlayerHead.sprite.name);
            Assert.Equal(new[] { "zhaoyun" }, Data.XianMian);
            Assert.Equal(new short[] { 1 }, Data.Skin["caocao"]);
            Assert.True(Core.IsBan("liubei", 2, Tier.B));
        }

        [Fact]
        public void ChangeTheAvatar()
        {
            StartRequests();
            Click("ReheadButton");
            Click("m_List/5");
            // Choosing head 5 sends (4,8) with 5 and changes the avatar at once, with no reply
            // needed.
            Assert.Equal("4 8 5 | ", Next());
            Assert.Equal("jie_daqiao", Menu.PlayerHead.sprite.name);
            Assert.Equal(5, Data.headId);
            Assert.False(Menu.ReheadWindow.gameObject.activeSelf);
        }

        [Fact]
        public void FriendsAreListedAddedAcceptedAndRejected()
        {
            StartRequests();
            Click("FriendButton");
            Assert.Equal("4 22  | ", Next());
            Reply(4, 22, new[] { 3, 0, 4, 2, 5, 4 }, "Bob", "Carol", "Dan");
            Assert.True(Host.StepUntil(() => ConsoleInput.Show("FriendContent").Contains("Bob")));
            // Dan, named in the reply, gets no row. Carol's row comes first, with her accept and
            // reject buttons under C.
            Assert.Equal("FriendContent\n  FriendPrefab(Clone)\n    Head [image chenshi]\n    Name \"Carol\\n新的好友申请\"\n  C\n    1 [button]\n" +
                "    2 [button]\n  FriendPrefab(Clone)\n    Head [image ying_zhouyu]\n    Name \"Bob\\n空闲\"\n    Yes\n", ConsoleInput.Show("FriendContent"));

            // A twelve-letter name is refused with an alert before anything is sent, so the next
            // message read is the request for Eve.
            Type("AddFriendInput", "VeryLongName");
            Click("AddFriendButton");
            AssertAlert("搜索的名称长度过长");
            Type("AddFriendInput", "Eve");
            Click("AddFriendButton");
            Assert.Equal("4 20  | Eve", Next());
            Reply(3, 3, null, "好友申请已发送");
            AssertAlert("好友申请已发送");

            Click("C/1");
            // Accepting sends (4,21) with 0, then asks for the list again with (4,22). Rejecting
            // sends 1 alone.
            Assert.Equal(new[] { "4 21 0 | Carol", "4 22  | " }, new[] { Next(), Next() });
            Click("C/2");
            Assert.Equal("4 21 1 | Carol", Next());
        }

        [Fact]
        public void InviteAFriendAndAnswerAnInvite()
        {
            StartRequests();
            // The (4,1) reply puts the client in room 1234 first, so clicking the friend sends
            // that room number with Bob.
            Reply(4, 1, new[] { 3, 0, 1234, 2, 2, 2, 3, 0 });
            Click("FriendButton");
            Next();
            Reply(4, 22, new[] { 3, 0 }, "Bob");
            Assert.True(Host.StepUntil(() => Engine.Find("FriendPrefab(Clone)") != null));
            ConsoleInput.Click(Engine.Find("FriendPrefab(Clone)"));
            Assert.Equal("4 24 1234 | Bob", Next());

            Reply(4, 24, new[] { 3, 1, 5678, 1, 0, 2, 2, 1 }, "Bob");
            Assert.True(Host.StepUntil(() => Menu.InviteWindow.activeSelf));
            Assert.Equal(("Bob对你发起了邀请", "游戏模式：2V2", "青岚扩展牌堆：禁用"), (Text("InviteTitle"), Text("InviteMode"), Text("InvitePile")));
            // No closes the window and sends nothing, as the next message read is the (4,3) that
            // Yes sends.
            Click("InviteNoButton");
            Assert.False(Menu.InviteWindow.activeSelf);
            Reply(4, 24, new[] { 3, 1, 5678, 1, 0, 2, 2, 1 }, "Bob");
            Assert.True(Host.StepUntil(() => Menu.InviteWindow.activeSelf));
            Click("InviteYesButton");
            // Yes sends (4,3) first and then (4,2) with the inviter's room 5678.
            Assert.Equal(new[] { "4 3  | ", "4 2 5678 | " }, new[] { Next(), Next() });
            Assert.False(Menu.InviteWindow.activeSelf);
        }

        [Fact]
        public void CustomRoomFromCreationToTheGame()
        {
            StartRequests();
            Click("StandardGameButton");
            Type("RoomInput", "12");
            // Two digits already mark the field wrong and disable the mode picker. Clicking anyway
            // only raises the alert.
            Assert.Equal("房间号错误", Text("RoomIdTip"));
            Assert.False(Menu.StandardMode.interactable);
            Click("CreateEnterRoom");
            AssertAlert("房间号应该是一个四位数字");
            Type("RoomInput", "4321");
            Click("CreateEnterRoom");
            // A four-digit number is sent as (4,2) with it. FastEnter sends (4,5) with 1.
            Assert.Equal("4 2 4321 | ", Next());
            Click("FastEnterButton");
            Assert.Equal("4 5 1 | ", Next());

            Type("RoomInput", "");
            ConsoleInput.Pick(Engine.Find("StandardMode"), "3");
            ConsoleInput.Pick(Engine.Find("TierSelect"), "3");
            Click("CreateEnterRoom");
            // With the field empty, option 3 in both dropdowns produces the ints 5,0,3,0.
            Assert.Equal("4 1 5,0,3,0 | ", Next());
            Reply(4, 1, new[] { 3, 0, 1234, 5, 0, 2, 3, 0 });
            Assert.True(Host.StepUntil(() => Menu.RoomWindow.activeSelf));
            Assert.Equal(("房间号：1234", "游戏模式：五人身份", "开始游戏"), (Text("RoomId"), Text("RoomMode"), Text("RoomStartButtonText")));
            Reply(4, 2, new[] { 1, 5 }, "Bob");
            Reply(4, 2, new[] { 2, 6 }, "Carol");
            Reply(4, 4, new[] { 1, 0 });
            Reply(4, 3, new[] { 2 });
            // Bob and Carol take seats 1 and 2 through (4,2). After the (4,4) and (4,3) replies,
            // seat 2 reads empty and start is disabled, until the next two (4,4) replies enable
            // it.
            Assert.True(Host.StepUntil(() => Text("Seat2/Name") == "空位置"));
            Assert.False(Menu.RoomStartButton.interactable);
            Reply(4, 4, new[] { 1, 1 });
            Reply(4, 4, new[] { 1, 0 });
            Assert.True(Host.StepUntil(() => Menu.RoomStartButton.interactable));
            Click("RoomStartButton");
            // Start sends (4,4) with 0, and the (4,5) reply moves the client to the Game scene.
            Assert.Equal("4 4 0 | ", Next());
            Reply(4, 5);
            Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Game"));
        }

        [Fact]
        public void MatchmakingKeepsItsTogglesAndSendsThem()
        {
            StartRequests();
            Click("PiPeiOpenButton");
            ConsoleInput.Pick(Engine.Find("PiPei3"), "0");
            Assert.True(Menu.PiPeiParam[3].isOn);
            ConsoleInput.Pick(Engine.Find("PiPei1"), "1");
            ConsoleInput.Pick(Engine.Find("PiPei6"), "1");
            ConsoleInput.Pick(Engine.Find("PiPei3"), "0");
            // Picking PiPei3 again leaves it stored as 0. In the 13 sent values, index 3 is 0
            // while indexes 1 and 6 are 1.
            Assert.Equal(0, PlayerPrefs.GetInt("pipei3"));
            Click("PiPeiButton");
            Assert.Equal("4 6 1,1,0,0,1,1,1,0,0,0,1,0,0 | ", Next());
            // The timer reads 0 seconds right after sending.
            Assert.Equal("当前正在匹配中，耗时0秒", Text("PiPeiTip"));
            Click("ClosePiPeiButton");
            Assert.Equal("4 7  | ", Next());
            Assert.False(Menu.PiPeiWindow.gameObject.activeSelf);

            Click("PiPeiOpenButton");
            Click("PiPeiButton");
            Next();
            // The (4,6) reply followed by (4,5) takes the client to the Game scene.
            Reply(4, 6);
            Reply(4, 5);
            Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Game"));
        }

        [Fact]
        public void HelpTipsOpenAndClose()
        {
            // Each tip must open with its expected first word and close again. The shop and ban
            // tips can be reached only after their windows are open.
            void Tip(string button, string start)
            {
                Click(button);
                Assert.True(Menu.TipWindow.activeSelf);
                Assert.StartsWith(start, Menu.TipWindowText.text);
                Click("CloseTipWindowButton");
                Assert.False(Menu.TipWindow.activeSelf);
            }
            Tip("MoneyTipButton", "北宸券");
            Tip("BaoHeTipButton", "北宸宝盒");
            Click("ShopButton");
            Assert.True(Menu.ShopWindow.gameObject.activeSelf);
            Tip("GemTipButton", "北宸钻");
            Tip("MintTipButton", "北宸宝结");
            Click("BanHeroButton");
            Assert.True(Menu.BanHeroWindow.gameObject.activeSelf);
            Tip("BanTipButton", "禁选");
        }

        [Fact]
        public void TheMapButtonLoadsTheMap()
        {
            // No StartRequests here, because nothing from the server is read.
            Click("ZhengZhanButton");
            Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Single"));
        }

        [Fact]
        public void StillInAGameRejoinsIt()
        {
            StartRequests();
            // A (4,14) reply right after entry goes to the Game scene with GameManager.reconnect
            // set.
            Reply(4, 14);
            Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Game"));
            Assert.True(GameManager.reconnect);
        }

        [Fact]
        public void ExitQuitsAndTheTestButtonLogsInAgain()
        {
            StartRequests();
            Reply(4, 1, new[] { 3, 0, 1234, 2, 2, 2, 3, 0 });
            Assert.True(Host.StepUntil(() => Menu.RoomWindow.activeSelf));
            Click("TestButton");
            // After TestButton, the test waits, up to the 1500 limit, for a new connection and
            // accepts it. The client then sends a (1,9) login with two strings, and the room
            // window from the earlier (4,1) is closed.
            Assert.True(Host.StepUntil(() => listener.Pending(), 1500));
            Accept();
            Assert.Equal("1 9  | alice12345,abc12345", Next());
            Assert.False(Menu.RoomWindow.activeSelf);

            Click("ExitButton");
            // Exit is seen only through Engine.QuitRequested.
            Assert.True(Engine.QuitRequested);
        }
    }
}
