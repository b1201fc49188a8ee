/*
 * Starts the game against a local test server and checks the first scene, the login flow, the two
 * background video players, and how the client cuts the server's byte stream into framed messages.
 * Each test steps the engine until a condition holds, writing raw bytes to server and reading back
 * what the client sends.
 */
using System.Linq;
using System.Net.Sockets;
using GaldeTro.Net;
using GaldeTro.Protobuf;
using GaldeTro.Scene;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

namespace GaldeTro.Tests
{
    public sealed class StartTests : GameWithServer
    {
        [Fact]
        public void StartOpensLoginWithLuaLoadedAndTheClientSendsHeartbeats()
        {
            Assert.Contains("scene/login", Asset.lua.Keys);
            Assert.NotNull(SystemLogin.Instance.Tip);
            byte[] heartbeat = new byte[4];
            // The client's first four bytes must be exactly one framed Type 2 message with no
            // other field set.
            Assert.True(Host.StepUntil(() => server.Available >= 4));
            Assert.Equal(4, server.Receive(heartbeat));
            Assert.Equal(Frame(new Message { Type = 2 }), heartbeat);

            ConsoleInput.Click(Engine.Find("m_loginButton"));
            Assert.True(Host.StepUntil(() => GameManager.status == 2));
            Assert.True(SystemLogin.Instance.m_ButtonLogin.m_loginWindow.gameObject.activeInHierarchy);
        }

        [Fact]
        public void LoginBackgroundPlayersTakeTurns()
        {
            VideoPlayer[] players = Engine.Find("Background").GetComponent<VideoPrepare>().player;
            Assert.True(Host.StepUntil(() => players[1].isPlaying));
            // Player0 sits paused on its last frame, moved off to (100, 100, 0), while player1
            // plays from frame 1 at the origin; then the roles swap, and player0 restarts at frame
            // 1 at the origin.
            Assert.Equal("Background\n  player0 [video paused 150/150 at (100.00, 100.00, 0.00)]\n" +
                "  player1 [video playing 1/150 at (0.00, 0.00, 0.00)]\n", ConsoleInput.Show("Background"));
            Assert.True(Host.StepUntil(() => players[0].isPlaying));
            Assert.Equal((1L, Vector3.zero), (players[0].frame, players[0].transform.localPosition));
        }

        [Fact]
        public void ClientReadsWholeSplitAndJoinedFrames()
        {
            server.Send(Frame(new Message { Type = 3, SubType = 5, IntMsg = { 42 } }));
            Assert.True(Host.StepUntil(() => Config.message.SubType == 5));
            Assert.Equal(42, Config.message.IntMsg[0]);

            byte[] split = Frame(new Message { Type = 3, SubType = 6, StrMsg = { "across two reads" } });
            // Only the first byte goes out, and five frames pass, so the client reads an
            // incomplete frame before the rest arrives.
            server.Send(split, 0, 1, SocketFlags.None);
            for (int i = 0; i < 5; i++) Engine.Step();
            server.Send(split, 1, split.Length - 1, SocketFlags.None);
            Assert.True(Host.StepUntil(() => Config.message.SubType == 6));
            Assert.Equal("across two reads", Config.message.StrMsg[0]);

            // Two frames go out in one send, so waiting on SubType 8 shows the second is parsed
            // from the bytes left after the first.
            server.Send(Frame(new Message { Type = 3, SubType = 7 }).Concat(Frame(new Message { Type = 3, SubType = 8, FloMsg = { 1.5f } })).ToArray());
            Assert.True(Host.StepUntil(() => Config.message.SubType == 8));
            Assert.Equal(1.5f, Config.message.FloMsg[0]);
        }

        [Fact]
        public void ClientDropsTheConnectionOnABadLength()
        {
            server.Send(new byte[] { 0xFF, 0x7F, 1, 2 });
            Assert.True(Host.StepUntil(() => !Client.Instance.socket.Connected));
            byte[] rest = new byte[64];
            int read;
            // Drain whatever the client wrote; Receive returning 0 means the client has shut its
            // end of the connection.
            while ((read = server.Receive(rest)) > 0) { }
            Assert.Equal(0, read);
        }
    }
}
