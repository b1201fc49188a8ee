/*
 * Drives the main-menu scene of a card game: it refreshes labels, pop-up windows and pooled list
 * entries as server results arrive, and keeps the client-side Data caches (friends, heroes, bans,
 * skins, currencies) in step with what is shown. Awake registers the static Instance and sets menu
 * state, and Start loads tier sprites and hero data before turning on message handling and sending
 * the first requests. The room methods (EnterRoom, OtherEnterRoom, LeaveRoom, PlayerPrepareGame)
 * share the RoomPlayers slots, the local seat pos and MinPlayer, and use the start button's text
 * to tell the host from the other players. The hero-info window is filled by SetBanWindow, and
 * SwapTier and SwapStatus reopen it for a related hero through the shared BanHero and
 * BanHeroStatus fields.
 */
using GaldeTro;
using GaldeTro.Net;
using Google.Protobuf.Collections;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Core = GaldeTro.Core;

/// <summary>
/// 主菜单系统处理
/// </summary>
public class SystemMenu : MonoBehaviour
{
    /// <summary>
    /// Holds every UI object this class writes to; each method reads its widgets through this
    /// reference.
    /// </summary>
    public ReferenceMenu Reference;//主菜单引用面板
    /// <summary>
    /// Set in Awake so network handlers can reach the live menu without a scene lookup; a later
    /// Awake replaces it.
    /// </summary>
    public static SystemMenu Instance;//单例自己
    /// <summary>
    /// Hero shown in the info window; SetBanWindow sets it, and SwapTier and SwapStatus read it as
    /// the hero to switch from.
    /// </summary>
    public string BanHero = string.Empty;//禁用窗口的角色
    /// <summary>
    /// Seat index from EnterRoom; LeaveRoom and PlayerPrepareGame compare incoming seats with it to
    /// tell the local player's own events from others'.
    /// </summary>
    private int pos = 0;//在房间的位置
    public int inviteRoom = 0;//邀请房间的房号
    /// <summary>
    /// Index of the next alternate form for SwapStatus to show; 0 means the base hero is displayed,
    /// and SetBanWindow resets it to 0.
    /// </summary>
    public short BanHeroStatus = 0;//禁用角色显示的状态
    /// <summary>
    /// Pool of friend rows, reused across SetFriend calls; a row is free when its GameObject is
    /// inactive.
    /// </summary>
    public List<MenuPlayer> FriendCache = new List<MenuPlayer>();//好友格子创建缓存
    /// <summary>
    /// Pool of accept/reject button pairs for friend requests; each pair is named "C" so the click
    /// handlers can find every pair under FriendContent.
    /// </summary>
    public List<Transform> ConfirmCache = new List<Transform>();//好友申请确定缓存
    /// <summary>
    /// Least number of ready players needed before the host's start button is enabled, as checked
    /// in PlayerPrepareGame.
    /// </summary>
    private int MinPlayer = 0;//房间和邀请界面最少人数
    /// <summary>
    /// Slot 0 holds the alert's slide animation and slot 1 its delayed hide; Alert stops both
    /// before starting new ones.
    /// </summary>
    private Coroutine[] AlertAnim = new Coroutine[2];//弹窗运动
    /// <summary>
    /// Id of the room the player is in, used by GetInvite to ignore an invite to that same room.
    /// </summary>
    public int roomId = 0;//房间Id

    private void Awake()
    {
        Instance = this;
        // Example: a 1920×1080 screen gives 1920 < 2160, so the scaler matches width; a 2400×1080
        // screen keeps the existing setting.
        if (Screen.width < Screen.height * 2)//短边适配
        {
            Reference.Canvas.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;//按宽度适配
        }
        GameManager.status = 100;//玩家在菜单界面
        GameManager.InGame = false;//不在游戏里
    }

    /// <summary>
    /// 收到邀请后弹窗
    /// </summary>
    /// <param name="seats"></param>
    /// <param name="pos"></param>
    /// <param name="id"></param>
    /// <param name="mode"></param>
    public void GetInvite(int seats, int pos, int id, int mode, int time, int minp, int tier, int normal, string name)
    {
        // An invite to the room the player already has open is dropped without changing MinPlayer
        // or inviteRoom.
        if (Reference.RoomWindow.activeSelf && roomId == id)//已经在房间
        {
            return;
        }
        // MinPlayer and inviteRoom are overwritten before the player answers, so a later invite
        // replaces the pending one.
        MinPlayer = minp;
        inviteRoom = id;
        Reference.InviteTitle.text = name + "对你发起了邀请";
        // time is used directly as an index into the time dropdown's options, so it must be within
        // that option list.
        Reference.InviteTime.text = "出牌时间：" + Reference.StandardTime.options[time].text;
        // Mode numbers map to dropdown indexes with a gap: modes 1 to 3 become 0 to 2 and modes
        // above 3 lose 2, so mode 5 reads option 3.
        Reference.InviteMode.text = "游戏模式：" + Reference.StandardMode.options[mode > 3 ? mode - 2 : mode - 1].text;
        // tier is cut to a byte before the cast to Tier, so only its low 8 bits count.
        Reference.InviteTier.text = "角色强度：" + Core.TransTier((Tier)(byte)tier);
        Reference.InvitePile.text = "青岚扩展牌堆：" + (normal == 1 ? "禁用" : "启用");
        Reference.InviteWindow.SetActive(true);
    }

    /// <summary>
    /// 设置玩家好友列表,status 为0空闲 1游戏中 2申请 3清空 4离线
    /// </summary>
    /// <param name="name"></param>
    /// <param name="head"></param>
    /// <param name="status"></param>
    public void SetFriend(string name, int head, int status)
    {
        // Status 3 only hides every pooled row and button pair; Data.Friends is left unchanged.
        if (status == 3)
        {
            foreach (MenuPlayer mp in FriendCache)
            {
                mp.gameObject.SetActive(false);
            }
            foreach (Transform cf in ConfirmCache)
            {
                cf.gameObject.SetActive(false);
            };
            return;
        }
        // Friends are matched by name, so an update for a known name changes head and status in
        // place and never adds a duplicate entry.
        Friend f = Data.Friends.Find(fr => fr.name == name);
        if (f == null)
        {
            Data.Friends.Add(new Friend() { head = (short)head, name = name, status = (short)status });
        }
        else
        {
            f.head = (short)head;
            f.status = (short)status;
        }
        // r counts request rows; each takes one full-width line of 135 units, and the friend grid
        // below starts after them.
        int r = 0;//总共排到第几行
        // Every pooled object is hidden first so the two passes below can claim free ones in order
        // with Find on inactive objects.
        foreach (MenuPlayer mp in FriendCache)
        {
            mp.gameObject.SetActive(false);
            mp.friend = false;
        }
        foreach (Transform cf in ConfirmCache)
        {
            cf.gameObject.SetActive(false);
        }
        // First pass: status-2 entries are listed at the top, one per row, each with its own
        // accept/reject pair.
        foreach (Friend fs in Data.Friends)//先显示好友申请的列表
        {
            if (fs.status == 2)
            {
                MenuPlayer mp = FriendCache.Find(p => !p.gameObject.activeSelf);//寻找可用的缓存对象
                if (mp == null)
                {
                    mp = Instantiate(Reference.FriendPrefab, Reference.FriendContent);//创建新好友格
                    FriendCache.Add(mp);
                }
                mp.gameObject.SetActive(true);
                // Rows are 135 units apart from y = -70, so the third request (r = 2) sits at y =
                // -340.
                mp.transform.localPosition = new Vector2(102, -70 - 135 * r);//放置显示位置
                mp.HeadId = fs.head;//设置好头像
                mp.Name.text = fs.name + "\n新的好友申请";
                mp.Yes.SetActive(false);//不显示准备
                // The button pair is placed beside the row at x 580 and 80 units lower than the
                // row itself.
                Transform cf = ConfirmCache.Find(c => !c.gameObject.activeSelf);//寻找可用的确认按钮缓存
                if (cf == null)
                {
                    cf = Instantiate(Reference.ConfirmPrefab, Reference.FriendContent);//创建新确认按钮格
                    // The name "C" lets the listeners below find every pair by scanning
                    // FriendContent's children.
                    cf.name = "C";
                    ConfirmCache.Add(cf);
                    // Listeners are attached only when a pair is created; a reused pair keeps
                    // them, and only its args are refreshed below.
                    GameButton con = cf.Find("1").GetComponent<GameButton>();
                    con.onClick.RemoveAllListeners();
                    con.onClick.AddListener(con.OnClick);//载入点击动画
                    // Each click scans all pairs and sends a reply for whichever accept button has
                    // IsClick set, then clears the flag so the next click starts fresh.
                    con.onClick.AddListener(delegate {
                        for (int i = 0; i < Reference.FriendContent.childCount; i++)
                        {
                            if (Reference.FriendContent.GetChild(i).name == "C")
                            {
                                GameButton b = Reference.FriendContent.GetChild(i).Find("1").GetComponent<GameButton>();
                                if (b.IsClick)//接受被点击的玩家
                                {
                                    Reference.ButtonMenu.SendFriendData = 0;
                                    // Message 21 carries 0 for accept and the requester's name,
                                    // which comes from the button's args.
                                    Core.Send(Core.CreateMessage(RequestTitle.Other, 21, new int[] { 0 }, new float[0], new string[] { b.args }));
                                    b.IsClick = false;
                                }
                            }
                        }
                    });
                    con = cf.Find("2").GetComponent<GameButton>();
                    con.onClick.RemoveAllListeners();
                    con.onClick.AddListener(con.OnClick);//载入点击动画
                    con.onClick.AddListener(delegate {
                        for (int i = 0; i < Reference.FriendContent.childCount; i++)
                        {
                            if (Reference.FriendContent.GetChild(i).name == "C")
                            {
                                GameButton b = Reference.FriendContent.GetChild(i).Find("2").GetComponent<GameButton>();
                                if (b.IsClick)//拒绝被点击的玩家
                                {
                                    Reference.ButtonMenu.SendFriendData = 0;
                                    // Same message as accept, with 1 as the choice.
                                    Core.Send(Core.CreateMessage(RequestTitle.Other, 21, new int[] { 1 }, new float[0], new string[] { b.args }));
                                    b.IsClick = false;
                                }
                            }
                        }
                    });//回调选择了谁
                }
                cf.gameObject.SetActive(true);
                cf.localPosition = new Vector2(580, -150 - 135 * r);//放置显示位置
                // Both buttons carry the friend's name so the message sent on click names the
                // right requester.
                cf.Find("1").GetComponent<GameButton>().args = fs.name;
                cf.Find("2").GetComponent<GameButton>().args = fs.name;
                r++;
            }
        }
        int lastR = 0;//好友列表已显示的个数，用于分两列
        // Second pass: entries with status below 2 are laid out in two columns under the request
        // rows.
        foreach (Friend fs in Data.Friends)//再显示好友列表
        {
            if (fs.status < 2)
            {
                MenuPlayer mp = FriendCache.Find(p => !p.gameObject.activeSelf);//寻找可用的缓存对象
                if (mp == null)
                {
                    mp = Instantiate(Reference.FriendPrefab, Reference.FriendContent);//创建新好友格
                    FriendCache.Add(mp);
                }
                mp.gameObject.SetActive(true);
                // Even indexes go in the left column and odd ones 593 units to the right, two per
                // line. Example with 2 requests: the fourth friend (lastR = 3) lands at x 695, y
                // -70 - 270 - 135 = -475.
                mp.transform.localPosition = new Vector2(102 + (lastR % 2 == 0 ? 0 : 593), -70 - 135 * r - 135 * (lastR / 2));//放置显示位置
                mp.HeadId = fs.head;//设置好头像
                string statusText = "";
                if (fs.status == 1)
                {
                    statusText = "\n游戏中";
                }
                else if (fs.status == 0)
                {
                    statusText = "\n空闲";
                }
                else
                {
                    statusText = "\n离线";
                }
                mp.Name.text = fs.name + statusText;
                if (fs.status >= 0)
                {
                    mp.Yes.SetActive(true);
                }
                else
                {
                    mp.Yes.SetActive(false);
                }
                if (fs.status >= 0)
                {
                    mp.friend = true;
                }
                lastR++;
            }
        }
        // Height covers the request rows plus the two-column friend rows rounded up: 2 requests
        // and 5 friends give 100 + 270 + 135 × 3 = 775.
        float height = 100 + 135 * r + 135 * ((lastR + 1) / 2);
        // The content is only ever grown, never shrunk, so it stays as tall as the longest list
        // shown so far.
        if (Reference.FriendContent.GetComponent<RectTransform>().sizeDelta.y < height)//高度少了
        {
            Reference.FriendContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height);//重新设置高度
        }
    }

    /// <summary>
    /// 关闭匹配窗口
    /// </summary>
    public void ClosePiPeiWindow() {
        Reference.PiPeiWindow.gameObject.SetActive(false);
    }

    /// <summary>
    /// 设置招募的结果
    /// </summary>
    /// <param name="rs"></param>
    public void SetZhaoMuResult(RepeatedField<string> rs)
    {
        Reference.HeroGetWindow.gameObject.SetActive(true);
        Core.PlaySE("main/gain");
        // One result uses the single large slot 0; any other count fills slots 1 to 5 from rs[0]
        // to rs[4], so rs needs at least five entries there.
        if (rs.Count == 1)
        {
            for (int i = 1; i <= 5; i++)
            {
                Reference.HeroGets[i].gameObject.SetActive(false);
            }
            Reference.HeroGets[0].gameObject.SetActive(true);
            Reference.HeroGets[0].SetHero(rs[0]);
            // The badge shows the highest tier in the hero's Tiers; a hero with no Tiers shows C.
            Tier tt = Tier.C;//循环角色的所有强度 从C开始
            foreach (Tier t in Core.GetHero(rs[0]).Tiers ?? new Tier[0])
            {
                if (t > tt)
                {
                    tt = t;
                }
            }
            Image tierImage = Reference.HeroGets[0].transform.Find("Tier").GetComponent<Image>();
            tierImage.sprite = GameManager.TierSprites[tt];
            // Tiers above S get a badge twice as wide (250 instead of 125).
            tierImage.GetComponent<RectTransform>().sizeDelta = new Vector2(tt > Tier.S ? 250 : 125, 125);
            // An already owned hero gets a "repeat" badge with a value worked out from the DuoBao
            // table or its tier.
            if (Data.Heros.Contains(rs[0])) //显示角色夺宝额
            {
                Reference.HeroGets[0].transform.Find("repeat").gameObject.SetActive(true);
                Dictionary<string, int> dict = GameManager.GetVar<Dictionary<string, int>>("game/shop", "DuoBao");
                int du = 0;
                // Without a DuoBao entry the value comes from the tier: C 20, B 50, A 100; any
                // other tier leaves 0, since a failed TryGetValue sets du to 0.
                if (!dict.TryGetValue(rs[0], out du))
                {
                    if (tt == Tier.C)
                    {
                        du = 20;
                    }
                    if (tt == Tier.B)
                    {
                        du = 50;
                    }
                    if (tt == Tier.A)
                    {
                        du = 100;
                    }
                }
                // The shown number is a fifth of that value, e.g. an A-tier hero not in the table
                // shows 100 / 5 = 20.
                du /= 5;
                Reference.HeroGets[0].transform.Find("repeat").Find("Text").GetComponent<TextMeshProUGUI>().text = du.ToString();
            }
            else
            {
                Reference.HeroGets[0].transform.Find("repeat").gameObject.SetActive(false);
            }
        }
        else
        {
            Reference.HeroGets[0].gameObject.SetActive(false);
            for (int i = 1; i <= 5; i++)
            {
                Reference.HeroGets[i].gameObject.SetActive(true);
                Reference.HeroGets[i].SetHero(rs[i - 1]);
                // Same top-tier and repeat-value steps as the single-result case, done for each of
                // the five slots.
                Tier tt = Tier.C;//循环角色的所有强度 从C开始
                foreach (Tier t in Core.GetHero(rs[i - 1]).Tiers ?? new Tier[0])
                {
                    if (t > tt)
                    {
                        tt = t;
                    }
                }
                Image tierImage = Reference.HeroGets[i].transform.Find("Tier").GetComponent<Image>();
                tierImage.sprite = GameManager.TierSprites[tt];
                tierImage.GetComponent<RectTransform>().sizeDelta = new Vector2(tt > Tier.S ? 250 : 125, 125);
                if (Data.Heros.Contains(rs[i - 1]))
                {
                    Reference.HeroGets[i].transform.Find("repeat").gameObject.SetActive(true);
                    Dictionary<string, int> dict = GameManager.GetVar<Dictionary<string, int>>("game/shop", "DuoBao");
                    int du = 0;
                    if (!dict.TryGetValue(rs[i - 1], out du))
                    {
                        if (tt == Tier.C)
                        {
                            du = 20;
                        }
                        if (tt == Tier.B)
                        {
                            du = 50;
                        }
                        if (tt == Tier.A)
                        {
                            du = 100;
                        }
                    }
                    du /= 5;
                    Reference.HeroGets[i].transform.Find("repeat").Find("Text").GetComponent<TextMeshProUGUI>().text = du.ToString();
                }
                else
                {
                    Reference.HeroGets[i].transform.Find("repeat").gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// ban回调
    /// </summary>
    /// <param name="reason"></param>
    /// <param name="mode"></param>
    /// <param name="hero"></param>
    public void BanResult(int reason, int mode, string hero)
    {
        // GameManager.ban gives the number of owned heroes required, shown next to the current
        // count.
        if (reason == 2)//未拥有5个角色
        {
            Alert(string.Format("拥有{0}个以上角色才能禁用，您当前拥有{1}个", GameManager.ban, Data.Heros.Count));
        }
        else if (reason == 3)//剩余可禁用位置<禁用所需位置
        {
            Alert("剩余可禁用数不足，可开启其他角色来禁用此角色");
        }
        else if (reason == 4)//强度未到禁用角色强度
        {

        }
        else
        {
            // Reasons 0 and 1 update Data.Ban, which maps each hero to a list of mode codes;
            // adding skips a code already there, and removing is a no-op when the hero or code is
            // absent.
            if (reason == 0)//可禁用
            {
                if (!Data.Ban.ContainsKey(hero))
                {
                    Data.Ban.Add(hero, new List<byte>());
                }
                if (!Data.Ban[hero].Contains((byte)mode))
                {
                    Data.Ban[hero].Add((byte)mode);
                }
            }
            else//撤禁
            {
                if (Data.Ban.TryGetValue(hero, out var value))
                {
                    value.Remove((byte)mode);
                }
            }
            // A mode code packs the game mode into the tens digit and the tier into the units, so
            // 23 means mode 2, tier 3.
            if (Reference.ButtonMenu.BanMode == mode / 10)
            {
                if (mode / 10 == 3 || (byte)Reference.ButtonMenu.BanTier == mode % 10)//按模式强度设置，目前强度只有国战不分
                {
                    for (int i = 0; i < Reference.BanWindowContent.childCount; i++)
                    {
                        if (Reference.BanWindowContent.GetChild(i).name == hero)
                        {
                            // Reason 0 marks the head as banned and any other reason reaching here
                            // clears it.
                            Reference.BanWindowContent.GetChild(i).GetComponent<HeroHead>().Ban = (reason == 0);//设置是否禁用
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs as a coroutine: the UI and hero data are set up first, and message handling starts only
    /// after the wait.
    /// </summary>
    public IEnumerator Start()
    {
        // TierSprites is a static cache shared with other code, so it is filled once, for tier
        // values 0 to 5, and reused on later visits to the menu.
        if (GameManager.TierSprites.Count == 0)
        {
            for (int i = 0; i < 6; i++)
            {
                GameManager.TierSprites.Add((Tier)(byte)i, Asset.GetAsset<Sprite>("img/player/" + Core.TierTrans((Tier)(byte)i)));
            }
        }
        Reference.PlayerName.text = Data.name;
        Reference.MoneyCount.text = Data.money.ToString();
        Reference.ShopMoneyCount.text = Data.money.ToString();
        Reference.BaoHeCount.text = Data.baohe.ToString();
        Reference.ShopMintCount.text = Data.mint.ToString();
        Reference.ShopGemCount.text = Data.gem.ToString();
        HeroManager.Instance.InitHeroInfo();
        // Fetches a delegate stored under "hero/load" and calls it at once.
        GameManager.GetVar<System.Action>("hero/load", "LoadHero")();
        Core.PlayBGM("bgm/menu");
        Reference.ButtonMenu.CreateNewHeroList();
        // Message handling is turned on only after this wait, and before the first requests, so
        // their replies reach this scene's handlers.
        yield return Config.wait_0_5s;
        Client.Instance.handleMsg = true;
        Core.Send(Core.CreateMessage(RequestTitle.Other, 13));
        Core.Send(Core.CreateMessage(Protos.PartCode.LAR, 11));
        Core.Send(Core.CreateMessage(Protos.PartCode.LAR, 12));
        // Assets are cleared only after everything above has loaded what it needs.
        Core.ClearAllAsset();
    }

    public void SetBanWindow(string hero)
    {
        // Nothing happens while the info window is already open or the shop is showing, which is
        // why SwapTier and SwapStatus close the window before calling this.
        if (Reference.BanWindow.activeSelf || Reference.ShopWindow.gameObject.activeInHierarchy)
        {
            return;
        }
        Reference.BanWindow.SetActive(true);
        Reference.BanName.text = Core.GetTrans(hero);//禁用标题
        string skillInfo = "";
        var heroData = Core.GetHero(hero);
        // Each skill adds a bold name and its translated "_info" text; derived skills, when
        // present, follow with a marker.
        foreach (string skill in heroData.Skill)
        {
            skillInfo += "<b>" + Core.GetTrans(skill) + "</b>：\n" + Core.GetTrans(skill + "_info") + "\n";
        }
        if (heroData.AddSkill != null)//添加衍生技
        {
            foreach (string skill in heroData.AddSkill)
            {
                skillInfo += "<b>" + Core.GetTrans(skill) + "</b>（衍生技）：\n" + Core.GetTrans(skill + "_info") + "\n";
            }
        }
        // When Tiers is present the three per-mode badges read Tiers[0], [1] and [2], so such a
        // hero needs at least three entries; the main badge shows the highest one.
        if (heroData.Tiers != null && heroData.Tiers.Length > 0)
        {
            Reference.SwapTierButton.gameObject.SetActive(true);
            Reference.TierList.SetActive(true);
            Tier tier = Tier.C;//强度循环
            for (int i = 0; i < heroData.Tiers.Length; i++)
            {
                if (heroData.Tiers[i] > tier)
                {
                    tier = heroData.Tiers[i];
                }
            }
            Reference.HeroInfoTier.sprite = GameManager.TierSprites[tier];
            Reference.HeroInfoTier.GetComponent<RectTransform>().sizeDelta = new Vector2(tier > Tier.S ? 200 : 100, 100);
            Reference.Tier2v2.sprite = GameManager.TierSprites[heroData.Tiers[0]];
            Reference.Tier2v2.GetComponent<RectTransform>().sizeDelta = new Vector2(heroData.Tiers[0] > Tier.S ? 200 : 100, 100);
            Reference.TierDoudizhu.sprite = GameManager.TierSprites[heroData.Tiers[1]];
            Reference.TierDoudizhu.GetComponent<RectTransform>().sizeDelta = new Vector2(heroData.Tiers[1] > Tier.S ? 200 : 100, 100);
            Reference.TierShenfen.sprite = GameManager.TierSprites[heroData.Tiers[2]];
            Reference.TierShenfen.GetComponent<RectTransform>().sizeDelta = new Vector2(heroData.Tiers[2] > Tier.S ? 200 : 100, 100);
        }
        else
        {
            Reference.SwapTierButton.gameObject.SetActive(false);
            Reference.TierList.SetActive(false);
        }
        Reference.BanSkill.text = skillInfo;//技能说明
        // The scroll content is sized to the skill text plus 100 units so the whole description
        // can be scrolled.
        Reference.BanContent.sizeDelta = new Vector2(Reference.BanContent.sizeDelta.x, Reference.BanSkill.preferredHeight + 100);//滚动框大小自适应
        Reference.BanSW.normalizedPosition = new Vector2(0, 1);//滚动条开始位置
        Reference.BanHero.m_Image.sprite = Asset.GetAsset<Sprite>("img/player/default");
        Reference.BanHero.SetHero(hero);//设置角色和头像
        // A hero neither owned nor in XianMian gets the "no" mark on all four mode icons.
        if (!Data.Heros.Contains(hero) && !Data.XianMian.Contains(hero))//自己不拥有角色，显示标志
        {
            Reference.Ban2V2Img.sprite = Asset.GetAsset<Sprite>("img/menu/no");
            Reference.BanDouDiZhuImg.sprite = Asset.GetAsset<Sprite>("img/menu/no");
            Reference.BanShenFenImg.sprite = Asset.GetAsset<Sprite>("img/menu/no");
            Reference.BanZhengZhanImg.sprite = Asset.GetAsset<Sprite>("img/menu/no");
        }
        if (Data.Heros.Contains(hero))//角色已经拥有
        {
            Reference.BanBuyButton.gameObject.SetActive(false);
        }
        else//显示购买价格
        {
            // For a hero the player does not own, the buy price comes from DuoBao first, or else
            // from the top tier: C 20, B 50, A 100; S and above, or no Tiers, hide the buy button.
            Reference.BanZhengZhan.gameObject.SetActive(false);//隐藏个战禁用
            if (GameManager.GetVar<Dictionary<string, int>>("game/shop", "DuoBao").TryGetValue(hero, out int price))//特殊角色
            {
                Reference.BanBuyButton.gameObject.SetActive(true);
                Reference.BanBuyPrice.text = price.ToString();
                Reference.BanBuyCoin.sprite = Asset.GetAsset<Sprite>("img/menu/fuel1");
            }
            else
            {
                Tier tier = Tier.C;
                if (heroData.Tiers != null)
                {
                    foreach (Tier t in heroData.Tiers)
                    {
                        if (t > tier)
                        {
                            tier = t;
                        }
                    }
                    if (tier < Tier.S)
                    {
                        if (tier == Tier.C)
                        {
                            price = 20;
                        }
                        if (tier == Tier.B)
                        {
                            price = 50;
                        }
                        if (tier == Tier.A)
                        {
                            price = 100;
                        }
                        Reference.BanBuyButton.gameObject.SetActive(true);
                        Reference.BanBuyPrice.text = price.ToString();
                        Reference.BanBuyCoin.sprite = Asset.GetAsset<Sprite>("img/menu/fuel1");
                    }
                    else
                    {
                        Reference.BanBuyButton.gameObject.SetActive(false);
                    }
                }
                else
                {
                    Reference.BanBuyButton.gameObject.SetActive(false);
                }
            }
        }
        // The status button appears only for heroes with alternate forms in MultiStatus.
        if (HeroManager.Instance.MultiStatus.ContainsKey(hero))
        {
            Reference.SwapButton.gameObject.SetActive(true);
        }
        else
        {
            Reference.SwapButton.gameObject.SetActive(false);
        }
        // Setting these last means each call resets the shown hero and the form cycle; SwapStatus
        // restores both after calling this.
        BanHero = hero;
        BanHeroStatus = 0;
    }

    /// <summary>
    /// 点击角色列表切换强度按钮
    /// </summary>
    public void SwapTier()
    {
        Hero hero = Core.GetHero(BanHero);
        // Only a hero with a Next link has another tier form to switch to.
        if (hero.Next != null)
        {
            Hero h = hero;
            string originName = BanHero;
            int step;
            // Follows Next links to the hero marked origin, stopping after 20 steps; the list
            // entry is looked up by that origin name.
            for (step = 0; !h.origin && step < 20; step++) //从强度排序找到原始角色的名称
            {
                originName = h.Next;
                h = Core.GetHero(h.Next);
            }
            string nextName = hero.Next;
            // Every list page is searched, and each matching entry is switched to the next form,
            // gets its tier badge or loses it, and is greyed out when that form is neither owned
            // nor in XianMian.
            for (int i = 0; i < Reference.HeroWindowContentList.childCount; i++)
            {
                Transform t = Reference.HeroWindowContentList.GetChild(i).Find("List");
                if (t.Find(originName) != null)
                {
                    Player p = t.Find(originName).GetComponent<Player>();
                    p.SetHero(hero.Next);
                    // hero is moved to the next form here, so if the origin name matched on more
                    // than one page, each later match steps one link further along the chain.
                    hero = Core.GetHero(hero.Next);
                    if (hero.Tiers != null && hero.Tiers.Length != 0)
                    {
                        Image tierImage = p.transform.Find("Tier").GetComponent<Image>();
                        p.transform.Find("TierBack").gameObject.SetActive(true);//显示底图圆盘
                        tierImage.gameObject.SetActive(true);//显示强度
                        Tier tt = Tier.C;//循环角色的所有强度 从C开始
                        for (int j = 0; j < hero.Tiers.Length; j++)
                        {
                            if (hero.Tiers[j] > tt)
                            {
                                tt = hero.Tiers[j];
                            }
                        }
                        tierImage.sprite = GameManager.TierSprites[tt];
                        tierImage.GetComponent<RectTransform>().sizeDelta = new Vector2(tt > Tier.S ? 250 : 125, 125);
                    }
                    else
                    {
                        p.transform.Find("Tier").gameObject.SetActive(false);//不显示强度
                        p.transform.Find("TierBack").gameObject.SetActive(false);//不显示底图圆盘
                    }
                    if (!Data.Heros.Contains(nextName) && !Data.XianMian.Contains(nextName))//不拥有的设置为黑白
                    {
                        p.m_Image.color = new Color(0.32f, 0.32f, 0.32f, 1f);
                    }
                    else
                    {
                        p.m_Image.color = new Color(1f, 1f, 1f, 1f);
                    }
                }
            }
            // Closing the window first is required, or SetBanWindow would return without
            // redrawing.
            Reference.BanWindow.gameObject.SetActive(false);//刷新好后禁用窗口
            SetBanWindow(nextName);//重新设置弹窗为切换后的角色
            // The choice is stored under the origin's name, so the list can find it from that key.
            PlayerPrefs.SetString(originName, nextName);//记录改变的强度
        }
    }

    /// <summary>
    /// 点击切换状态角色按钮
    /// </summary>
    public void SwapStatus()
    {
        if (HeroManager.Instance.MultiStatus.ContainsKey(BanHero))
        {
            string hero = BanHero;
            string[] hs = HeroManager.Instance.MultiStatus[hero];
            // Cycle example with two forms: clicks show hs[0] then hs[1], and the third click,
            // with BanHeroStatus at 2, shows the base hero again and resets to 0.
            int status = BanHeroStatus;
            Reference.BanWindow.gameObject.SetActive(false);//刷新好后禁用窗口
            if (BanHeroStatus >= hs.Length)
            {
                SetBanWindow(hero);//重新设置弹窗为原角色
                BanHeroStatus = 0;
            }
            else
            {
                // SetBanWindow hides the swap button when the alternate form is not in MultiStatus
                // itself, so it is shown again here.
                SetBanWindow(hs[BanHeroStatus]);
                BanHeroStatus = (short)(status + 1);
                Reference.SwapButton.gameObject.SetActive(true);
            }
            // BanHero is set back to the base hero after SetBanWindow changed it, so the next
            // click reads the same form list.
            BanHero = hero;
        }
    }

    /// <summary>
    /// 重连
    /// </summary>
    public void Reconnect()
    {
        // The flag is set before the scene load so the Game scene can see it is a reconnect.
        GameManager.reconnect = true;
        Core.LoadScene("Game", LoadSceneMode.Single);
    }

    /// <summary>
    /// 敬请期待弹窗
    /// </summary>
    /// <param name="text"></param>
    public void SetTipWindow(string text)
    {
        Reference.TipWindow.SetActive(true);
        Reference.TipWindowText.text = text;
        // Sized to the text plus 100 units, like the skill text in the info window.
        Reference.TipWindowContent.sizeDelta = new Vector2(Reference.TipWindowContent.sizeDelta.x, Reference.TipWindowText.preferredHeight + 100);//滚动框大小自适应
        Reference.TipWindowSW.normalizedPosition = new Vector2(0, 1);//滚动条开始位置
    }

    /// <summary>
    /// 成功进入房间
    /// </summary>
    public void EnterRoom(int seats, int pos, int id, int mode, int time, int minp, int tier, int normal)
    {
        // Also stores minp so PlayerPrepareGame can check it later; the room labels use the same
        // option lookups as GetInvite.
        MinPlayer = minp;
        Reference.StandardGameWindow.gameObject.SetActive(false);
        Reference.RoomId.text = string.Format("房间号：{0}", id);//显示房间号
        roomId = id;
        Reference.RoomTime.text = "出牌时间：" + Reference.StandardTime.options[time].text;
        Reference.RoomMode.text = "游戏模式：" + Reference.StandardMode.options[mode > 3 ? mode - 2 : mode - 1].text;
        Reference.RoomTier.text = "角色强度：" + Core.TransTier((Tier)(byte)tier);
        Reference.RoomPile.text = "青岚扩展牌堆：" + (normal == 1 ? "禁用" : "启用");
        Reference.RoomWindow.SetActive(true);
        int i = 0;
        // Seats [0, seats) are open (HeadId -1). The rest up to RoomPlayers.Count are unusable (-2).
        // pos must be below RoomPlayers.Count.
        for (; i < seats; i++)//设置未激活的位置
        {
            Reference.RoomPlayers[i].HeadId = -1;
            Reference.RoomPlayers[i].Name.text = "空位置";
            Reference.RoomPlayers[i].Yes.SetActive(false);
        }
        for (; i < Reference.RoomPlayers.Count; i++)//设置未激活的位置
        {
            Reference.RoomPlayers[i].HeadId = -2;
            Reference.RoomPlayers[i].Name.text = "位置不可用";
            Reference.RoomPlayers[i].Yes.SetActive(false);
        }
        // The local player always fills their own seat, and this.pos keeps it for later seat
        // events.
        Reference.RoomPlayers[pos].HeadId = Data.headId;
        Reference.RoomPlayers[pos].Name.text = Data.name;
        this.pos = pos;
        // Seat 0 is the host: the host is always marked ready and gets the start text, and that
        // text is what the other room methods check to tell the host apart.
        if (pos == 0)//是房主
        {
            Reference.RoomPlayers[pos].Yes.SetActive(true);//自己显示准备
            Reference.RoomStartButtonText.text = "开始游戏";
            Reference.RoomStartButton.interactable = minp <= 1;//如果最少人数==1则可以开始
        }
        else//非房主
        {
            Reference.RoomStartButtonText.text = "准备";
            Reference.RoomStartButton.interactable = true;
        }
    }

    /// <summary>
    /// 其他人进入房间
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="headId"></param>
    /// <param name="name"></param>
    public void OtherEnterRoom(int pos, int headId, string name)
    {
        // pos must be a valid RoomPlayers index; seat 0 joining is marked ready at once, like the
        // host in EnterRoom.
        Reference.RoomPlayers[pos].HeadId = headId;
        Reference.RoomPlayers[pos].Name.text = name;
        if (pos == 0)
        {
            Reference.RoomPlayers[pos].Yes.SetActive(true);
        }
        // A newcomer has not readied yet, so the host's start button is turned off until
        // PlayerPrepareGame counts again.
        if (Reference.RoomStartButtonText.text == "开始游戏")
        {
            Reference.RoomStartButton.interactable = false;//取消准备
        }
    }

    /// <summary>
    /// 退出房间/被清除
    /// </summary>
    public void LeaveRoom(int pos)
    {
        // If the seat that left is the local one, the whole room window closes; otherwise only
        // that seat is reset to empty.
        if (this.pos == pos)
        {
            Reference.RoomWindow.SetActive(false);
        }
        else
        {
            Reference.RoomPlayers[pos].HeadId = -1;
            Reference.RoomPlayers[pos].Name.text = "空位置";
            Reference.RoomPlayers[pos].Yes.SetActive(false);
            if (Reference.RoomStartButtonText.text == "开始游戏")
            {
                Reference.RoomStartButton.interactable = false;//取消准备
            }
        }
    }

    /// <summary>
    /// 开始准备
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="cancel"></param>
    public void PlayerPrepareGame(int pos, bool cancel)
    {
        // The host's ready mark is never changed here, since the host is always shown as ready.
        if (pos != 0)
        {
            Reference.RoomPlayers[pos].Yes.SetActive(!cancel);
        }
        if (Reference.RoomStartButtonText.text == "开始游戏")//在房主处判断是否准备完成
        {
            // playerNum counts occupied seats marked ready, and allReady turns false when any
            // occupied seat (HeadId 0 or more) is not ready. Example: with MinPlayer 3, the host
            // and two ready guests give playerNum 3.
            int playerNum = 0;
            bool allReady = true;
            foreach (MenuPlayer m in Reference.RoomPlayers)
            {
                if (m.HeadId != -1 && m.HeadId != -2 && m.Yes.activeSelf)//统计玩家数量
                {
                    playerNum++;
                }
                if (m.HeadId >= 0 && !m.Yes.activeSelf)
                {
                    allReady = false;
                }
            }
            if (allReady && playerNum >= MinPlayer && !Reference.RoomStartButton.interactable)
            {
                Reference.RoomStartButton.interactable = true;
            }
            else
            {
                Reference.RoomStartButton.interactable = false;
            }
        }
        else
        {
            // On a non-host client only the local player's own events change the button, and its
            // text flips between ready and cancel.
            if (this.pos != pos)//不是自己操作的取消
            {
                return;
            }
            if (cancel)
            {
                Reference.RoomStartButtonText.text = "准备";
            }
            else
            {
                Reference.RoomStartButtonText.text = "取消准备";
            }
        }
    }

    /// <summary>
    /// 成功进入游戏
    /// </summary>
    public void EnterGame()
    {
        // Lua scripts are reloaded before the scene change so the Game scene starts with fresh
        // scripts; message handling is then switched off for the menu.
        GameManager.ReloadLua("import/game");
        GameManager.ReloadLua("import/system");
        SceneManager.LoadScene("Game", LoadSceneMode.Single);
        Client.Instance.handleMsg = false;
    }

    /// <summary>
    /// Plays the tip sound and shows a short message that slides up and hides itself.
    /// </summary>
    public void Alert(string tip)
    {
        Core.PlaySE("main/tip");
        // Both earlier coroutines are stopped so a fresh alert restarts cleanly and an older timer
        // cannot hide it early.
        if (AlertAnim[0] != null)
        {
            StopCoroutine(AlertAnim[0]);
        }
        if (AlertAnim[1] != null)
        {
            StopCoroutine(AlertAnim[1]);
        }
        Reference.AlertWindow.gameObject.SetActive(true);
        // Starts at y 75 each time and animates towards y 350 over 0.5 s; the window is hidden
        // after 1.3 s.
        Reference.AlertWindow.localPosition = new Vector3(0, 75, 0);
        Reference.AlertText.text = tip;
        AlertAnim[0] = StartCoroutine(Core.TransformAnim(Reference.AlertWindow, new Vector2(0f, 350f), 0.5f));
        AlertAnim[1] = StartCoroutine(Core.DelayAction(1.3f, delegate ()
        {
            Reference.AlertWindow.gameObject.SetActive(false);
        }));
    }

    /// <summary>
    /// Both the shop labels and the Data cache are updated, so later screens read the same counts.
    /// </summary>
    public void SetItem(int mint, int gem)
    {
        Reference.ShopMintCount.text = mint.ToString();
        Reference.ShopGemCount.text = gem.ToString();
        Data.mint = mint;
        Data.gem = gem;
    }

    /// <summary>
    /// Money appears in two labels, and both are updated along with the Data cache.
    /// </summary>
    public void SetMoney(int money, int baohe)
    {
        Reference.MoneyCount.text = money.ToString();
        Reference.ShopMoneyCount.text = money.ToString();
        Reference.BaoHeCount.text = baohe.ToString();
        Data.money = money;
        Data.baohe = baohe;
    }

    public void BuyHero(string hero)
    {
        // A trailing digit marks a skin, named with a "_N" suffix. N is parsed as short and
        // recorded under the hero's name, where Core.HasSkin looks.
        if (hero.Last() >= '0' && hero.Last() <= '9')//买的是皮肤
        {
            Reference.ButtonMenu.skinHero = null;
            Reference.SkinWindow.gameObject.SetActive(false);
            // Example: "name_3" gives owner "name" and skin number 3; a name without '_' would
            // throw at Substring.
            string owner = hero.Substring(0, hero.LastIndexOf('_'));
            if (!Data.Skin.ContainsKey(owner))
            {
                Data.Skin.Add(owner, new List<short>());
            }
            Data.Skin[owner].Add(System.Convert.ToInt16(hero.Split('_').Last()));
            // When the skin shop's filter button shows the button8 sprite, it is switched to
            // button7 and its click handler runs again to refresh the shop.
            if (Reference.ShopSkinXianShi.GetComponent<Image>().sprite == Asset.GetAsset<Sprite>("img/ui/button8"))
            {
                Reference.ShopSkinXianShi.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button7");
                Reference.ButtonMenu.ShopSkinXianShiClick();
            }
        }
        else
        {
            // The menu's cached hero-list fields are cleared and the hero and collection windows
            // closed before the new hero is added.
            Reference.ButtonMenu.isLoadHero = false;
            Reference.ButtonMenu.column = null;
            Reference.ButtonMenu.package = null;
            Reference.HeroWindow.gameObject.SetActive(false);
            Reference.CollectWindow.gameObject.SetActive(false);
            Data.Heros.Add(hero);
            // Same button8-to-button7 switch and refresh as for skins, applied to the hero shop's
            // filter button.
            if (Reference.ShopXianShiButton.GetComponent<Image>().sprite == Asset.GetAsset<Sprite>("img/ui/button8"))
            {
                Reference.ShopXianShiButton.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button7");
                Reference.ButtonMenu.ShopXianShiClick();
            }
        }
    }

    /// <summary>
    /// 获得道具
    /// </summary>
    /// <param name="intmsg"></param>
    /// <param name="tip"></param>
    public void GetPrize(RepeatedField<int> intmsg, string tip)
    {
        Core.PlaySE("main/gain");
        Reference.PrizeWindow.gameObject.SetActive(true);
        // intmsg holds (type, count) pairs, and more than one pair uses the group layout. Example:
        // [0, 100, 2, 5] puts coin ×100 in slot 0 and mint ×5 in slot 1.
        if (intmsg.Count > 2)
        {
            Reference.PrizeWindowImage.gameObject.SetActive(false);
            Reference.PrizeWindowNumText.gameObject.SetActive(false);
            Reference.PrizeGroup.gameObject.SetActive(true);
            for (int i = 0; i < intmsg.Count; i += 2)
            {
                // Types 0 to 3 pick coin, fuel, mint or gem icons; any other type leaves the
                // slot's previous sprite.
                switch (intmsg[i])
                {
                    case 0:
                        Reference.PrizeGroupImage[i / 2].sprite = Asset.GetAsset<Sprite>("img/ui/coin"); break;
                    case 1:
                        Reference.PrizeGroupImage[i / 2].sprite = Asset.GetAsset<Sprite>("img/menu/fuel1"); break;
                    case 2:
                        Reference.PrizeGroupImage[i / 2].sprite = Asset.GetAsset<Sprite>("img/menu/mint"); break;
                    case 3:
                        Reference.PrizeGroupImage[i / 2].sprite = Asset.GetAsset<Sprite>("img/menu/gem"); break;
                }
                // Slot index is i / 2, so the number of pairs must not exceed the slots in
                // PrizeGroupImage and PrizeGroupText.
                Reference.PrizeGroupText[i / 2].text = string.Format("×{0}", intmsg[i + 1]);
            }
        }
        else
        {
            // A single pair shows one large icon with its count; intmsg must have at least two
            // entries here.
            Reference.PrizeWindowImage.gameObject.SetActive(true);
            Reference.PrizeWindowNumText.gameObject.SetActive(true);
            Reference.PrizeGroup.gameObject.SetActive(false);
            switch (intmsg[0])
            {
                case 0:
                    Reference.PrizeWindowImage.sprite = Asset.GetAsset<Sprite>("img/ui/coin"); break;
                case 1:
                    Reference.PrizeWindowImage.sprite = Asset.GetAsset<Sprite>("img/menu/fuel1"); break;
                case 2:
                    Reference.PrizeWindowImage.sprite = Asset.GetAsset<Sprite>("img/menu/mint"); break;
                case 3:
                    Reference.PrizeWindowImage.sprite = Asset.GetAsset<Sprite>("img/menu/gem"); break;
            }
            Reference.PrizeWindowNumText.text = string.Format("×{0}", intmsg[1]);
        }
        Reference.PrizeWindowTipText.text = tip;
    }
}
