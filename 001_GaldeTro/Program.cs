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
        // Array.IndexOf gives -1 when a flag is absent, and then the default is used. For args {
        // "--data", "saves" }, data is 0 and the folder is args[1], "saves".
        int data = Array.IndexOf(args, "--data");
        int update = Array.IndexOf(args, "--update");
        // --local is only a presence flag and takes no value. The update source stays null unless
        // --update is given.
        Start(data >= 0 ? args[data + 1] : Path.Combine(AppContext.BaseDirectory, "data"), Array.IndexOf(args, "--local") >= 0,
            update >= 0 ? args[update + 1] : null);
        // Start has already loaded the first scene by the time the console loop begins, so the
        // loop drives a scene that is already built.
        ConsoleInput.Run(Console.In);
    }

    /// <summary>
    /// Start is public and update defaults to null, so a caller can set up the host without going
    /// through Main or giving an update source.
    /// </summary>
    public static void Start(string data, bool local, string update = null)
    {
        // The same folder is passed as both data paths that the host takes.
        Application.SetDataPaths(data, data);
        // Every name must be registered before LoadScene runs at the end of Start, and the strings
        // must match the names later passed to LoadScene.
        SceneManager.Register("Load", BuildLoad);
        SceneManager.Register("Login", BuildLogin);
        SceneManager.Register("Menu", BuildMenu);
        SceneManager.Register("Game", BuildGame);
        SceneManager.Register("Single", BuildSingle);

        // GameManager keeps its object across scenes, and with it the other components here.
        GameObject host = new GameObject("GameManager");
        // Exactly one of TestSystem or GameManager is added, chosen by the type passed to
        // AddComponent. Both go on the object that the comment above says survives scene changes.
        host.AddComponent(local ? typeof(TestSystem) : typeof(GameManager));
        host.AddComponent<Client>();
        // Only trailing slashes are cut, so "updates//" becomes "updates". A null source stays
        // null because of the ?. operator.
        host.AddComponent<LoadManager>().updateSource = update?.TrimEnd('/');
        host.AddComponent<AudioPlayer>();
        host.AddComponent<HeroManager>();
        // The first scene loads only after every host component exists, because BuildLoad reads
        // LoadManager.Instance as soon as it runs.
        SceneManager.LoadScene("Load");
    }

    /// <summary>
    /// Builds the loading screen and hands its parts both to SystemLoad and to the LoadManager that
    /// lives across scenes.
    /// </summary>
    private static void BuildLoad()
    {
        // SystemLoad's tip, retry and progress are the Refer's text, retry button and bar.
        GameObject canvas = new GameObject("Canvas", typeof(LoadScene.Refer));
        // The Refer fields are read only after FillReferences has run on the canvas, so this call
        // must come first.
        SceneManager.FillReferences(canvas);
        LoadScene.Refer refer = canvas.GetComponent<LoadScene.Refer>();
        // SystemLoad is added after FillReferences and gets its three parts set by hand from the
        // Refer.
        SystemLoad load = canvas.AddComponent<SystemLoad>();
        load.loadTipText = refer.LoadText;
        load.m_Retry = refer.RetryButton;
        load.m_Progress = refer.ProgressBar;
        // This reaches the LoadManager that Start put on the host object, so the loading scene
        // writes into state that outlives it.
        LoadManager manager = LoadManager.Instance;
        manager.systemLoad = load;
        manager.refer = refer;
        // Retry and the two download answers call LoadManager methods rather than SystemLoad
        // methods.
        Wire(refer.RetryButton, manager.Retry);
        Wire(refer.DownloadYesButton, manager.DownloadYes);
        Wire(refer.DownloadCancelButton, manager.DownloadCancel);
        // InitText is a text component, so its transform is what goes into the Component array.
        // Deactivating each entry's game object hides all four at start.
        foreach (Component c in new Component[] { refer.RetryButton, refer.DownloadYesButton, refer.DownloadCancelButton, refer.InitText.transform })
        {
            c.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the login scene: a looping background video, the account windows nested under their
    /// parents, the button wiring, and then every window hidden.
    /// </summary>
    private static void BuildLogin()
    {
        GameObject canvas = new GameObject("Canvas", typeof(SystemLogin));
        // The background video: VideoPrepare loops the clip without a seam by switching its two
        // players; the first plays, the second waits aside.
        VideoPrepare background = new GameObject("Background", typeof(VideoPrepare)).GetComponent<VideoPrepare>();
        // Two players make up the pair that VideoPrepare switches between.
        background.player = new[] { new GameObject("player0", typeof(VideoPlayer)).GetComponent<VideoPlayer>(),
            new GameObject("player1", typeof(VideoPlayer)).GetComponent<VideoPlayer>() };
        // Background goes under the canvas, and both players go under Background.
        Under(canvas.transform, background);
        Under(background.transform, background.player);
        // Both players receive this same clip object.
        VideoClip clip = new VideoClip(150);
        foreach (VideoPlayer player in background.player)
        {
            player.clip = clip;
        }
        // Only the first player is started here.
        background.player[0].Play();
        background.player[1].transform.localPosition = new Vector3(100, 100, 0);
        // FillReferences runs after the video objects exist, and the login fields below are read
        // only after it.
        SceneManager.FillReferences(canvas);
        SystemLogin login = canvas.GetComponent<SystemLogin>();
        // b and setting are short names for the two components whose fields and handlers take up
        // the rest of this builder.
        ButtonLogin b = login.m_ButtonLogin;
        ButtonSettingLogin setting = login.m_ButtonSetting;

        // Each window holds its fields and buttons, as in the scene.
        Under(b.m_loginWindow, b.m_Account, b.m_Password, b.m_accountTiptext, b.m_passwordTiptext, b.m_loginGameButton,
            b.m_closeLoginTable, b.m_RegisterWindowButton, b.m_ResetWindowButton, b.m_FindWindowButton);
        // The register window holds its four inputs, their four tip texts, the verify and register
        // buttons, its close button and its contact button.
        Under(b.m_registerWindow, b.m_Register_Account, b.m_Register_Password, b.m_Register_Email, b.m_Register_Verify,
            b.m_registerAccountTiptext, b.m_registerPasswordTiptext, b.m_registerEmailTiptext, b.m_registerVerifyTiptext,
            b.m_SendVerifyButton, b.m_RegisterButton, b.m_closeRegisterTable, b.m_ContactRegister);
        // The reset window holds the account, the old and new passwords, their tips, and the reset
        // and close buttons.
        Under(b.m_resetWindow, b.m_Reset_Account, b.m_Reset_OldPwd, b.m_Reset_NewPwd, b.m_resetAccountTiptext,
            b.m_resetOldPwdTiptext, b.m_resetNewPwdTiptext, b.m_ResetButton, b.m_closeResetTable);
        // The find window holds the email, code and password inputs, their tips, the send, detect
        // and reset buttons, the close button, the account display and the contact button.
        Under(b.m_findWindow, b.m_Find_Email, b.m_Find_Verify, b.m_Find_Password, b.m_findEmailTiptext, b.m_findVerifyTiptext,
            b.m_findPasswordTiptext, b.m_findSendVerifyButton, b.m_DetectAccountButton, b.m_findResetButton, b.m_closeFindTable,
            b.m_findAccount, b.m_ContactFind);
        // setting is a component, so its whole object moves under the setting window together with
        // the FPS dropdown and the version text.
        Under(b.m_SettingWindow, b.m_FPSSetting, b.m_closeSettingButton, setting, login.m_SettingVersion);
        // The news nests three deep: NewsWindow, then News, then NewsContent, then NewsText.
        Under(b.m_NewsWindow, login.m_News, b.m_closeNewsButton);
        Under(login.m_News.transform, login.m_NewsContent);
        Under(login.m_NewsContent, b.m_NewsText);
        // The verify window holds the question and the answer field that is read through onEndEdit
        // further down.
        Under(b.m_Verify.transform, b.m_VerifyQuestion, b.m_Answer);
        Under(b.m_RenameChildWindow.transform, b.m_NameInput, b.m_RenameRequestButton);
        // RenameChildWindow, which holds the name input and the request button, sits inside
        // RenameWindow next to the contact child window.
        Under(b.m_RenameWindow.transform, b.m_RenameChildWindow.transform, b.m_ContactChildWindow.transform);
        // The rename button sits inside the login success panel, so it shows only while that panel
        // is active.
        Under(login.m_LoginSuccess.transform, login.m_NameText, b.m_RenameButton);
        Under(login.m_Tip.transform, login.m_TipText);
        Under(login.m_LoadingMask.transform, login.m_Circle);
        // Each window is parented under the canvas after its children were put inside it.
        // SetParent with false keeps local positions, so this order does not move anything.
        Under(canvas.transform, b.m_loginButton, b.m_SettingButton, b.m_NewsButton, b.m_loginWindow, b.m_registerWindow,
            b.m_resetWindow, b.m_findWindow, b.m_SettingWindow, b.m_NewsWindow, b.m_Verify.transform, b.m_RenameWindow.transform);
        login.m_NameText.text = "点击右方自定义id";
        // The options are appended in this order, so dropdown index 0 is "30" and index 3 is
        // "120".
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
        // Both contact buttons, one in the register window and one in the find window, call the
        // same Contact handler.
        Wire(b.m_ContactFind, b.Contact);
        // Exit and Logout live on the ButtonSettingLogin component, not on ButtonLogin.
        Wire(setting.m_Exit, setting.Exit);
        Wire(setting.m_Logout, setting.Logout);
        // The button is created and wired in one step. As a child of LoginSuccess, it shows and
        // hides with that panel.
        Wire(NewButton("m_EnterGameButton", login.m_LoginSuccess.transform), b.EnterGame);
        // The rename window's close button is made here as a direct child of RenameWindow.
        Wire(NewButton("m_CloseRenameButton", b.m_RenameWindow.transform), b.CloseRenameWindow);
        // The submitted string is ignored. SetAnswer is called with no arguments each time editing
        // ends.
        b.m_Answer.onEndEdit.AddListener(answer => b.SetAnswer());

        // Windows are hidden only after they are wired, so the listeners stay attached while the
        // windows are inactive. Transforms stand in for the GameObject-typed fields in this
        // Component list.
        foreach (Component window in new Component[] { b.m_loginWindow, b.m_registerWindow, b.m_resetWindow, b.m_findWindow,
            b.m_SettingWindow, b.m_NewsWindow, login.m_Tip.transform, login.m_LoginSuccess.transform, login.m_LoadingMask.transform,
            b.m_Verify.transform, b.m_RenameWindow.transform })
        {
            window.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the menu scene: the room seats, the player cards, then one group of windows after
    /// another, the wiring, and finally hiding every window.
    /// </summary>
    private static void BuildMenu()
    {
        // All six components share the canvas object, so every GetComponent below reads from that
        // one object.
        GameObject canvas = new GameObject("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(SystemMenu), typeof(ButtonMenu),
            typeof(ReferenceMenu), typeof(SkillManager));
        ReferenceMenu r = canvas.GetComponent<ReferenceMenu>();
        ButtonMenu b = canvas.GetComponent<ButtonMenu>();
        SystemMenu menu = canvas.GetComponent<SystemMenu>();
        Transform t = canvas.transform;
        r.Canvas = canvas.GetComponent<Canvas>();
        // The seat list and its eight MenuPlayer seats, Seat0 to Seat7, are created before
        // FillReferences runs.
        r.RoomPlayerList = new GameObject("RoomPlayerList").transform;
        for (int i = 0; i < 8; i++)
        {
            new GameObject("Seat" + i, typeof(MenuPlayer)).transform.SetParent(r.RoomPlayerList, false);
        }
        SceneManager.FillReferences(canvas);
        // The player prefab gets its named parts here. It is then cloned for the drawn-hero
        // window, so the clones carry these parts too.
        PlayerParts(r.PlayerPrefab, r.BanHero, r.CollectPlayer);
        // The card last clicked: none yet.
        b.ClickPlayer.gameObject.SetActive(false);
        // The object is deactivated before Destroy, because Unity defers destruction to the end of
        // the frame. The field is then nulled so nothing points at the destroyed object.
        UnityEngine.Object.Destroy(b.ClickPlayer.gameObject);
        b.ClickPlayer = null;

        // The main screen.
        Button friend = NewButton("FriendButton", t), pipei = NewButton("PiPeiOpenButton", t), ban = NewButton("BanHeroButton", t),
            map = NewButton("ZhengZhanButton", t), exit = NewButton("ExitButton", t), test = NewButton("TestButton", t),
            moneyTip = NewButton("MoneyTipButton", t), baoheTip = NewButton("BaoHeTipButton", t);
        // The alert text goes inside the alert window, which is hidden at the end.
        Under(r.AlertWindow, r.AlertText);

        // The custom room: its settings, then the room itself with its eight seats.
        Under(r.StandardGameWindow, r.StandardMode, r.StandardTime, r.TierSelect, r.EnableBCPile, r.RoomInput, r.RoomIdTip,
            r.CreateEnterRoom, r.CloseStandardGame);
        // The fast-enter button is made inside the custom-room settings window, so it is hidden
        // along with that window.
        Button fast = NewButton("FastEnterButton", r.StandardGameWindow);
        // Mode indices follow this order, so index 0 is "2V2" and index 4 is the last entry.
        Options(r.StandardMode, "2V2", "斗地主", "挑战", "五人身份", "八人身份");
        Options(r.StandardTime, "15秒", "20秒", "30秒", "45秒", "60秒");
        // Seven tiers are listed, C at index 0 through SSS at index 6.
        Options(r.TierSelect, "C", "B", "A", "S", "SS", "SSR", "SSS");
        // The pile toggle starts on.
        r.EnableBCPile.isOn = true;
        Under(r.RoomWindow.transform, r.RoomId, r.RoomMode, r.RoomTime, r.RoomTier, r.RoomPile, r.RoomPlayerList, r.RoomStartButton,
            r.LeaveRoomButton);
        // The start button's caption text is nested inside the button itself.
        Under(r.RoomStartButton.transform, r.RoomStartButtonText);

        // Matchmaking: toggles 0-2 the modes, 3-9 the tiers C to SSS, 10-11 the pile, 12 one more.
        Under(r.PiPeiWindow, r.PiPeiText, r.PiPeiButton, r.PiPeiTip);
        // The matchmaking window's close button is made here. It is wired later to
        // ClosePiPeiButton.
        Button pipeiClose = NewButton("ClosePiPeiButton", r.PiPeiWindow);
        // The array is created here, so its 13 toggles are whatever this loop makes, named PiPei0
        // to PiPei12.
        r.PiPeiParam = new Toggle[13];
        for (int i = 0; i < 13; i++)
        {
            r.PiPeiParam[i] = new GameObject("PiPei" + i, typeof(Toggle)).GetComponent<Toggle>();
            r.PiPeiParam[i].transform.SetParent(r.PiPeiWindow, false);
            // Switched on at start are toggle 0 (the first mode), toggles 3 to 5 (tiers C, B and
            // A) and toggle 10 (the first pile choice). For example, i = 4 is on, while i = 6 and
            // i = 11 are off.
            r.PiPeiParam[i].isOn = i == 0 || (i >= 3 && i <= 5) || i == 10;
        }

        // Friends and invites.
        Under(r.FriendWindow.transform, r.FriendSW, r.AddFriendInput, r.AddFriendButton);
        // FriendContent nests inside the friend scroll view, which sits in the friend window.
        Under(r.FriendSW.transform, r.FriendContent);
        Button friendClose = NewButton("CloseFriendButton", r.FriendWindow.transform);
        // The confirm prefab gets two tabs, named "1" and "2", each an Image together with a
        // GameButton.
        NewTab("1", r.ConfirmPrefab);
        NewTab("2", r.ConfirmPrefab);
        Under(r.InviteWindow.transform, r.InviteTitle, r.InviteMode, r.InviteTier, r.InviteTime, r.InvitePile);
        // The yes and no buttons go inside the invite window.
        Button inviteYes = NewButton("InviteYesButton", r.InviteWindow.transform), inviteNo = NewButton("InviteNoButton", r.InviteWindow.transform);

        // Avatars: slot 0 is the Head button, HeadManager clones the other nine into the list.
        Under(r.ReheadWindow, r.HeadManager.m_List, r.CloseReheadButton);
        // Head goes inside m_List, the list that sits in the avatar window.
        Under(r.HeadManager.m_List, r.HeadManager.Head);
        // An Image is added to Head's object so that Head has a picture.
        r.HeadManager.Head.gameObject.AddComponent<Image>();

        // Tips, prizes, the drawn heroes.
        Under(r.TipWindow.transform, r.TipWindowSW, r.CloseTipWindowButton);
        Under(r.TipWindowSW.transform, r.TipWindowContent);
        Under(r.TipWindowContent, r.TipWindowText);
        // The prize window holds its image, number text, tip text, the prize group and its close
        // button.
        Under(r.PrizeWindow, r.PrizeWindowImage, r.PrizeWindowNumText, r.PrizeWindowTipText, r.PrizeGroup, r.ClosePrizeButton);
        // The group gets ten children named "1" to "10". Children 1 to 5 are Images and 6 to 10
        // are texts, so "3" is an Image and "8" is a text.
        for (int i = 1; i <= 10; i++)
        {
            new GameObject(i.ToString(), i <= 5 ? typeof(Image) : typeof(TextMeshProUGUI)).transform.SetParent(r.PrizeGroup, false);
        }
        // Six clones of the player prefab, named "0" to "5", go into the drawn-hero window. Each
        // gets a "repeat" object holding a Text.
        for (int i = 0; i < 6; i++)
        {
            Player get = UnityEngine.Object.Instantiate(r.PlayerPrefab, r.HeroGetWindow);
            get.name = i.ToString();
            Transform repeat = new GameObject("repeat").transform;
            repeat.SetParent(get.transform, false);
            new GameObject("Text", typeof(TextMeshProUGUI)).transform.SetParent(repeat, false);
        }
        // The close button for the drawn-hero window is made here.
        Button heroGetClose = NewButton("CloseHeroGetButton", r.HeroGetWindow);

        // The hero catalogue: pack tabs, column tabs, and one group per section of a column.
        Under(r.HeroWindow, r.PackageList, r.HeroWindowColumnList, r.HeroContentSR, r.HeroColumnSR, r.CacheList);
        // Package goes inside the pack list and HeroColumn goes inside the column list. Both are
        // labelled next.
        Under(r.PackageList, r.Package);
        Under(r.HeroWindowColumnList, r.HeroColumn);
        Under(r.HeroContentSR.transform, r.HeroWindowContentList);
        Under(r.HeroWindowContentList, r.HeroContent);
        // Each of the three gets a child Text, plus an Image if it has none.
        Labelled(r.Package, r.HeroColumn, r.BanPackage);
        // The catalogue's section template gets a Label/Name, a List and a Price tab. The new-hero
        // group further down gets no Price.
        Group(r.HeroContent, true);
        // The tier prefab gets a Num text.
        new GameObject("Num", typeof(TextMeshProUGUI)).transform.SetParent(r.AddTierPrefab, false);
        Button heroClose = NewButton("CloseHeroButton", r.HeroWindow), searchOpen = NewButton("SearchHeroButton", r.HeroWindow),
            newHero = NewButton("NewHeroButton", r.HeroWindow);
        // filters and modes are paired by index: FilterAll gives 0, FilterForms gives 3 and
        // FilterFree gives 11.
        string[] filters = { "FilterAll", "FilterOwned", "FilterNotOwned", "FilterForms", "FilterFree" };
        int[] modes = { 0, 1, 2, 3, 11 };
        for (int i = 0; i < filters.Length; i++)
        {
            // The mode is copied into a local inside the loop so that each lambda keeps its own
            // value. Lambdas that captured i itself would all see 5 once the loop ends.
            int mode = modes[i];
            Wire(NewButton(filters[i], r.HeroWindow), () => b.FilterHero(mode));
        }
        // The search window holds the input and a scroll view, and SearchHeroParent sits two
        // levels deeper.
        Under(r.SearchHeroWindow, r.SearchHeroInput, r.SeachHeroSW);
        Under(r.SeachHeroSW.transform, r.SearchHeroContentList);
        Under(r.SearchHeroContentList, r.SearchHeroParent);
        // The search and close buttons are made inside the search window.
        Button search = NewButton("SearchButton", r.SearchHeroWindow), searchClose = NewButton("CloseSearchHeroButton", r.SearchHeroWindow);
        Under(r.NewHeroWindow, r.NewHeroSR);
        Under(r.NewHeroSR.transform, r.NewHeroWindowContentList);
        // NewHeroContentList and NewHeroContent sit side by side in the content list, and
        // NewHeroGroup goes inside the first of them.
        Under(r.NewHeroWindowContentList, r.NewHeroContentList, r.NewHeroContent);
        Under(r.NewHeroContentList, r.NewHeroGroup);
        Group(r.NewHeroGroup, false);
        Button newHeroClose = NewButton("CloseNewHeroButton", r.NewHeroWindow);
        // The collect window holds its tip, a player card, the collect button and the close
        // button.
        Under(r.CollectWindow.transform, r.CollectTip, r.CollectPlayer, r.CollectButton, r.CollectCloseButton);

        // A hero's card, its skins and the purchase.
        Under(r.BanWindow.transform, r.BanName, r.BanHero, r.BanSW, r.Ban2V2, r.BanDouDiZhu, r.BanShenFen, r.BanZhengZhan, r.BanBuyButton,
            r.SwapButton, r.SwapTierButton, r.HeroInfoTier, r.TierList.transform);
        // Each of the four mode badges holds its text and its image.
        Under(r.Ban2V2.transform, r.Text2V2, r.Ban2V2Img);
        Under(r.BanDouDiZhu.transform, r.TextDouDiZhu, r.BanDouDiZhuImg);
        Under(r.BanShenFen.transform, r.TextShenFen, r.BanShenFenImg);
        Under(r.BanZhengZhan.transform, r.TextZhengZhan, r.BanZhengZhanImg);
        Under(r.BanSW.transform, r.BanContent);
        Under(r.BanContent, r.BanSkill);
        // The tier list groups the three per-mode tier displays.
        Under(r.TierList.transform, r.Tier2v2, r.TierDoudizhu, r.TierShenfen);
        // The price text and the coin icon sit inside the buy button.
        Under(r.BanBuyButton.transform, r.BanBuyPrice, r.BanBuyCoin);
        // The card window's close and skin buttons are made here.
        Button infoClose = NewButton("CloseInfoButton", r.BanWindow.transform), skinOpen = NewButton("SkinButton", r.BanWindow.transform);
        Under(r.HeroConfirm.transform, r.HeroConfirmText);
        // The yes and no buttons go inside the purchase confirm window.
        Button heroYes = NewButton("HeroConfirmYesButton", r.HeroConfirm.transform), heroNo = NewButton("HeroConfirmNoButton", r.HeroConfirm.transform);
        // The skin window holds the scroll view, the skill list, the skill template, the
        // death-sound button and the buy button.
        Under(r.SkinWindow.transform, r.SkinSW, r.SkinSkillList, r.SkinSkill, r.DeadSkin, r.BuySkin);
        Under(r.SkinSW.transform, r.SkinWindowContent);
        Under(r.SkinWindowContent, r.SkinList);
        Under(r.BuySkin.transform, r.BuySkinText);
        // The skill template gets its Text. It is hidden at the end together with the windows.
        Labelled(r.SkinSkill);
        Button skinClose = NewButton("CloseSkinButton", r.SkinWindow.transform);

        // The shop: six tabs, the goods with their prices, the draws.
        Under(r.ShopWindow, r.ShopZhiShouButton, r.ShopDuoBaoButton, r.ShopXianShiButton, r.ShopRareButton, r.ShopSkinDuoBao,
            r.ShopSkinXianShi, r.CloseShopButton, r.ShopMoneyCount, r.ShopMintCount, r.ShopGemCount, r.ShopBuyContent.transform,
            r.ShopDuoBaoContent.transform, r.ShopSkinDuoBaoContent.transform, r.ShopConfirm.transform);
        // The buy content nests a scroll rect, then a content list, then ShopList and PriceList.
        Under(r.ShopBuyContent.transform, r.ShopContentSR);
        Under(r.ShopContentSR.transform, r.ShopContentList);
        Under(r.ShopContentList, r.ShopList, r.PriceList);
        Under(r.PriceList, r.PriceDisplay);
        // The price template gets a GameButton and an Image child, and that Image holds a Text.
        r.PriceDisplay.gameObject.AddComponent<GameButton>();
        Transform priceImage = new GameObject("Image", typeof(Image)).transform;
        priceImage.SetParent(r.PriceDisplay, false);
        new GameObject("Text", typeof(TextMeshProUGUI)).transform.SetParent(priceImage, false);
        Under(r.ShopDuoBaoContent.transform, r.ShopDuoBaoOneButton, r.ShopDuoBaoFiveButton);
        // The one-draw and five-draw skin buttons are made inside the skin draw content.
        Button skinOne = NewButton("SkinOneButton", r.ShopSkinDuoBaoContent.transform), skinFive = NewButton("SkinFiveButton", r.ShopSkinDuoBaoContent.transform);
        Under(r.ShopConfirm.transform, r.ShopConfirmText, r.ShopConfirmYesButton, r.ShopConfirmNoButton);
        // The gem and mint tip buttons sit in the shop window itself.
        Button gemTip = NewButton("GemTipButton", r.ShopWindow), mintTip = NewButton("MintTipButton", r.ShopWindow);
        // Each of the six shop tabs gets an Image.
        foreach (Button tab in new[] { r.ShopZhiShouButton, r.ShopDuoBaoButton, r.ShopXianShiButton, r.ShopRareButton, r.ShopSkinDuoBao, r.ShopSkinXianShi })
        {
            tab.gameObject.AddComponent<Image>();
        }

        // Bans: pack tabs, tier tabs named and captioned as Core.TierTrans names them, mode tabs named by ban mode and captioned with it.
        Under(r.BanHeroWindow, r.BanWindowPackList, r.BanTierList.transform, r.BanWindowModeList, r.BanWindowSR);
        // The tier column list goes inside the ban tier list.
        Under(r.BanTierList.transform, r.BanWindowColumnList);
        Under(r.BanWindowPackList, r.BanPackage);
        Under(r.BanWindowSR.transform, r.BanWindowContent);
        // The tier value steps up by one from Tier.C to Tier.SSS. Each tab's object name and
        // caption are the same Core.TierTrans string.
        for (Tier tier = Tier.C; tier <= Tier.SSS; tier++)
        {
            Caption(NewTab(Core.TierTrans(tier), r.BanWindowColumnList), Core.TierTrans(tier));
        }
        string[] banModes = { "2V2", "斗地主", "身份", "个战" };
        // Mode tabs are named "0" to "3" and captioned in array order, so tab "1" shows the second
        // entry.
        for (int i = 0; i < 4; i++)
        {
            Caption(NewTab(i.ToString(), r.BanWindowModeList), banModes[i]);
        }
        // The close and tip buttons go in the bans window.
        Button banClose = NewButton("CloseBanHeroButton", r.BanHeroWindow), banTip = NewButton("BanTipButton", r.BanHeroWindow);

        // Buttons from the scene's references and buttons made above are wired alike. Most go to
        // ButtonMenu handlers.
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
        // Both swap buttons call SystemMenu methods rather than ButtonMenu ones.
        Wire(r.SwapButton, menu.SwapStatus);
        Wire(r.SwapTierButton, menu.SwapTier);
        Wire(r.BanBuyButton, b.HeroBuy);
        Wire(heroYes, b.HeroConfirmYes);
        Wire(heroNo, b.HeroConfirmNo);
        Wire(skinClose, b.CloseSkinWindow);
        // The death-sound button plays audio through ButtonMenu.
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

        // Templates such as HeroContent, NewHeroGroup and SkinSkill are hidden along with the
        // windows.
        foreach (Component window in new Component[] { r.RoomWindow.transform, r.StandardGameWindow, r.PiPeiWindow, r.PiPeiTip,
            r.FriendWindow.transform, r.InviteWindow.transform, r.ReheadWindow, r.TipWindow.transform, r.PrizeWindow, r.HeroGetWindow,
            r.AlertWindow, r.HeroWindow, r.SearchHeroWindow, r.NewHeroWindow, r.HeroContent, r.NewHeroGroup, r.CollectWindow.transform,
            r.BanWindow.transform, r.HeroConfirm.transform, r.SkinWindow.transform, r.SkinSkill, r.ShopWindow, r.ShopConfirm.transform,
            r.BanHeroWindow })
        {
            // This runs after all wiring, so the hidden windows keep their listeners.
            window.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the game scene: pools, side panel and sort groups, the templates, the table, the
    /// server windows, the wiring, and then hiding or parking the windows.
    /// </summary>
    private static void BuildGame()
    {
        // Eleven components share the canvas, so every GetComponent below reads that one object.
        GameObject canvas = new GameObject("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(SystemGame), typeof(Room), typeof(Window),
            typeof(CardManager), typeof(SkillManager), typeof(ButtonGame), typeof(ReferenceGame), typeof(ReferenceSeGame), typeof(AnimManager));
        Transform t = canvas.transform;
        SystemGame game = canvas.GetComponent<SystemGame>();
        ReferenceGame r = canvas.GetComponent<ReferenceGame>();
        ButtonGame b = canvas.GetComponent<ButtonGame>();
        Window w = canvas.GetComponent<Window>();
        Room room = canvas.GetComponent<Room>();
        r.Canvas = canvas.GetComponent<Canvas>();
        // The card pool, the side panel (set-aside cards and statuses per seat) that slides in from
        // the left, and the four groups of the sort window.
        new GameObject("Cache", typeof(Cache)).transform.SetParent(t, false);
        // The side panel is made before FillReferences so that it can be referenced alongside the
        // other parts.
        ExtraInfoWindow extra = new GameObject("m_ExtraInfoWindow", typeof(ExtraInfoWindow)).GetComponent<ExtraInfoWindow>();
        extra.transform.SetParent(t, false);
        // x = -2100 puts the panel off to the left of the canvas.
        extra.transform.localPosition = new Vector3(-2100, 0, 0);
        b.m_ExtraInfoWindow = extra.transform;
        r.SortCardWindow = new GameObject("SortCardWindow").transform;
        r.SortCardWindow.SetParent(t, false);
        // This makes four groups, Sort1 to Sort4 at indices 0 to 3. Each holds an Image and a List
        // and records its index as a byte, so group Sort3 has Index 2.
        for (int i = 0; i < 4; i++)
        {
            GameObject group = new GameObject("Sort" + (i + 1), typeof(TextMeshProUGUI), typeof(SortList));
            group.transform.SetParent(r.SortCardWindow, false);
            new GameObject("Image", typeof(Image)).transform.SetParent(group.transform, false);
            new GameObject("List", typeof(CardList)).transform.SetParent(group.transform, false);
            r.SortWindowList[i] = group.transform;
            r.SortLists[i] = group.GetComponent<SortList>();
            r.SortLists[i].Index = (byte)i;
        }
        // FillReferences runs after the cache, the panel and the sort groups exist.
        SceneManager.FillReferences(canvas);
        CardManager cards = game.CardManager;
        // State the scene leaves empty: the player whose buff is being set, the card window open
        // and its confirm button, each card's list.
        Drop(game.SetBuffPlayer, w.Now, w.ConfirmButton);
        // Drop destroyed these objects, so the three fields are cleared to stop them pointing at
        // destroyed objects.
        game.SetBuffPlayer = null;
        w.Now = null;
        w.ConfirmButton = null;
        // The card prefab and the five judge and pin-dian cards all get their badge texts.
        CardParts(cards.CardPrefab, game.m_OriginJudge, game.m_JudgeCard, game.m_NormalJudgeCard, r.PinDianLeftCard, r.PinDianRightCard);
        // PlayerParts must run before GamePlayerParts, because the latter hides the list children
        // that PlayerParts creates.
        PlayerParts(game.PlayerPrefab, room.Self, r.ChooseHeroMe, r.ChooseHeroOther);
        GamePlayerParts(game.PlayerPrefab, room.Self, r.ChooseHeroMe, r.ChooseHeroOther);
        // The holder is inactive, so anything parented under it, such as the head template and
        // MultiList, is inactive in the hierarchy.
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.SetParent(t, false);
        prefabs.gameObject.SetActive(false);

        // The table: my seat, my hand, the discard area in the middle, the option bar, the skill
        // buttons, the lines between seats.
        room.Self.transform.localPosition = new Vector3(760, -380, 0);
        // Both hand and discard lists get their inner m_CardList as a child.
        Under(cards.HandCardList.transform, cards.HandCardList.m_CardList);
        Under(cards.ClearCardList.transform, cards.ClearCardList.m_CardList);
        cards.HandCardList.transform.localPosition = new Vector3(-780, -405, 0);
        // The hand list is 1200 long with selectAdd on. The discard list is 960 long and centered.
        cards.HandCardList.length = 1200;
        cards.HandCardList.selectAdd = true;
        cards.ClearCardList.length = 960;
        cards.ClearCardList.center = true;
        // The option template gets its child Text.
        Labelled(game.OptionPrefab);
        // Nine line objects, Line0 to Line8, go into the line renderer holder.
        for (int i = 0; i < 9; i++)
        {
            new GameObject("Line" + i, typeof(LineRenderer)).transform.SetParent(game.m_LineRenderer, false);
        }
        // Both skill templates get a Text and a Mask. Find("Mask") returns the child just added,
        // which then starts hidden.
        foreach (Button skill in new[] { canvas.GetComponent<SkillManager>().SkillPrefab, w.SkillPrefab })
        {
            Labelled(skill);
            new GameObject("Mask", typeof(Image)).transform.SetParent(skill.transform, false);
            skill.transform.Find("Mask").gameObject.SetActive(false);
        }

        // The hero choice.
        Under(r.ChooseHeroWindow.transform, r.ChooseHeroTip, r.ChooseHeroMeBack.transform, r.ChooseHeroOtherBack.transform, r.ChooseHeroMe,
            r.ChooseHeroOther, r.ChooseHeroMeList, r.ChooseHeroOtherList, r.ChooseHeroTime, r.ChooseHeroPrepareButton, r.ChooseHeroHelpButton,
            r.ChooseHeroConfirmButton);
        // The hide button for the hero choice gets a child Text.
        Labelled(r.HeroWindowHide);

        // The buttons around the table: left chat, eggs, skins, the side panel and the log; right
        // the card sort and the game menu (surrender); the leave button; the debug buttons.
        Button chat = NewButton("ChatOpenButton", r.LeftButtons.transform), egg = NewButton("EggButton", r.LeftButtons.transform),
            skin = NewButton("SkinButton", r.LeftButtons.transform), info = NewButton("ExtraInfoButton", r.LeftButtons.transform),
            record = NewButton("RecordButton", r.LeftButtons.transform), sort = NewButton("SortButton", r.RightButtons.transform),
            debug = NewButton("FuntionButton", t), create = NewButton("CreateRoomButton", t), enter = NewButton("EnterRoomButton", t);
        // The game settings button goes in the right-hand group, and the surrender tip and buttons
        // go in the settings window.
        Under(r.RightButtons.transform, r.GameSettingButton);
        Under(r.GameSettingWindow, r.TouXiangTip, r.TouXiangButton, r.CloseSettingButton);
        Button touXiangYes = NewButton("TouXiangYesButton", r.TouXiangConfirmWindow), touXiangNo = NewButton("TouXiangNoButton", r.TouXiangConfirmWindow),
            leaveYes = NewButton("LeaveYesButton", r.LeaveConfirmWindow), leaveNo = NewButton("LeaveNoButton", r.LeaveConfirmWindow);
        // The leave button starts non-interactable, while it is still wired to LeaveRoom.
        r.LeaveRoomButton.interactable = false;

        // Chat, tips, skins, alerts.
        Under(r.ChatWindow.transform, r.ChatSW, r.ChatDrop, r.ChatInput, r.ChatButton);
        Under(r.ChatSW.transform, r.ChatContent);
        Under(r.ChatContent, r.ChatText);
        // The chat dropdown has two channels, at index 0 and index 1.
        Options(r.ChatDrop, "全部", "队伍");
        // The close button goes inside the chat window.
        Button chatClose = NewButton("CloseChatButton", r.ChatWindow.transform);
        Under(r.TipWindow.transform, r.TipWindowSW, r.CloseTipWindowButton);
        Under(r.TipWindowSW.transform, r.TipWindowContent);
        Under(r.TipWindowContent, r.TipWindowText);
        Under(r.SkinWindow, r.SkinWindowSW);
        Under(r.SkinWindowSW.transform, r.SkinWindowContent);
        Under(r.SkinWindowContent, r.SkinList);
        // The skin window's close button is made here.
        Button skinClose = NewButton("CloseSkinButton", r.SkinWindow);
        Under(r.Alert, r.AlertText);
        // The reconnect message is a new Text placed inside ReconnectText's object, which starts
        // hidden.
        TextMeshProUGUI reconnect = new GameObject("Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        reconnect.text = "正在重新连接…";
        Under(r.ReconnectText.transform, reconnect);

        // The identity guess: a picker with three marks (none, loyalist, rebel).
        string[] idens = { "none", "zhong", "fan" };
        // Three marks are made, Iden_none, Iden_zhong and Iden_fan, under the picker window.
        for (int i = 0; i < idens.Length; i++)
        {
            Iden mark = new GameObject("Iden_" + idens[i], typeof(Image), typeof(Iden)).GetComponent<Iden>();
            mark.transform.SetParent(r.SetIdenWindow, false);
            // WindowIden is the index plus one, so "none" gets 1, "zhong" gets 2 and "fan" gets 3.
            mark.WindowIden = i + 1;
            // A mark of the picker holds my seat: clicked before any seat's mark, it opens the picker at mine.
            mark.Player = room.Self;
        }
        // The identity display goes in the picker window next to the marks.
        Under(r.SetIdenWindow, r.Identity);

        // The side panel and the log, each with its column of seat heads.
        Under(extra.transform, extra.Info, extra.m_HeadList);
        // The info content sits in the info view, and the record text sits two levels under the
        // record view.
        Under(extra.Info.transform, extra.InfoContent);
        // The record view is parented into ButtonGame's record window rather than into the side
        // panel.
        Under(b.m_RecordWindow.transform, extra.Record, extra.m_RecordHeadList);
        Under(extra.Record.transform, extra.RecordContent);
        Under(extra.RecordContent, extra.RecordText);
        // The record view gets a Drag component.
        extra.Record.gameObject.AddComponent<Drag>();
        // The head template is parked under the inactive Prefabs holder.
        Under(prefabs, extra.PlayerHead);
        Under(extra.ExtraCardWindowPrefab.transform, extra.ExtraCardWindowPrefab.NameText);
        Under(extra.ExtraCardWindowPrefab.CardList.transform, extra.ExtraCardWindowPrefab.CardList.m_CardList);
        // The extra-card template's list is 400 long and the window height is 200.
        extra.ExtraCardWindowPrefab.CardList.length = 400;
        extra.ExtraCardWindowPrefab.Height = 200;
        // The status template's text sits on its back image.
        Under(extra.ExtraStatusWindowPrefab.m_Back, extra.ExtraStatusWindowPrefab.m_Text);

        // The windows the server opens: judge, pin-dian, the card, option, hero and skill windows;
        // each can be hidden and opened again (m_OpenWindow).
        Under(game.m_JudgeWindow.transform, game.m_CardJudgeObj.transform, game.m_NormalJudgeObj.transform, game.m_JudgeLable);
        // The card judge object holds the original and judged cards and the two animations. The
        // normal judge object holds its card and its animation.
        Under(game.m_CardJudgeObj.transform, game.m_OriginJudge, game.m_JudgeCard, game.m_JudgeAnimLeft, game.m_JudgeAnimRight);
        Under(game.m_NormalJudgeObj.transform, game.m_NormalJudgeCard, game.m_NormalAnim);
        Under(r.PinDianWindow.transform, r.PinDianLable, r.PinDianLeftText, r.PinDianRightText, r.PinDianLeftCard, r.PinDianRightCard);
        // The judge and pin-dian windows get only a GameWindow and a hide button, with ExitAnim
        // false. Unlike the WindowParts windows they get no Confirm or Cancel.
        Hidable(b, game.m_JudgeWindow.transform, false);
        Hidable(b, r.PinDianWindow.transform, false);
        // The extra area names are created as empty children: "Equip" and "Judge" here, and "List"
        // in the next call.
        WindowParts(b, w.ChooseFullCardWindow, w.SendSelectMsg, w.CancelChooseCard, "Equip", "Judge");
        WindowParts(b, w.ChooseLittleCardWindow, w.SendSelectMsg, w.CancelChooseCard, "List");
        WindowParts(b, w.ChooseMiddleCardWindow, w.SendSelectMsg, w.CancelChooseCard);
        // The double window sends the cards picked, or, when its cards are swapped, only confirms.
        WindowParts(b, w.ChooseDoubleCardWindow, () => { if (w.HandleDoubleChoose) w.SendSelectMsg(); else w.SendFenPeiConfirm(); },
            w.CancelChooseCard);
        // A null cancel hides the Cancel button, so these windows can only be confirmed.
        WindowParts(b, w.MoveCardWindow, w.SendSelectMsg, null, "Equip1", "Judge1", "Equip2", "Judge2");
        WindowParts(b, w.FenPeiWindow, w.SendFenPeiConfirm, null);
        WindowParts(b, w.ChooseSkillWindow, w.SendChooseSkillMsg, null);
        // Named apart from the hero choice's ChooseHeroWindow.
        w.ChooseHeroWindow.name = "HeroWindow";
        // The hero window's Confirm sends the hero choice.
        WindowParts(b, w.ChooseHeroWindow, w.SendChooseHeroMsg, null);
        WindowParts(b, w.ControlWindow, w.SendControlWindowMsg, null);
        // The multi window and the sort window share SortCardCancel as their cancel.
        WindowParts(b, w.MultiWindow, w.SendControlWindowMsg, w.SortCardCancel);
        // The sort window made earlier gets its title, tip, buttons and hide button here.
        WindowParts(b, r.SortCardWindow, w.SendSortCardWindowMsg, w.SortCardCancel);
        Under(w.ChooseFullCardWindow, w.FullCardWindowHand);
        Under(w.ChooseMiddleCardWindow, w.MiddleCardWindowHand);
        Under(w.ChooseDoubleCardWindow, w.DoubleCardUp, w.DoubleCardDown, w.CardUpName, w.CardDownName);
        Under(w.MoveCardWindow, w.MoveWindowName1, w.MoveWindowName2);
        Under(w.ChooseSkillWindow, w.ChooseSkillList, w.ChooseSkillHeroList);
        // The hero window nests a scroll view, then content, then the hero and skill lists.
        Under(w.ChooseHeroWindow, r.HeroWindowSR);
        Under(r.HeroWindowSR.transform, r.HeroWindowContent);
        Under(r.HeroWindowContent, r.HeroWindowHeroList, r.HeroWindowSkillList);
        Under(w.ControlWindow, w.ControlWindowList);
        Under(w.MultiWindow, w.MultiWindowList);
        // FenPei: the cards to share out and three areas, each list with its name.
        CardList[] fenpei = { w.FenPeiCard, w.FenPeiCard1, w.FenPeiCard2, w.FenPeiCard3 };
        // Names are paired with lists by index, so Area0 holds FenPeiCard and FenPeiCardName, and
        // Area2 holds FenPeiCard2 and FenPeiCardName2.
        TextMeshProUGUI[] fenpeiNames = { w.FenPeiCardName, w.FenPeiCardName1, w.FenPeiCardName2, w.FenPeiCardName3 };
        for (int i = 0; i < 4; i++)
        {
            Transform area = new GameObject("Area" + i).transform;
            area.SetParent(w.FenPeiWindow, false);
            Under(area, fenpei[i], fenpeiNames[i]);
        }
        // Each of these eight lists gets its inner list and a length of 800.
        CardListParts(w.FullCardWindowHand, w.MiddleCardWindowHand, w.DoubleCardUp, w.DoubleCardDown, w.FenPeiCard, w.FenPeiCard1,
            w.FenPeiCard2, w.FenPeiCard3);
        // Each sort group's List and Image were made earlier in this builder, so Find returns
        // them. The List is set up and the Image starts hidden.
        foreach (Transform group in r.SortWindowList)
        {
            CardListParts(group.Find("List").GetComponent<CardList>());
            group.Find("Image").gameObject.SetActive(false);
        }
        // The options of the control window, and the column of the multi window: it keeps its
        // template, child "0", and clones MultiList beside it.
        OptionParts(w.ControlPrefab);
        // The multi list keeps the child "0" as its template.
        new GameObject("0").transform.SetParent(w.MultiWindowList, false);
        // MultiList is parked under the inactive Prefabs holder, and its Option child gets a
        // Select mark and a captioned button.
        Under(prefabs, w.MultiList);
        Transform option = new GameObject("Option").transform;
        option.SetParent(w.MultiList, false);
        OptionParts(option);
        // The ban image on the hero head template starts hidden.
        w.HeroHeadPrefab.BanImage.SetActive(false);

        Wire(chat, b.OpenChatWindow);
        Wire(r.ChatButton, b.SendChatMsg);
        Wire(chatClose, b.CloseChatWindow);
        Wire(r.CloseTipWindowButton, b.CloseTipWindow);
        Wire(egg, b.OpenEggWindow);
        Wire(skin, b.CreateSkinWindow);
        Wire(skinClose, b.CloseSkinWindow);
        Wire(info, b.OpenExtraWindow);
        Wire(record, b.OpenRecordWindow);
        // The sort button calls CardManager.CardSort rather than a ButtonGame handler.
        Wire(sort, cards.CardSort);
        Wire(r.GameSettingButton, b.OpenSettingWindow);
        Wire(r.CloseSettingButton, b.CloseSettingWindow);
        Wire(r.TouXiangButton, b.OpenTouXiangConfirmWindow);
        Wire(touXiangYes, b.TouXiang);
        Wire(touXiangNo, b.CloseTouXiangConfirmWindow);
        Wire(r.LeaveRoomButton, b.LeaveRoom);
        Wire(leaveYes, b.LeaveConfirm);
        Wire(leaveNo, b.CloseLeaveConfirmWindow);
        Wire(r.ChooseHeroPrepareButton, b.PrepareHero);
        Wire(r.ChooseHeroHelpButton, b.HelpHero);
        Wire(r.ChooseHeroConfirmButton, b.ConfirmHero);
        Wire(r.HeroWindowHide, b.HeroWindowButton);
        // The reopen button calls OpenNowWindow, and the hide buttons made in Hidable set
        // NowWindow.
        Wire(b.m_OpenWindow, b.OpenNowWindow);
        // The debug, create-room and enter-room buttons sit directly on the canvas.
        Wire(debug, b.ButtonFuntion);
        Wire(create, b.CreateRoom);
        Wire(enter, b.EnterRoom);

        foreach (Component window in new Component[] { r.ChooseHeroWindow.transform, r.HeroWindowHide, r.Alert, r.TipWindow.transform,
            r.GameSettingWindow, r.TouXiangConfirmWindow, r.LeaveConfirmWindow, r.ReconnectText.transform, r.PinDianWindow.transform,
            r.SkinWindow, r.ChatWindow.transform, r.LeftButtons.transform, r.RightButtons.transform, r.EggWindow.transform,
            r.SetIdenWindow, game.m_JudgeWindow.transform, game.m_Progress, game.m_TipBack.transform, game.m_SkAnim, game.m_SkAnimMain })
        {
            // This runs after all wiring, so hidden windows keep their listeners.
            window.gameObject.SetActive(false);
        }
        // The card and option windows wait above the screen (WindowEnter slides them down), where
        // what they are built with wakes at once.
        foreach (Transform window in new[] { w.ChooseFullCardWindow, w.ChooseLittleCardWindow, w.ChooseMiddleCardWindow,
            w.ChooseDoubleCardWindow, w.ChooseSkillWindow, w.MoveCardWindow, w.FenPeiWindow, w.ControlWindow, w.ChooseHeroWindow,
            w.MultiWindow, r.SortCardWindow })
        {
            // These windows stay active at y = 1035 above the screen rather than being
            // deactivated.
            window.localPosition = new Vector3(0, 1035, 0);
        }
    }

    /// <summary>
    /// The parts of a player in the game beyond PlayerParts: the hero's name as Name/Text (its
    /// prefix) and Name/Name, the portrait Image and MaskList (SetDoubleHero finds them), the texts
    /// inside their badges.
    /// </summary>
    private static void GamePlayerParts(params Player[] players)
    {
        // This must run after PlayerParts for the same players, because it hides the children
        // PlayerParts created.
        foreach (Player p in players)
        {
            Transform name = new GameObject("Name").transform;
            name.SetParent(p.transform, false);
            // Renaming lets both texts be found by name under "Name", as Name/Text and Name/Name.
            p.m_NameText.name = "Text";
            p.m_TrueNameText.name = "Name";
            Under(name, p.m_NameText, p.m_TrueNameText);
            p.m_Image.name = "Image";
            // MaskList starts empty.
            new GameObject("MaskList").transform.SetParent(p.transform, false);
            Under(p.m_HPTextList.transform, p.m_HPText, p.m_MaxHPText, p.m_HPTextGlass);
            Under(p.m_CardCountObj.transform, p.m_CardCount);
            Under(p.m_ChooseHeroTip.transform, p.m_ChooseHeroTipText);
            Under(p.m_BuffSimple.transform, p.m_BuffSimpleText);
            Under(p.m_DEF.transform, p.m_DEFText);
            Under(p.ChatWindow.transform, p.ChatText);
            // Every child of these four lists is hidden. After PlayerParts that includes its 5
            // equip slots, 5 disabled-equip slots, 4 judge icons and 4 words.
            foreach (Transform list in new[] { p.m_EquipList, p.m_DEquipList, p.m_JudgeList, p.m_SkillWord })
            {
                // SetActive does not change childCount, so the index loop visits each child once.
                for (int i = 0; i < list.childCount; i++) list.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>A card's badges hold their texts and start hidden; its list is the one it is put in later.</summary>
    private static void CardParts(params Card[] cards)
    {
        // Each card gets its three badge texts, loses its list object, and has five parts hidden.
        foreach (Card c in cards)
        {
            Under(c.m_Tip.transform, c.m_TipText);
            Under(c.m_Convert.transform, c.m_ConvertText);
            Under(c.m_Mark.transform, c.m_MarkText);
            // The list object is destroyed and the field cleared, so a card points to no list
            // until it is put in one.
            Drop(c.CardList);
            c.CardList = null;
            foreach (GameObject part in new[] { c.m_Select, c.m_Mask, c.m_Tip, c.m_Convert, c.m_Mark }) part.SetActive(false);
        }
    }

    /// <summary>
    /// Each list gets its inner m_CardList as a child and a length of 800.
    /// </summary>
    private static void CardListParts(params CardList[] lists)
    {
        foreach (CardList list in lists)
        {
            Under(list.transform, list.m_CardList);
            list.length = 800;
        }
    }

    /// <summary>A window of the server: its title (Lable), Tip, Confirm and Cancel (hidden without a handler), the areas the code finds by name.</summary>
    private static void WindowParts(ButtonGame b, Transform window, UnityAction confirm, UnityAction cancel, params string[] areas)
    {
        // Each window gets "Lable" and "Tip" texts under exactly these names.
        foreach (string text in new[] { "Lable", "Tip" })
        {
            new GameObject(text, typeof(TextMeshProUGUI)).transform.SetParent(window, false);
        }
        // Confirm is always created and wired. Every caller here passes a confirm action.
        Wire(NewButton("Confirm", window), confirm);
        Button no = NewButton("Cancel", window);
        // With no cancel handler, the Cancel button is kept but hidden.
        if (cancel != null) Wire(no, cancel);
        else no.gameObject.SetActive(false);
        // Area names are created as empty children in the order given.
        foreach (string area in areas)
        {
            new GameObject(area).transform.SetParent(window, false);
        }
        // Hidable runs last, so HideButton comes after the other children.
        Hidable(b, window, true);
    }

    /// <summary>
    /// A window of the server that its HideButton hides and ButtonGame.m_OpenWindow opens again
    /// (ExitAnim: it slides away by itself when closed).
    /// </summary>
    private static void Hidable(ButtonGame b, Transform window, bool exitAnim)
    {
        // Each call adds a GameWindow to the window and sets its ExitAnim.
        GameWindow shown = window.gameObject.AddComponent<GameWindow>();
        shown.ExitAnim = exitAnim;
        // The lambda captures window, shown and b. A click hides the window and records it as
        // NowWindow, which the reopen button uses.
        Wire(NewButton("HideButton", window), () =>
        {
            window.gameObject.SetActive(false);
            b.NowWindow = shown;
        });
    }

    /// <summary>An option of the control and multi windows: its Select mark and its Button with a Text.</summary>
    private static void OptionParts(Transform option)
    {
        // An option gets a Select image, then a tab named "Button" with a Text inside it.
        new GameObject("Select", typeof(Image)).transform.SetParent(option, false);
        GameButton button = NewTab("Button", option);
        new GameObject("Text", typeof(TextMeshProUGUI)).transform.SetParent(button.transform, false);
    }

    /// <summary>
    /// Each part's whole GameObject is deactivated and then destroyed, not just the component.
    /// </summary>
    private static void Drop(params Component[] parts)
    {
        foreach (Component part in parts)
        {
            part.gameObject.SetActive(false);
            UnityEngine.Object.Destroy(part.gameObject);
        }
    }

    /// <summary>
    /// Builds the single-player scene: the map and its NPCs, speech, prizes, the equipment, fusion
    /// and shop windows, the wiring, and then hiding some windows.
    /// </summary>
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
        // All three player cards get their named parts.
        PlayerParts(r.PlayerPrefab, r.EquipPlayer, r.RongHePlayer);

        // The map: Back scrolls under the actor and holds Back2, the NPCs (each standing on a NotGo
        // area) and a wall. The walk starts at (0, 0) facing down, toward NPC 1.
        Under(r.Back, r.Back2);
        // The actor goes inside ActorMain.
        Under(r.ActorMain, r.Actor);
        // NPC1 at (0, -100) faces Up toward the start point and is the only NPC given a Button.
        Button npc1 = MapPart(r.Back2, "NPC1", "NPC", 0, -100, FaceTo.Up, 1).gameObject.AddComponent<Button>();
        // NPC2 at (250, 0) faces Left and NPC3 at (0, 250) faces Down, so each faces toward (0,
        // 0).
        MapPart(r.Back2, "NPC2", "NPC", 250, 0, FaceTo.Left, 2);
        MapPart(r.Back2, "NPC3", "NPC", 0, 250, FaceTo.Down, 3);
        // Tagged NotGo, the wall gets no NPC component, so its facing and position value are
        // ignored.
        MapPart(r.Back2, "Wall", "NotGo", -300, 0, FaceTo.Down, 0);
        Under(r.OpMain, r.LeftOp, r.RightOp);
        // The equip, fusion and exit buttons go in the operation bar.
        Button equip = NewButton("EquipButton", r.OpMain), ronghe = NewButton("RongHeOpenButton", r.OpMain), exit = NewButton("ExitButton", r.OpMain);

        // Speech, answers, prizes, the hero choice, tips; the mask until the map state arrives.
        Under(r.SayObj.transform, r.SayFace, r.LongText, r.ShortText, r.SayConfirm);
        // The handlers are paired with buttons by index, so Select2 calls b.Select2.
        UnityAction[] answers = { b.Select1, b.Select2, b.Select3 };
        for (int i = 0; i < 3; i++)
        {
            Button answer = NewButton("Select" + (i + 1), r.SelectGroup.transform);
            Labelled(answer);
            Wire(answer, answers[i]);
        }
        // The prize window holds its tip and the prize list.
        Under(r.PrizeWindow.transform, r.PrizeTip, r.PrizeListObj);
        Button prizeClose = NewButton("ClosePrizeButton", r.PrizeWindow.transform);
        // Four Images named "1" to "4" are made, and Find("4") then returns the last of them so it
        // can receive a Text.
        for (int i = 1; i <= 4; i++)
        {
            new GameObject(i.ToString(), typeof(Image)).transform.SetParent(r.PrizeListObj, false);
        }
        new GameObject("Text", typeof(TextMeshProUGUI)).transform.SetParent(r.PrizeListObj.Find("4"), false);
        Under(r.ChooseHeroWindow.transform, r.HeroTip, r.HeroListObj);
        // The hero choice's confirm button is made inside its window.
        Button choose = NewButton("ConfirmChooseButton", r.ChooseHeroWindow.transform);
        Under(r.TipWindow.transform, r.TipWindowSW, r.TipWindowButton);
        Under(r.TipWindowSW.transform, r.TipWindowContent);
        Under(r.TipWindowContent, r.TipWindowText);
        // The mask gets its own exit button, which is wired to SingleManager.Exit.
        Button maskExit = NewButton("MaskExitButton", r.Mask.transform);
        // The coin display starts at "0".
        r.CoinText.text = "0";

        // Equipment (E1-E5) and the bag (1-20), the fusion window's bag and its two picks, the
        // shop's three goods (each E1 with its label and info) and the equipment it shows.
        Under(r.EquipWindow, r.EquipParent, r.ItemParent, r.EquipPlayer, r.EquipTitle, r.EquipTipWindowSW);
        // The equipment tip text sits two levels under its scroll view.
        Under(r.EquipTipWindowSW.transform, r.EquipTipWindowContent);
        Under(r.EquipTipWindowContent, r.EquipTipWindowText);
        Button equipClose = NewButton("CloseEquipButton", r.EquipWindow);
        Under(r.RongHeWindow, r.RongHe1, r.RongHe2, r.RongHePlayer, r.RongHeParent, r.RongHeButton);
        Button rongheClose = NewButton("CloseRongHeButton", r.RongHeWindow);
        // Both fusion picks get an Image and IsRongHe 2.
        foreach (ItemSlot pick in new[] { r.RongHe1, r.RongHe2 })
        {
            pick.gameObject.AddComponent<Image>();
            pick.IsRongHe = 2;
        }
        // This makes twenty pairs named "1" to "20": one slot in the bag with IsRongHe left as is,
        // and one in the fusion bag with IsRongHe 1.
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
            // The slot added on pass i is at selects[i - 1], so E1 is at index 0. Each pass also
            // adds an Image "1" to "5" to the shop's equipment list.
            selects.Add(new GameObject("E" + i, typeof(Image), typeof(EquipSlot)).GetComponent<EquipSlot>());
            selects[i - 1].transform.SetParent(r.EquipParent, false);
            new GameObject(i.ToString(), typeof(Image)).transform.SetParent(r.ShopEquipList, false);
        }
        // The shop window holds the goods list, the equipment list and the buy confirm button.
        Under(r.ShopWindow, r.ShopItemList, r.ShopEquipList, r.BuyConfirm);
        Button cancelBuy = NewButton("CancelBuyButton", r.ShopWindow);
        // All four arrays are created here with one entry for each of the three goods.
        r.ShopItemLable = new TextMeshProUGUI[3];
        r.ShopWindowText = new TextMeshProUGUI[3];
        r.ShopWindowContent = new RectTransform[3];
        r.ShopWindowSW = new ScrollRect[3];
        for (int i = 0; i < 3; i++)
        {
            // The goods are named "1" to "3", and each holds an E1 slot marked IsShop, its Label
            // and an Info scroll view.
            Transform goods = new GameObject((i + 1).ToString()).transform;
            goods.SetParent(r.ShopItemList, false);
            EquipSlot slot = new GameObject("E1", typeof(Image), typeof(EquipSlot)).GetComponent<EquipSlot>();
            slot.IsShop = true;
            selects.Add(slot);
            r.ShopItemLable[i] = new GameObject("Label", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            r.ShopWindowSW[i] = new GameObject("Info", typeof(ScrollRect)).GetComponent<ScrollRect>();
            r.ShopWindowContent[i] = new GameObject("Content").GetComponent<RectTransform>();
            r.ShopWindowText[i] = new GameObject("Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            // The text is nested three deep under each goods entry: Info, then Content, then Text.
            Under(goods, slot, r.ShopItemLable[i], r.ShopWindowSW[i]);
            Under(r.ShopWindowSW[i].transform, r.ShopWindowContent[i]);
            Under(r.ShopWindowContent[i], r.ShopWindowText[i]);
        }
        // The parts made here get their own fields (an NPC's Image and Name, a slot's Select).
        SceneManager.FillReferences(canvas);
        // selects holds eight slots, E1 to E5 and the three shop E1 slots, and each one's Select
        // is hidden after the second FillReferences.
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
        // The fusion window's close button calls CloseRongHeWindwo.
        Wire(rongheClose, b.CloseRongHeWindwo);
        Wire(r.RongHeButton, b.RongHe);
        Wire(r.TipWindowButton, b.CloseTipWindow);
        Wire(prizeClose, b.ClosePrizeWindow);
        Wire(exit, b.Exit);
        // The mask's exit calls SingleManager.Exit, while the bar's exit calls ButtonSingle.Exit.
        Wire(maskExit, canvas.GetComponent<SingleManager>().Exit);

        // The equipment and fusion windows stay open until the map state arrives (SingleManager.Start).
        foreach (GameObject window in new[] { r.SayObj, r.SelectGroup, r.PrizeWindow, r.ChooseHeroWindow, r.TipWindow, r.ShopWindow.gameObject })
        {
            // Only these six windows are hidden. EquipWindow, RongHeWindow and the mask stay
            // active.
            window.SetActive(false);
        }
    }

    /// <summary>An object of the map at X Y in Back2, tagged NPC (with its place, its facing and a NotGo area under it) or NotGo.</summary>
    private static Transform MapPart(Transform back2, string name, string tag, float x, float y, FaceTo face, short pos)
    {
        // The tag is set and the object is placed at its local (x, y) in Back2.
        GameObject part = new GameObject(name);
        part.transform.tag = tag;
        part.transform.SetParent(back2, false);
        part.transform.localPosition = new Vector3(x, y, 0);
        // Only the "NPC" tag adds an NPC component with face and pos, plus a NotGo child at the
        // NPC's own spot.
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
    /// the HP back, tier badge and its back; the marks that show now and then start hidden.
    /// </summary>
    private static void PlayerParts(params Player[] players)
    {
        // For each player this adds named children to its lists and card, then hides thirteen
        // parts.
        foreach (Player p in players)
        {
            // Each pass makes hpN, and in both the equip and the disabled-equip list a slot named
            // N holding Text and Num. Pass 2 makes hp2 and two slots named "2".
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
            // Four judge images "1" to "4" and four words Word1 to Word4 are made.
            for (int i = 1; i <= 4; i++)
            {
                new GameObject(i.ToString(), typeof(Image)).transform.SetParent(p.m_JudgeList, false);
                new GameObject("Word" + i, typeof(TextMeshProUGUI)).transform.SetParent(p.m_SkillWord, false);
            }
            foreach (string part in new[] { "HpBack", "Tier", "TierBack" })
            {
                new GameObject(part, typeof(Image)).transform.SetParent(p.transform, false);
            }
            // Thirteen parts start hidden, and m_Progress is hidden through its game object.
            foreach (GameObject part in new[] { p.m_Mask, p.m_Select, p.m_Link, p.m_Disappear, p.m_Turnover, p.m_BuffSimple, p.m_MarkSimple,
                p.m_CardSimple, p.m_ChooseHeroTip, p.m_TuoGuan, p.m_DEF, p.ChatWindow, p.m_Progress.gameObject })
            {
                part.SetActive(false);
            }
        }
    }

    /// <summary>A tab: a GameButton with the Image whose sprite shows whether it is the one chosen.</summary>
    private static GameButton NewTab(string name, Transform parent)
    {
        // The tab's object has both an Image and a GameButton, and the GameButton is what gets
        // returned.
        GameObject tab = new GameObject(name, typeof(Image), typeof(GameButton));
        tab.transform.SetParent(parent, false);
        return tab.GetComponent<GameButton>();
    }

    /// <summary>Buttons whose caption is their child Text (tabs and skill buttons); a tab also shows its state in an Image.</summary>
    private static void Labelled(params Button[] buttons)
    {
        foreach (Button button in buttons)
        {
            // An Image is added only when the button lacks one, so a tab from NewTab keeps the
            // Image it already has.
            if (button.GetComponent<Image>() == null) button.gameObject.AddComponent<Image>();
            // Each call adds one more Text child, and every shown caller labels a button once.
            new GameObject("Text", typeof(TextMeshProUGUI)).transform.SetParent(button.transform, false);
        }
    }

    /// <summary>A tab with its caption as its child Text.</summary>
    private static void Caption(Button tab, string caption)
    {
        Labelled(tab);
        // Find("Text") returns the child that Labelled has just added.
        tab.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = caption;
    }

    /// <summary>A group of hero cards: Label/Name, the List of cards and, in the catalogue, the collection Price button.</summary>
    private static void Group(Transform group, bool price)
    {
        // The group gets Label/Name and an empty List. With price set it also gets a labelled
        // Price tab.
        Transform label = new GameObject("Label").transform;
        label.SetParent(group, false);
        new GameObject("Name", typeof(TextMeshProUGUI)).transform.SetParent(label, false);
        new GameObject("List").transform.SetParent(group, false);
        if (price) Labelled(NewTab("Price", group));
    }

    /// <summary>
    /// Options are appended after whatever the dropdown already holds, in the order given.
    /// </summary>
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
            // Passing false keeps local position, rotation and scale, so a position set before or
            // after parenting ends up in the same local place.
            child.transform.SetParent(parent, false);
        }
    }

    private static Button NewButton(string name, Transform parent)
    {
        // The button object is created with only a Button component and placed under the given
        // parent.
        GameObject button = new GameObject(name, typeof(Button));
        button.transform.SetParent(parent, false);
        return button.GetComponent<Button>();
    }

    private static void Wire(Button button, UnityAction action)
    {
        // AddListener adds to any existing listeners, so wiring a button twice makes both actions
        // run.
        button.onClick.AddListener(action);
    }
}
