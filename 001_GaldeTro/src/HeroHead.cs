/*
 * Shows one hero's portrait and name. Holding it for 0.8 s opens a tip listing its skills. In the
 * menu (status below 500), a click toggles that hero's ban by sending a BanHero reply whose first
 * int is 1 to ban and 0 to unban. Before banning, it checks how many heroes would stay open.
 */
using GaldeTro;
using Google.Protobuf;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HeroHead : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public Image Image;
    public GameObject BanImage;
    private string hero;
    private bool ban;
    public TextMeshProUGUI HeroText;
    private float timer;
    private bool press;

    public string Hero
    {
        get
        {
            return hero;
        }

        set
        {
            hero = value;
            // The sprite folder gets the hero's Data as a suffix. Data 2 gives "img/head2/<hero>",
            // and Data 0 gives "img/head/<hero>".
            Image.sprite = Asset.GetAsset<Sprite>("img/head" + (Core.GetHero(value).Data == 0 ? "" : Core.GetHero(value).Data.ToString()) + "/" + hero);
            HeroText.text = Core.GetTrans(hero);
        }
    }

    public bool Ban
    {
        get
        {
            return ban;
        }

        set
        {
            ban = value;
            if (ban)
            {
                // A banned hero is tinted to half brightness and shows the ban overlay.
                Image.color = new Color(0.5f, 0.5f, 0.5f, 1);
                BanImage.SetActive(true);
            }
            else
            {
                Image.color = Color.white;
                BanImage.SetActive(false);
            }
        }
    }

    private void Update()
    {
        if (press)
        {
            timer += Time.deltaTime;
            // press is cleared after the tip opens, so a single hold shows it only once. Status
            // decides whether the menu or the game window shows it.
            if (timer > 0.8f)
            {
                string info = "<b>" + Core.GetTrans(Hero) + "</b>";
                info += "\n";
                foreach (string i in Core.GetHero(Hero).Skill)
                {
                    info += "<b>" + Core.GetTrans(i) + "</b>：" + Core.GetTrans(i + "_info") + "\n";
                }
                if (GameManager.status < 500)
                {
                    SystemMenu.Instance.SetTipWindow(info);
                }
                else
                {
                    SystemGame.Instance.SetTipWindow(info);
                }
                press = false;
            }
        }
    }

    private void OnClick()
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        press = false;
        if (timer < 0.5f) OnClick();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        press = true;
        // Each press restarts the hold timer that Update reads.
        timer = 0;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GameManager.status < 500)
        {
            ButtonMenu bm = SystemMenu.Instance.Reference.ButtonMenu;
            // Clicks are ignored while BanCD is positive, and each accepted click sets it to 0.2
            // s.
            if (bm.BanCD > 0) return;
            bm.BanCD = 0.2f;
            if (bm.BanMode == 3)
            {
                if (Ban)
                {
                    Core.Send(Core.CreateMessage(MessageType.Reply, SubType.BanHero, new int[] { 0, 36 }, new float[0], new string[] { hero }));
                }
                else
                {
                    // Counts only heroes that have Tiers and are in Data.Heros, checking bans at
                    // Tier.SSS. Banning is refused when unBanNum, the heroes not banned, is 60 or
                    // less.
                    int heroNum = 0, unBanNum = 0;
                    foreach (var pair in HeroManager.Instance.HeroList)
                    {
                        if (pair.Value.Tiers == null) continue;
                        if (!Data.Heros.Contains(pair.Key)) continue;
                        heroNum++;
                        if (!Core.IsBan(pair.Key, bm.BanMode, Tier.SSS)) unBanNum++;
                    }
                    if (unBanNum <= 60)
                    {
                        SystemMenu.Instance.Alert("当前可禁用数不足，您当前拥有" + heroNum + "个角色");
                        return;
                    }
                    Core.Send(Core.CreateMessage(MessageType.Reply, SubType.BanHero, new int[] { 1, 36 }, new float[0], new string[] { hero }));
                }
            }
            else
            {
                if (Ban)
                {
                    // In the other modes, the second int packs mode and tier. For example, BanMode
                    // 1 with tier byte 2 gives 12.
                    Core.Send(Core.CreateMessage(MessageType.Reply, SubType.BanHero, new int[] { 0, bm.BanMode * 10 + (byte)bm.BanTier }, new float[0], new string[] { hero }));
                }
                else
                {
                    // 角色禁用
                    int heroNum = 0, unBanNum = 0;
                    bool sameTierBanned = false;
                    foreach (var pair in HeroManager.Instance.HeroList)
                    {
                        if (pair.Value.Tiers == null) continue;
                        if (!Data.Heros.Contains(pair.Key)) continue;
                        // Only heroes at or below the chosen tier in this mode are counted.
                        if (pair.Value.Tiers[bm.BanMode] > bm.BanTier) continue;
                        heroNum++;
                        // Here unBanNum counts heroes already banned at BanTier, so heroNum -
                        // unBanNum is how many stay open.
                        if (Core.IsBan(pair.Key, bm.BanMode, bm.BanTier))
                        {
                            unBanNum++;
                            if (pair.Value.Tiers[bm.BanMode] == bm.BanTier)
                            {
                                sameTierBanned = true;
                            }
                        }
                    }
                    // With 60 or fewer open, a ban is only allowed when BanTier is above this
                    // hero's own tier.
                    if (heroNum - unBanNum <= 60)
                    {
                        if (bm.BanTier > Core.GetHero(hero).Tiers[bm.BanMode])
                        {
                            // The ban is refused while any hero whose tier equals BanTier is
                            // banned.
                            if (sameTierBanned)
                            {
                                SystemMenu.Instance.Alert("开启所有被禁用的" + Core.TransTier(bm.BanTier) + "角色，才能禁用低等级的角色");
                                return;
                            }
                            Hero heroData = Core.GetHero(this.hero);
                            if (heroData.Next != null && bm.BanTier > Core.GetHero(this.hero).Tiers[bm.BanMode])
                            {
                                bool ok = false;
                                // Follows Next through the other forms until it comes back to this
                                // hero, looking for a form at exactly BanTier that is already
                                // banned. The walk relies on Next links forming a cycle through
                                // this hero.
                                while (heroData.Next != this.hero)
                                {
                                    if (bm.BanTier == Core.GetHero(heroData.Next).Tiers[bm.BanMode] && Core.IsBan(heroData.Next, bm.BanMode, bm.BanTier))
                                    {
                                        ok = true;
                                        break;
                                    }
                                    heroData = Core.GetHero(heroData.Next);
                                }
                                if (ok)
                                {
                                    if (heroNum - unBanNum <= 60)
                                    {
                                        SystemMenu.Instance.Alert("已经有一个同名但不同形态的角色在此强度被禁用了");
                                        return;
                                    }
                                    else
                                    {
                                        Core.Send(Core.CreateMessage(MessageType.Reply, SubType.BanHero, new int[] { 1, bm.BanMode * 10 + (byte)bm.BanTier }, new float[0], new string[] { hero }));
                                    }
                                }
                                else
                                {
                                    Core.Send(Core.CreateMessage(MessageType.Reply, SubType.BanHero, new int[] { 1, bm.BanMode * 10 + (byte)bm.BanTier }, new float[0], new string[] { hero }));
                                }
                            }
                            else
                            {
                                Core.Send(Core.CreateMessage(MessageType.Reply, SubType.BanHero, new int[] { 1, bm.BanMode * 10 + (byte)bm.BanTier }, new float[0], new string[] { hero }));
                            }
                        }
                        else
                        {
                            SystemMenu.Instance.Alert("当前可禁用数不足，可开启其他角色以禁用此角色");
                            return;
                        }
                    }
                    else
                    {
                        // More than 60 heroes stay open, so the ban is sent without further
                        // checks.
                        Core.Send(Core.CreateMessage(MessageType.Reply, SubType.BanHero, new int[] { 1, bm.BanMode * 10 + (byte)bm.BanTier }, new float[0], new string[] { hero }));
                    }
                }
            }
        }
    }
}
