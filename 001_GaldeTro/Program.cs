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
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// --data DIR: the data folder (persistentDataPath), by default "data" beside the build output.
    /// --local: the code's own local test mode (TestSystem): the client connects to 127.0.0.1.
    /// </summary>
    public static void Main(string[] args)
    {
        int data = Array.IndexOf(args, "--data");
        Start(data >= 0 ? args[data + 1] : Path.Combine(AppContext.BaseDirectory, "data"), Array.IndexOf(args, "--local") >= 0);
        ConsoleInput.Run(Console.In);
    }

    public static void Start(string data, bool local)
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
        host.AddComponent<LoadManager>();
        host.AddComponent<AudioPlayer>();
        host.AddComponent<HeroManager>();
        SceneManager.LoadScene("Load");
    }

    private static void BuildLoad()
    {
        new GameObject("Canvas", typeof(SystemLoad), typeof(LoadScene.Refer));
    }

    private static void BuildLogin()
    {
        GameObject canvas = new GameObject("Canvas", typeof(SystemLogin));
        SceneManager.FillReferences(canvas);
        SystemLogin login = canvas.GetComponent<SystemLogin>();
        ButtonLogin b = login.m_ButtonLogin;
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
        Wire(login.m_ButtonSetting.m_Exit, login.m_ButtonSetting.Exit);
        Wire(login.m_ButtonSetting.m_Logout, login.m_ButtonSetting.Logout);
        foreach (Component window in new Component[] { b.m_loginWindow, b.m_registerWindow, b.m_resetWindow, b.m_findWindow,
            b.m_SettingWindow, b.m_NewsWindow, login.m_Tip.transform, login.m_LoginSuccess.transform, login.m_LoadingMask.transform })
        {
            window.gameObject.SetActive(false);
        }
        foreach (GameObject window in new[] { b.m_Verify, b.m_RenameWindow, b.m_RenameChildWindow, b.m_ContactChildWindow })
        {
            window.SetActive(false);
        }
    }

    private static void Wire(Button button, UnityAction action)
    {
        button.onClick.AddListener(action);
    }
}
