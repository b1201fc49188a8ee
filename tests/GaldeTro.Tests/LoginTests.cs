/*
 * The Login scene is driven through clicks and typed text while the test plays the server. Each
 * flow opens the login window, reaches the client's connection again, reads the client's messages
 * with Receive, and answers with Reply. The tests cover login, register, password change, account
 * recovery, renaming, settings and reconnection. Local checks (length rules, same password,
 * missing name) raise a tip without sending anything, so the next Receive gets the request that
 * follows. GameManager.status is asserted as the window state: 1 before the window opens, 2 in it,
 * 3 for register, 5 for recovery, and 6 once logged in.
 */
using System.Linq;
using GaldeTro.Net;
using GaldeTro.Protobuf;
using GaldeTro.Scene;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GaldeTro.Tests
{
    /// <summary>
    /// The Login scene's jobs from clicks and typed text, against the server played by the test.
    /// </summary>
    public sealed class LoginTests : GameWithServer
    {
        private static SystemLogin Login => SystemLogin.Instance;

        private void OpenLoginWindow()
        {
            Click("m_loginButton");
            Assert.True(Host.StepUntil(() => GameManager.status == 2));
            // Accept runs again after the window opens and takes a new connection if the client's
            // local end changed since the constructor.
            Accept();
        }

        private void AssertTip(string text)
        {
            // On a timeout the assert message shows the tip text actually displayed.
            Assert.True(Host.StepUntil(() => Login.m_Tip.activeSelf && Login.m_TipText.text == text), Login.m_TipText.text);
        }

        private static void AnswerCaptcha()
        {
            Assert.True(Login.m_ButtonLogin.m_Verify.activeSelf);
            // The captcha question has the form "a+b=". For example, "3+4=" splits into 3 and 4,
            // and 7 is typed as the answer.
            int[] terms = Login.m_ButtonLogin.m_VerifyQuestion.text.TrimEnd('=').Split('+').Select(int.Parse).ToArray();
            Type("m_Answer", (terms[0] + terms[1]).ToString());
        }

        private void LogIn(string name)
        {
            OpenLoginWindow();
            Type("m_Account", "alice12345");
            Type("m_Password", "abc12345");
            Click("m_loginGameButton");
            Assert.Equal(new[] { "alice12345", "abc12345" }, Receive().StrMsg);
            // The first int becomes Data.money (100). The first string is the player name, and the
            // rest are owned heroes.
            Reply(1, 1, new[] { 100, 20, 3, 4, 2 }, name, "caocao");
            Assert.True(Host.StepUntil(() => GameManager.status == 6));
        }

        [Fact]
        public void LogInRefusedThenAcceptedThenEnterTheMenu()
        {
            OpenLoginWindow();
            Type("m_Account", "short");
            // The length rule is checked as the account is typed, before any message is sent.
            Assert.Equal("账号长度应该在8至15之间！", Login.m_ButtonLogin.m_accountTiptext.text);
            Type("m_Account", "alice12345");
            Type("m_Password", "wrong1234");
            Click("m_loginGameButton");
            Message login = Receive();
            // Login goes out as type 1 subtype 9, with the account and password as strings.
            Assert.Equal((1, 9), (login.Type, login.SubType));
            // A reply that its handler cannot read (no account) is dropped; the next is handled.
            Reply(1, 6);
            Reply(1, 2);
            AssertTip("账号或密码错误");

            Type("m_Password", "abc12345");
            Click("m_loginGameButton");
            Assert.Equal(new[] { "alice12345", "abc12345" }, Receive().StrMsg);
            Reply(1, 1, new[] { 100, 20, 3, 4, 2 }, "Alice", "caocao", "liubei");
            // Both flags are needed: status 6 is set on the reply, and dataComplete once the
            // player data is in.
            Assert.True(Host.StepUntil(() => GameManager.status == 6 && GameManager.dataComplete));
            Assert.Equal(100, Data.money);
            Assert.Equal(new[] { "caocao", "liubei" }, Data.Heros);
            Assert.Equal("Alice", Login.m_NameText.text);
            Assert.True(Login.m_LoginSuccess.activeSelf);
            Assert.Equal("alice12345", PlayerPrefs.GetString("account"));
            // Only the account is saved to PlayerPrefs; the password is not stored.
            Assert.False(PlayerPrefs.HasKey("password"));

            Click("m_EnterGameButton");
            Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Menu"));
        }

        [Fact]
        public void RegisterWithAVerificationCode()
        {
            OpenLoginWindow();
            Click("m_RegisterWindowButton");
            Assert.Equal(3, GameManager.status);
            Type("m_Register_Account", "bobby12345");
            Type("m_Register_Password", "pass1234");
            Type("m_Register_Email", "bob@example.com");
            Click("m_SendVerifyButton");
            // The captcha appears after the send click, and the mail request is sent only once it
            // is answered.
            AnswerCaptcha();
            Message mail = Receive();
            Assert.Equal((1, 3), (mail.Type, mail.SubType));
            Assert.Equal(new[] { "bob@example.com", "" }, mail.StrMsg);
            Reply(1, 3);
            AssertTip("验证码已发送，请查收邮件");

            Type("m_Register_Verify", "123456");
            Click("m_RegisterButton");
            Message register = Receive();
            Assert.Equal(4, register.SubType);
            // The register request carries account, password, mail and code, in that order.
            Assert.Equal(new[] { "bobby12345", "pass1234", "bob@example.com", "123456" }, register.StrMsg);
            Reply(1, 4);
            AssertTip("注册成功，请登录");
        }

        [Fact]
        public void ChangeThePassword()
        {
            OpenLoginWindow();
            Click("m_ResetWindowButton");
            Type("m_Reset_Account", "alice12345");
            Type("m_Reset_OldPwd", "abc12345");
            Type("m_Reset_NewPwd", "abc12345");
            Click("m_ResetButton");
            // The new password equals the old, so the reset is refused locally and the next
            // Receive gets the corrected request.
            AssertTip("新密码不应该与旧密码相同");

            Type("m_Reset_NewPwd", "xyz98765");
            Click("m_ResetButton");
            Message reset = Receive();
            Assert.Equal((1, 5), (reset.Type, reset.SubType));
            Assert.Equal(new[] { "alice12345", "abc12345", "xyz98765" }, reset.StrMsg);
            // A subtype 10 reply shows its first string as the tip.
            Reply(1, 10, null, "旧密码错误");
            AssertTip("旧密码错误");
        }

        [Fact]
        public void RecoverTheAccountAndThePassword()
        {
            OpenLoginWindow();
            Click("m_FindWindowButton");
            Assert.Equal(5, GameManager.status);
            Type("m_Find_Email", "alice@example.com");
            Click("m_findSendVerifyButton");
            AnswerCaptcha();
            // The recovery mail request sends "true" as its second string.
            Assert.Equal(new[] { "alice@example.com", "true" }, Receive().StrMsg);

            Type("m_Find_Verify", "654321");
            Click("m_DetectAccountButton");
            Message detect = Receive();
            Assert.Equal(7, detect.SubType);
            // This subtype 6 reply carries the account, so it is handled here, while the same
            // reply without one was dropped during login.
            Reply(1, 6, null, "alice12345");
            Assert.True(Host.StepUntil(() => Login.m_ButtonLogin.m_findAccount.text == "alice12345"));

            Type("m_Find_Password", "new12345");
            Click("m_findResetButton");
            Message find = Receive();
            Assert.Equal(6, find.SubType);
            Assert.Equal(new[] { "alice@example.com", "654321", "new12345" }, find.StrMsg);
            Reply(1, 7);
            AssertTip("密码已重置，请用新密码登录");
        }

        [Fact]
        public void ChooseAName()
        {
            // An empty name from the login reply leaves the name placeholder showing.
            LogIn("");
            Assert.Equal("点击右方自定义id", Login.m_NameText.text);
            Click("m_RenameButton");
            Type("m_NameInput", "A");
            Click("m_RenameRequestButton");
            // A one-character name is refused locally with a minimum-length tip.
            AssertTip("名字最少应该有2个字符");

            Type("m_NameInput", "Alice");
            Click("m_RenameRequestButton");
            Message rename = Receive();
            Assert.Equal((1, 8), (rename.Type, rename.SubType));
            Reply(1, 8, null, "Alice");
            Assert.True(Host.StepUntil(() => Login.m_NameText.text == "Alice"));
            // The server's echoed name updates both the label and Data.name.
            Assert.Equal("Alice", Data.name);
        }

        [Fact]
        public void SettingsNewsAndLogout()
        {
            Click("m_NewsButton");
            Assert.True(Login.m_ButtonLogin.m_NewsWindow.gameObject.activeSelf);
            // The news is shown before login and comes from news.txt in persistentDataPath.
            Assert.Equal(System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "news.txt")), Login.m_ButtonLogin.m_NewsText.text);
            Click("m_closeNewsButton");

            LogIn("Alice");
            Click("m_SettingButton");
            // Option index 1 gives a 60 fps target and is saved as PlayerPrefs "fps" = 1. The
            // volume slider sets the BGM volume directly.
            ConsoleInput.Pick(Engine.Find("m_FPSSetting"), "1");
            ConsoleInput.Pick(Engine.Find("m_BGM"), "0.25");
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(0.25f, AudioPlayer.Instance.bgmVolume);
            Assert.Equal(1, PlayerPrefs.GetInt("fps"));

            Click("m_Logout");
            Assert.Equal(1, GameManager.status);
            Assert.False(Login.m_LoginSuccess.activeSelf);
            // Logout goes back to status 1 and clears the owned heroes.
            Assert.Empty(Data.Heros);

            // Logged in again without a name: the placeholder, and Enter asks for a name.
            LogIn("");
            Assert.Equal("点击右方自定义id", Login.m_NameText.text);
            Click("m_EnterGameButton");
            // Entering the game without a name is refused with a tip that asks for one.
            AssertTip("请先自定义一个游戏名字");
        }

        [Fact]
        public void ReconnectWhenTheServerDrops()
        {
            OpenLoginWindow();
            server.Close();
            server = null;
            // Closing the server side makes the client connect again. With 0.01 s frames, 1500
            // frames give about 15 s of game time instead of the default 3 s.
            Assert.True(Host.StepUntil(() => listener.Pending(), 1500));
            Accept();
            // After reconnecting, the client stays in the login window at status 2.
            Assert.Equal(2, GameManager.status);
        }
    }
}
