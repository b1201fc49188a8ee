/*
 * Runs the login-scene UI: it checks account, password, email and code fields as they are edited
 * and reports each problem in a tip label next to the field. It opens and closes the login,
 * register, reset, find, settings, news and rename windows, and builds and sends the request
 * messages to the server. Most actions first lock every control with SetEnableButton(false), run
 * after a short wait coroutine, check the fields again, and unlock on each exit path. A private
 * counter shared by all submit buttons adds a simple math question once it passes four. One shared
 * cooldown index limits verification emails to one every 60 seconds across the register and find
 * windows.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using GaldeTro.Scene;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GaldeTro.UI
{
    public class ButtonLogin : ButtonCore
    {
        /// <summary>
        /// Index of the running 60-second cooldown that Runner returns. -1 means no email has been
        /// requested yet. The register and find send-verify buttons share this index, so one
        /// cooldown covers both.
        /// </summary>
        [SerializeField]
        private int clockIndex = -1;
        public Transform m_loginWindow, m_registerWindow, m_resetWindow, m_findWindow;
        public Button m_loginButton, m_loginGameButton, m_closeLoginTable;
        public Button m_RegisterWindowButton, m_ResetWindowButton, m_FindWindowButton;
        public Button m_closeRegisterTable, m_closeResetTable, m_closeFindTable,m_SendVerifyButton,m_RegisterButton,m_ResetButton,
                            m_findSendVerifyButton,m_DetectAccountButton,m_findResetButton;
        public Button m_SettingButton, m_NewsButton, m_RenameButton, m_RenameRequestButton;
        public Button m_closeSettingButton, m_closeNewsButton;
        public Button m_ContactRegister, m_ContactFind;
        public TMP_InputField m_Account, m_Password, m_Register_Account, m_Register_Password, m_Register_Email, m_Register_Verify,
                            m_Reset_Account, m_Reset_OldPwd, m_Reset_NewPwd,m_Find_Email,m_Find_Verify,m_Find_Password,m_NameInput;
        public TextMeshProUGUI m_accountTiptext, m_passwordTiptext, m_registerAccountTiptext, m_registerPasswordTiptext,
                            m_registerEmailTiptext, m_registerVerifyTiptext, m_resetAccountTiptext, m_resetOldPwdTiptext, 
                            m_resetNewPwdTiptext,m_findEmailTiptext,m_findVerifyTiptext,m_findPasswordTiptext;
        public TMP_InputField m_findAccount;
        public GameObject m_Verify, m_RenameWindow, m_RenameChildWindow, m_ContactChildWindow;
        public Transform m_SettingWindow, m_NewsWindow;
        public TextMeshProUGUI m_VerifyQuestion;
        public TMP_InputField m_Answer;
        public TextMeshProUGUI m_NewsText;
        public TMP_Dropdown m_FPSSetting;

        /// <summary>
        /// Hooks up the per-field checks, restores saved login and FPS settings, and picks a
        /// default frame rate when none is saved.
        /// </summary>
        private void Start()
        {
            m_Account.onEndEdit.AddListener((string s) => DetectAccount(s, m_accountTiptext));
            m_Password.onEndEdit.AddListener((string s) => DetectPassword(s, m_passwordTiptext));
            // The register account, password and email fields also re-run
            // IsCompleteInputRegisterInfo after their check. Their tip labels decide whether the
            // verify field and the send-code button become usable. Editing the verify field itself
            // does not re-run it.
            m_Register_Account.onEndEdit.AddListener((string s) => { DetectAccount(s, m_registerAccountTiptext); IsCompleteInputRegisterInfo(); });
            m_Register_Password.onEndEdit.AddListener((string s) => { DetectPassword(s, m_registerPasswordTiptext); IsCompleteInputRegisterInfo(); });
            m_Register_Email.onEndEdit.AddListener((string s) => { DetectEmail(s, m_registerEmailTiptext); IsCompleteInputRegisterInfo(); });
            m_Register_Verify.onEndEdit.AddListener((string s) => DetectVerifyCode(s, m_registerVerifyTiptext));
            m_Reset_Account.onEndEdit.AddListener((string s) => DetectAccount(s, m_resetAccountTiptext));
            m_Reset_OldPwd.onEndEdit.AddListener((string s) => DetectPassword(s, m_resetOldPwdTiptext));
            m_Reset_NewPwd.onEndEdit.AddListener((string s) => DetectPassword(s, m_resetNewPwdTiptext));
            m_Find_Email.onEndEdit.AddListener((string s) => { DetectEmail(s, m_findEmailTiptext); IsCompleteInputFindInfo(); });
            m_Find_Verify.onEndEdit.AddListener((string s) => DetectVerifyCode(s, m_findVerifyTiptext));
            m_Find_Password.onEndEdit.AddListener((string s) => DetectPassword(s, m_findPasswordTiptext));
            m_FPSSetting.onValueChanged.AddListener(OnSettingFPS);
            // Prefills the account from PlayerPrefs and the password from the client, if either is
            // present.
            if (PlayerPrefs.HasKey("account"))
            {
                m_Account.text = PlayerPrefs.GetString("account");
            }
            if (Net.Client.Instance.password != null)
            {
                m_Password.text = Net.Client.Instance.password;
            }
            // The saved dropdown index maps to the frame rate 30 * (index + 1), so index 0 gives
            // 30 and index 3 gives 120.
            if (PlayerPrefs.HasKey("fps"))
            {
                m_FPSSetting.value = PlayerPrefs.GetInt("fps");
                Application.targetFrameRate = 30 * (m_FPSSetting.value + 1);
            }
            else
            {
                // With no saved setting, Android starts at index 2 (90 fps) and other platforms at
                // index 3 (120 fps). These defaults are not written to PlayerPrefs until the
                // dropdown changes.
                if (Application.platform == RuntimePlatform.Android)
                {
                    m_FPSSetting.value = 2;
                    Application.targetFrameRate = 90;
                }
                else
                {
                    m_FPSSetting.value = 3;
                    Application.targetFrameRate = 120;
                }
            }
        }

        /// <summary>
        /// Saves the chosen dropdown index under "fps" and applies the same 30 * (v + 1) mapping
        /// that Start uses, e.g. v = 1 gives 60 fps.
        /// </summary>
        public void OnSettingFPS(int v)
        {
            PlayerPrefs.SetInt("fps", v);
            Application.targetFrameRate = 30 * (v + 1);
        }

        /// <summary>
        /// Sets every input field and button in this screen to the given state in one call, so no
        /// second action can start while a request or window change is pending. The Logout button
        /// and the rename-window inputs are not part of this list.
        /// </summary>
        public void SetEnableButton(bool enable,params Button[] exclude)
        {
            m_Account.interactable = enable;
            m_Password.interactable = enable;
            m_Register_Account.interactable = enable;
            m_Register_Password.interactable = enable;
            m_Register_Email.interactable = enable;
            m_Register_Verify.interactable = enable;
            m_Reset_Account.interactable = enable;
            m_Reset_OldPwd.interactable = enable;
            m_Reset_NewPwd.interactable = enable;
            m_Find_Email.interactable = enable;
            m_Find_Password.interactable = enable;
            m_Find_Verify.interactable = enable;

            m_loginButton.interactable = enable;
            m_loginGameButton.interactable = enable;
            m_closeLoginTable.interactable = enable;
            m_RegisterWindowButton.interactable = enable;
            m_ResetWindowButton.interactable = enable;
            m_FindWindowButton.interactable = enable;
            m_closeRegisterTable.interactable = enable;
            m_closeResetTable.interactable = enable;
            m_closeFindTable.interactable = enable;

            m_SendVerifyButton.interactable = enable;
            m_RegisterButton.interactable = enable;
            m_findSendVerifyButton.interactable = enable;
            m_findResetButton.interactable = enable;
            m_DetectAccountButton.interactable = enable;
            m_ResetButton.interactable = enable;

            m_SettingButton.interactable = enable;
            m_NewsButton.interactable = enable;
            m_RenameButton.interactable = enable;
            m_ContactRegister.interactable = enable;
            m_ContactFind.interactable = enable;
            // Each excluded button gets the opposite state. SetEnableButton(false, b) locks
            // everything except b, which stays usable. With no extra arguments, params gives an
            // empty array and the loop does nothing.
            if (exclude == null) return;
            foreach (Button b in exclude)
                b.interactable = !enable;

        }

        /// <summary>
        /// Writes the first failing rule into the tip, or clears the tip when the text passes.
        /// Callers treat an empty tip as "valid". The length must be 8 to 15 and the text only
        /// ASCII letters and digits. Length is checked first, so "ab_c" reports length, not
        /// characters.
        /// </summary>
        public void DetectAccount(string text, TextMeshProUGUI tip)
        {
            Regex regex = new Regex(@"^[A-Za-z0-9]+$");
            if (text.Length < 8 || text.Length > 15)
            {
                tip.text = "账号长度应该在8至15之间！";
                return;
            }
            if (!regex.IsMatch(text))
            {
                tip.text = "账号只能包含英文字母和数字！";
                return;
            }
            tip.text = string.Empty;
        }

        /// <summary>
        /// Same empty-tip-means-valid contract as DetectAccount.
        /// </summary>
        public void DetectPassword(string text, TextMeshProUGUI tip)
        {
            // The two lookaheads require at least one letter and at least one digit, and only
            // letters and digits are allowed. "abcdef" fails it and "abc123" passes. The upper
            // limit of 15 comes from the length check below, not from the pattern.
            Regex regexForPassword = new Regex(@"^(?=.*[A-Za-z])(?=.*\d)[A-Za-z\d]{6,}$");
            //type password Length tip
            if (text.Length < 6 || text.Length > 15)
            {
                tip.text = "密码长度应该在6至15之间！";
                return;
            }
            if (!regexForPassword.IsMatch(text))
            {
                tip.text = "您的密码格式输入错误！密码应为字母和数字的组合！";
                return;
            }
            tip.text = string.Empty;
        }

        public void DetectEmail(string text, TextMeshProUGUI tip)
        {
            if (!IsEmail(text))
            {
                tip.text = "您输入的不是邮箱地址！";
                return;
            }
            tip.text = string.Empty;
        }

        /// <summary>
        /// The code must be exactly six characters and pass Core.IsOnlyNumString, e.g. "012345"
        /// passes and "12345" fails on length.
        /// </summary>
        public void DetectVerifyCode(string text, TextMeshProUGUI tip)
        {
            if (!Core.IsOnlyNumString(text) || text.Length != 6)
            {
                tip.text = "验证码应该是一个六位数字";
                return;
            }
            tip.text = string.Empty;
        }

        /// <summary>
        /// Locks the UI and starts the connect coroutine. _LoginButton unlocks the UI again whether
        /// or not the connection succeeds.
        /// </summary>
        public void LoginButton()
        {
            SetEnableButton(false);
            Core.PlaySE("main/button2");
            StartCoroutine(_LoginButton());
        }

        public void EnterGame()
        {
            SetEnableButton(false);
            Core.PlaySE("main/button2");
            StartCoroutine(_EnterGame());
        }

        /// <summary>
        /// Refuses to continue while the name label still shows its placeholder text. It then waits
        /// for GameManager.dataComplete before loading the Menu scene.
        /// </summary>
        IEnumerator _EnterGame()
        {
            if (SystemLogin.Instance.m_NameText.text == "点击右方自定义id")
            {
                SystemLogin.Instance.Tip("请先自定义一个游戏名字");
                SetEnableButton(true);
                yield break;
            }

            // Polls once per frame, adding Time.deltaTime, for up to about 10 seconds. If the data
            // still is not complete, the player gets a tip and the UI is unlocked rather than left
            // waiting.
            float time = 0;
            while(time < 10f && !GameManager.dataComplete)
            {
                time += Time.deltaTime;
                yield return null;
            }

            if (!GameManager.dataComplete)
            {
                SystemLogin.Instance.Tip("与服务器通讯出现问题");
                SetEnableButton(true);
            }
            else
            {
                Core.LoadScene("Menu", LoadSceneMode.Single);

            }


        }

        /// <summary>
        /// Waits for Net.Client.Connect to finish. The callback passed to it shows the
        /// network-problem tip.
        /// </summary>
        IEnumerator _LoginButton()
        {
            yield return StartCoroutine(Net.Client.Instance.Connect(false, () => {
                SystemLogin.Instance.Tip("网络连接出现问题，请检查网络配置");
            }));
            // The login window opens and status becomes 2 only if the socket is connected
            // afterwards. The UI is unlocked in both cases.
            if (Net.Client.Instance.socket.Connected)
            {
                GameManager.status = 2;
                m_loginWindow.gameObject.SetActive(true);
            }
            SetEnableButton(true);
        }

        /// <summary>
        /// Closing the login window sets status to 1. Opening register, reset and find sets 3, 4
        /// and 5, and closing them sets 2 again. All close calls pass true as the last argument and
        /// all open calls pass false.
        /// </summary>
        public void CloseLoginTableButton()
        {
            StartCoroutine(OpenWindowButton(m_closeLoginTable, m_loginWindow, "main/button1", () => { GameManager.status = 1; }, true));
        }

        /// <summary>
        /// Locks the screen while the settings window is open. CloseSettingButton unlocks it.
        /// </summary>
        public void OpenSettingButton()
        {
            SetEnableButton(false);
            StartCoroutine(OpenWindowButton(m_SettingButton, m_SettingWindow, "main/button2", () => {
                var logout = SystemLogin.Instance.m_ButtonSetting.m_Logout;
                // The Logout button on the settings panel is usable only when GameManager.status
                // is 6.
                if (GameManager.status == 6)
                {
                    logout.interactable = true;
                }
                else
                {
                    logout.interactable = false;
                }

            }, false));
        }

        /// <summary>
        /// SetEnableButton(true) runs right after the coroutine starts, without waiting for it to
        /// end.
        /// </summary>
        public void CloseSettingButton()
        {
            StartCoroutine(OpenWindowButton(m_closeSettingButton, m_SettingWindow, "main/button1", Config.doNothing, true));
            SetEnableButton(true);
        }

        /// <summary>
        /// Re-checks the register fields on open, so the verify controls match any text left from
        /// an earlier visit.
        /// </summary>
        public void OpenRegisterButton()
        {
            StartCoroutine(OpenWindowButton(m_RegisterWindowButton, m_registerWindow, "main/button2", () => { IsCompleteInputRegisterInfo();GameManager.status = 3; }, false));
        }

        public void OpenNewsWindow() {
            SetEnableButton(false);
            StartCoroutine(OpenWindowButton(m_NewsButton, m_NewsWindow, "main/button2", Config.doNothing, false));
        }

        public void CloseNewsWindow()
        {
            StartCoroutine(OpenWindowButton(m_closeNewsButton, m_NewsWindow, "main/button1", Config.doNothing, true));
            SetEnableButton(true);
        }

        public void OpenResetButton()
        {

            StartCoroutine(OpenWindowButton(m_ResetWindowButton, m_resetWindow, "main/button2", () => { GameManager.status = 4; }, false));
        }

        public void OpenFindButton()
        {

            StartCoroutine(OpenWindowButton(m_FindWindowButton, m_findWindow, "main/button2", () => { IsCompleteInputFindInfo();GameManager.status = 5; }, false));
        }

        public void CloseResetTableButton()
        {
            StartCoroutine(OpenWindowButton(m_closeResetTable, m_resetWindow, "main/button1", () => { GameManager.status = 2; }, true));
        }

        /// <summary>
        /// The send-code button and the verify field become usable only when account, password and
        /// email are all non-empty and their tips are all empty. The result is also returned for
        /// the submit checks.
        /// </summary>
        bool IsCompleteInputRegisterInfo()
        {
            if (m_Register_Account.text == string.Empty || m_registerAccountTiptext.text != string.Empty ||
                m_Register_Password.text == string.Empty || m_registerPasswordTiptext.text != string.Empty
                || m_Register_Email.text == string.Empty || m_registerEmailTiptext.text != string.Empty)
            {
                m_Register_Verify.interactable = false;
                m_SendVerifyButton.interactable = false;
                return false;
            }
            m_Register_Verify.interactable = true;
            m_SendVerifyButton.interactable = true;
            return true;
        }

        /// <summary>
        /// For the find window only the email matters: it must be non-empty with an empty tip. That
        /// one result gates both the send-code button and the verify field.
        /// </summary>
        bool IsCompleteInputFindInfo()
        {
            bool isComplete = m_findEmailTiptext.text == string.Empty && m_Find_Email.text != "";
            m_findSendVerifyButton.interactable = isComplete;
            m_Find_Verify.interactable = isComplete;
            return isComplete;
        }
        public void CloseRegisterTableButton()
        {
            StartCoroutine(OpenWindowButton(m_closeRegisterTable, m_registerWindow, "main/button1", () => { GameManager.status = 2; }, true));
        }

        public void CloseFindTableButton()
        {
            StartCoroutine(OpenWindowButton(m_closeFindTable, m_findWindow, "main/button1", () => { GameManager.status = 2; }, true));
        }

        /// <summary>
        /// Shows a random addition question and waits until SetAnswer stores a non-zero answer. It
        /// runs next only when the sum is right. On a wrong answer it clears the login password. It
        /// always hides the question panel and unlocks the UI at the end.
        /// </summary>
        IEnumerator AnswerQuestion(Action next)
        {
            SetEnableButton(false);
            m_Verify.SetActive(true);
            answerQuestion = 0;
            // Range(int, int) excludes the upper bound, so a and b are 1 to 8 and the correct sum
            // is 2 to 16.
            int a = UnityEngine.Random.Range(1, 9);
            int b = UnityEngine.Random.Range(1, 9);
            m_VerifyQuestion.text = string.Format("{0}+{1}=",a,b);
            // Zero means "no answer yet", so an entered answer of 0 keeps the loop waiting for
            // another submission.
            while (answerQuestion == 0)
            {
                yield return null;
            }
            if (answerQuestion == a+b)
            {
                next();
            }
            else
            {
                SystemLogin.Instance.Tip("不好意思，你答错了！");
                m_Password.text = string.Empty;
            }
            m_Verify.SetActive(false);
            SetEnableButton(true);

        }
        /// <summary>
        /// Answer written by SetAnswer and read by AnswerQuestion. It is reset to 0 each time a new
        /// question starts.
        /// </summary>
        int answerQuestion;
        /// <summary>
        /// Counts submissions that passed the local field checks, across login, register, find
        /// password, detect account and reset. Nothing in this class resets it. From the fifth such
        /// submission on (value above 4), each send waits for AnswerQuestion.
        /// </summary>
        int loginFailCount;
        /// <summary>
        /// Called by the answer button to store the parsed number that ends AnswerQuestion's wait.
        /// </summary>
        public void SetAnswer()
        {
            try
            {
                Core.PlaySE("main/button2");
                answerQuestion = Convert.ToInt32(m_Answer.text);
            }
            catch
            {
                // Any text Convert.ToInt32 cannot parse becomes 100. That value is non-zero, so
                // the wait ends, and it is above the largest sum of 16, so it always counts as
                // wrong.
                answerQuestion = 100;
            }
        }

        /// <summary>
        /// Reuses the rename window but shows its contact panel instead of the rename panel.
        /// RenameButton does the reverse.
        /// </summary>
        public void Contact()
        {
            SetEnableButton(false);
            StartCoroutine(OpenWindowButton(m_ContactRegister, m_RenameWindow.transform, "main/button2", () =>
            {
                m_ContactChildWindow.SetActive(true);
                m_RenameChildWindow.SetActive(false);
            }, false));
        }

        public static bool IsEmail(string input) {
            return new Regex(@"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$").IsMatch(input);
        }

        /// <summary>
        /// Checks the fields, then sends the login request directly or, after four counted
        /// submissions, behind the math question.
        /// </summary>
        public void LoginGameButton()
        {
            // The message is built from the account and password text as it stands at click time,
            // before the delayed checks below run.
            Message m = Core.CreateMessage(Protos.PartCode.LAR, Protos.ActionCode.LOGIN_RESQUEST, m_Account.text, m_Password.text);

            StartCoroutine(WaitTimeButton(m_loginGameButton, 0.5f, "main/button2", () => {
                // Locks everything except the login button itself, which stays usable while the
                // checks run.
                SetEnableButton(false, m_loginGameButton);
                DetectAccount(m_Account.text, m_accountTiptext);
                DetectPassword(m_Password.text, m_passwordTiptext);

                if (m_accountTiptext.text != "" || m_passwordTiptext.text != "")
                {
                    SystemLogin.Instance.Tip("请按照要求输入账号和密码");
                    SetEnableButton(true);
                    return;
                }


                // The counter only increases once the fields pass. For example, the fifth valid
                // login press (count 5) triggers the question, and AnswerQuestion then unlocks the
                // UI instead of this block.
                loginFailCount++;
                if (loginFailCount > 4)
                {
                    StartCoroutine(AnswerQuestion(() => { Core.Send(m); }));
                    return;
                }


                Core.Send(m);
                SetEnableButton(true);
            }));

        }

        /// <summary>
        /// Sends the email, code and new password for the find-password flow, after the same checks
        /// and fail-counter gate used by login.
        /// </summary>
        public void FindPasswordButton()
        {
            SetEnableButton(false);
            Message m = Core.CreateMessage(Protos.PartCode.LAR, Protos.ActionCode.LOGIN_FIND_PASSWORD_PART, m_Find_Email.text,m_Find_Verify.text,m_Find_Password.text);

            StartCoroutine(WaitTimeButton(m_findResetButton, 0.5f, "main/button2", () =>
            {
                DetectEmail(m_Find_Email.text, m_findEmailTiptext);
                DetectVerifyCode(m_Find_Verify.text, m_findVerifyTiptext);
                DetectPassword(m_Find_Password.text, m_findPasswordTiptext);

                // IsCompleteInputFindInfo covers the email. The code and new password are judged
                // by their freshly updated tips.
                if (IsCompleteInputFindInfo()==false || m_findVerifyTiptext.text != string.Empty || 
                    m_findPasswordTiptext.text != string.Empty)
                {
                    SystemLogin.Instance.Tip("请按要求输入相关内容");
                    SetEnableButton(true);
                    return;
                }


                loginFailCount++;
                if (loginFailCount > 4)
                {
                    StartCoroutine(AnswerQuestion(() => { Core.Send(m); }));
                    return;
                }

                Core.Send(m);
                SetEnableButton(true);
            }));
        }

        /// <summary>
        /// Requests a verification email for the find window. It needs a valid email, a finished
        /// cooldown and a correct math answer. The question is asked every time, whatever the fail
        /// counter says.
        /// </summary>
        public void FindSendVerifyCodeButton()
        {
            SetEnableButton(false);
            // The second argument is "true" here, while the register window's request passes an
            // empty string.
            Message m = Core.CreateMessage(Protos.PartCode.LAR, Protos.ActionCode.LOGIN_SEND_VERIFY_EMAIL_REQUEST, m_Find_Email.text,"true");

            StartCoroutine(WaitTimeButton(m_findSendVerifyButton, 0.5f, "main/button2", () =>
            {
                DetectEmail(m_Find_Email.text, m_findEmailTiptext);
                if (IsCompleteInputFindInfo() == false)
                {
                    SetEnableButton(true);
                    return;
                }
                // A new email is allowed when no cooldown has started yet or Runner reports it
                // finished. The cooldown starts only after a correct answer, just before sending.
                if (clockIndex < 0 || Runner.ClockFinish(clockIndex))
                {
                    StartCoroutine(AnswerQuestion(() => 
                    {
                        clockIndex = Runner.SetClock(60f);
                        Core.Send(m);
                    }));
                    return;
                }
                // Rounds the remaining value from Runner.GetClock up to whole seconds for the tip,
                // e.g. 12.3 shows as 13.
                SystemLogin.Instance.Tip($"请求过于频繁，请在{Math.Ceiling(Runner.GetClock(clockIndex))}秒后重试");
                SetEnableButton(true);
            }));
        }

        /// <summary>
        /// Register-window twin of FindSendVerifyCodeButton. It gates on
        /// IsCompleteInputRegisterInfo and shares the same clockIndex, so a code sent from either
        /// window blocks the other for 60 seconds.
        /// </summary>
        public void SendVerifyCodeButton()
        {
            SetEnableButton(false);
            Message m = Core.CreateMessage(Protos.PartCode.LAR, Protos.ActionCode.LOGIN_SEND_VERIFY_EMAIL_REQUEST, m_Register_Email.text,"");

            StartCoroutine(WaitTimeButton(m_SendVerifyButton, 0.5f, "main/button2", () => {
                DetectEmail(m_Register_Email.text, m_registerEmailTiptext);
                if (IsCompleteInputRegisterInfo() == false)
                {
                    SetEnableButton(true);
                    return;
                }
                if (clockIndex < 0 || Runner.ClockFinish(clockIndex))
                {
                    StartCoroutine(AnswerQuestion(() =>
                    {
                        clockIndex = Runner.SetClock(60f);
                        Core.Send(m);
                    }));
                    return;
                }
                SystemLogin.Instance.Tip($"请求过于频繁，请在{Math.Ceiling(Runner.GetClock(clockIndex))}秒后重试");
                SetEnableButton(true);
            }));
        }



        /// <summary>
        /// Re-runs all four register checks, since the verify field's own listener does not update
        /// the completeness state. It then sends through the shared fail-counter gate.
        /// </summary>
        public void RegisterButton()
        {
            SetEnableButton(false);
            Message m = Core.CreateMessage(Protos.PartCode.LAR, Protos.ActionCode.LOGIN_REGISTER_REQUEST, m_Register_Account.text, m_Register_Password.text, m_Register_Email.text, m_Register_Verify.text);

            StartCoroutine(WaitTimeButton(m_RegisterButton, 0.5f, "main/button2", ()=> {
                DetectAccount(m_Register_Account.text, m_registerAccountTiptext);
                DetectPassword(m_Register_Password.text, m_registerPasswordTiptext);
                DetectEmail(m_Register_Email.text, m_registerEmailTiptext);
                DetectVerifyCode(m_Register_Verify.text, m_registerVerifyTiptext);

                // IsCompleteInputRegisterInfo covers account, password and email. The verify code
                // is judged separately by its tip.
                if (IsCompleteInputRegisterInfo() == false || m_registerVerifyTiptext.text != string.Empty)
                {
                    SystemLogin.Instance.Tip("请按要求输入相关内容");
                    SetEnableButton(true);
                    return;
                }

                loginFailCount++;
                if (loginFailCount > 4)
                {
                    StartCoroutine(AnswerQuestion(() => { Core.Send(m); }));
                    return;
                }

                Core.Send(m);
                SetEnableButton(true);
            }));
        }

        /// <summary>
        /// Sends email and code to look up the account. It uses the same checks as the
        /// find-password submit, minus the password, and the same fail-counter gate.
        /// </summary>
        public void GetAccountButton() {
            SetEnableButton(false);
            Message m = Core.CreateMessage(Protos.PartCode.LAR, Protos.ActionCode.LOGIN_DETECT_ACCOUNT_REQUEST, m_Find_Email.text, m_Find_Verify.text);

            StartCoroutine(WaitTimeButton(m_DetectAccountButton, 0.5f, "main/button2", () => {
                DetectEmail(m_Find_Email.text, m_findEmailTiptext);
                DetectVerifyCode(m_Find_Verify.text, m_findVerifyTiptext);

                if (IsCompleteInputFindInfo() == false || m_findVerifyTiptext.text != string.Empty)
                {
                    SystemLogin.Instance.Tip("请按要求输入相关内容");
                    SetEnableButton(true);
                    return;
                }

                loginFailCount++;
                if (loginFailCount > 4)
                {
                    StartCoroutine(AnswerQuestion(() => { Core.Send(m); }));
                    return;
                }

                Core.Send(m);
                SetEnableButton(true);
            }));
        }

        /// <summary>
        /// Checks the name after the short wait and sends it if valid. This path never locks or
        /// unlocks the other controls and does not count toward loginFailCount.
        /// </summary>
        public void Rename()
        {
            Message m = Core.CreateMessage(Protos.PartCode.LAR,Protos.ActionCode.DEFINE_NAME_REQUEST, m_NameInput.text);
            StartCoroutine(WaitTimeButton(m_RenameRequestButton, 0.5f, "main/button2", () => {
                // Length counts UTF-16 characters, so names must be 2 to 6 of them.
                if (m_NameInput.text.Length > 6)
                {
                    SystemLogin.Instance.Tip("名字最多只能包含6个字符");
                    return;
                }
                if (m_NameInput.text.Length < 2)
                {
                    SystemLogin.Instance.Tip("名字最少应该有2个字符");
                    return;
                }
                // Any single character from this punctuation list rejects the name. Characters
                // outside it, spaces included, are allowed.
                string markText = "`-~_!#%^&*=+\\|{};:'\",<>/?";
                for(int i = 0; i < m_NameInput.text.Length; i++)
                {
                    if (markText.Contains(m_NameInput.text[i]))
                    {
                        SystemLogin.Instance.Tip("你的名字包含非法字符，请重新输入");
                        return;
                    }
                }

                Core.Send(m);
            }));

        }

        /// <summary>
        /// Locks the screen and shows the rename panel of the shared rename window, hiding the
        /// contact panel.
        /// </summary>
        public void RenameButton()
        {
            SetEnableButton(false);
            StartCoroutine(OpenWindowButton(m_RenameButton, m_RenameWindow.transform, "main/button2", () =>
            {
                m_ContactChildWindow.SetActive(false);
                m_RenameChildWindow.SetActive(true);
            }, false));

        }

        /// <summary>
        /// Closes the shared rename window, whichever panel it showed. The button passed in is
        /// m_RenameButton, and SetEnableButton(true) runs right after the coroutine starts.
        /// </summary>
        public void CloseRenameWindow()
        {
            StartCoroutine(OpenWindowButton(m_RenameButton, m_RenameWindow.transform, "main/button1", () => {}, true));
            SetEnableButton(true);
        }

        /// <summary>
        /// Changes a password given the account, old password and new password, after local checks
        /// and the shared fail-counter gate.
        /// </summary>
        public void ResetButton()
        {
            SetEnableButton(false);
            Message m = Core.CreateMessage(Protos.PartCode.LAR, Protos.ActionCode.LOGIN_RESET_REQUEST, m_Reset_Account.text, m_Reset_OldPwd.text, m_Reset_NewPwd.text);

            StartCoroutine(WaitTimeButton(m_ResetButton, 0.5f, "main/button2", () => {
                DetectAccount(m_Reset_Account.text, m_resetAccountTiptext);
                DetectPassword(m_Reset_OldPwd.text, m_resetOldPwdTiptext);
                DetectPassword(m_Reset_NewPwd.text, m_resetNewPwdTiptext);

                if (m_resetAccountTiptext.text != string.Empty || m_resetNewPwdTiptext.text != string.Empty || m_resetOldPwdTiptext.text != string.Empty)
                {
                    SystemLogin.Instance.Tip("请按要求输入相关内容");
                    SetEnableButton(true);
                    return;
                }
                // Runs only after all three tips are empty. It rejects a new password equal to the
                // old one before the counter is touched.
                if (m_Reset_NewPwd.text == m_Reset_OldPwd.text)
                {
                    SystemLogin.Instance.Tip("新密码不应该与旧密码相同");
                    SetEnableButton(true);
                    return;
                }

                // As with login, only submissions that pass every local check raise the counter.
                loginFailCount++;
                if (loginFailCount > 4)
                {
                    StartCoroutine(AnswerQuestion(() => { Core.Send(m); }));
                    return;
                }


                Core.Send(m);
                SetEnableButton(true);
            }));
        }

    }
}
