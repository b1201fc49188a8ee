/*
 * Runs the main menu's buttons and windows: the PiPei toggles, creating and entering rooms,
 * friends, the hero, new-hero and search-hero browsers, the ban window, the skin window with voice
 * previews, and the shop tabs. Most handlers pass their work as a callback to the ButtonCore
 * coroutines OpenWindowButton or WaitTimeButton, and send requests through Core.Send with a
 * MenuRequest code; no replies are read here. Every UI object comes from the ReferenceMenu that
 * SystemMenu.Instance holds. Hero portraits are pooled: Create takes from the cache queue and
 * DestroyPlayer puts them back. Update runs the per-frame timers, and several windows remember
 * their last selection so that clicking the same tab again does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GaldeTro;
using GaldeTro.UI;
using GaldeTro.Net;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using Google.Protobuf;

public class ButtonMenu : ButtonCore
{
    /// <summary>
    /// Set by OpenHeroWindow after the first LoadHeroPackage call, so the package tabs and their
    /// listeners are built only once.
    /// </summary>
    public bool isLoadHero;
    /// <summary>
    /// Package currently shown in the hero window; SelectPackage returns at once when asked for
    /// this same value.
    /// </summary>
    public string package;
    /// <summary>
    /// Column currently shown in the hero window. SelectColumn returns early when it is asked for
    /// this value, so FilterHero clears it to force a rebuild.
    /// </summary>
    public string column;
    /// <summary>
    /// Predicate on hero names that SelectColumn applies before creating portraits; null shows
    /// every hero. FilterHero sets it.
    /// </summary>
    private BoolAction<string> filter;
    /// <summary>
    /// Update lowers this by the frame time while it is positive, so it can end slightly below
    /// zero, by at most one frame's delta.
    /// </summary>
    public float BanCD;
    /// <summary>
    /// Seconds since PiPei was pressed. PiPei resets it, and Update adds to it only while the match
    /// tip is visible.
    /// </summary>
    private float PiPeiTime;
    /// <summary>
    /// Countdown to the next friend-list request. Zero or less means Update sends the request on
    /// the next frame in which the friend window is active.
    /// </summary>
    public float SendFriendData;
    /// <summary>
    /// Portrait picked in the skin window. PlaySkill, PlayerDeadAudio and SkinBuy return early when
    /// it is null, and its Skin value selects the audio path and the purchase payload.
    /// </summary>
    public Player ClickPlayer;
    /// <summary>
    /// skinHero and skinStatus record the hero and status the skin window was last built for, so
    /// CreateSkinWindow can keep the existing content when both still match.
    /// </summary>
    public string skinHero;
    private short skinStatus;
    
    /// <summary>
    /// Pool of inactive portraits. DestroyPlayer enqueues them under CacheList, and Create dequeues
    /// one before it instantiates a new prefab.
    /// </summary>
    private Queue<Player> cache = new Queue<Player>();
    /// <summary>
    /// Portraits made by the last SearchHero call; the next search returns them to the pool before
    /// it builds new ones.
    /// </summary>
    private List<Player> SearchResult = new List<Player>();
    /// <summary>
    /// BanTier, BanMode and BanPack hold the last selection in the ban window and are written at
    /// the end of CreateBanList. Tab listeners pass them back in, so changing one axis keeps the
    /// other two.
    /// </summary>
    public Tier BanTier;
    public int BanMode = 0;
    public string BanPack = "base";
    public string GET_XIAJIA_SOON = "限时夺宝活动获取，正在售卖中，即将下架！！";
    /// <summary>
    /// Becomes true at the end of the first CreateBanList call, which OpenBanHeroWindow makes right
    /// after it wires the tab listeners, so those listeners are added once.
    /// </summary>
    private bool isLoadBanPackage;
    /// <summary>
    /// Name of the shop price button last clicked: a hero name, or "hero_skin" for skins.
    /// ShopConfirmYes sends it as the Buy payload.
    /// </summary>
    private string buyhero;
    /// <summary>
    /// Set by HeroBuy (false) and SkinBuy (true); HeroConfirmYes reads it to choose between a hero
    /// purchase and a skin purchase.
    /// </summary>
    private bool buyskin;

    /// <summary>
    /// Reads SystemMenu.Instance again on every access, so it follows whatever ReferenceMenu the
    /// singleton currently holds.
    /// </summary>
    private ReferenceMenu Reference => SystemMenu.Instance.Reference;

    /// <summary>
    /// Restores the saved PiPei toggles, then attaches handlers by index range: 0–2 mode, 3–9 tier,
    /// 10–11 pile. Toggle 12 is restored, saved and sent, but gets no handler here.
    /// </summary>
    private void Awake()
    {
        // The restore runs before any listener is attached. Setting isOn raises onValueChanged, so
        // if handlers were already attached, the first restored toggle would call SavePiPeiParam
        // and overwrite the later keys with their unrestored values.
        for (int i = 0; i < Reference.PiPeiParam.Length; i++)
        {
            // A key counts as on when its stored int is above zero, and the toggle is assigned
            // only when it differs, so unchanged toggles raise no event.
            if (PlayerPrefs.HasKey($"pipei{i}") && Reference.PiPeiParam[i].isOn != (PlayerPrefs.GetInt($"pipei{i}") > 0))
            {
                Reference.PiPeiParam[i].isOn = PlayerPrefs.GetInt($"pipei{i}") > 0;
            }
        }
        for (int i = 0; i < 3; i++)
        {
            Reference.PiPeiParam[i].onValueChanged.AddListener(OnPiPeiMode);
        }
        for (int i = 3; i < 10; i++)
        {
            Reference.PiPeiParam[i].onValueChanged.AddListener(OnPiPeiTier);
        }
        for (int i = 10; i < 12; i++)
        {
            Reference.PiPeiParam[i].onValueChanged.AddListener(OnPiPeiPile);
        }
        // Each handler is run once with a dummy argument so the locking rules apply to the
        // restored state; each run also saves every toggle again.
        OnPiPeiMode(true);
        OnPiPeiTier(true);
        OnPiPeiPile(true);
    }

    /// <summary>
    /// Per-frame timers: the ban cooldown, the match clock, friend-list polling, and the shared
    /// invite countdown in MenuPlayer.InviteTime.
    /// </summary>
    private void Update()
    {
        if (BanCD > 0)
        {
            BanCD -= Time.deltaTime;
        }
        if (Reference.PiPeiTip.gameObject.activeSelf)
        {
            PiPeiTime += Time.deltaTime;
            // FloorToInt shows whole seconds, so a clock of 12.7 displays 12.
            Reference.PiPeiTip.text = $"当前正在匹配中，耗时{Mathf.FloorToInt(PiPeiTime)}秒";
        }
        // While the friend window is open, a request goes out every five seconds and Data.Friends
        // is emptied at that moment. While the window is closed, the else branch keeps counting
        // down, so the value only grows more negative until the window opens again.
        if (SendFriendData <= 0 && Reference.FriendWindow.activeSelf)
        {
            Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.GetFriends));
            SendFriendData = 5;
            Data.Friends.Clear();
        }
        else
        {
            SendFriendData -= Time.deltaTime;
        }
        
        if (MenuPlayer.InviteTime > 0)
        {
            MenuPlayer.InviteTime -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Sends LeaveRoom before EnterRoom so the player leaves the current room before joining the
    /// room stored in SystemMenu.Instance.inviteRoom. The invite window is then handled by
    /// OpenWindowButton with the default last argument.
    /// </summary>
    public void InviteYes()
    {
        Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.LeaveRoom));
        Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.EnterRoom, SystemMenu.Instance.inviteRoom));
        StartCoroutine(OpenWindowButton(Reference.ShopButton, Reference.InviteWindow.transform, "main/button2", () =>
        {

        }));
    }

    /// <summary>
    /// Declining sends nothing; it only runs OpenWindowButton on the invite window with the close
    /// sound key.
    /// </summary>
    public void InviteNo()
    {
        StartCoroutine(OpenWindowButton(Reference.ShopButton, Reference.InviteWindow.transform, "main/button1", () =>
        {

        }));
    }

    /// <summary>
    /// Open handlers in this class pass false as the last OpenWindowButton argument, while close
    /// handlers leave the default.
    /// </summary>
    public void OpenNewHeroWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.ShopButton, Reference.NewHeroWindow, "main/button2", () =>
        {

        }, false));
    }
    
    public void CloseNewHeroWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.ShopButton, Reference.NewHeroWindow, "main/button1", () =>
        {

        }));
    }
    
    /// <summary>
    /// After the 0.5 s WaitTimeButton delay, names longer than seven characters trigger an alert
    /// and send nothing. Any shorter text, including empty, is sent as the FindFriend argument.
    /// </summary>
    public void AddFriend()
    {
        StartCoroutine(WaitTimeButton(Reference.AddFriendButton, 0.5f, "main/button2", () =>
        {
            if (Reference.AddFriendInput.text.Length > 7)
            {
                SystemMenu.Instance.Alert("搜索的名称长度过长");
                return;
            }
            Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.FindFriend, Reference.AddFriendInput.text));
        }));
    }

    public void OpenFriendWindow()
    {
        // The callback sets SendFriendData to zero so the next Update sends GetFriends at once,
        // and moves the scroll view to its top, since normalizedPosition (0, 1) is the top of a
        // ScrollRect.
        StartCoroutine(OpenWindowButton(Reference.ShopButton, Reference.FriendWindow.transform, "main/button2", () =>
        {
            SendFriendData = 0;
            Reference.FriendSW.normalizedPosition = new Vector2(0, 1);
        }, false));
    }
    
    public void CloseFriendWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.ShopButton, Reference.FriendWindow.transform, "main/button1", () =>
        {
            
        }));
    }
    
    public void OpenSearchHeroWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.ShopButton, Reference.SearchHeroWindow, "main/button2", () =>
        {

        }, false));
    }
    
    public void CloseSearchHeroWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.ShopButton, Reference.SearchHeroWindow, "main/button1", () =>
        {

        }));
    }

    /// <summary>
    /// Lists every tiered hero whose translated name contains the input, eight per row. Empty input
    /// returns early and leaves the previous results on screen.
    /// </summary>
    public void SearchHero()
    {
        string name = SystemMenu.Instance.Reference.SearchHeroInput.text;
        if (name == null || name == "")
        {
            return;
        }
        // Earlier results go back to the pool before the list is rebuilt, so repeated searches
        // reuse the same portraits.
        foreach (Player player in SearchResult)
        {
            DestroyPlayer(player);
        }
        SearchResult.Clear();
        int i = 0;
        // The match is a case-sensitive substring test on Core.GetTrans, and heroes with null
        // Tiers are skipped.
        foreach (string hname in HeroManager.Instance.HeroList.Keys.Where(h => Core.GetHero(h).Tiers != null && Core.GetTrans(h).Contains(name)))
        {
            Player player = Create(hname, Reference.SearchHeroParent);
            SearchResult.Add(player);
            player.name = hname;
            // The row pitch is heroGroupRange[2] - heroGroupRange[1] = 245, so the tenth result (i
            // = 9) lands at x = -430, y = -431.
            player.transform.localPosition = new Vector2(-630 + 200 * (i % 8), -186 - (heroGroupRange[2] - heroGroupRange[1]) * (i / 8));
            i++;
        }
        // Height comes from the number of completed rows of eight: 9 results give h = -275 and a
        // height of 555.
        float h = -30 - (heroGroupRange[2] - heroGroupRange[1]) * (i / 8);
        Reference.SearchHeroContentList.GetComponent<RectTransform>().sizeDelta = new Vector2(0, -h + 280);
        Reference.SeachHeroSW.normalizedPosition = new Vector2(0, 1);
    }

    /// <summary>
    /// Builds one labelled group per key of HeroManager.NewHero, newest key first, and sizes the
    /// scroll content to the stacked group heights.
    /// </summary>
    public void CreateNewHeroList()
    {
        int i = 0;
        float h = -30;
        i = 0;
        Dictionary<string, int> keys = new Dictionary<string, int>();
        foreach(string k in HeroManager.Instance.NewHero.Keys)
        {
            // Each key must have three dot-separated integer parts; fewer parts throw
            // IndexOutOfRangeException and non-numeric parts throw FormatException.
            string[] times = k.Split('.');
            // The parts are packed as a*1000000 + b*100 + c, so "1.12.5" becomes 1001205. Ordering
            // stays correct only while the third part is below 100 and the second below 10000.
            keys.Add(k, Convert.ToInt32(times[0]) * 1000000 + Convert.ToInt32(times[1]) * 100 + Convert.ToInt32(times[2]));
        }
        List<string> timelist = keys.Keys.ToList();
        // Descending comparison, so the largest packed value comes first.
        timelist.Sort((a, b) => keys[a] > keys[b] ? -1 : keys[a] < keys[b] ? 1 : 0);
        foreach (string time in timelist)
        {
            Transform child = Instantiate(Reference.NewHeroGroup, Reference.NewHeroContentList);
            child.gameObject.SetActive(true);
            child.name = time;
            child.transform.SetAsLastSibling();
            // Groups stack downward from h = -30, and each group's height is subtracted after its
            // portraits are placed.
            child.transform.localPosition = new Vector2(Reference.NewHeroGroup.localPosition.x, h);
            child.transform.Find("Label").Find("Name").GetComponent<TextMeshProUGUI>().text = time;
            Transform list = child.transform.Find("List");
            List<string> hs = HeroManager.Instance.NewHero[time];
            int j = 0;
            for (int k = 0; k < hs.Count; k++)
            {
                Player player = Create(hs[k], list);
                player.name = hs[k];
                player.transform.localPosition = new Vector2(-630 + 200 * (j % 8), -186 - (heroGroupRange[2] - heroGroupRange[1]) * (j / 8));
                j++;
            }
            // An empty group takes 65 units. Otherwise (j - 1) / 8 + 1 picks the height for its
            // row count: 1–8 portraits take 315, 9–16 take 560, 17–24 take 805. The table covers
            // at most three rows.
            if (j == 0)
            {
                h -= heroGroupRange[0];
            }
            else
            {
                h -= heroGroupRange[(j - 1) / 8 + 1];
            }
            i++;
        }
        // With two groups of 3 and 10 heroes, h ends at -30 - 315 - 560 = -905, so the content
        // height is -35 + 905 + 30 = 900.
        Reference.NewHeroWindowContentList.GetComponent<RectTransform>().sizeDelta = new Vector2(0, -35 - h + 30);
        Reference.NewHeroSR.normalizedPosition = new Vector2(0, 1);
    }

    /// <summary>
    /// Among mode toggles 0–2, when exactly one is on it is made non-interactable so the last
    /// selected mode cannot be switched off. With none or several on, all three stay interactable.
    /// Every change also saves all toggles.
    /// </summary>
    public void OnPiPeiMode(bool v)
    {
        int onCount = 0;
        for (int j = 0; j < 3; j++)
        {
            if (Reference.PiPeiParam[j].isOn)
            {
                onCount++;
            }
        }
        if (onCount == 1)
        {
            for (int j = 0; j < 3; j++)
            {
                if (Reference.PiPeiParam[j].isOn)
                {
                    Reference.PiPeiParam[j].interactable = false;
                }
                else
                {
                    Reference.PiPeiParam[j].interactable = true;
                }
            }
        }
        else
        {
            for (int j = 0; j < 3; j++)
            {
                Reference.PiPeiParam[j].interactable = true;
            }
        }
        SavePiPeiParam();
    }

    /// <summary>
    /// Same rule as OnPiPeiMode for the pile toggles 10 and 11: a lone selected toggle is locked.
    /// </summary>
    public void OnPiPeiPile(bool v)
    {
        int onCount = 0;
        for (int j = 10; j < 12; j++)
        {
            if (Reference.PiPeiParam[j].isOn)
            {
                onCount++;
            }
        }
        if (onCount == 1)
        {
            for (int j = 10; j < 12; j++)
            {
                if (Reference.PiPeiParam[j].isOn)
                {
                    Reference.PiPeiParam[j].interactable = false;
                }
                else
                {
                    Reference.PiPeiParam[j].interactable = true;
                }
            }
        }
        else
        {
            for (int j = 10; j < 12; j++)
            {
                Reference.PiPeiParam[j].interactable = true;
            }
        }
        SavePiPeiParam();
    }

    /// <summary>
    /// For tier toggles 3–9, the on toggles are locked whenever three or fewer are on. Once three
    /// are on, the player can add a fourth, which unlocks all of them, and can then drop back to
    /// three but not below. A saved state with fewer than three on can only be extended.
    /// </summary>
    public void OnPiPeiTier(bool v)
    {
        int onCount = 0;
        for (int j = 3; j < 10; j++)
        {
            if (Reference.PiPeiParam[j].isOn)
            {
                onCount++;
            }
        }
        if (onCount <= 3)
        {
            for (int j = 3; j < 10; j++)
            {
                if (Reference.PiPeiParam[j].isOn)
                {
                    Reference.PiPeiParam[j].interactable = false;
                }
                else
                {
                    Reference.PiPeiParam[j].interactable = true;
                }
            }
        }
        else
        {
            for (int j = 3; j < 10; j++)
            {
                Reference.PiPeiParam[j].interactable = true;
            }
        }
        SavePiPeiParam();
    }

    /// <summary>
    /// Writes every toggle, index 12 included, as 1 or 0 under key "pipei{index}", the same keys
    /// Awake reads.
    /// </summary>
    public void SavePiPeiParam()
    {
        for (int i = 0; i < Reference.PiPeiParam.Length; i++)
        {
            PlayerPrefs.SetInt($"pipei{i}", Reference.PiPeiParam[i].isOn ? 1 : 0);
        }
    }

    /// <summary>
    /// After the 0.3 s delay, shows the match tip, hides the PiPei button, restarts the clock, and
    /// sends thirteen 0/1 flags in toggle index order. The server reads them by position, so their
    /// order must match the PiPeiParam indices.
    /// </summary>
    public void PiPei()
    {
        StartCoroutine(WaitTimeButton(Reference.CreateEnterRoom, 0.3f, "main/button2", () =>
        {
            Reference.PiPeiTip.gameObject.SetActive(true);
            Reference.PiPeiButton.gameObject.SetActive(false);
            PiPeiTime = 0;
            Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.PiPei,
                Reference.PiPeiParam[0].isOn ? 1 : 0,
                Reference.PiPeiParam[1].isOn ? 1 : 0,
                Reference.PiPeiParam[2].isOn ? 1 : 0,
                Reference.PiPeiParam[3].isOn ? 1 : 0,
                Reference.PiPeiParam[4].isOn ? 1 : 0,
                Reference.PiPeiParam[5].isOn ? 1 : 0,
                Reference.PiPeiParam[6].isOn ? 1 : 0,
                Reference.PiPeiParam[7].isOn ? 1 : 0,
                Reference.PiPeiParam[8].isOn ? 1 : 0,
                Reference.PiPeiParam[9].isOn ? 1 : 0,
                Reference.PiPeiParam[10].isOn ? 1 : 0,
                Reference.PiPeiParam[11].isOn ? 1 : 0,
                Reference.PiPeiParam[12].isOn ? 1 : 0));
        }));
    }

    public void FastEnterRoom()
    {
        StartCoroutine(WaitTimeButton(Reference.CreateEnterRoom, 0.3f, "main/button2", () =>
        {
            // Dropdown indices map to mode codes by adding one and then skipping 4: index 0 → 1, 2
            // → 3, 3 → 5, 4 → 6. Code 4 is never produced here.
            int mode = Reference.StandardMode.value + 1;
            if (mode > 3)
            {
                mode++;
            }
            Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.FastEnter, mode));
        }));
    }

    /// <summary>
    /// Takes a portrait from the pool or instantiates the prefab, then resets every property a
    /// reused portrait could carry over (skin, sprite, mask, colour, choose tip, herocache, scale
    /// 0.7) before showing the hero. With addTier set, it also adds a "+n" badge and may show the
    /// variant saved in PlayerPrefs.
    /// </summary>
    private Player Create(string hero, Transform parent, bool addTier = false)
    {
        Player player;
        if (cache.Count > 0)
        {
            player = cache.Dequeue();
        }
        else
        {
            player = Instantiate(Reference.PlayerPrefab);
        }
        // worldPositionStays is false, so the portrait takes the parent's local space and callers
        // can position it with localPosition.
        player.transform.SetParent(parent, false);
        player.Skin = 0;
        player.m_Image.sprite = Asset.GetAsset<Sprite>("img/player/default");
        player.SetHero(hero);
        player.m_CardCountObj.SetActive(false);
        player.m_Mask.SetActive(false);
        player.Selectable = false;
        player.m_Image.color = new Color(1, 1, 1, 1);
        player.gameObject.SetActive(true);
        player.transform.SetAsLastSibling();
        player.SetChooseTip(null);
        player.herocache = null;
        player.transform.localScale = new Vector3(0.7f, 0.7f, 1);
        player.transform.Find("HpBack").gameObject.SetActive(true);

        Hero heroData = Core.GetHero(hero);
        // The badge shows the highest entry of Tiers, starting from C. This relies on Tier's enum
        // order, and tiers above S get a double-width 250 badge.
        if (heroData.Tiers != null && heroData.Tiers.Length != 0)
        {
            Image tier = player.transform.Find("Tier").GetComponent<Image>();
            player.transform.Find("TierBack").gameObject.SetActive(true);
            tier.gameObject.SetActive(true);
            Tier t = Tier.C;
            for (int j = 0; j < heroData.Tiers.Length; j++)
            {
                if (heroData.Tiers[j] > t)
                {
                    t = heroData.Tiers[j];
                }
            }
            tier.sprite = GameManager.TierSprites[t];
            tier.GetComponent<RectTransform>().sizeDelta = new Vector2(t > Tier.S ? 250 : 125, 125);
        }
        else
        {
            player.transform.Find("Tier").gameObject.SetActive(false);
            player.transform.Find("TierBack").gameObject.SetActive(false);
        }
        // The "add" child is reused if the pooled portrait already has one; otherwise it is
        // instantiated from AddTierPrefab.
        if (addTier && heroData.Next != null)
        {
            Transform add = player.transform.Find("add") == null ? Instantiate(Reference.AddTierPrefab, player.transform) : player.transform.Find("add");
            add.localPosition = new Vector2(60, 140);
            add.name = "add";

            // Counts the steps around the Next chain until it leads back to hero. For A → B → C →
            // A and hero A, the loop visits B and C, so the badge reads "+2". The loop ends only
            // when the chain returns to hero.
            int t = 0;
            while (heroData.Next != hero)
            {
                t++;
                heroData = Core.GetHero(heroData.Next);
            }
            add.Find("Num").GetComponent<TextMeshProUGUI>().text = $"+{t}";

            // PlayerPrefs under the hero's own name stores a chosen variant. When the key exists,
            // the portrait switches to that variant, recomputes its tier badge, and is greyed if
            // the variant is not in Data.Heros.
            if (PlayerPrefs.HasKey(hero))
            {
                player.SetHero(PlayerPrefs.GetString(hero));
                heroData = Core.GetHero(PlayerPrefs.GetString(hero));
                if (heroData.Tiers != null && heroData.Tiers.Length != 0)
                {
                    Image tier = player.transform.Find("Tier").GetComponent<Image>();
                    player.transform.Find("TierBack").gameObject.SetActive(true);
                    tier.gameObject.SetActive(true);
                    Tier tt = Tier.C;
                    for (int j = 0; j < heroData.Tiers.Length; j++)
                    {
                        if (heroData.Tiers[j] > tt)
                        {
                            tt = heroData.Tiers[j];
                        }
                    }
                    tier.sprite = GameManager.TierSprites[tt];
                    tier.GetComponent<RectTransform>().sizeDelta = new Vector2(tt > Tier.S ? 250 : 125, 125);
                }
                else
                {
                    player.transform.Find("Tier").gameObject.SetActive(false);
                    player.transform.Find("TierBack").gameObject.SetActive(false);
                }
                if (!Data.Heros.Contains(PlayerPrefs.GetString(hero)))
                {
                    player.m_Image.color = new Color(0.32f, 0.32f, 0.32f, 1);
                }
            }
        }
        else
        {
            // Portraits created without the badge remove any "add" child left from earlier pooled
            // use.
            Transform add = player.transform.Find("add");
            if (add != null)
            {
                Destroy(add.gameObject);
            }
        }
        return player;
    }

    /// <summary>
    /// Plays a voice line for a skill of SystemMenu.Instance.BanHero using the clicked portrait's
    /// skin. The line comes either from a special per-hero list or from a numbered line chosen at
    /// random.
    /// </summary>
    private void PlaySkill(string name)
    {
        if (ClickPlayer == null)
        {
            return;
        }
        // The skill's data value selects the audio folder, and "0" maps to no suffix: data 2 gives
        // "skill2/…", data 0 gives "skill/…".
        string data = string.Empty;
        if (SkillManager.Instance.SkillList.ContainsKey(name))
        {
            data = SkillManager.Instance.SkillList[name].data.ToString();
        }
        if (data == "0")
        {
            data = string.Empty;
        }
        // 特殊技能音声枚举
        List<string> specialSkillPlayList = null;
        // The special list is keyed first by BanHero and then by skill name; when present, one
        // entry is chosen at random for every skin branch.
        if (HeroManager.Instance.SpecialSkillPlay.ContainsKey(SystemMenu.Instance.BanHero) && HeroManager.Instance.SpecialSkillPlay[SystemMenu.Instance.BanHero].ContainsKey(name))
        {
            specialSkillPlayList = HeroManager.Instance.SpecialSkillPlay[SystemMenu.Instance.BanHero][name];
        }
        // In every branch the skin tests run in this order: above 1000 goes to
        // HeroManager.PlayShareSkill, then Core.IsConvertSkin, then above 100, then the base
        // voice. An IsConvertSkin value above 1000 therefore never reaches the convert branch.
        if (specialSkillPlayList != null)
        {
            // 目标皮肤是否为联动皮肤
            if (ClickPlayer.Skin > 1000)
            {
                string line = specialSkillPlayList[UnityEngine.Random.Range(0, specialSkillPlayList.Count)] ?? "";
                StartCoroutine(HeroManager.Instance.PlayShareSkill(name, ClickPlayer.Skin, line, $"skill{data}/{line}", false));
            }
            // 目标皮肤是否为外转皮肤
            else if (Core.IsConvertSkin(ClickPlayer.Skin))
            {
                StartCoroutine(Core.PlaySE($"skin{data}/{Core.ConvertSkinIndex(ClickPlayer.Skin)}/{specialSkillPlayList[UnityEngine.Random.Range(0, specialSkillPlayList.Count)] ?? ""}_{Core.ConvertSkinIndex(ClickPlayer.Skin)}", true));
            }
            // 目标皮肤是否为原创皮肤或者自动皮肤
            else if (ClickPlayer.Skin > 100)
            {
                StartCoroutine(Core.PlaySE($"skin{data}/{ClickPlayer.Skin}/{specialSkillPlayList[UnityEngine.Random.Range(0, specialSkillPlayList.Count)] ?? ""}_{ClickPlayer.Skin}", true));
            }
            else
            {
                StartCoroutine(Core.PlaySE($"skill{data}/{specialSkillPlayList[UnityEngine.Random.Range(0, specialSkillPlayList.Count)] ?? ""}", true));
            }
        }
        else
        {
            if (SkillManager.Instance.SkillList.ContainsKey(name))
            {
                Skill skill = Core.GetSkill(name);
                int index = UnityEngine.Random.Range(0, skill.audio);
                // When audioother lists the current hero, the line name gets a "{hero}_" prefix.
                // For a skill "foo" at index 1 and skin 105 the path is
                // "skin{data}/105/{hero}_foo2_105".
                if (skill.audioother != null && skill.audioother.Contains(SystemMenu.Instance.BanHero))
                {
                    if (ClickPlayer.Skin > 1000)
                    {
                        StartCoroutine(HeroManager.Instance.PlayShareSkill(name, ClickPlayer.Skin, $"{SystemMenu.Instance.BanHero}_{name}{index + 1}", $"skill{data}/{SystemMenu.Instance.BanHero}_{name}{index + 1}", true));
                    }
                    // 目标皮肤是否为外转皮肤
                    else if (Core.IsConvertSkin(ClickPlayer.Skin))
                    {
                        StartCoroutine(Core.PlaySE($"skin{data}/{Core.ConvertSkinIndex(ClickPlayer.Skin)}/{SystemMenu.Instance.BanHero}_{name}{index + 1}_{Core.ConvertSkinIndex(ClickPlayer.Skin)}", true));
                    }
                    // 目标皮肤是否为原创皮肤或者自动皮肤
                    else if (ClickPlayer.Skin > 100)
                    {
                        StartCoroutine(Core.PlaySE($"skin{data}/{ClickPlayer.Skin}/{SystemMenu.Instance.BanHero}_{name}{index + 1}_{ClickPlayer.Skin}", true));
                    }
                    else
                    {
                        StartCoroutine(Core.PlaySE($"skill{data}/{SystemMenu.Instance.BanHero}_{name}{index + 1}", true));
                    }
                }
                else
                {
                    if (ClickPlayer.Skin > 1000)
                    {
                        StartCoroutine(HeroManager.Instance.PlayShareSkill(name, ClickPlayer.Skin, $"{name}{index + 1}", $"skill{data}/{name}{index + 1}", false));
                    }
                    // 目标皮肤是否为外转皮肤
                    else if (Core.IsConvertSkin(ClickPlayer.Skin))
                    {
                        StartCoroutine(Core.PlaySE($"skin{data}/{Core.ConvertSkinIndex(ClickPlayer.Skin)}/{name}{index + 1}_{Core.ConvertSkinIndex(ClickPlayer.Skin)}", true));
                    }
                    // 目标皮肤是否为原创皮肤或者自动皮肤
                    else if (ClickPlayer.Skin > 100)
                    {
                        StartCoroutine(Core.PlaySE($"skin{data}/{ClickPlayer.Skin}/{name}{index + 1}_{ClickPlayer.Skin}", true));
                    }
                    else
                    {
                        StartCoroutine(Core.PlaySE($"skill{data}/{name}{index + 1}", true));
                    }
                }
            }
            else
            {
                int index = UnityEngine.Random.Range(0, 2);
                // 目标皮肤是否为联动皮肤
                if (ClickPlayer.Skin > 1000)
                {
                    StartCoroutine(HeroManager.Instance.PlayShareSkill(name, ClickPlayer.Skin, $"{name}{index + 1}", $"skill{data}/{name}{index + 1}", false));
                }
                // 目标皮肤是否为外转皮肤
                else if (Core.IsConvertSkin(ClickPlayer.Skin))
                {
                    StartCoroutine(Core.PlaySE($"skin{data}/{Core.ConvertSkinIndex(ClickPlayer.Skin)}/{name}{index + 1}_{Core.ConvertSkinIndex(ClickPlayer.Skin)}", true));
                }
                // 目标皮肤是否为原创皮肤或者自动皮肤
                else if (ClickPlayer.Skin > 100)
                {
                    StartCoroutine(Core.PlaySE($"skin{data}/{ClickPlayer.Skin}/{name}{index + 1}_{ClickPlayer.Skin}", true));
                }
                else
                {
                    StartCoroutine(Core.PlaySE($"skill{data}/{name}{index + 1}", true));
                }
            }
        }
    }

    /// <summary>
    /// On first open, builds the package tabs and wires the column and mode tabs of the ban window.
    /// Each open then rebuilds the hero list for the saved BanPack, BanTier and BanMode.
    /// </summary>
    public void OpenBanHeroWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.HeroButton, Reference.BanHeroWindow, "main/button2", () =>
        {
            if (!isLoadBanPackage)
            {
                int i = 0;
                foreach (string pack in HeroManager.Instance.Sort(HeroManager.Instance.PackInfo.Keys.ToList()))
                {
                    // The first package reuses the BanPackage template and the others are clones,
                    // stacked 115 units apart starting at y = 330.
                    GameButton tab = i == 0 ? Reference.BanPackage : Instantiate(Reference.BanPackage, Reference.BanWindowPackList);
                    tab.transform.SetAsLastSibling();
                    tab.name = pack;
                    tab.transform.localPosition = new Vector2(Reference.BanPackage.transform.localPosition.x, 330 - 115 * i);
                    tab.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = HeroManager.Instance.PackTrans[pack];
                    tab.args = pack;
                    // Package tabs share one listener: it scans every tab, acts on the one whose
                    // IsClick flag is set, and clears that flag.
                    tab.onClick.AddListener(() =>
                    {
                        for (int i = 0; i < Reference.BanWindowPackList.childCount; i++)
                        {
                            GameButton gb = Reference.BanWindowPackList.GetChild(i).GetComponent<GameButton>();
                            if (gb.IsClick)
                            {
                                CreateBanList(gb.args, BanTier, BanMode);
                                gb.IsClick = false;
                            }
                        }
                    });
                    i++;
                }
                i = 0;
                for (; i < Reference.BanWindowColumnList.childCount; i++)
                {
                    GameButton gb = Reference.BanWindowColumnList.GetChild(i).GetComponent<GameButton>();
                    gb.args = gb.name;
                    gb.onClick.AddListener(() =>
                    {
                        for (int i = 0; i < Reference.BanWindowColumnList.childCount; i++)
                        {
                            GameButton gb = Reference.BanWindowColumnList.GetChild(i).GetComponent<GameButton>();
                            if (gb.IsClick)
                            {
                                // Column buttons are matched to a tier by comparing their name
                                // with Core.TierTrans for each tier from C to SSS. A name that
                                // matches none falls back to C.
                                Tier t = Tier.C;
                                for (Tier j = Tier.C; j <= Tier.SSS; j++)
                                {
                                    if (Core.TierTrans(j) == gb.args)
                                    {
                                        t = j;
                                    }
                                }
                                CreateBanList(BanPack, t, BanMode);
                                gb.IsClick = false;
                            }
                        }
                    });
                }
                i = 0;
                for (; i < Reference.BanWindowModeList.childCount; i++)
                {
                    GameButton gb = Reference.BanWindowModeList.GetChild(i).GetComponent<GameButton>();
                    // Mode buttons must be named with their integer mode; Convert.ToInt32 throws
                    // on any other name.
                    gb.argi = Convert.ToInt32(gb.name);
                    gb.onClick.AddListener(() =>
                    {
                        for (int i = 0; i < Reference.BanWindowModeList.childCount; i++)
                        {
                            GameButton gb = Reference.BanWindowModeList.GetChild(i).GetComponent<GameButton>();
                            if (gb.IsClick)
                            {
                                CreateBanList(BanPack, BanTier, gb.argi);
                                gb.IsClick = false;
                            }
                        }
                    });
                }
            }
            CreateBanList(BanPack, BanTier, BanMode);
        }, false));
    }

    /// <summary>
    /// Rebuilds the ban grid: it gathers owned heroes and their owned variants within the pack,
    /// groups them by the tier for the mode, lists them from the selected tier downward, marks
    /// bans, and updates the tab highlights.
    /// </summary>
    public void CreateBanList(string pack, Tier tier, int mode)
    {
        for (int j = 0; j < Reference.BanWindowContent.childCount; j++)
        {
            Destroy(Reference.BanWindowContent.GetChild(j).gameObject);
        }

        // Mode 3 ignores the tier tabs: tier becomes SSS, the tab row is hidden, and heroes are
        // grouped by Tiers[1] with no tier cut-off.
        if (mode == 3)
        {
            tier = Tier.SSS;
            Reference.BanTierList.SetActive(false);
        }
        else
        {
            Reference.BanTierList.SetActive(true);
        }

        Dictionary<Tier, List<string>> keyList = new Dictionary<Tier, List<string>>();
        // PackSort is read as a flat list: a pack name, then for each column the column name
        // followed by its group names. The scan runs from just after the pack up to the PackSort
        // index of the next tab in BanWindowPackList, or to the list's end for the last tab or
        // when that name is not in PackSort.
        int st = HeroManager.Instance.PackSort.IndexOf(pack);
        string nextpack = null;
        for (int j = 0; j < Reference.BanWindowPackList.childCount; j++)
        {
            if (Reference.BanWindowPackList.GetChild(j).name == pack && j != Reference.BanWindowPackList.childCount - 1)
            {
                nextpack = Reference.BanWindowPackList.GetChild(j + 1).name;
            }
        }
        int ed = -1;
        if (nextpack != null)
        {
            ed = HeroManager.Instance.PackSort.IndexOf(nextpack);
        }
        if (ed < 0)
        {
            ed = HeroManager.Instance.PackSort.Count;
        }
        // With PackSort = [p, c1, g1, g2, c2, g3, q] and pack p, st = 0 and ed = 6. i = 1 reads
        // column c1 with groups g1 and g2, then i += 2 and the loop's i++ move to c2 at index 4,
        // which reads g3.
        for (int i = st + 1; i < ed; i++)
        {
            string column = HeroManager.Instance.PackSort[i];
            int length = HeroManager.Instance.PackInfo[pack][column].Count;
            for (int j = 0; j < length; j++)
            {
                foreach (string hero in HeroManager.Instance.PackInfo[pack][column][HeroManager.Instance.PackSort[i + 1 + j]])
                {
                    string name = hero;
                    Hero h;
                    // Walks the hero's Next chain, adding every variant in Data.Heros. The walk
                    // stops when Next is null or leads back to the starting hero.
                    do
                    {
                        h = Core.GetHero(name);
                        if (Data.Heros.Contains(name))
                        {
                            if (mode == 3 && h.Tiers != null)
                            {
                                if (!keyList.ContainsKey(h.Tiers[1]))
                                {
                                    keyList.Add(h.Tiers[1], new List<string>());
                                }
                                keyList[h.Tiers[1]].Add(name);
                            }
                            else
                            {
                                // Outside mode 3, heroes with null Tiers are skipped, as are
                                // heroes whose tier for this mode is above the selected tier.
                                if (h.Tiers != null && h.Tiers[mode] <= tier)
                                {
                                    if (!keyList.ContainsKey(h.Tiers[mode]))
                                    {
                                        keyList.Add(h.Tiers[mode], new List<string>());
                                    }
                                    keyList[h.Tiers[mode]].Add(name);
                                }
                            }
                        }
                        name = h.Next;
                    } while (h.Next != null && h.Next != hero);
                }
            }

            i += length;
        }
        int k = 0;
        // Tiers are laid out from the selected tier down to enum value 0. Icons sit eight per row,
        // 180 apart: k = 10 gives x = 120 + 2 * 180 = 480 and y = -100 - 180 = -280.
        for (int j = (int)tier; j >= 0; j--)
        {
            if (keyList.ContainsKey((Tier)j))
            {
                foreach (string name in keyList[(Tier)j])
                {
                    HeroHead item = Instantiate(Reference.HeadPrefab, Reference.BanWindowContent);
                    item.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 1);
                    item.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 1);
                    item.Hero = name;
                    item.transform.localPosition = new Vector2(120 + k % 8 * 180, -100 - (k / 8) * 180);
                    item.name = name;
                    // Data.Ban stores one byte per banned mode and tier pair, coded mode * 10 +
                    // tier, so mode 1 at tier value 3 is 13. The code uses the selected tier, not
                    // the hero's own tier.
                    if (Data.Ban.TryGetValue(name, out List<byte> tierList))
                    {
                        if (tierList.Contains((byte)(mode * 10 + (byte)tier)))
                        {
                            item.Ban = true;
                        }
                        else
                        {
                            item.Ban = false;
                        }
                    }
                    else
                    {
                        item.Ban = false;
                    }
                    k++;
                }
            }
        }
        // Integer division truncates toward zero, so zero icons give (-1) / 8 = 0 and a height of
        // 200. Seventeen icons give 200 + 2 * 180 = 560.
        Reference.BanWindowContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 200 + ((k - 1) / 8) * 180);
        Reference.BanWindowSR.normalizedPosition = new Vector2(0, 1);

        // The selected package and mode tabs get button8 and are disabled; the others get button7.
        // The selected tier tab grows to 100 units high.
        for (int j = 0; j < Reference.BanWindowPackList.childCount; j++)
        {
            Transform trans = Reference.BanWindowPackList.GetChild(j);
            if (trans.name == pack)
            {
                trans.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button8");
                trans.GetComponent<GameButton>().interactable = false;
            }
            else
            {
                trans.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button7");
                trans.GetComponent<GameButton>().interactable = true;
            }
        }
        for (int j = 0; j < Reference.BanWindowModeList.childCount; j++)
        {
            Transform trans = Reference.BanWindowModeList.GetChild(j);
            if (trans.name == mode.ToString())
            {
                trans.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button8");
                trans.GetComponent<GameButton>().interactable = false;
            }
            else
            {
                trans.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button7");
                trans.GetComponent<GameButton>().interactable = true;
            }
        }
        for (int j = 0; j < Reference.BanWindowColumnList.childCount; j++)
        {
            Transform trans = Reference.BanWindowColumnList.GetChild(j);
            if (trans.name == Core.TierTrans(tier))
            {
                trans.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/tab1");
                trans.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 100);
                trans.GetComponent<GameButton>().interactable = false;
            }
            else
            {
                trans.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/tab2");
                trans.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 75);
                trans.GetComponent<GameButton>().interactable = true;
            }
        }
        BanPack = pack;
        BanMode = mode;
        // BanTier is kept in mode 3, whose tier is forced to SSS, so switching back to another
        // mode restores the tier chosen earlier.
        if (mode < 3)
        {
            BanTier = tier;
        }
        isLoadBanPackage = true;
    }

    public void CloseSkinWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.ClosePrizeButton, Reference.SkinWindow.transform, "main/button1", () =>
        {
        }));
    }

    /// <summary>
    /// Plays the death line for the clicked portrait. Skins above 1000 are looked up in
    /// HeroManager.ShareSkin to get the real hero and skin index. The path is "dead{data}/{hero}"
    /// plus "_{skin}" for skins, and hero data 0 adds no folder suffix.
    /// </summary>
    public void PlayerDeadAudio()
    {
        if (ClickPlayer == null)
        {
            return;
        }
        if (ClickPlayer.Skin > 1000)
        {
            SkinInfo s = HeroManager.Instance.ShareSkin[ClickPlayer.Skin];
            Hero hero = Core.GetHero(s.hero);
            if (Core.IsConvertSkin(s.skin))
            {
                StartCoroutine(Core.PlaySE($"dead{(hero.Data == 0 ? "" : hero.Data.ToString())}/{s.hero}_{Core.ConvertSkinIndex(s.skin)}", true));
            }
            else
            {
                StartCoroutine(Core.PlaySE($"dead{(hero.Data == 0 ? "" : hero.Data.ToString())}/{s.hero}_{s.skin}", true));
            }
        }
        else
        {
            if (Core.IsConvertSkin(ClickPlayer.Skin))
            {
                StartCoroutine(Core.PlaySE($"dead{(Core.GetHero(ClickPlayer.Hero).Data == 0 ? "" : Core.GetHero(ClickPlayer.Hero).Data.ToString())}/{ClickPlayer.Hero}_{Core.ConvertSkinIndex(ClickPlayer.Skin)}", true));
            }
            else
            {
                if (ClickPlayer.Skin > 100)
                {
                    StartCoroutine(Core.PlaySE($"dead{(Core.GetHero(ClickPlayer.Hero).Data == 0 ? "" : Core.GetHero(ClickPlayer.Hero).Data.ToString())}/{ClickPlayer.Hero}_{ClickPlayer.Skin}", true));
                }
                else
                {
                    StartCoroutine(Core.PlaySE($"dead{(Core.GetHero(ClickPlayer.Hero).Data == 0 ? "" : Core.GetHero(ClickPlayer.Hero).Data.ToString())}/{ClickPlayer.Hero}", true));
                }
            }
        }
    }

    /// <summary>
    /// Opens the skin window for SystemMenu.Instance.BanHero and its status. The content is rebuilt
    /// only when the hero or status changed since the last build.
    /// </summary>
    public void CreateSkinWindow()
    {
        Reference.SkinWindow.gameObject.SetActive(true);
        if (skinHero == SystemMenu.Instance.BanHero && skinStatus == SystemMenu.Instance.BanHeroStatus)
        {
            return;
        }
        // Skin portraits are destroyed here rather than returned to the pool.
        for (int i = 0; i < Reference.SkinList.childCount; i++)
        {
            Destroy(Reference.SkinList.GetChild(i).gameObject);
        }
        string hn;
        Hero h;
        // A positive status picks the status-th entry of MultiStatus for the hero (status 1 →
        // index 0). Heroes not in MultiStatus use their own name.
        if (SystemMenu.Instance.BanHeroStatus > 0 && HeroManager.Instance.MultiStatus.ContainsKey(SystemMenu.Instance.BanHero))
        {
            hn = HeroManager.Instance.MultiStatus[SystemMenu.Instance.BanHero][SystemMenu.Instance.BanHeroStatus - 1];
            h = Core.GetHero(hn);
        }
        else
        {
            hn = SystemMenu.Instance.BanHero;
            h = Core.GetHero(hn);
        }
        Player pr = Create(hn, Reference.SkinList);
        pr.transform.localScale = Vector3.one;
        pr.transform.localPosition = new Vector2(-740, 40);
        pr.InSkin = true;
        pr.m_CardCountObj.SetActive(false);
        pr.transform.Find("HpBack").gameObject.SetActive(false);
        pr.DEF = 0;
        // The cache key is stored before the skills are built, so the early return for a hero with
        // no skins still counts as a completed build.
        skinHero = SystemMenu.Instance.BanHero;
        skinStatus = SystemMenu.Instance.BanHeroStatus;
        for (int i = 0; i < Reference.SkinSkillList.childCount; i++)
        {
            Destroy(Reference.SkinSkillList.GetChild(i).gameObject);
        }

        int count = 0;
        foreach (var skill in h.Skill)
        {
            var child = Instantiate(Reference.SkinSkill, Reference.SkinSkillList);
            // Skill buttons sit nine per row, 200 apart. The first nine use y = -290 and all later
            // ones use -382, with x repeating every nine.
            child.transform.localPosition = new Vector2(-800 + (count % 9) * 200, count > 8 ? (-290 - 92) : -290);
            child.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Core.GetTrans(skill);
            child.name = skill;
            child.interactable = false;
            child.gameObject.SetActive(true);
            // All skill buttons share this listener: it plays the pressed skill and clears the
            // IsClick flag on every button.
            child.onClick.AddListener(() =>
            {
                for (int i = 0; i < Reference.SkinSkillList.childCount; i++)
                {
                    GameButton gb = Reference.SkinSkillList.GetChild(i).GetComponent<GameButton>();
                    if (gb.IsClick)
                    {
                        PlaySkill(gb.name);
                    }
                    gb.IsClick = false;
                }
            });
            count++;
        }
        if (h.AddSkill != null)
        {
            foreach (var skill in h.AddSkill)
            {
                var child = Instantiate(Reference.SkinSkill, Reference.SkinSkillList);
                child.transform.localPosition = new Vector2(-800 + (count % 9) * 200, count > 8 ? (-290 - 92) : -290);
                child.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Core.GetTrans(skill);
                child.name = skill;
                child.interactable = false;
                child.gameObject.SetActive(true);
                child.onClick.AddListener(() =>
                {
                    for (int i = 0; i < Reference.SkinSkillList.childCount; i++)
                    {
                        GameButton gb = Reference.SkinSkillList.GetChild(i).GetComponent<GameButton>();
                        if (gb.IsClick)
                        {
                            PlaySkill(gb.name);
                        }
                        gb.IsClick = false;
                    }
                });
                count++;
            }
        }
        // Each rebuild resets the death-voice and buy buttons to disabled and shows "???" as the
        // price text.
        Reference.DeadSkin.interactable = false;
        Reference.BuySkin.interactable = false;
        Reference.BuySkinText.text = "???";
        if (h.Skin == null)
        {
            Reference.SkinWindowContent.sizeDelta = new Vector2(Reference.SkinWindowContent.sizeDelta.x, 300);
            Reference.SkinSW.normalizedPosition = new Vector2(0, 1);

            return;
        }
        for (int i = 0; i < h.Skin.Length; i++)
        {
            Player p = Create(hn, Reference.SkinList);
            p.SetSkin(h.Skin[i]);
            p.transform.localScale = Vector3.one;
            // Slot 0 holds the base portrait, so skin i goes to slot i + 1, six slots per row:
            // skin 5 lands in slot 6 at x = -740, y = -310.
            p.transform.localPosition = new Vector2(-740 + 300 * ((i + 1) % 6), 40 - 350 * ((i + 1) / 6));
            p.InSkin = true;
            p.m_CardCountObj.SetActive(false);
            p.transform.Find("HpBack").gameObject.SetActive(false);
            p.DEF = 0;
            // Skins the player lacks, according to Core.HasSkin, are greyed with the same 0.32
            // tint used for unowned heroes.
            if (!Core.HasSkin(hn, h.Skin[i]))
            {
                p.m_Image.color = new Color(0.32f, 0.32f, 0.32f, 1);
            }
        }
        // The height allows for the base slot: seven skins give 350 * (7 / 6 + 1) + 80 = 780.
        Reference.SkinWindowContent.sizeDelta = new Vector2(Reference.SkinWindowContent.sizeDelta.x, 350 * (h.Skin.Length / 6 + 1) + 80);
        Reference.SkinSW.normalizedPosition = new Vector2(0, 1);
    }

    /// <summary>
    /// Returns a portrait to the pool; reparenting to CacheList takes it out of its list at once,
    /// which the while loops that call this with GetChild(0) rely on.
    /// </summary>
    private void DestroyPlayer(Player player)
    {
        cache.Enqueue(player);
        player.transform.SetParent(Reference.CacheList, false);
        player.gameObject.SetActive(false);
        player.m_Image.sprite = null;
    }

    /// <summary>
    /// The tip methods below pass fixed text to SystemMenu.SetTipWindow and do nothing else.
    /// </summary>
    public void OpenMoneyTip()
    {
        SystemMenu.Instance.SetTipWindow($"北宸券是北宸游戏的通用货币。\r\n在北宸三国杀中，北宸券可通过游玩各种模式获得，以下是获取渠道和数量：\r\n\r\n2V2模式：胜利获得9北宸券，失败获得5北宸券。\n斗地主模式：地主胜利获得9北宸券，农民胜利获得6北宸券；地主、农民失败获得3北宸券。\n挑战模式：胜利获得15北宸券，失败获得4北宸券。\n8人身份：胜利获得16北宸券，失败获得9北宸券。");
    }
    public void OpenGemTip()
    {
        SystemMenu.Instance.SetTipWindow($"北宸钻可通过购买皮肤获得，可用来兑换“稀世珍宝”的角色。\r\n皮肤每价值20宝结，购买之后便返还1北宸钻");
    }

    public void OpenBaoHeTip()
    {
        SystemMenu.Instance.SetTipWindow($"北宸宝盒是兑换指定角色的专属道具。\r\n北宸宝盒可兑换的角色，商店页面仅显示64个，可前往角色界面进行购买。\r\n招募角色时，重复角色会返还北宸宝盒，返还数为价格的五分之一。\r\n以下为招募概率一览。：\r\n45%：C级角色\r\n45%：B级角色\r\n5%：普通A级角色\r\n3%：稀有A级角色\r\n2%：S级及以上角色");
    }

    public void OpenMintTip()
    {
        SystemMenu.Instance.SetTipWindow($"北宸宝结可通过皮肤夺宝获得。\r\n北宸宝结可兑换的皮肤每隔一段时间会刷新，请及时兑换心仪的皮肤。\r\n单次夺宝所获得的北宸宝结概率一览：\r\n60%：北宸宝结 × 1\r\n30%：北宸宝结 × 2\r\n5%：北宸宝结 × 3\r\n3%：北宸宝结 × 5\r\n1%：北宸宝结 × 15\r\n0.5%：北宸宝结 × 48\r\n0.4%：北宸宝结 × 88\r\n0.1%：北宸宝结 × 328");
    }
    public void OpenBanTip()
    {
        SystemMenu.Instance.SetTipWindow($"禁选功能可以让你禁用掉不想玩到的角色，被禁用掉的角色不会出现在对应模式的将框中。\r\n1.限免角色是所有玩家通用的，每隔一段时间会刷新，只有拥有25个角色及以上才能体验限免角色。\r\n2.限免角色是完全随机的，不会随机到初始角色和收集奖励的角色。\r\n3.禁选数量拥有限制，至少需要开启100个角色。\r\n4.若角色数不足100个，则不能禁选角色。\r\n5.限免角色不能禁用，也不计入上述的100个数量。\r\n6.若拥有对应的限免角色，则忽略规则5，按正常拥有的角色参与禁选。");
    }

    /// <summary>
    /// DuoBaoOne and DuoBaoFive send a draw count of 1 or 5 after a 0.6 s button delay.
    /// </summary>
    public void DuoBaoOne()
    {
        StartCoroutine(WaitTimeButton(Reference.ShopDuoBaoOneButton, 0.6f, "main/button2", () =>
        {
            Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.DuoBao, 1));
        }));
    }

    public void DuoBaoFive()
    {
        StartCoroutine(WaitTimeButton(Reference.ShopDuoBaoFiveButton, 0.6f, "main/button2", () =>
        {
            Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.DuoBao, 5));
        }));
    }

    /// <summary>
    /// The skin draws reuse the ShopDuoBao buttons for their delay and send SkinDuoBao with the
    /// same counts.
    /// </summary>
    public void SkinOne()
    {
        StartCoroutine(WaitTimeButton(Reference.ShopDuoBaoOneButton, 0.6f, "main/button2", () =>
        {
            Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.SkinDuoBao, 1));
        }));
    }

    public void SkinFive()
    {
        StartCoroutine(WaitTimeButton(Reference.ShopDuoBaoFiveButton, 0.6f, "main/button2", () =>
        {
            Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.SkinDuoBao, 5));
        }));
    }

    public void OpenHeroWindow()
    {
        // Hides the ban and skin windows, then turns portraits of heroes now in Data.Heros back to
        // white without rebuilding, so purchases show at once.
        StartCoroutine(OpenWindowButton(Reference.HeroButton, Reference.HeroWindow, "main/button2", () =>
        {
            Reference.BanWindow.SetActive(false);
            Reference.SkinWindow.SetActive(false);
            for (int i = 0; i < Reference.HeroWindowContentList.childCount; i++)
            {
                Transform list = Reference.HeroWindowContentList.GetChild(i).Find("List");
                for (int j = 0; j < list.childCount; j++)
                {
                    if (Data.Heros.Contains(list.GetChild(j).GetComponent<Player>().Hero))
                    {
                        list.GetChild(j).GetComponent<Player>().m_Image.color = Color.white;
                    }
                }
            }

            // LoadHeroPackage also checks isLoadHero and returns when it is set, so the flag is
            // raised only after the first build.
            if (!isLoadHero)
            {
                LoadHeroPackage();
                isLoadHero = true;
            }
        }, false));
    }

    public void CloseHeroWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.ClosePrizeButton, Reference.HeroWindow, "main/button1", () =>
        {
        }));
    }

    public void CloseBanHeroWindow()
    {
        // Destroys the ban grid on close; the next open rebuilds it through CreateBanList.
        StartCoroutine(OpenWindowButton(Reference.ClosePrizeButton, Reference.BanHeroWindow, "main/button1", () =>
        {
            for (int j = 0; j < Reference.BanWindowContent.childCount; j++)
            {
                Destroy(Reference.BanWindowContent.GetChild(j).gameObject);
            }
        }));
    }

    /// <summary>
    /// Sets the portrait filter and rebuilds the current column. The column is cleared first so
    /// SelectColumn does not return early. Modes: 0 shows all, 1 owned, 2 not owned, 3 incomplete,
    /// 11 heroes in Data.XianMian. Any other value keeps the previous filter.
    /// </summary>
    public void FilterHero(int mode)
    {
        string column = this.column;
        this.column = null;
        switch (mode)
        {
            case 0:
                filter = null;
                break;
            case 1:
                filter = (s) =>
                {
                    return Data.Heros.Contains(s);
                };
                break;
            case 2:
                filter = (s) =>
                {
                    return !Data.Heros.Contains(s);
                };
                break;
            // A hero counts as incomplete when it is not owned or some variant in its Next cycle
            // is not owned. For owned A with A → B → A and B not owned, the filter returns true.
            // An owned hero without variants returns false.
            case 3:
                filter = (s) =>
                {
                    if (!Data.Heros.Contains(s))
                    {
                        return true;
                    }
                    Hero p = Core.GetHero(s);
                    if (p.Next == null)
                    {
                        return false;
                    }
                    do
                    {
                        if (!Data.Heros.Contains(p.Next))
                        {
                            return true;
                        }
                        p = Core.GetHero(p.Next);
                    } while (p.Next != s);
                    return false;
                };
                break;
            case 11:
                filter = (s) =>
                {
                    return Data.XianMian.Contains(s);
                };
                break;
        }
        SelectColumn(column);
    }

    public void OpenShopWindow()
    {
        // The shop opens on the DuoBao tab; ShopDuoBaoClick does nothing when that tab is already
        // highlighted.
        StartCoroutine(OpenWindowButton(Reference.ShopButton, Reference.ShopWindow, "main/button2", () =>
        {
            ShopDuoBaoClick();
        }, false));
    }

    public void CloseHeroGetWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.CloseShopButton, Reference.HeroGetWindow, "main/button1", () =>
        {

        }));
    }

    public void CloseShopWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.CloseShopButton, Reference.ShopWindow, "main/button1", () =>
        {

        }));
    }

    /// <summary>
    /// Only opens the confirm dialog; HeroConfirmYes sends the purchase.
    /// </summary>
    public void HeroBuy()
    {
        buyskin = false;
        Reference.HeroConfirm.SetActive(true);
        Reference.HeroConfirmText.text = $"是否确认购买{Core.GetTrans(SystemMenu.Instance.BanHero)}？";
    }

    public void SkinBuy()
    {
        // Skin 0 is the base look, so there is nothing to buy.
        if (ClickPlayer == null || ClickPlayer.Skin == 0)
        {
            return;
        }
        buyskin = true;
        Reference.HeroConfirm.SetActive(true);
        Reference.HeroConfirmText.text = $"是否确认购买{Core.GetTrans(SystemMenu.Instance.BanHero)}的皮肤？";
    }

    public void HeroConfirmYes()
    {
        Reference.HeroConfirm.SetActive(false);
        // A skin purchase is sent as "{hero}_{skin}", for example "X_105". Skins above 1000 use
        // the hero and index stored in HeroManager.ShareSkin instead of BanHero.
        if (buyskin)
        {
            if (ClickPlayer.Skin > 1000)
            {
                SkinInfo s = HeroManager.Instance.ShareSkin[ClickPlayer.Skin];
                Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.Buy, $"{s.hero}_{s.skin}"));
            }
            else
            {
                Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.Buy, $"{SystemMenu.Instance.BanHero}_{ClickPlayer.Skin}"));
            }
        }
        else
        {
            Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.Buy, SystemMenu.Instance.BanHero));
        }
    }

    public void HeroConfirmNo()
    {
        StartCoroutine(OpenWindowButton(Reference.ShopConfirmNoButton, Reference.HeroConfirm.transform, "main/button1", () =>
        {
        }));
    }

    /// <summary>
    /// Shared by every shop price button: it finds the clicked one through IsClick, opens the
    /// confirm dialog, and stores its name in buyhero. All IsClick flags are cleared.
    /// </summary>
    public void PriceOnClck()
    {
        for (int i = 0; i < Reference.PriceList.childCount; i++)
        {
            GameButton child = Reference.PriceList.GetChild(i).GetComponent<GameButton>();
            if (child.IsClick == true)
            {
                Reference.ShopConfirm.SetActive(true);
                // Names ending in a digit are read as "hero_skin": the text before the last
                // underscore is the hero, so "abc_12" asks to buy a skin of "abc".
                if (child.name.Last() >= '0' && child.name.Last() <= '9')
                {
                    int index = child.name.LastIndexOf('_');
                    string name = child.name.Substring(0, index);
                    Reference.ShopConfirmText.text = $"是否确认购买{Core.GetTrans(name)}的皮肤？";
                }
                else
                {
                    Reference.ShopConfirmText.text = $"是否确认购买{Core.GetTrans(child.name)}？";
                }
                buyhero = child.name;
            }
            child.IsClick = false;
        }
    }

    public void ShopConfirmYes()
    {
        Reference.ShopConfirm.SetActive(false);
        Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.Buy, buyhero));
    }

    public void ShopConfirmNo()
    {
        StartCoroutine(OpenWindowButton(Reference.ShopConfirmNoButton, Reference.ShopConfirm.transform, "main/button1", () =>
        {
        }));
    }

    /// <summary>
    /// Lists RareHero entries the player does not own, priced with the gem icon. A tab whose sprite
    /// is already button8 is the active one, so clicking it again returns early.
    /// </summary>
    public void ShopRareClick()
    {
        if (Reference.ShopRareButton.GetComponent<Image>().sprite == Asset.GetAsset<Sprite>("img/ui/button8"))
        {
            return;
        }
        Reference.ShopSkinDuoBaoContent.SetActive(false);
        Reference.ShopBuyContent.SetActive(true);
        Reference.ShopDuoBaoContent.SetActive(false);

        var rare = GameManager.GetVar<Dictionary<string, int>>("game/shop", "RareHero");
        int i = 0;
        // GetChild(0) in a while loop works because DestroyPlayer reparents each portrait at once,
        // lowering childCount.
        while (Reference.ShopList.childCount > 0)
        {
            DestroyPlayer(Reference.ShopList.GetChild(0).GetComponent<Player>());
        }
        // Price entry 0 is the PriceDisplay template: it is kept, hidden, and reused for the first
        // item, while the other entries are destroyed.
        i = 1;
        for (; i < Reference.PriceList.childCount; i++)
        {
            Destroy(Reference.PriceList.GetChild(i).gameObject);
        }
        Reference.PriceDisplay.gameObject.SetActive(false);
        i = 0;
        foreach (KeyValuePair<string, int> xsbh in rare)
        {
            if (!Data.Heros.Contains(xsbh.Key))
            {
                Player p2 = Create(xsbh.Key, Reference.ShopList);
                p2.transform.localPosition = new Vector2(-700 + 200 * (i % 8), 20 - 305 * (i / 8));

                Transform price = i == 0 ? Reference.PriceDisplay : Instantiate(Reference.PriceDisplay, Reference.PriceList);
                price.gameObject.SetActive(true);
                // Removing PriceOnClck before adding it keeps the reused template from collecting
                // one more listener on every rebuild.
                price.GetComponent<GameButton>().onClick.RemoveListener(PriceOnClck);
                price.GetComponent<GameButton>().onClick.AddListener(PriceOnClck);
                price.name = xsbh.Key;
                price.Find("Image").GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/menu/gem");
                price.Find("Image").Find("Text").GetComponent<TextMeshProUGUI>().text = xsbh.Value.ToString();
                price.localPosition = new Vector2(-705 + 200 * (i % 8), -130 - 305 * (i / 8));
                price.SetAsLastSibling();
                i++;
                // Breaks once i reaches 61, so at most 61 items are listed.
                if (i > 60)
                {
                    break;
                }
            }
        }
        // Ten items give 305 * (10 / 8 + 1) + 30 = 640.
        Reference.ShopContentList.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 305 * (i / 8 + 1) + 30);
        Reference.ShopContentSR.normalizedPosition = new Vector2(0, 1);
        // SetShopButton resets every tab to button7, so this tab's button8 has to be set
        // afterwards.
        SetShopButton();
        Reference.ShopRareButton.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button8");
    }

    /// <summary>
    /// Same steps as ShopRareClick for the ZhiShouHero table, priced with the coin icon.
    /// </summary>
    public void ShopZhiShouClick()
    {
        if (Reference.ShopZhiShouButton.GetComponent<Image>().sprite == Asset.GetAsset<Sprite>("img/ui/button8"))
        {
            return;
        }
        Reference.ShopSkinDuoBaoContent.SetActive(false);
        Reference.ShopBuyContent.SetActive(true);
        Reference.ShopDuoBaoContent.SetActive(false);

        var rare = GameManager.GetVar<Dictionary<string, int>>("game/shop", "ZhiShouHero");
        int i = 0;
        while (Reference.ShopList.childCount > 0)
        {
            DestroyPlayer(Reference.ShopList.GetChild(0).GetComponent<Player>());
        }
        i = 1;
        for (; i < Reference.PriceList.childCount; i++)
        {
            Destroy(Reference.PriceList.GetChild(i).gameObject);
        }
        Reference.PriceDisplay.gameObject.SetActive(false);
        i = 0;
        foreach (KeyValuePair<string, int> xsbh in rare)
        {
            if (!Data.Heros.Contains(xsbh.Key))
            {
                Player p2 = Create(xsbh.Key, Reference.ShopList);
                p2.transform.localPosition = new Vector2(-700 + 200 * (i % 8), 20 - 305 * (i / 8));

                Transform price = i == 0 ? Reference.PriceDisplay : Instantiate(Reference.PriceDisplay, Reference.PriceList);
                price.gameObject.SetActive(true);
                price.GetComponent<GameButton>().onClick.RemoveListener(PriceOnClck);
                price.GetComponent<GameButton>().onClick.AddListener(PriceOnClck);
                price.name = xsbh.Key;
                price.Find("Image").GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/coin");
                price.Find("Image").Find("Text").GetComponent<TextMeshProUGUI>().text = xsbh.Value.ToString();
                price.localPosition = new Vector2(-705 + 200 * (i % 8), -130 - 305 * (i / 8));
                price.SetAsLastSibling();
                i++;
                if (i > 60)
                {
                    break;
                }
            }
        }
        Reference.ShopContentList.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 305 * (i / 8 + 1) + 30);
        Reference.ShopContentSR.normalizedPosition = new Vector2(0, 1);
        SetShopButton();
        Reference.ShopZhiShouButton.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button8");
    }

    /// <summary>
    /// Resets all six shop tab buttons to the unselected sprite; each tab handler calls it before
    /// highlighting its own.
    /// </summary>
    private void SetShopButton()
    {
        Reference.ShopZhiShouButton.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button7");
        Reference.ShopXianShiButton.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button7");
        Reference.ShopDuoBaoButton.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button7");
        Reference.ShopSkinDuoBao.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button7");
        Reference.ShopSkinXianShi.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button7");
        Reference.ShopRareButton.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button7");
    }

    /// <summary>
    /// Only switches the visible content panel; no list is built for this tab.
    /// </summary>
    public void ShopSkinDuoBaoClick()
    {
        if (Reference.ShopSkinDuoBao.GetComponent<Image>().sprite == Asset.GetAsset<Sprite>("img/ui/button8"))
        {
            return;
        }
        Reference.ShopBuyContent.SetActive(false);
        Reference.ShopDuoBaoContent.SetActive(false);
        Reference.ShopSkinDuoBaoContent.SetActive(true);
        SetShopButton();
        Reference.ShopSkinDuoBao.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button8");
    }

    /// <summary>
    /// Lists Skin entries keyed "hero_skin" that Core.HasSkin says the player lacks, priced with
    /// the mint icon. The text after the last underscore must parse as a number.
    /// </summary>
    public void ShopSkinXianShiClick()
    {
        if (Reference.ShopSkinXianShi.GetComponent<Image>().sprite == Asset.GetAsset<Sprite>("img/ui/button8"))
        {
            return;
        }
        Reference.ShopBuyContent.SetActive(true);
        Reference.ShopSkinDuoBaoContent.SetActive(false);
        Reference.ShopDuoBaoContent.SetActive(false);

        var rare = GameManager.GetVar<Dictionary<string, int>>("game/shop", "Skin");
        int i = 0;
        while (Reference.ShopList.childCount > 0)
        {
            DestroyPlayer(Reference.ShopList.GetChild(0).GetComponent<Player>());
        }
        i = 1;
        for (; i < Reference.PriceList.childCount; i++)
        {
            Destroy(Reference.PriceList.GetChild(i).gameObject);
        }
        Reference.PriceDisplay.gameObject.SetActive(false);
        i = 0;
        foreach (KeyValuePair<string, int> xsbh in rare)
        {
            int index = xsbh.Key.LastIndexOf('_');
            string name = xsbh.Key.Substring(0, index);
            if (!Core.HasSkin(name, Convert.ToInt16(xsbh.Key.Substring(index + 1))))
            {
                Player p2 = Create(name, Reference.ShopList);
                // Skin portraits hide HpBack and zero DEF, as in the skin window.
                p2.SetSkin(Convert.ToInt32(xsbh.Key.Substring(index + 1)));
                p2.transform.Find("HpBack").gameObject.SetActive(false);
                p2.DEF = 0;
                p2.transform.localPosition = new Vector2(-700 + 200 * (i % 8), 20 - 305 * (i / 8));

                Transform price = i == 0 ? Reference.PriceDisplay : Instantiate(Reference.PriceDisplay, Reference.PriceList);
                price.name = xsbh.Key;
                price.gameObject.SetActive(true);
                price.GetComponent<GameButton>().onClick.RemoveListener(PriceOnClck);
                price.GetComponent<GameButton>().onClick.AddListener(PriceOnClck);
                price.Find("Image").GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/menu/mint");
                price.Find("Image").Find("Text").GetComponent<TextMeshProUGUI>().text = xsbh.Value.ToString();
                price.localPosition = new Vector2(-705 + 200 * (i % 8), -130 - 305 * (i / 8));
                price.SetAsLastSibling();
                i++;
                if (i > 60)
                {
                    break;
                }
            }
        }
        Reference.ShopContentList.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 305 * (i / 8 + 1) + 30);
        Reference.ShopContentSR.normalizedPosition = new Vector2(0, 1);
        SetShopButton();
        Reference.ShopSkinXianShi.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button8");
    }

    public void ShopDuoBaoClick()
    {
        if (Reference.ShopDuoBaoButton.GetComponent<Image>().sprite == Asset.GetAsset<Sprite>("img/ui/button8"))
        {
            return;
        }
        Reference.ShopSkinDuoBaoContent.SetActive(false);
        Reference.ShopBuyContent.SetActive(false);
        Reference.ShopDuoBaoContent.SetActive(true);
        SetShopButton();
        Reference.ShopDuoBaoButton.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button8");
    }

    public void ShopXianShiClick()
    {
        if (Reference.ShopXianShiButton.GetComponent<Image>().sprite == Asset.GetAsset<Sprite>("img/ui/button8"))
        {
            return;
        }

        Reference.ShopSkinDuoBaoContent.SetActive(false);
        Reference.ShopBuyContent.SetActive(true);
        Reference.ShopDuoBaoContent.SetActive(false);

        // Starts from the DuoBao table and adds every unowned tiered hero not already in it,
        // priced by its highest tier: C 20, B 50, A 100. Heroes whose highest tier is above A are
        // not added. The entries are added to the dictionary that GetVar returned.
        var rare = GameManager.GetVar<Dictionary<string, int>>("game/shop", "DuoBao");

        int i = 0;
        while (Reference.ShopList.childCount > 0)
        {
            DestroyPlayer(Reference.ShopList.GetChild(0).GetComponent<Player>());
        }
        i = 1;
        for (; i < Reference.PriceList.childCount; i++)
        {
            Destroy(Reference.PriceList.GetChild(i).gameObject);
        }
        Reference.PriceDisplay.gameObject.SetActive(false);
        foreach (KeyValuePair<string, Hero> hn in HeroManager.Instance.HeroList)
        {
            if (hn.Value.Tiers != null)
            {
                if (!Data.Heros.Contains(hn.Key) && !rare.ContainsKey(hn.Key))
                {
                    Tier t = Tier.C;
                    foreach (Tier t2 in hn.Value.Tiers)
                    {
                        if (t2 > t)
                        {
                            t = t2;
                        }
                    }
                    if (t == Tier.C)
                    {
                        rare.Add(hn.Key, 20);
                    }
                    else if (t == Tier.B)
                    {
                        rare.Add(hn.Key, 50);
                    }
                    else if (t == Tier.A)
                    {
                        rare.Add(hn.Key, 100);
                    }
                }
            }
        }
        i = 0;
        // Items appear in the dictionary's enumeration order and owned heroes are skipped, with
        // the same 61-item limit.
        foreach (KeyValuePair<string, int> xsbh in rare)
        {
            if (!Data.Heros.Contains(xsbh.Key))
            {
                Player p2 = Create(xsbh.Key, Reference.ShopList);
                p2.transform.localPosition = new Vector2(-700 + 200 * (i % 8), 20 - 305 * (i / 8));
                p2.SetChooseTip(null);

                Transform price = i == 0 ? Reference.PriceDisplay : Instantiate(Reference.PriceDisplay, Reference.PriceList);
                price.name = xsbh.Key;
                price.gameObject.SetActive(true);
                price.GetComponent<GameButton>().onClick.RemoveListener(PriceOnClck);
                price.GetComponent<GameButton>().onClick.AddListener(PriceOnClck);
                price.Find("Image").GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/menu/fuel1");
                price.Find("Image").Find("Text").GetComponent<TextMeshProUGUI>().text = xsbh.Value.ToString();
                price.localPosition = new Vector2(-705 + 200 * (i % 8), -130 - 305 * (i / 8));
                price.SetAsLastSibling();
                i++;
                if (i > 60)
                {
                    break;
                }
            }
        }
        // Unlike the other tabs this uses (i - 1) / 8, so eight items fill one row: 305 * 1 + 30 =
        // 335. Zero items give the same height because -1 / 8 is 0.
        Reference.ShopContentList.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 305 * ((i - 1) / 8 + 1) + 30);
        Reference.ShopContentSR.normalizedPosition = new Vector2(0, 1);
        SetShopButton();
        Reference.ShopXianShiButton.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button8");
    }

    /// <summary>
    /// Builds the package tabs in HeroManager.Sort order, stacked 115 apart from y = 330 like the
    /// ban window, then opens "base". A "base" key must exist in PackInfo.
    /// </summary>
    private void LoadHeroPackage()
    {
        if (isLoadHero)
        {
            return;
        }
        int i = 0;
        foreach (string pack in HeroManager.Instance.Sort(HeroManager.Instance.PackInfo.Keys.ToList()))
        {
            GameButton tab = i == 0 ? Reference.Package : Instantiate(Reference.Package, Reference.PackageList);
            tab.transform.SetAsLastSibling();
            tab.name = pack;
            tab.transform.localPosition = new Vector2(Reference.Package.transform.localPosition.x, 330 - 115 * i);
            tab.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = HeroManager.Instance.PackTrans[pack];
            // Package tabs share one listener that opens the tab whose IsClick flag is set and
            // clears every flag.
            tab.onClick.AddListener(() =>
            {
                for (int i = 0; i < Reference.PackageList.childCount; i++)
                {
                    GameButton gb = Reference.PackageList.GetChild(i).GetComponent<GameButton>();
                    if (gb.IsClick)
                    {
                        SelectPackage(gb.name);
                    }
                    gb.IsClick = false;
                }
            });
            i++;
        }
        SelectPackage("base");
    }

    /// <summary>
    /// Closes the client socket directly.
    /// </summary>
    public void TestButton()
    {
        Client.Instance.socket.Close();
    }

    /// <summary>
    /// Rebuilds the column tabs for a pack, highlights its package tab, and shows its first column.
    /// Selecting the package already shown does nothing.
    /// </summary>
    private void SelectPackage(string pack)
    {
        if (package == pack)
        {
            return;
        }

        int i = 0;
        // Column tab 0 is the HeroColumn template and is kept; the rest are destroyed and new tabs
        // are placed 310 apart from x = 153.
        i = 1;
        for (; i < Reference.HeroWindowColumnList.childCount; i++)
        {
            Destroy(Reference.HeroWindowColumnList.GetChild(i).gameObject);
        }
        i = 0;
        foreach (string column in HeroManager.Instance.Sort(HeroManager.Instance.PackInfo[pack].Keys.ToList()))
        {
            GameButton tab = i == 0 ? Reference.HeroColumn : Instantiate(Reference.HeroColumn, Reference.HeroWindowColumnList);
            tab.name = column;
            tab.transform.SetAsLastSibling();
            tab.transform.localPosition = new Vector2(153 + i * 310, 0);
            tab.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = HeroManager.Instance.PackTrans[column];
            tab.onClick.AddListener(() =>
            {
                for (int i = 0; i < Reference.HeroWindowColumnList.childCount; i++)
                {
                    GameButton gb = Reference.HeroWindowColumnList.GetChild(i).GetComponent<GameButton>();
                    if (gb.IsClick)
                    {
                        SelectColumn(gb.name);
                    }
                    gb.IsClick = false;
                }
            });
            i++;
        }
        package = pack;
        i = 0;
        for (; i < Reference.PackageList.childCount; i++)
        {
            Transform trans = Reference.PackageList.GetChild(i);
            if (trans.name == pack)
            {
                trans.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button8");
                trans.GetComponent<GameButton>().interactable = false;
            }
            else
            {
                trans.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/button7");
                trans.GetComponent<GameButton>().interactable = true;
            }
        }
        // Opens the first key of the pack's dictionary, which may not be the first tab in
        // HeroManager.Sort order.
        SelectColumn(HeroManager.Instance.PackInfo[pack].Keys.First());
    }

    /// <summary>
    /// Group heights by row count: 65 empty, 315 one row, 560 two, 805 three. The 245 difference
    /// between entries 2 and 1 is also the portrait row pitch.
    /// </summary>
    private static float[] heroGroupRange = new float[] { 65, 315, 560, 805 };
    /// <summary>
    /// Rebuilds the hero grid for one column of the current package. Each group shows its heroes
    /// that pass the filter, greys unowned ones, marks XianMian heroes, and sets up a
    /// collection-progress button when the group has rewards.
    /// </summary>
    private void SelectColumn(string columnName)
    {
        if (column == columnName)
        {
            return;
        }
        int i;
        float h;
        h = -35;
        i = 0;
        // All portraits go back to the pool. Group objects after the first are destroyed, and the
        // first group keeps its object with an emptied list.
        for (; i < Reference.HeroWindowContentList.childCount; i++)
        {
            Transform list = Reference.HeroWindowContentList.GetChild(i).Find("List");
            while (list.childCount > 0)
            {
                DestroyPlayer(list.GetChild(0).GetComponent<Player>());
            }
            if (i > 0)
            {
                Destroy(Reference.HeroWindowContentList.GetChild(i).gameObject);
            }
        }
        i = 0;
        foreach (string group in HeroManager.Instance.Sort(HeroManager.Instance.PackInfo[package][columnName].Keys.ToList()))
        {
            Transform child = Instantiate(Reference.HeroContent, Reference.HeroWindowContentList);
            child.gameObject.SetActive(true);
            child.name = group;
            child.transform.SetAsLastSibling();
            child.transform.localPosition = new Vector2(Reference.HeroContent.localPosition.x, h);
            child.transform.Find("Label").Find("Name").GetComponent<TextMeshProUGUI>().text = HeroManager.Instance.PackTrans[group];
            Transform list = child.transform.Find("List");
            int j = 0;
            List<string> names = HeroManager.Instance.PackInfo[package][columnName][group];
            int k = 0;
            for (int u = 0; u < names.Count; u++)
            {
                // j counts owned heroes in the whole group, before filtering, for collection
                // progress; k counts portraits actually shown and drives the layout.
                if (Data.Heros.Contains(names[u]))
                {
                    j++;
                }
                if (filter == null || filter(names[u]))
                {
                    Player p = Create(names[u], list, true);
                    p.name = names[u];
                    if (!Data.Heros.Contains(names[u]))
                    {
                        if (Data.XianMian.Contains(names[u]))
                        {
                            p.SetChooseTip("限时体验");
                        }
                        else
                        {
                            p.m_Image.color = new Color(0.32f, 0.32f, 0.32f, 1);
                            p.SetChooseTip(null);
                        }
                    }
                    p.transform.localPosition = new Vector2(-630 + 200 * (k % 8), -186 - (heroGroupRange[2] - heroGroupRange[1]) * (k / 8));
                    k++;
                }
            }
            var get = child.transform.Find("Price").GetComponent<GameButton>();
            if (HeroManager.Instance.PackCollect.ContainsKey(group))
            {
                get.gameObject.SetActive(true);
                get.args = group;
                // Thresholds are checked in ascending order; progress stops at the first one not
                // yet reached or whose reward hero is not owned. With thresholds 5 and 10, j = 7
                // and the 5-reward owned, the button shows "7/10" and argb is false. If the
                // 5-reward is not owned, it shows "7/5" and argb is true.
                var thresholds = HeroManager.Instance.PackCollect[group].Keys.ToList();
                thresholds.Sort();
                int u = 0;
                for (; u < thresholds.Count; u++)
                {
                    if (j < thresholds[u] || !Data.Heros.Contains(HeroManager.Instance.PackCollect[group][thresholds[u]]))
                    {
                        break;
                    }
                }
                if (u < thresholds.Count)
                {
                    get.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = $"收集进度 {j}/{thresholds[u]}";
                    get.argi = thresholds[u];
                    get.argb = j >= thresholds[u];
                }
                else
                {
                    get.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = $"收集任务已完成";
                    get.argi = thresholds.Last();
                    get.argb = false;
                }
                // A single listener on each group's button scans every group for the IsClick flag,
                // opens the collect window with that button's stored args, argi and argb, and
                // clears every flag.
                get.onClick.AddListener(() =>
                {
                    for (int i = 0; i < Reference.HeroWindowContentList.childCount; i++)
                    {
                        GameButton gb = Reference.HeroWindowContentList.GetChild(i).Find("Price").GetComponent<GameButton>();
                        if (gb.IsClick)
                        {
                            OpenCollectWindow(gb.args, gb.argi, gb.argb);
                        }
                        gb.IsClick = false;
                    }
                });
            }
            else
            {
                get.gameObject.SetActive(false);
            }

            // Heights use k, the number of shown portraits, so a filtered-out group shrinks to a
            // single 65-unit band.
            if (k == 0)
            {
                h -= heroGroupRange[0];
            }
            else
            {
                h -= heroGroupRange[(k - 1) / 8 + 1];
            }
            i++;
        }
        // Example: one group with 9 shown heroes gives h = -35 - 560 = -595 and a content height
        // of 590.
        Reference.HeroWindowContentList.GetComponent<RectTransform>().sizeDelta = new Vector2(0, -35 - h + 30);
        Reference.HeroContentSR.normalizedPosition = new Vector2(0, 1);

        i = 0;
        for (; i < Reference.HeroWindowColumnList.childCount; i++)
        {
            Transform trans = Reference.HeroWindowColumnList.GetChild(i);
            if (trans.name == columnName)
            {
                trans.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/tab1");
                trans.GetComponent<RectTransform>().sizeDelta = new Vector2(307, 100);
                trans.GetComponent<GameButton>().interactable = false;
            }
            else
            {
                trans.GetComponent<Image>().sprite = Asset.GetAsset<Sprite>("img/ui/tab2");
                trans.GetComponent<RectTransform>().sizeDelta = new Vector2(307, 75);
                trans.GetComponent<GameButton>().interactable = true;
            }
        }
        column = columnName;
    }

    /// <summary>
    /// Shows the reward hero for a group's threshold, fresh from the default sprite. PackCollect is
    /// indexed with the threshold cast to byte, and the claim button is enabled only when get is
    /// true.
    /// </summary>
    private void OpenCollectWindow(string group, int index, bool get)
    {
        Reference.CollectWindow.SetActive(true);
        Reference.CollectTip.text = $"收集【{HeroManager.Instance.PackTrans[group]}】的{index}个角色可获得";
        Reference.CollectPlayer.m_Image.sprite = Asset.GetAsset<Sprite>("img/player/default");
        Reference.CollectPlayer.SetHero(HeroManager.Instance.PackCollect[group][(byte)index]);
        Reference.CollectButton.interactable = get;
    }

    /// <summary>
    /// Claims the reward by sending Buy with the reward hero's name, then disables the button so it
    /// cannot be pressed again.
    /// </summary>
    public void CollectGet()
    {
        Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.Buy, Reference.CollectPlayer.Hero));
        Reference.CollectButton.interactable = false;
    }

    public void CloseCollectWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.CollectCloseButton, Reference.CollectWindow.transform, "main/button1", () =>
        {
        }));
    }

    public void CloseTipWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.CloseTipWindowButton, Reference.TipWindow.transform, "main/button1", () =>
        {
        }));
    }

    public void OpenReheadButton()
    {
        StartCoroutine(OpenWindowButton(Reference.ReheadButton, Reference.ReheadWindow, "main/button2", () =>
        {

        }, false));
    }

    public void CloseReheadButton()
    {
        StartCoroutine(OpenWindowButton(Reference.CloseReheadButton, Reference.ReheadWindow, "main/button1", () =>
        {

        }));
    }

    public void OpenPiPenButton()
    {
        // Opening always shows the PiPei button and hides the tip, so the match clock in Update
        // stops advancing.
        StartCoroutine(OpenWindowButton(Reference.StandardGameButton, Reference.PiPeiWindow, "main/button2", () =>
        {
            Reference.PiPeiButton.gameObject.SetActive(true);
            Reference.PiPeiTip.gameObject.SetActive(false);
        }, false));
    }

    public void ClosePiPeiButton()
    {
        // Closing the window also sends PiPeiClose.
        StartCoroutine(OpenWindowButton(Reference.CloseStandardGame, Reference.PiPeiWindow, "main/button1", () =>
        {
            Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.PiPeiClose));
        }));
    }

    public void OpenStandardGameButton()
    {
        StartCoroutine(OpenWindowButton(Reference.StandardGameButton, Reference.StandardGameWindow, "main/button2", () =>
        {
        }, false));
    }

    public void CloseStandardGameButton()
    {
        StartCoroutine(OpenWindowButton(Reference.CloseStandardGame, Reference.StandardGameWindow, "main/button1", () =>
        {
        }));
    }

    public void ClosePrizeWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.ClosePrizeButton, Reference.PrizeWindow, "main/button1", () =>
        {
        }));
    }

    public void LeaveRoom()
    {
        StartCoroutine(WaitTimeButton(Reference.LeaveRoomButton, 0.3f, "main/button1", () =>
        {
            Reference.RoomWindow.SetActive(false);
            Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.LeaveRoom));
        }));
    }

    public void PrepareGame()
    {
        StartCoroutine(WaitTimeButton(Reference.RoomStartButton, 0.3f, "main/button2", () =>
        {
            // The button label decides the request: when it shows the cancel text Prepare 1 is
            // sent, otherwise Prepare 0.
            if (Reference.RoomStartButtonText.text == "取消准备")
            {
                Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.Prepare, 1));
            }
            else
            {
                Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.Prepare, 0));
            }
        }));
    }

    /// <summary>
    /// Empty input creates a room; any other input must be exactly four digits and is sent as
    /// EnterRoom. "0123" becomes 123 after conversion.
    /// </summary>
    public void CreateEnterRoom()
    {
        string s = Reference.RoomInput.text;
        if (s == null)
        {
            s = "";
        }
        if (s != "")
        {
            if (!Core.IsOnlyNumString(s) || s.Length != 4)
            {
                SystemMenu.Instance.Alert($"房间号应该是一个四位数字");
                return;
            }
        }
        if (s.Length == 4)
        {
            StartCoroutine(WaitTimeButton(Reference.CreateEnterRoom, 0.3f, "main/button2", () =>
            {
                // The lambda reads RoomInput.text again after the 0.3 s delay, so it converts
                // whatever the field holds at that moment.
                Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.EnterRoom, Convert.ToInt32(Reference.RoomInput.text)));
            }));
        }
        else
        {
            StartCoroutine(WaitTimeButton(Reference.CreateEnterRoom, 0.3f, "main/button2", () =>
            {
                int mode = Reference.StandardMode.value + 1;
                if (mode > 3)
                {
                    mode++;
                }
                // The mode uses the same mapping as FastEnterRoom; then follow the time and tier
                // dropdown indices and an inverted pile flag, which is 0 when EnableBCPile is on.
                Core.Send(Core.CreateMessage(RequestTitle.Other, MenuRequest.CreateRoom, mode, Reference.StandardTime.value, Reference.TierSelect.value, Reference.EnableBCPile.isOn ? 0 : 1));
            }));
        }
    }

    /// <summary>
    /// Only the mode and time dropdowns change; the tier and pile controls stay as they are.
    /// </summary>
    public void SetCreateRoomParamInteractive(bool active)
    {
        Reference.StandardMode.interactable = active;
        Reference.StandardTime.interactable = active;
    }

    public void CloseInfoWindow()
    {
        StartCoroutine(OpenWindowButton(Reference.ClosePrizeButton, Reference.BanWindow.transform, "main/button1", () =>
        {

        }));
    }

    public void EnterZhengZhan()
    {
        // LoadScene in Single mode replaces the current scene on the next frame, so handleMsg is
        // already false when the call returns.
        SceneManager.LoadScene("Single", LoadSceneMode.Single);
        Client.Instance.handleMsg = false;
    }

    public void Exit()
    {
        // Application.Quit has no effect inside the Unity editor.
        Application.Quit();
    }
}
