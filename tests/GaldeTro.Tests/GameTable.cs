using GaldeTro.Net;
using GaldeTro.Protobuf;
using UnityEngine.SceneManagement;
using Xunit;

namespace GaldeTro.Tests
{
    /// <summary>
    /// The Game scene reached from the Menu, against the server played by the test, and its table.
    /// </summary>
    public abstract class GameTable : GameWithServer
    {
        protected static SystemGame Game => SystemGame.Instance;
        protected static ReferenceGame Reference => SystemGame.Instance.Reference;
        protected static Player Seat(int seat) => Room.Instance.PlayerList[seat];

        /// <summary>Logs in, enters the Menu, and the Game at the server's (4, subType).</summary>
        protected void EnterGame(int subType = 5)
        {
            EnterTheMenu(new[] { 100, 20, 3, 4, 2 }, "Alice", "caocao", "liubei");
            Reply(4, 13, new[] { 0, 2 }, "caocao_1", "liubei_1");
            Reply(4, subType);
            Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Game" && Client.Instance.handleMsg));
        }

        /// <summary>The client's next message of that type and subtype (the Menu's requests are passed over).</summary>
        protected Message Expect(int type, int subType)
        {
            Message m;
            while ((m = Receive()).Type != type || m.SubType != subType) { }
            return m;
        }

        /// <summary>A 2v2 table after the hero choice: I am Alice (liubei) at seat 2, Dave (caocao) at 4 my teammate.</summary>
        protected void SetTable()
        {
            EnterGame();
            Reply(5, 1, new[] { 1, 2, 4 });
            Reply(5, 7);
            string[] names = { "Bob", "Alice", "Carol", "Dave" }, heroes = { "sunquan", "liubei", "zhouyu", "caocao" };
            for (int seat = 1; seat <= 4; seat++)
            {
                Reply(5, 2, new[] { seat, 4, 4, 0, 0 }, names[seat - 1], heroes[seat - 1]);
            }
            Assert.True(Host.StepUntil(() => Room.Instance.PlayerList.Count == 4 && Seat(4).Hero == "caocao"));
        }

        protected static void AssertAlert(string text)
        {
            Assert.True(Host.StepUntil(() => Reference.Alert.gameObject.activeSelf && Reference.AlertText.text == text), Reference.AlertText.text);
        }
    }
}
