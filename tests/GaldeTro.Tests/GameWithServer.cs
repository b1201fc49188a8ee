using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using GaldeTro.Net;
using GaldeTro.Protobuf;
using GaldeTro.Scene;
using Google.Protobuf;
using UnityEngine;
using Xunit;

namespace GaldeTro.Tests
{
    /// <summary>
    /// The start in local mode up to the Login scene, with the server on 127.0.0.1 played by the test.
    /// </summary>
    public abstract class GameWithServer : IDisposable
    {
        protected readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 12437);
        protected Socket server;

        protected GameWithServer()
        {
            listener.Start();
            // Short frames: the client's 4 s heartbeat window spans many test steps.
            Engine.DeltaTime = 0.01f;
            GameManager.status = 0;
            GameManager.dataComplete = false;
            GameManager.send = true;
            GameManager.reconnect = false;
            Program.Start(Host.NewData(), true);
            Assert.True(Host.StepUntil(() => SystemLogin.Instance != null && GameManager.status == 1 && Client.Instance.socket.Connected));
            Accept();
        }

        public void Dispose()
        {
            Engine.Reset();
            Engine.DeltaTime = 1f / 30f;
            server?.Dispose();
            listener.Stop();
        }

        /// <summary>Takes the connection of this test's client (an earlier test's may be waiting).</summary>
        protected void Accept()
        {
            while (server?.RemoteEndPoint.ToString() != Client.Instance.socket.LocalEndPoint.ToString())
            {
                server?.Dispose();
                Assert.True(Host.StepUntil(() => listener.Pending()));
                server = listener.AcceptSocket();
            }
            server.ReceiveTimeout = 5000;
            server.NoDelay = true;
        }

        /// <summary>Logs in as alice12345 with the login reply's ints and strings (name, owned heroes), then opens the Menu.</summary>
        protected void EnterTheMenu(int[] ints, params string[] strings)
        {
            Click("m_loginButton");
            Assert.True(Host.StepUntil(() => GameManager.status == 2));
            Type("m_Account", "alice12345");
            Type("m_Password", "abc12345");
            Click("m_loginGameButton");
            Receive();
            Reply(1, 1, ints, strings);
            Assert.True(Host.StepUntil(() => GameManager.dataComplete));
            Click("m_EnterGameButton");
            Assert.True(Host.StepUntil(() => UnityEngine.SceneManagement.SceneManager.ActiveSceneName == "Menu"));
        }

        protected static byte[] Frame(Message m)
        {
            return BitConverter.GetBytes((short)m.CalculateSize()).Concat(m.ToByteArray()).ToArray();
        }

        protected void Reply(int type, int subType, int[] ints = null, params string[] strings)
        {
            server.Send(Frame(new Message { Type = type, SubType = subType, IntMsg = { ints ?? new int[0] }, StrMsg = { strings } }));
        }

        /// <summary>The client's next message other than a heartbeat (heartbeats are answered).</summary>
        protected Message Receive()
        {
            while (true)
            {
                Message m = Read();
                if (m.Type != 2)
                {
                    return m;
                }
                Reply(2, 0);
            }
        }

        /// <summary>The client's next message.</summary>
        protected Message Read()
        {
            Assert.True(Host.StepUntil(() => server.Available >= 2));
            byte[] length = new byte[2];
            server.Receive(length);
            byte[] body = new byte[BitConverter.ToInt16(length, 0)];
            for (int read = 0; read < body.Length; read += server.Receive(body, read, body.Length - read, SocketFlags.None)) { }
            return Message.Parser.ParseFrom(body);
        }

        /// <summary>Clicks once the button can be pressed again (buttons rest 0.5 s after a click).</summary>
        protected static void Click(string name)
        {
            Host.StepUntil(() => Engine.Find(name).GetComponent<UnityEngine.UI.Button>().enabled);
            ConsoleInput.Click(Engine.Find(name));
            Engine.Step();
        }

        protected static void Type(string name, string text)
        {
            ConsoleInput.Type(Engine.Find(name), text);
        }
    }
}
