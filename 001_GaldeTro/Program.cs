// The start: the part of the host (Unity) that loads scenes and runs the scripts. It names the data
// folder, creates the objects that live across scenes, registers a builder for each scene, loads the
// first scene and runs the frame loop on console input until quit.
using System;
using System.IO;
using GaldeTro;
using GaldeTro.Net;
using GaldeTro.Scene;
using GaldeTro.Test;
using GaldeTro.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Program
{
    /// <summary>
    /// --data DIR: the data folder (persistentDataPath), by default "data" beside the build output.
    /// --local: the code's own local test mode (TestSystem): the client connects to 127.0.0.1.
    /// --update DIR_OR_URL: the update source the loading scene checks (LoadManager.updateSource).
    /// </summary>
    public static void Main(string[] args)
    {
        int data = Array.IndexOf(args, "--data");
        int update = Array.IndexOf(args, "--update");
        Start(data >= 0 ? args[data + 1] : Path.Combine(AppContext.BaseDirectory, "data"), Array.IndexOf(args, "--local") >= 0,
            update >= 0 ? args[update + 1] : null);
        ConsoleInput.Run(Console.In);
    }

    public static void Start(string data, bool local, string update = null)
    {
        Application.SetDataPaths(data, data);
        SceneManager.Register("Load", BuildLoad);
        SceneManager.Register("Login", BuildLogin);
        SceneManager.Register("Menu", () => new GameObject("Canvas", typeof(SystemMenu), typeof(ButtonMenu), typeof(ReferenceMenu)));
        SceneManager.Register("Game", () => new GameObject("Canvas", typeof(SystemGame), typeof(Room), typeof(Window), typeof(CardManager),
            typeof(SkillManager), typeof(ButtonGame), typeof(ReferenceGame), typeof(ReferenceSeGame)));
        SceneManager.Register("Single", () => new GameObject("Canvas", typeof(SingleManager), typeof(SingleReference), typeof(ButtonSingle)));

        // GameManager keeps its object across scenes, and with it the other components here.
        GameObject host = new GameObject("GameManager");
        host.AddComponent(local ? typeof(TestSystem) : typeof(GameManager));
        host.AddComponent<Client>();
        host.AddComponent<LoadManager>().updateSource = update?.TrimEnd('/');
        host.AddComponent<AudioPlayer>();
        host.AddComponent<HeroManager>();
        SceneManager.LoadScene("Load");
    }

    private static void BuildLoad()
    {
        // SystemLoad's tip, retry and progress are the Refer's text, retry button and bar.
        GameObject canvas = new GameObject("Canvas", typeof(LoadScene.Refer));
        SceneManager.FillReferences(canvas);
        LoadScene.Refer refer = canvas.GetComponent<LoadScene.Refer>();
        SystemLoad load = canvas.AddComponent<SystemLoad>();
        load.loadTipText = refer.LoadText;
        load.m_Retry = refer.RetryButton;
        load.m_Progress = refer.ProgressBar;
        LoadManager manager = LoadManager.Instance;
        manager.systemLoad = load;
        manager.refer = refer;
        Wire(refer.RetryButton, manager.Retry);
        Wire(refer.DownloadYesButton, manager.DownloadYes);
        Wire(refer.DownloadCancelButton, manager.DownloadCancel);
        foreach (Component c in new Component[] { refer.RetryButton, refer.DownloadYesButton, refer.DownloadCancelButton, refer.InitText.transform })
        {
            c.gameObject.SetActive(false);
        }
    }

    private static void BuildLogin()
    {
        GameObject canvas = new GameObject("Canvas", typeof(SystemLogin));
        // The background video: VideoPrepare loops the clip without a seam by switching its two
        // players; the first plays, the second waits aside.
        VideoPrepare background = new GameObject("Background", typeof(VideoPrepare)).GetComponent<VideoPrepare>();
        background.player = new[] { new GameObject("player0", typeof(VideoPlayer)).GetComponent<VideoPlayer>(),
            new GameObject("player1", typeof(VideoPlayer)).GetComponent<VideoPlayer>() };
        Under(canvas.transform, background);
        Under(background.transform, background.player);
        VideoClip clip = new VideoClip(150);
        foreach (VideoPlayer player in background.player)
        {
            player.clip = clip;
        }
        background.player[0].Play();
        background.player[1].transform.localPosition = new Vector3(100, 100, 0);
        SceneManager.FillReferences(canvas);
        SystemLogin login = canvas.GetComponent<SystemLogin>();
        ButtonLogin b = login.m_ButtonLogin;
        ButtonSettingLogin setting = login.m_ButtonSetting;

        // Each window holds its fields and buttons, as in the scene.
        Under(b.m_loginWindow, b.m_Account, b.m_Password, b.m_accountTiptext, b.m_passwordTiptext, b.m_loginGameButton,
            b.m_closeLoginTable, b.m_RegisterWindowButton, b.m_ResetWindowButton, b.m_FindWindowButton);
        Under(b.m_registerWindow, b.m_Register_Account, b.m_Register_Password, b.m_Register_Email, b.m_Register_Verify,
            b.m_registerAccountTiptext, b.m_registerPasswordTiptext, b.m_registerEmailTiptext, b.m_registerVerifyTiptext,
            b.m_SendVerifyButton, b.m_RegisterButton, b.m_closeRegisterTable, b.m_ContactRegister);
        Under(b.m_resetWindow, b.m_Reset_Account, b.m_Reset_OldPwd, b.m_Reset_NewPwd, b.m_resetAccountTiptext,
            b.m_resetOldPwdTiptext, b.m_resetNewPwdTiptext, b.m_ResetButton, b.m_closeResetTable);
        Under(b.m_findWindow, b.m_Find_Email, b.m_Find_Verify, b.m_Find_Password, b.m_findEmailTiptext, b.m_findVerifyTiptext,
            b.m_findPasswordTiptext, b.m_findSendVerifyButton, b.m_DetectAccountButton, b.m_findResetButton, b.m_closeFindTable,
            b.m_findAccount, b.m_ContactFind);
        Under(b.m_SettingWindow, b.m_FPSSetting, b.m_closeSettingButton, setting, login.m_SettingVersion);
        Under(b.m_NewsWindow, login.m_News, b.m_closeNewsButton);
        Under(login.m_News.transform, login.m_NewsContent);
        Under(login.m_NewsContent, b.m_NewsText);
        Under(b.m_Verify.transform, b.m_VerifyQuestion, b.m_Answer);
        Under(b.m_RenameChildWindow.transform, b.m_NameInput, b.m_RenameRequestButton);
        Under(b.m_RenameWindow.transform, b.m_RenameChildWindow.transform, b.m_ContactChildWindow.transform);
        Under(login.m_LoginSuccess.transform, login.m_NameText, b.m_RenameButton);
        Under(login.m_Tip.transform, login.m_TipText);
        Under(login.m_LoadingMask.transform, login.m_Circle);
        Under(canvas.transform, b.m_loginButton, b.m_SettingButton, b.m_NewsButton, b.m_loginWindow, b.m_registerWindow,
            b.m_resetWindow, b.m_findWindow, b.m_SettingWindow, b.m_NewsWindow, b.m_Verify.transform, b.m_RenameWindow.transform);
        login.m_NameText.text = "点击右方自定义id";
        foreach (string fps in new[] { "30", "60", "90", "120" })
        {
            b.m_FPSSetting.options.Add(new TMP_Dropdown.OptionData { text = fps });
        }

        Wire(b.m_loginButton, b.LoginButton);
        Wire(b.m_loginGameButton, b.LoginGameButton);
        Wire(b.m_closeLoginTable, b.CloseLoginTableButton);
        Wire(b.m_RegisterWindowButton, b.OpenRegisterButton);
        Wire(b.m_ResetWindowButton, b.OpenResetButton);
        Wire(b.m_FindWindowButton, b.OpenFindButton);
        Wire(b.m_closeRegisterTable, b.CloseRegisterTableButton);
        Wire(b.m_closeResetTable, b.CloseResetTableButton);
        Wire(b.m_closeFindTable, b.CloseFindTableButton);
        Wire(b.m_SendVerifyButton, b.SendVerifyCodeButton);
        Wire(b.m_RegisterButton, b.RegisterButton);
        Wire(b.m_ResetButton, b.ResetButton);
        Wire(b.m_findSendVerifyButton, b.FindSendVerifyCodeButton);
        Wire(b.m_DetectAccountButton, b.GetAccountButton);
        Wire(b.m_findResetButton, b.FindPasswordButton);
        Wire(b.m_SettingButton, b.OpenSettingButton);
        Wire(b.m_closeSettingButton, b.CloseSettingButton);
        Wire(b.m_NewsButton, b.OpenNewsWindow);
        Wire(b.m_closeNewsButton, b.CloseNewsWindow);
        Wire(b.m_RenameButton, b.RenameButton);
        Wire(b.m_RenameRequestButton, b.Rename);
        Wire(b.m_ContactRegister, b.Contact);
        Wire(b.m_ContactFind, b.Contact);
        Wire(setting.m_Exit, setting.Exit);
        Wire(setting.m_Logout, setting.Logout);
        Wire(NewButton("m_EnterGameButton", login.m_LoginSuccess.transform), b.EnterGame);
        Wire(NewButton("m_CloseRenameButton", b.m_RenameWindow.transform), b.CloseRenameWindow);
        b.m_Answer.onEndEdit.AddListener(answer => b.SetAnswer());

        foreach (Component window in new Component[] { b.m_loginWindow, b.m_registerWindow, b.m_resetWindow, b.m_findWindow,
            b.m_SettingWindow, b.m_NewsWindow, login.m_Tip.transform, login.m_LoginSuccess.transform, login.m_LoadingMask.transform,
            b.m_Verify.transform, b.m_RenameWindow.transform })
        {
            window.gameObject.SetActive(false);
        }
    }

    private static void Under(Transform parent, params Component[] children)
    {
        foreach (Component child in children)
        {
            child.transform.SetParent(parent, false);
        }
    }

    private static Button NewButton(string name, Transform parent)
    {
        GameObject button = new GameObject(name, typeof(Button));
        button.transform.SetParent(parent, false);
        return button.GetComponent<Button>();
    }

    private static void Wire(Button button, UnityAction action)
    {
        button.onClick.AddListener(action);
    }
}
