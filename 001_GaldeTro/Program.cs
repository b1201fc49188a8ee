// The start: the part of the host (Unity) that loads scenes and runs the scripts. It names the data
// folder, creates the objects that live across scenes, registers a builder for each scene, loads the
// first scene and runs the frame loop on console input until quit.
using System;
using System.Collections.Generic;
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
        SceneManager.Register("Menu", BuildMenu);
        SceneManager.Register("Game", () => new GameObject("Canvas", typeof(SystemGame), typeof(Room), typeof(Window), typeof(CardManager),
            typeof(SkillManager), typeof(ButtonGame), typeof(ReferenceGame), typeof(ReferenceSeGame)));
        SceneManager.Register("Single", BuildSingle);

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

    private static void BuildMenu()
    {
        GameObject canvas = new GameObject("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(SystemMenu), typeof(ButtonMenu),
            typeof(ReferenceMenu), typeof(SkillManager));
        ReferenceMenu r = canvas.GetComponent<ReferenceMenu>();
        ButtonMenu b = canvas.GetComponent<ButtonMenu>();
        SystemMenu menu = canvas.GetComponent<SystemMenu>();
        Transform t = canvas.transform;
        r.Canvas = canvas.GetComponent<Canvas>();
        r.RoomPlayerList = new GameObject("RoomPlayerList").transform;
        for (int i = 0; i < 8; i++)
        {
            new GameObject("Seat" + i, typeof(MenuPlayer)).transform.SetParent(r.RoomPlayerList, false);
        }
        SceneManager.FillReferences(canvas);
        PlayerParts(r.PlayerPrefab, r.BanHero, r.CollectPlayer);
        // The card last clicked: none yet.
        b.ClickPlayer.gameObject.SetActive(false);
        UnityEngine.Object.Destroy(b.ClickPlayer.gameObject);
        b.ClickPlayer = null;

        // The main screen.
        Button friend = NewButton("FriendButton", t), pipei = NewButton("PiPeiOpenButton", t), ban = NewButton("BanHeroButton", t),
            map = NewButton("ZhengZhanButton", t), exit = NewButton("ExitButton", t), test = NewButton("TestButton", t),
            moneyTip = NewButton("MoneyTipButton", t), baoheTip = NewButton("BaoHeTipButton", t);
        Under(r.AlertWindow, r.AlertText);

        // The custom room: its settings, then the room itself with its eight seats.
        Under(r.StandardGameWindow, r.StandardMode, r.StandardTime, r.TierSelect, r.EnableBCPile, r.RoomInput, r.RoomIdTip,
            r.CreateEnterRoom, r.CloseStandardGame);
        Button fast = NewButton("FastEnterButton", r.StandardGameWindow);
        Options(r.StandardMode, "2V2", "斗地主", "挑战", "五人身份", "八人身份");
        Options(r.StandardTime, "15秒", "20秒", "30秒", "45秒", "60秒");
        Options(r.TierSelect, "C", "B", "A", "S", "SS", "SSR", "SSS");
        r.EnableBCPile.isOn = true;
        Under(r.RoomWindow.transform, r.RoomId, r.RoomMode, r.RoomTime, r.RoomTier, r.RoomPile, r.RoomPlayerList, r.RoomStartButton,
            r.LeaveRoomButton);
        Under(r.RoomStartButton.transform, r.RoomStartButtonText);

        // Matchmaking: toggles 0-2 the modes, 3-9 the tiers C to SSS, 10-11 the pile, 12 one more.
        Under(r.PiPeiWindow, r.PiPeiText, r.PiPeiButton, r.PiPeiTip);
        Button pipeiClose = NewButton("ClosePiPeiButton", r.PiPeiWindow);
        r.PiPeiParam = new Toggle[13];
        for (int i = 0; i < 13; i++)
        {
            r.PiPeiParam[i] = new GameObject("PiPei" + i, typeof(Toggle)).GetComponent<Toggle>();
            r.PiPeiParam[i].transform.SetParent(r.PiPeiWindow, false);
            r.PiPeiParam[i].isOn = i == 0 || (i >= 3 && i <= 5) || i == 10;
        }

        // Friends and invites.
        Under(r.FriendWindow.transform, r.FriendSW, r.AddFriendInput, r.AddFriendButton);
        Under(r.FriendSW.transform, r.FriendContent);
        Button friendClose = NewButton("CloseFriendButton", r.FriendWindow.transform);
        NewTab("1", r.ConfirmPrefab);
        NewTab("2", r.ConfirmPrefab);
        Under(r.InviteWindow.transform, r.InviteTitle, r.InviteMode, r.InviteTier, r.InviteTime, r.InvitePile);
        Button inviteYes = NewButton("InviteYesButton", r.InviteWindow.transform), inviteNo = NewButton("InviteNoButton", r.InviteWindow.transform);

        // Avatars: slot 0 is the Head button, HeadManager clones the other nine into the list.
        Under(r.ReheadWindow, r.HeadManager.m_List, r.CloseReheadButton);
        Under(r.HeadManager.m_List, r.HeadManager.Head);
        r.HeadManager.Head.gameObject.AddComponent<Image>();

        // Tips, prizes, the drawn heroes.
        Under(r.TipWindow.transform, r.TipWindowSW, r.CloseTipWindowButton);
        Under(r.TipWindowSW.transform, r.TipWindowContent);
        Under(r.TipWindowContent, r.TipWindowText);
        Under(r.PrizeWindow, r.PrizeWindowImage, r.PrizeWindowNumText, r.PrizeWindowTipText, r.PrizeGroup, r.ClosePrizeButton);
        for (int i = 1; i <= 10; i++)
        {
            new GameObject(i.ToString(), i <= 5 ? typeof(Image) : typeof(TextMeshProUGUI)).transform.SetParent(r.PrizeGroup, false);
        }
        for (int i = 0; i < 6; i++)
        {
            Player get = UnityEngine.Object.Instantiate(r.PlayerPrefab, r.HeroGetWindow);
            get.name = i.ToString();
            Transform repeat = new GameObject("repeat").transform;
            repeat.SetParent(get.transform, false);
            new GameObject("Text", typeof(TextMeshProUGUI)).transform.SetParent(repeat, false);
        }
        Button heroGetClose = NewButton("CloseHeroGetButton", r.HeroGetWindow);

        // The hero catalogue: pack tabs, column tabs, and one group per section of a column.
        Under(r.HeroWindow, r.PackageList, r.HeroWindowColumnList, r.HeroContentSR, r.HeroColumnSR, r.CacheList);
        Under(r.PackageList, r.Package);
        Under(r.HeroWindowColumnList, r.HeroColumn);
        Under(r.HeroContentSR.transform, r.HeroWindowContentList);
        Under(r.HeroWindowContentList, r.HeroContent);
        Labelled(r.Package, r.HeroColumn, r.BanPackage);
        Group(r.HeroContent, true);
        new GameObject("Num", typeof(TextMeshProUGUI)).transform.SetParent(r.AddTierPrefab, false);
        Button heroClose = NewButton("CloseHeroButton", r.HeroWindow), searchOpen = NewButton("SearchHeroButton", r.HeroWindow),
            newHero = NewButton("NewHeroButton", r.HeroWindow);
        string[] filters = { "FilterAll", "FilterOwned", "FilterNotOwned", "FilterForms", "FilterFree" };
        int[] modes = { 0, 1, 2, 3, 11 };
        for (int i = 0; i < filters.Length; i++)
        {
            int mode = modes[i];
            Wire(NewButton(filters[i], r.HeroWindow), () => b.FilterHero(mode));
        }
        Under(r.SearchHeroWindow, r.SearchHeroInput, r.SeachHeroSW);
        Under(r.SeachHeroSW.transform, r.SearchHeroContentList);
        Under(r.SearchHeroContentList, r.SearchHeroParent);
        Button search = NewButton("SearchButton", r.SearchHeroWindow), searchClose = NewButton("CloseSearchHeroButton", r.SearchHeroWindow);
        Under(r.NewHeroWindow, r.NewHeroSR);
        Under(r.NewHeroSR.transform, r.NewHeroWindowContentList);
        Under(r.NewHeroWindowContentList, r.NewHeroContentList, r.NewHeroContent);
        Under(r.NewHeroContentList, r.NewHeroGroup);
        Group(r.NewHeroGroup, false);
        Button newHeroClose = NewButton("CloseNewHeroButton", r.NewHeroWindow);
        Under(r.CollectWindow.transform, r.CollectTip, r.CollectPlayer, r.CollectButton, r.CollectCloseButton);

        // A hero's card, its skins and the purchase.
        Under(r.BanWindow.transform, r.BanName, r.BanHero, r.BanSW, r.Ban2V2, r.BanDouDiZhu, r.BanShenFen, r.BanZhengZhan, r.BanBuyButton,
            r.SwapButton, r.SwapTierButton, r.HeroInfoTier, r.TierList.transform);
        Under(r.Ban2V2.transform, r.Text2V2, r.Ban2V2Img);
        Under(r.BanDouDiZhu.transform, r.TextDouDiZhu, r.BanDouDiZhuImg);
        Under(r.BanShenFen.transform, r.TextShenFen, r.BanShenFenImg);
        Under(r.BanZhengZhan.transform, r.TextZhengZhan, r.BanZhengZhanImg);
        Under(r.BanSW.transform, r.BanContent);
        Under(r.BanContent, r.BanSkill);
        Under(r.TierList.transform, r.Tier2v2, r.TierDoudizhu, r.TierShenfen);
        Under(r.BanBuyButton.transform, r.BanBuyPrice, r.BanBuyCoin);
        Button infoClose = NewButton("CloseInfoButton", r.BanWindow.transform), skinOpen = NewButton("SkinButton", r.BanWindow.transform);
        Under(r.HeroConfirm.transform, r.HeroConfirmText);
        Button heroYes = NewButton("HeroConfirmYesButton", r.HeroConfirm.transform), heroNo = NewButton("HeroConfirmNoButton", r.HeroConfirm.transform);
        Under(r.SkinWindow.transform, r.SkinSW, r.SkinSkillList, r.SkinSkill, r.DeadSkin, r.BuySkin);
        Under(r.SkinSW.transform, r.SkinWindowContent);
        Under(r.SkinWindowContent, r.SkinList);
        Under(r.BuySkin.transform, r.BuySkinText);
        Labelled(r.SkinSkill);
        Button skinClose = NewButton("CloseSkinButton", r.SkinWindow.transform);

        // The shop: six tabs, the goods with their prices, the draws.
        Under(r.ShopWindow, r.ShopZhiShouButton, r.ShopDuoBaoButton, r.ShopXianShiButton, r.ShopRareButton, r.ShopSkinDuoBao,
            r.ShopSkinXianShi, r.CloseShopButton, r.ShopMoneyCount, r.ShopMintCount, r.ShopGemCount, r.ShopBuyContent.transform,
            r.ShopDuoBaoContent.transform, r.ShopSkinDuoBaoContent.transform, r.ShopConfirm.transform);
        Under(r.ShopBuyContent.transform, r.ShopContentSR);
        Under(r.ShopContentSR.transform, r.ShopContentList);
        Under(r.ShopContentList, r.ShopList, r.PriceList);
        Under(r.PriceList, r.PriceDisplay);
        r.PriceDisplay.gameObject.AddComponent<GameButton>();
        Transform priceImage = new GameObject("Image", typeof(Image)).transform;
        priceImage.SetParent(r.PriceDisplay, false);
        new GameObject("Text", typeof(TextMeshProUGUI)).transform.SetParent(priceImage, false);
        Under(r.ShopDuoBaoContent.transform, r.ShopDuoBaoOneButton, r.ShopDuoBaoFiveButton);
        Button skinOne = NewButton("SkinOneButton", r.ShopSkinDuoBaoContent.transform), skinFive = NewButton("SkinFiveButton", r.ShopSkinDuoBaoContent.transform);
        Under(r.ShopConfirm.transform, r.ShopConfirmText, r.ShopConfirmYesButton, r.ShopConfirmNoButton);
        Button gemTip = NewButton("GemTipButton", r.ShopWindow), mintTip = NewButton("MintTipButton", r.ShopWindow);
        foreach (Button tab in new[] { r.ShopZhiShouButton, r.ShopDuoBaoButton, r.ShopXianShiButton, r.ShopRareButton, r.ShopSkinDuoBao, r.ShopSkinXianShi })
        {
            tab.gameObject.AddComponent<Image>();
        }

        // Bans: pack tabs, tier tabs named as Core.TierTrans names them, mode tabs named by ban mode.
        Under(r.BanHeroWindow, r.BanWindowPackList, r.BanTierList.transform, r.BanWindowModeList, r.BanWindowSR);
        Under(r.BanTierList.transform, r.BanWindowColumnList);
        Under(r.BanWindowPackList, r.BanPackage);
        Under(r.BanWindowSR.transform, r.BanWindowContent);
        for (Tier tier = Tier.C; tier <= Tier.SSS; tier++)
        {
            Labelled(NewTab(Core.TierTrans(tier), r.BanWindowColumnList));
        }
        for (int i = 0; i < 4; i++)
        {
            NewTab(i.ToString(), r.BanWindowModeList);
        }
        Button banClose = NewButton("CloseBanHeroButton", r.BanHeroWindow), banTip = NewButton("BanTipButton", r.BanHeroWindow);

        Wire(r.StandardGameButton, b.OpenStandardGameButton);
        Wire(r.CloseStandardGame, b.CloseStandardGameButton);
        Wire(r.CreateEnterRoom, b.CreateEnterRoom);
        Wire(fast, b.FastEnterRoom);
        Wire(r.LeaveRoomButton, b.LeaveRoom);
        Wire(r.RoomStartButton, b.PrepareGame);
        Wire(pipei, b.OpenPiPenButton);
        Wire(pipeiClose, b.ClosePiPeiButton);
        Wire(r.PiPeiButton, b.PiPei);
        Wire(friend, b.OpenFriendWindow);
        Wire(friendClose, b.CloseFriendWindow);
        Wire(r.AddFriendButton, b.AddFriend);
        Wire(inviteYes, b.InviteYes);
        Wire(inviteNo, b.InviteNo);
        Wire(r.ReheadButton, b.OpenReheadButton);
        Wire(r.CloseReheadButton, b.CloseReheadButton);
        Wire(r.CloseTipWindowButton, b.CloseTipWindow);
        Wire(moneyTip, b.OpenMoneyTip);
        Wire(baoheTip, b.OpenBaoHeTip);
        Wire(gemTip, b.OpenGemTip);
        Wire(mintTip, b.OpenMintTip);
        Wire(banTip, b.OpenBanTip);
        Wire(r.ClosePrizeButton, b.ClosePrizeWindow);
        Wire(heroGetClose, b.CloseHeroGetWindow);
        Wire(map, b.EnterZhengZhan);
        Wire(exit, b.Exit);
        Wire(test, b.TestButton);
        Wire(r.HeroButton, b.OpenHeroWindow);
        Wire(heroClose, b.CloseHeroWindow);
        Wire(searchOpen, b.OpenSearchHeroWindow);
        Wire(search, b.SearchHero);
        Wire(searchClose, b.CloseSearchHeroWindow);
        Wire(newHero, b.OpenNewHeroWindow);
        Wire(newHeroClose, b.CloseNewHeroWindow);
        Wire(r.CollectButton, b.CollectGet);
        Wire(r.CollectCloseButton, b.CloseCollectWindow);
        Wire(infoClose, b.CloseInfoWindow);
        Wire(skinOpen, b.CreateSkinWindow);
        Wire(r.SwapButton, menu.SwapStatus);
        Wire(r.SwapTierButton, menu.SwapTier);
        Wire(r.BanBuyButton, b.HeroBuy);
        Wire(heroYes, b.HeroConfirmYes);
        Wire(heroNo, b.HeroConfirmNo);
        Wire(skinClose, b.CloseSkinWindow);
        Wire(r.DeadSkin, b.PlayerDeadAudio);
        Wire(r.BuySkin, b.SkinBuy);
        Wire(r.ShopButton, b.OpenShopWindow);
        Wire(r.CloseShopButton, b.CloseShopWindow);
        Wire(r.ShopZhiShouButton, b.ShopZhiShouClick);
        Wire(r.ShopDuoBaoButton, b.ShopDuoBaoClick);
        Wire(r.ShopXianShiButton, b.ShopXianShiClick);
        Wire(r.ShopRareButton, b.ShopRareClick);
        Wire(r.ShopSkinDuoBao, b.ShopSkinDuoBaoClick);
        Wire(r.ShopSkinXianShi, b.ShopSkinXianShiClick);
        Wire(r.ShopDuoBaoOneButton, b.DuoBaoOne);
        Wire(r.ShopDuoBaoFiveButton, b.DuoBaoFive);
        Wire(skinOne, b.SkinOne);
        Wire(skinFive, b.SkinFive);
        Wire(r.ShopConfirmYesButton, b.ShopConfirmYes);
        Wire(r.ShopConfirmNoButton, b.ShopConfirmNo);
        Wire(ban, b.OpenBanHeroWindow);
        Wire(banClose, b.CloseBanHeroWindow);

        foreach (Component window in new Component[] { r.RoomWindow.transform, r.StandardGameWindow, r.PiPeiWindow, r.PiPeiTip,
            r.FriendWindow.transform, r.InviteWindow.transform, r.ReheadWindow, r.TipWindow.transform, r.PrizeWindow, r.HeroGetWindow,
            r.AlertWindow, r.HeroWindow, r.SearchHeroWindow, r.NewHeroWindow, r.HeroContent, r.NewHeroGroup, r.CollectWindow.transform,
            r.BanWindow.transform, r.HeroConfirm.transform, r.SkinWindow.transform, r.SkinSkill, r.ShopWindow, r.ShopConfirm.transform,
            r.BanHeroWindow })
        {
            window.gameObject.SetActive(false);
        }
    }

    private static void BuildSingle()
    {
        GameObject canvas = new GameObject("Canvas", typeof(Canvas), typeof(SingleManager), typeof(SingleReference), typeof(ButtonSingle));
        SingleReference r = canvas.GetComponent<SingleReference>();
        ButtonSingle b = canvas.GetComponent<ButtonSingle>();
        r.Canvas = canvas.GetComponent<Canvas>();
        // Lists the scene file keeps empty for Awake to fill.
        r.Head = new List<Sprite>();
        r.NotGoX = new List<float>();
        r.NotGoY = new List<float>();
        r.NPCX = new List<float>();
        r.NPCY = new List<float>();
        r.NPCFace = new List<FaceTo>();
        SceneManager.FillReferences(canvas);
        PlayerParts(r.PlayerPrefab, r.EquipPlayer, r.RongHePlayer);

        // The map: Back scrolls under the actor and holds Back2, the NPCs (each standing on a NotGo
        // area) and a wall. The walk starts at (0, 0) facing down, toward NPC 1.
        Under(r.Back, r.Back2);
        Under(r.ActorMain, r.Actor);
        Button npc1 = MapPart(r.Back2, "NPC1", "NPC", 0, -100, FaceTo.Up, 1).gameObject.AddComponent<Button>();
        MapPart(r.Back2, "NPC2", "NPC", 250, 0, FaceTo.Left, 2);
        MapPart(r.Back2, "NPC3", "NPC", 0, 250, FaceTo.Down, 3);
        MapPart(r.Back2, "Wall", "NotGo", -300, 0, FaceTo.Down, 0);
        Under(r.OpMain, r.LeftOp, r.RightOp);
        Button equip = NewButton("EquipButton", r.OpMain), ronghe = NewButton("RongHeOpenButton", r.OpMain), exit = NewButton("ExitButton", r.OpMain);

        // Speech, answers, prizes, the hero choice, tips; the mask until the map state arrives.
        Under(r.SayObj.transform, r.SayFace, r.LongText, r.ShortText, r.SayConfirm);
        UnityAction[] answers = { b.Select1, b.Select2, b.Select3 };
        for (int i = 0; i < 3; i++)
        {
            Button answer = NewButton("Select" + (i + 1), r.SelectGroup.transform);
            Labelled(answer);
            Wire(answer, answers[i]);
        }
        Under(r.PrizeWindow.transform, r.PrizeTip, r.PrizeListObj);
        Button prizeClose = NewButton("ClosePrizeButton", r.PrizeWindow.transform);
        for (int i = 1; i <= 4; i++)
        {
            new GameObject(i.ToString(), typeof(Image)).transform.SetParent(r.PrizeListObj, false);
        }
        new GameObject("Text", typeof(TextMeshProUGUI)).transform.SetParent(r.PrizeListObj.Find("4"), false);
        Under(r.ChooseHeroWindow.transform, r.HeroTip, r.HeroListObj);
        Button choose = NewButton("ConfirmChooseButton", r.ChooseHeroWindow.transform);
        Under(r.TipWindow.transform, r.TipWindowSW, r.TipWindowButton);
        Under(r.TipWindowSW.transform, r.TipWindowContent);
        Under(r.TipWindowContent, r.TipWindowText);
        Button maskExit = NewButton("MaskExitButton", r.Mask.transform);
        r.CoinText.text = "0";

        // Equipment (E1-E5) and the bag (1-20), the fusion window's bag and its two picks, the
        // shop's three goods (each E1 with its label and info) and the equipment it shows.
        Under(r.EquipWindow, r.EquipParent, r.ItemParent, r.EquipPlayer, r.EquipTitle, r.EquipTipWindowSW);
        Under(r.EquipTipWindowSW.transform, r.EquipTipWindowContent);
        Under(r.EquipTipWindowContent, r.EquipTipWindowText);
        Button equipClose = NewButton("CloseEquipButton", r.EquipWindow);
        Under(r.RongHeWindow, r.RongHe1, r.RongHe2, r.RongHePlayer, r.RongHeParent, r.RongHeButton);
        Button rongheClose = NewButton("CloseRongHeButton", r.RongHeWindow);
        foreach (ItemSlot pick in new[] { r.RongHe1, r.RongHe2 })
        {
            pick.gameObject.AddComponent<Image>();
            pick.IsRongHe = 2;
        }
        for (int i = 1; i <= 20; i++)
        {
            new GameObject(i.ToString(), typeof(Image), typeof(ItemSlot)).transform.SetParent(r.ItemParent, false);
            Transform slot = new GameObject(i.ToString(), typeof(Image), typeof(ItemSlot)).transform;
            slot.SetParent(r.RongHeParent, false);
            slot.GetComponent<ItemSlot>().IsRongHe = 1;
        }
        List<EquipSlot> selects = new List<EquipSlot>();
        for (int i = 1; i <= 5; i++)
        {
            selects.Add(new GameObject("E" + i, typeof(Image), typeof(EquipSlot)).GetComponent<EquipSlot>());
            selects[i - 1].transform.SetParent(r.EquipParent, false);
            new GameObject(i.ToString(), typeof(Image)).transform.SetParent(r.ShopEquipList, false);
        }
        Under(r.ShopWindow, r.ShopItemList, r.ShopEquipList, r.BuyConfirm);
        Button cancelBuy = NewButton("CancelBuyButton", r.ShopWindow);
        r.ShopItemLable = new TextMeshProUGUI[3];
        r.ShopWindowText = new TextMeshProUGUI[3];
        r.ShopWindowContent = new RectTransform[3];
        r.ShopWindowSW = new ScrollRect[3];
        for (int i = 0; i < 3; i++)
        {
            Transform goods = new GameObject((i + 1).ToString()).transform;
            goods.SetParent(r.ShopItemList, false);
            EquipSlot slot = new GameObject("E1", typeof(Image), typeof(EquipSlot)).GetComponent<EquipSlot>();
            slot.IsShop = true;
            selects.Add(slot);
            r.ShopItemLable[i] = new GameObject("Label", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            r.ShopWindowSW[i] = new GameObject("Info", typeof(ScrollRect)).GetComponent<ScrollRect>();
            r.ShopWindowContent[i] = new GameObject("Content").GetComponent<RectTransform>();
            r.ShopWindowText[i] = new GameObject("Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            Under(goods, slot, r.ShopItemLable[i], r.ShopWindowSW[i]);
            Under(r.ShopWindowSW[i].transform, r.ShopWindowContent[i]);
            Under(r.ShopWindowContent[i], r.ShopWindowText[i]);
        }
        // The parts made here get their own fields (an NPC's Image and Name, a slot's Select).
        SceneManager.FillReferences(canvas);
        foreach (EquipSlot slot in selects)
        {
            slot.Select.SetActive(false);
        }

        Wire(r.RightOp, b.ActionButton);
        Wire(npc1, b.NPC1);
        Wire(r.SayConfirm, b.ConfirmSay);
        Wire(choose, b.ConfirmChoose);
        Wire(r.BuyConfirm, b.ConfirmBuy);
        Wire(cancelBuy, b.CancelBuy);
        Wire(equip, b.OpenEquipWindow);
        Wire(equipClose, b.CloseEquipWindow);
        Wire(ronghe, b.OpenRongHeWindow);
        Wire(rongheClose, b.CloseRongHeWindwo);
        Wire(r.RongHeButton, b.RongHe);
        Wire(r.TipWindowButton, b.CloseTipWindow);
        Wire(prizeClose, b.ClosePrizeWindow);
        Wire(exit, b.Exit);
        Wire(maskExit, canvas.GetComponent<SingleManager>().Exit);

        // The equipment and fusion windows stay open until the map state arrives (SingleManager.Start).
        foreach (GameObject window in new[] { r.SayObj, r.SelectGroup, r.PrizeWindow, r.ChooseHeroWindow, r.TipWindow, r.ShopWindow.gameObject })
        {
            window.SetActive(false);
        }
    }

    /// <summary>An object of the map at X Y in Back2, tagged NPC (with its place, its facing and a NotGo area under it) or NotGo.</summary>
    private static Transform MapPart(Transform back2, string name, string tag, float x, float y, FaceTo face, short pos)
    {
        GameObject part = new GameObject(name);
        part.transform.tag = tag;
        part.transform.SetParent(back2, false);
        part.transform.localPosition = new Vector3(x, y, 0);
        if (tag == "NPC")
        {
            NPC npc = part.AddComponent<NPC>();
            npc.FaceTo = face;
            npc.Pos = pos;
            GameObject notGo = new GameObject("NotGo");
            notGo.transform.tag = "NotGo";
            notGo.transform.SetParent(part.transform, false);
        }
        return part.transform;
    }

    /// <summary>
    /// The parts of a player card that Player and the menus find by name: five HP pips, five equip
    /// and disabled-equip slots (each with Text and Num), four judge icons, four skill words, and
    /// the HP back, tier badge and its back.
    /// </summary>
    private static void PlayerParts(params Player[] players)
    {
        foreach (Player p in players)
        {
            for (int i = 1; i <= 5; i++)
            {
                new GameObject("hp" + i, typeof(Image)).transform.SetParent(p.m_HpList.transform, false);
                foreach (Transform list in new[] { p.m_EquipList, p.m_DEquipList })
                {
                    Transform slot = new GameObject(i.ToString(), typeof(Image)).transform;
                    slot.SetParent(list, false);
                    new GameObject("Text", typeof(TextMeshProUGUI)).transform.SetParent(slot, false);
                    new GameObject("Num", typeof(TextMeshProUGUI)).transform.SetParent(slot, false);
                }
            }
            for (int i = 1; i <= 4; i++)
            {
                new GameObject(i.ToString(), typeof(Image)).transform.SetParent(p.m_JudgeList, false);
                new GameObject("Word" + i, typeof(TextMeshProUGUI)).transform.SetParent(p.m_SkillWord, false);
            }
            foreach (string part in new[] { "HpBack", "Tier", "TierBack" })
            {
                new GameObject(part, typeof(Image)).transform.SetParent(p.transform, false);
            }
        }
    }

    /// <summary>A tab: a GameButton with the Image whose sprite shows whether it is the one chosen.</summary>
    private static GameButton NewTab(string name, Transform parent)
    {
        GameObject tab = new GameObject(name, typeof(Image), typeof(GameButton));
        tab.transform.SetParent(parent, false);
        return tab.GetComponent<GameButton>();
    }

    /// <summary>Buttons whose caption is their child Text (tabs and skill buttons); a tab also shows its state in an Image.</summary>
    private static void Labelled(params Button[] buttons)
    {
        foreach (Button button in buttons)
        {
            if (button.GetComponent<Image>() == null) button.gameObject.AddComponent<Image>();
            new GameObject("Text", typeof(TextMeshProUGUI)).transform.SetParent(button.transform, false);
        }
    }

    /// <summary>A group of hero cards: Label/Name, the List of cards and, in the catalogue, the collection Price button.</summary>
    private static void Group(Transform group, bool price)
    {
        Transform label = new GameObject("Label").transform;
        label.SetParent(group, false);
        new GameObject("Name", typeof(TextMeshProUGUI)).transform.SetParent(label, false);
        new GameObject("List").transform.SetParent(group, false);
        if (price) Labelled(NewTab("Price", group));
    }

    private static void Options(TMP_Dropdown dropdown, params string[] options)
    {
        foreach (string option in options)
        {
            dropdown.options.Add(new TMP_Dropdown.OptionData { text = option });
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
