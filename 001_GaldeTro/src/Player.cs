/*
 * Drives one seat's player panel in a card game. It keeps that player's hand, equipment, judge
 * cards, extra piles, skills and buffs, and copies changes into the panel's health gems, name
 * plate, equipment slots, judge icons and the side info windows. Calls such as Draw, Gain,
 * ProcessCard, Hurt and SetBuff update the card lists first and then the visuals. Those visuals
 * branch on whether SeatId equals Room.Instance.SeatId, meaning the local player, whose card
 * objects live in CardManager. Short taps go to OnClick and target selection through IsSelect,
 * while long presses show a skill tooltip. Awake has to run before the HP, equipment and judge
 * members are used, because it fills the lists they index.
 */
#pragma warning disable CS0436

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GaldeTro;
using Spine.Unity;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Player : MonoBehaviour , IPointerDownHandler, IPointerUpHandler, IPointerClickHandler {
    /// <summary>
    /// Parent of the gem objects hp1 to hp5, which Awake collects into hpList. The HP setter shows
    /// it whenever MaxHP is below 6 and hides it otherwise.
    /// </summary>
    public GameObject m_HpList;

    /// <summary>
    /// Number display for health that the HP setter shows in place of the gems when MaxHP is 6 or
    /// more. m_HPText and m_HPTextGlass below belong to it.
    /// </summary>
    public GameObject m_HPTextList;

    public Image m_HPTextGlass;

    /// <summary>
    /// Overlay switched by SetMask. The IsSelect setter turns it on for players that fail the card
    /// target filter and off again when they pass.
    /// </summary>
    public GameObject m_Mask;

    /// <summary>
    /// Selection highlight. OnClick, OnPointerClick and the IsSelect setter read its active state
    /// directly to find the current pick, so it works as the selection state in the hero, map and
    /// skin pickers.
    /// </summary>
    public GameObject m_Select;

    /// <summary>
    /// The active state of this object is the link flag itself: SetLink writes it and IsLink reads
    /// it back, with no separate field.
    /// </summary>
    public GameObject m_Link;

    public TextMeshProUGUI m_HPText;

    public TextMeshProUGUI m_MaxHPText;

    public Image m_Image;

    public Image m_Group;

    public Image m_NameBack;

    public Slider m_Progress;

    public GameObject m_CardCountObj;

    public TextMeshProUGUI m_CardCount;

    public TextMeshProUGUI m_NameText;

    public TextMeshProUGUI m_TrueNameText;

    /// <summary>
    /// Holds children named 1 to 4. Awake stores their Image components in Judge, in that order.
    /// </summary>
    public Transform m_JudgeList;

    /// <summary>
    /// Holds children named 1 to 5, one per equipment slot. Awake collects them into Equip in slot
    /// order.
    /// </summary>
    public Transform m_EquipList;

    /// <summary>
    /// Holds children named 1 to 5, collected into DEquip. SetEquip shows one of them when its slot
    /// is disabled.
    /// </summary>
    public Transform m_DEquipList;

    public GameObject m_Disappear;

    /// <summary>
    /// IsTurnOver reads this object's active state and keeps no flag of its own.
    /// </summary>
    public GameObject m_Turnover;

    /// <summary>
    /// Main effect skeleton for this panel. PlayAnim moves it vertically, and on other players'
    /// panels Start moves it back in z after each animation.
    /// </summary>
    public SkeletonGraphic m_Anim;

    public SkeletonGraphic m_SmallAnim;

    /// <summary>
    /// Its first four children are the single-character labels that Start puts into WordList for
    /// the skill-name effect in DoSkill.
    /// </summary>
    public Transform m_SkillWord;

    public Image m_SkillWordBack;

    public GameObject m_BuffSimple;

    public TextMeshProUGUI m_BuffSimpleText;

    public GameObject m_MarkSimple;

    public GameObject m_CardSimple;

    public GameObject m_ChooseHeroTip;

    public GameObject m_TuoGuan;

    public TextMeshProUGUI m_ChooseHeroTipText;

    public TextMeshProUGUI m_DEFText;

    public GameObject m_DEF;

    public GameObject ChatWindow;

    public TextMeshProUGUI ChatText;
    public PhaseStage Stage;

    /// <summary>
    /// Judge-area sprites held in static fields. The first panel to run Awake loads them, and every
    /// panel then shares them through SetJudgeImage.
    /// </summary>
    private static Sprite le;

    private static Sprite bing;

    private static Sprite dian;

    private static Sprite fei;

    /// <summary>
    /// When set, OnPointerClick runs the skin picker branch, either a skin change in game or the
    /// buy panel in the menu, and skips the game selection logic.
    /// </summary>
    public bool InSkin;

    /// <summary>
    /// Marks a panel shown in the hero window. Clicks then add its hero to Window.ChooseSkill, and
    /// the long-press tooltip repeats the hero's base skills at the end.
    /// </summary>
    public bool InWindow;

    private short maxHp;

    private short hp;

    private int cardCount;

    private Group group;

    public Sex Sex;

    private string hero;

    public string Name;

    /// <summary>
    /// Seat number starting at 1. It is the key into Room.Instance.PlayerList and the
    /// ExtraInfoWindow caches, and it is compared with Room.Instance.SeatId throughout to detect
    /// the local player.
    /// </summary>
    public int SeatId;

    public bool IsDead;

    private bool selectable;

    private bool isSelect;

    /// <summary>
    /// Shared by every panel. While it is false, OnClick ignores target clicks, although the map
    /// and hero-choice modes still work.
    /// </summary>
    public static bool Actionable;

    /// <summary>
    /// Shared flag for the hero-choice phase. OnClick then marks a hero instead of selecting a
    /// target, the in-game tooltip lists every base skill, and the Hero setter skips its
    /// side-window updates.
    /// </summary>
    public static bool ChooseHero;

    /// <summary>
    /// Shared flag. When it is set, OnClick picks a hero for SingleManager, and this check runs
    /// before the ChooseHero check.
    /// </summary>
    public static bool MapChoose;

    /// <summary>
    /// Skin number, where 0 is the base art. Dead, DoSkill, SetSkin and OnPointerClick branch on
    /// ranges of this value and on Core.IsConvertSkin to build image and sound paths.
    /// </summary>
    public short Skin;

    /// <summary>
    /// Seconds the pointer has been held. OnPointerDown resets it, Update adds to it only while
    /// press is true, and both Update and OnPointerUp compare it against fixed thresholds.
    /// </summary>
    private float timer;

    /// <summary>
    /// True from pointer down until release. Update also clears it once the tooltip is shown, so
    /// one long press gives one tooltip.
    /// </summary>
    private bool press;

    private bool hasExtraCard;

    /// <summary>
    /// Shared flag, set when selecting a player pulled other players in through a skill's
    /// LinkSelect. Any write of false to IsSelect on any panel clears it.
    /// </summary>
    public static bool IsLinkSelect;

    private short def;

    private const float SkillWordRangeX = 80f;

    private const float SkillWordRangeY = 60f;

    private const float WordAnimTime = 0.3f;

    /// <summary>
    /// Filled lazily by GetHero. Later calls return the stored hero without reading the Hero
    /// property again.
    /// </summary>
    public Hero herocache;

    /// <summary>
    /// Handle of the running chat bubble coroutine. Chat uses it to stop the old timer before a new
    /// message starts.
    /// </summary>
    private Coroutine ChatAnim;

    private const float lineTime = 0.6f;

    /// <summary>
    /// Handle of the running countdown. SetClock and StopClock stop it before starting a new one or
    /// hiding the slider.
    /// </summary>
    private Coroutine clockAnim;

    /// <summary>
    /// Holds five gem objects after Awake. The HP and MaxHP setters index it directly by position.
    /// </summary>
    private List<GameObject> hpList = new List<GameObject>();

    /// <summary>
    /// Four labels, added in Start only when GameManager.status is 500 or more. DoSkill and
    /// _DoSkill index them by character position.
    /// </summary>
    private List<TextMeshProUGUI> WordList = new List<TextMeshProUGUI>();

    /// <summary>
    /// Hand contents as this client knows them. CardCount can fall behind it while draws are
    /// pending, and Draw and Gain animate exactly the entries past CardCount.
    /// </summary>
    public List<CardInfo> HandCard = new List<CardInfo>();

    public List<CardInfo> JudgeCard = new List<CardInfo>();

    /// <summary>
    /// Holds five entries after Awake, one per slot position, with null meaning an empty slot.
    /// AddEquipCard puts a card at its subtype minus one.
    /// </summary>
    public List<CardInfo> EquipCard = new List<CardInfo>();

    /// <summary>
    /// The subtype each slot position accepts. SetEquip writes a negative value to disable a slot,
    /// so no positive subtype then matches it in HasEquipSlot.
    /// </summary>
    public short[] EquipSlot = { 1, 2, 3, 4, 5 };

    /// <summary>
    /// Slot display objects, five each after Awake, kept in the same order as EquipCard.
    /// </summary>
    public List<GameObject> Equip = new List<GameObject>();
    public List<GameObject> DEquip = new List<GameObject>();
    /// <summary>
    /// Four judge icons. AddJudgeCard uses JudgeCard.Count as the next free index, and JudgeEnable
    /// also draws on index 0.
    /// </summary>
    public Image[] Judge = new Image[4];
    /// <summary>
    /// Skills added through AddSkill, keyed by name with a value of 0. HasBuff looks through these,
    /// while HasSkill looks at TempSkill instead.
    /// </summary>
    public Dictionary<string, short> Skills = new Dictionary<string, short>();
    /// <summary>
    /// Names checked by HasSkill, the tooltip and the link-selection logic in IsSelect.
    /// NoEffectSkill lists names that are held but currently disabled.
    /// </summary>
    public List<string> TempSkill = new List<string>();
    public List<string> NoEffectSkill = new List<string>();
    /// <summary>
    /// Named side piles. A key exists only while its pile has cards, because RemoveExtraCard
    /// deletes a pile once it is empty.
    /// </summary>
    public Dictionary<string, List<CardInfo>> ExtraCard = new Dictionary<string, List<CardInfo>>();
    /// <summary>
    /// Maps each buff name to the numbers last passed to SetBuff. For card buffs the numbers are
    /// card ids; for other buffs they are translation arguments.
    /// </summary>
    public Dictionary<string, List<int>> Buffs = new Dictionary<string, List<int>>();
    /// <summary>
    /// One coroutine handle per WordList label, so DoSkill can stop a label's running animation
    /// before it reuses that label.
    /// </summary>
    private List<Coroutine> WordAnim = new List<Coroutine>();
    private bool judgeEnable = true;

    /// <summary>
    /// Position in Room.Instance.Players plus one. The result is 0 when this panel is not in that
    /// list, because IndexOf returns -1.
    /// </summary>
    public int OriginSeat
    {
        get
        {
            return Room.Instance.Players.IndexOf(this) + 1;
        }
    }

    /// <summary>
    /// Handles long presses. Once the pointer has been held past 0.8 seconds, it builds a rich-text
    /// skill list, sends it to the tooltip of the current screen, and clears press so the tooltip
    /// is not shown again.
    /// </summary>
    private void Update()
    {
        if (this.press)
        {
            timer += Time.deltaTime;
            if (timer > 0.8f)
            {
                // No tooltip appears when no hero is set or when Core.GetTrans returns the hero
                // key unchanged, which the code treats as a hero with no translation.
                if (Hero == null || Core.GetTrans(Hero) == Hero)
                {
                    return;
                }
                string str = "<b>" + Core.GetTrans(Hero) + "</b>";
                // A status of 500 or more takes the in-game branches throughout this class; lower
                // values take the menu branches. In game, the header also shows the player's Name.
                if (GameManager.status >= 500)
                {
                    str = str + "    <i>当前玩家：" + Name + "</i>";
                }
                str += "\n";
                foreach (string skill in Core.GetHero(this.Hero).Skill)
                {
                    // Below status 500 every base skill is listed. In game, a base skill is listed
                    // only during hero choice or while it is still in TempSkill, with a marker
                    // added if it is in NoEffectSkill.
                    if (GameManager.status < 500)
                    {
                        str = str + "<b>" + Core.GetTrans(skill) + "</b>：" + Core.GetTrans(skill + "_info") + "\n";
                    }
                    else if (ChooseHero || TempSkill.Contains(skill))
                    {
                        str = str + "<b>" + Core.GetTrans(skill) + "</b>" + (this.NoEffectSkill.Contains(skill) ? "（已失效）" : "") + "：" + Core.GetTrans(skill + "_info") + "\n";
                    }
                }
                // Derived skills are listed with their own label unless they are already in
                // TempSkill. Those are left to the in-game loop below, so they are not listed
                // twice.
                if (Core.GetHero(this.Hero).AddSkill != null)
                {
                    foreach (string skill in Core.GetHero(this.Hero).AddSkill)
                    {
                        if (!this.TempSkill.Contains(skill))
                        {
                            str = str + "<b>" + Core.GetTrans(skill) + "</b>（衍生技）：" + Core.GetTrans(skill + "_info") + "\n";
                        }
                    }
                }
                // In game, this adds skills gained beyond the hero's base list: first the keys of
                // Skills, then TempSkill entries not already covered. It skips card names and any
                // skill with no _info translation.
                if (GameManager.status >= 500)
                {
                    foreach (string skill in this.Skills.Keys)
                    {
                        string infoKey = skill + "_info";
                        string trans = Core.GetTrans(infoKey);
                        if (!Core.GetHero(this.Hero).Skill.Contains(skill) && !CardManager.Instance.GameCardList.Keys.Contains(skill) && trans != infoKey)
                        {
                            str = str + "<b>" + Core.GetTrans(skill) + "</b>：" + Core.GetTrans(infoKey) + "\n";
                        }
                    }
                    foreach (string skill in this.TempSkill)
                    {
                        string infoKey = skill + "_info";
                        string trans = Core.GetTrans(infoKey);
                        if (!Core.GetHero(this.Hero).Skill.Contains(skill) && trans != infoKey && !this.Skills.ContainsKey(skill) && !CardManager.Instance.GameCardList.Keys.Contains(skill))
                        {
                            str = str + "<b>" + Core.GetTrans(skill) + "</b>" + (this.NoEffectSkill.Contains(skill) ? "（已失效）" : "") + "：" + Core.GetTrans(infoKey) + "\n";
                        }
                    }
                }
                // Hero-window panels add the base skill list again after everything built above.
                if (InWindow)
                {
                    foreach (string skill in Core.GetHero(Hero).Skill.ToList())
                    {
                        str = str + "<b>" + Core.GetTrans(skill) + "</b>：" + Core.GetTrans(skill + "_info") + "\n";
                    }
                }
                // Below status 500 the text goes to the menu tooltip. At status 150 it goes to the
                // single-player manager, with SingleManager's skills added first. From 500 up it
                // goes to the game tooltip.
                if (GameManager.status < 500)
                {
                    if (GameManager.status != 150)
                    {
                        SystemMenu.Instance.SetTipWindow(str);
                    }
                    else
                    {
                        // Empty skill names and skills whose _info key has no translation are left
                        // out of the single-player list.
                        foreach (string s in SingleManager.Instance.Skills.ToList())
                        {
                            if (!(s == ""))
                            {
                                string key = s + "_info";
                                if (!(Core.GetTrans(key) == key))
                                {
                                    str = str + "<b>" + Core.GetTrans(s) + "</b>：" + Core.GetTrans(key) + "\n";
                                }
                            }
                        }
                        SingleManager.Instance.SetTipWindow(str);
                    }
                }
                else
                {
                    SystemGame.Instance.SetTipWindow(str);
                }
                press = false;
                return;
            }
            // Before the 0.8 second threshold, each frame the pointer is held sends request 104
            // with this seat, as long as status is 500 or more, SystemGame.Instance.IsEgg is set
            // and ThrowingNum is above zero.
            if (GameManager.status >= 500 && SystemGame.Instance.IsEgg && SystemGame.Instance.ThrowingNum > 0)
            {
                Core.Send(Core.CreateMessage(MSG.Type.Request, 104, new int[] { this.SeatId }));
            }
        }
    }

    /// <summary>
    /// A release within 0.5 seconds counts as a click. A release between 0.5 and 0.8 seconds does
    /// nothing, and longer holds have already shown the tooltip and cleared press.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        press = false;
        if (timer < 0.5f)
        {
            OnClick();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        press = true;
        timer = 0f;
    }

    /// <summary>
    /// Plays a death line picked by skin, then marks the player dead. Setting HP to 0 greys out
    /// every gem or sets the number display to 0 through the HP setter.
    /// </summary>
    public void Dead()
    {
        // For shared skins, the owning hero and skin come from HeroManager.ShareSkin, so both the
        // folder suffix and the file name use that owner. Convertible skin numbers go through
        // Core.ConvertSkinIndex before the name is built.
        if (Skin > 1000)
        {
            SkinInfo skinInfo = HeroManager.Instance.ShareSkin[Skin];
            Hero hero = Core.GetHero(skinInfo.hero);
            if (!Core.IsConvertSkin(skinInfo.skin))
            {
                StartCoroutine(Core.PlaySE(string.Format("dead{0}/{1}_{2}", (hero.Data == 0) ? "" : hero.Data.ToString(), skinInfo.hero, skinInfo.skin), true));
            }
            else
            {
                StartCoroutine(Core.PlaySE(string.Format("dead{0}/{1}_{2}", (hero.Data == 0) ? "" : hero.Data.ToString(), skinInfo.hero, Core.ConvertSkinIndex(skinInfo.skin)), true));
            }
        }
        else if (Core.IsConvertSkin(Skin))
        {
            StartCoroutine(Core.PlaySE(string.Format("dead{0}/{1}_{2}", (Core.GetHero(Hero).Data == 0) ? "" : Core.GetHero(Hero).Data.ToString(), Hero, Core.ConvertSkinIndex(Skin)), true));
        }
        else if (Skin > 100)
        {
            StartCoroutine(Core.PlaySE(string.Format("dead{0}/{1}_{2}", (Core.GetHero(Hero).Data == 0) ? "" : Core.GetHero(Hero).Data.ToString(), Hero, Skin), true));
        }
        else
        {
            // For base art, the path is dead plus the hero's Data number, which is left out when
            // it is 0, then a slash and the hero key. Data 2 gives dead2/key and Data 0 gives
            // dead/key.
            StartCoroutine(Core.PlaySE("dead" + ((Core.GetHero(Hero).Data == 0) ? "" : Core.GetHero(Hero).Data.ToString()) + "/" + Hero, true));
        }
        IsDead = true;
        HP = 0;
    }

    /// <summary>
    /// Dictionary keys are unique, so the action runs at most once, with that buff's list. A name
    /// that is not present does nothing.
    /// </summary>
    public void ForeachBuff(string name, Action<List<int>> action)
    {
        foreach (KeyValuePair<string, List<int>> keyValuePair in Buffs)
        {
            if (keyValuePair.Key == name)
            {
                action(keyValuePair.Value);
            }
        }
    }

    public bool HasExtraCard
    {
        get
        {
            return hasExtraCard;
        }
        set
        {
            hasExtraCard = value;
        }
    }

    /// <summary>
    /// Setting it updates the count label right away. Draw and Gain treat the stored value as the
    /// number of hand cards already on screen and set it to HandCard.Count after animating.
    /// </summary>
    public int CardCount
    {
        get
        {
            return cardCount;
        }
        set
        {
            m_CardCount.text = value.ToString();
            cardCount = value;
        }
    }

    /// <summary>
    /// Setting a faction swaps the faction icon, the name plate border and the plate tint. Several
    /// factions share another faction's border asset, and values outside the listed cases leave
    /// both names null.
    /// </summary>
    public Group Group
    {
        get
        {
            return group;
        }
        set
        {
            string icon = null;
            Color color = Color.white;
            string border = null;
            switch (value)
            {
                case Group.Shu:
                    icon = "shu";
                    border = "jin";
                    color = new Color(1f, 1f, 0f, 1f);
                    break;
                case Group.Wei:
                    icon = "wei";
                    border = "wei";
                    color = new Color(1f, 1f, 1f, 1f);
                    break;
                case Group.Wu:
                    icon = "wu";
                    border = "wu";
                    color = new Color(1f, 1f, 1f, 1f);
                    break;
                case Group.Qun:
                    icon = "qun";
                    border = "qun";
                    color = new Color(1f, 1f, 1f, 1f);
                    break;
                case Group.Shen:
                    icon = "shen";
                    border = "qun";
                    color = new Color(1f, 1f, 0f, 1f);
                    break;
                case Group.Zhan:
                    icon = "zhan";
                    border = "shu";
                    color = new Color(1f, 1f, 1f, 1f);
                    break;
                case Group.Huan:
                    icon = "huan";
                    border = "qun";
                    color = new Color(0f, 0f, 0f, 1f);
                    break;
                case Group.Wen:
                    icon = "wen";
                    border = "jin";
                    color = new Color(1f, 1f, 1f, 1f);
                    break;
            }
            m_Group.sprite = GaldeTro.Asset.GetAsset<Sprite>("img/player/" + icon);
            m_NameBack.sprite = GaldeTro.Asset.GetAsset<Sprite>("img/player/border" + border);
            m_NameBack.color = color;
            group = value;
        }
    }

    /// <summary>
    /// Setting the hero removes the dname, dimg1 and dimg2 children, starts the portrait load
    /// through GameManager, and lays out the name plate from the translated name. Image folders use
    /// the hero's Data number as a suffix, left out when it is 0.
    /// </summary>
    public string Hero
    {
        get
        {
            return hero;
        }
        set
        {
            Transform transform = base.transform.Find("dname");
            if (transform != null)
            {
                UnityEngine.Object.Destroy(transform.gameObject);
            }
            transform = base.transform.Find("dimg1");
            if (transform != null)
            {
                UnityEngine.Object.Destroy(transform.gameObject);
            }
            transform = base.transform.Find("dimg2");
            if (transform != null)
            {
                UnityEngine.Object.Destroy(transform.gameObject);
            }
            GameManager.Instance.StartCoroutine(GameManager.Instance.LoadHeroImage(this, "img/hero" + ((Core.GetHero(value).Data == 0) ? "" : Core.GetHero(value).Data.ToString()) + "/" + value, value, 0));
            string trans = Core.GetTrans(value);
            // A translated name may begin with a bold one-letter prefix. For "<b>S</b>abc", the
            // prefix is the character after <b>, and S expands to SP. The true name is everything
            // after </b>, here "abc".
            int index = trans.IndexOf("<b>");
            string prefix;
            string trueName;
            if (index >= 0)
            {
                prefix = trans.Substring(index + 3, 1);
                index = trans.IndexOf("</b>");
                if (prefix == "S")
                {
                    prefix = "SP";
                }
                trueName = trans.Substring(index + 4);
            }
            else
            {
                trueName = trans;
                prefix = "";
            }
            m_NameText.text = prefix;
            m_NameText.fontSize = 32f;
            m_TrueNameText.fontSize = 32f;
            // With no prefix, only the true name shows. Otherwise the name is indented and the
            // prefix label is moved up according to the name's length, and four- and
            // five-character names also get smaller fonts. Other lengths keep the previous
            // position.
            if (prefix.Length == 0)
            {
                m_TrueNameText.text = trueName;
            }
            else
            {
                m_TrueNameText.text = "  " + trueName;
                switch (trueName.Length)
                {
                    case 1:
                        m_NameText.transform.localPosition = new Vector2(m_NameText.transform.localPosition.x, 55f);
                        break;
                    case 2:
                        m_NameText.transform.localPosition = new Vector2(m_NameText.transform.localPosition.x, 72f);
                        break;
                    case 3:
                        m_NameText.transform.localPosition = new Vector2(m_NameText.transform.localPosition.x, 90f);
                        break;
                    case 4:
                        m_NameText.transform.localPosition = new Vector2(m_NameText.transform.localPosition.x, 97f);
                        m_TrueNameText.fontSize = 27f;
                        m_TrueNameText.text = "   " + trueName;
                        break;
                    case 5:
                        m_NameText.transform.localPosition = new Vector2(m_NameText.transform.localPosition.x, 102f);
                        m_TrueNameText.fontSize = 24f;
                        m_NameText.fontSize = 27f;
                        m_TrueNameText.text = "    " + trueName;
                        break;
                }
            }
            // The field is written before the side-window updates, so the Core.GetTrans(Hero)
            // calls below already read the new hero.
            hero = value;
            // In game and outside hero choice, for any seat other than 0, the new hero also sets
            // Sex, the head icon for this seat in ExtraInfoWindow, and the titles of this seat's
            // equip, judge and hand windows.
            if (!ChooseHero && GameManager.status >= 500 && SeatId != 0)
            {
                Sex = Core.GetHero(value).Sex;
                foreach (PlayerHead playerHead in ExtraInfoWindow.Instance.HeadList)
                {
                    if (playerHead.Seat == SeatId)
                    {
                        playerHead.Hero.sprite = GaldeTro.Asset.GetAsset<Sprite>("img/head" + ((Core.GetHero(value).Data == 0) ? "" : Core.GetHero(value).Data.ToString()) + "/" + value);
                    }
                }
                foreach (ExtraWdBase extraWdBase in ExtraInfoWindow.Instance.Cache[SeatId])
                {
                    if (extraWdBase.Name == "equip")
                    {
                        ((ExtraCardWindow)extraWdBase).NameText.text = Core.GetTrans(Hero) + "的装备";
                    }
                    else if (extraWdBase.Name == "judge")
                    {
                        ((ExtraCardWindow)extraWdBase).NameText.text = Core.GetTrans(Hero) + "的判定区";
                    }
                    else if (extraWdBase.Name == "hand")
                    {
                        ((ExtraCardWindow)extraWdBase).NameText.text = Core.GetTrans(Hero) + "的手牌";
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// Making a player unselectable hides its highlight and deselects it through IsSelect, which
    /// also takes its seat out of targetCache. Making it selectable changes nothing visible.
    /// </summary>
    public bool Selectable
    {
        get
        {
            return selectable;
        }
        set
        {
            selectable = value;
            if (selectable)
            {
                return;
            }
            m_Select.SetActive(false);
            if (IsSelect)
            {
                IsSelect = false;
            }
        }
    }

    /// <summary>
    /// Keeps isSelect, the highlight and SystemGame.targetCache in step. It extends a selection to
    /// linked players, then refreshes target filtering for all players.
    /// </summary>
    public bool IsSelect
    {
        get
        {
            return isSelect;
        }
        set
        {
            // Any write of false clears the shared IsLinkSelect, even when this player was already
            // unselected and the setter returns on the next check.
            if (!value)
            {
                IsLinkSelect = false;
            }
            if (isSelect == value)
            {
                return;
            }
            isSelect = value;
            // Selecting adds the seat to targetCache. Outside card choice, each active TempSkill
            // of the local player that defines LinkSelect selects every other eligible player its
            // predicate accepts, then unselects and unmasks the remaining eligible players.
            if (isSelect)
            {
                SystemGame.Instance.targetCache.Add(SeatId);
                m_Select.SetActive(true);
                if (!Card.IsChoose)
                {
                    foreach (string key in Room.Instance.Self.TempSkill)
                    {
                        if (!Room.Instance.Self.NoEffectSkill.Contains(key))
                        {
                            Skill skill = Core.GetSkill(key);
                            if (skill != null && skill.extra != null && skill.extra.LinkSelect != null)
                            {
                                IsLinkSelect = true;
                                List<Player> list = new List<Player>();
                                foreach (Player linked in Room.Instance.PlayerList.Values)
                                {
                                    if (linked != this && !SystemGame.Instance.targetCache.Contains(linked.SeatId) && linked.IsIn && linked.Selectable && skill.extra.LinkSelect(this, linked))
                                    {
                                        SystemGame.Instance.targetCache.Add(linked.SeatId);
                                        linked.m_Select.SetActive(true);
                                        // The fields are written directly instead of through
                                        // IsSelect, so linked players do not run this setter again
                                        // and do not repeat the link search.
                                        linked.isSelect = true;
                                        list.Add(linked);
                                    }
                                }
                                foreach (Player other in Room.Instance.PlayerList.Values)
                                {
                                    if (other.IsIn && other.Selectable && other != this && !list.Contains(other))
                                    {
                                        SystemGame.Instance.targetCache.Remove(other.SeatId);
                                        other.m_Select.SetActive(false);
                                        other.SetMask(false);
                                        other.isSelect = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Deselecting removes the seat and highlight. Outside card choice, players pulled
                // in by an active LinkSelect skill for this player are released the same way.
                SystemGame.Instance.targetCache.Remove(SeatId);
                m_Select.SetActive(false);
                SetMask(false);
                if (!Card.IsChoose)
                {
                    foreach (string key in Room.Instance.Self.TempSkill)
                    {
                        if (!Room.Instance.Self.NoEffectSkill.Contains(key))
                        {
                            Skill skill = Core.GetSkill(key);
                            if (skill != null && skill.extra != null && skill.extra.LinkSelect != null)
                            {
                                foreach (Player linked in Room.Instance.PlayerList.Values)
                                {
                                    if (linked != this && SystemGame.Instance.targetCache.Contains(linked.SeatId) && linked.IsIn && linked.Selectable && skill.extra.LinkSelect(this, linked))
                                    {
                                        SystemGame.Instance.targetCache.Remove(linked.SeatId);
                                        linked.m_Select.SetActive(false);
                                        linked.SetMask(false);
                                        linked.isSelect = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // With a card target filter set, unselected selectable players are tested again: a
            // player that fails is masked and recorded in UseCardTargetCache. Unselectable players
            // are tested again only if they are in that cache, and those that now pass are
            // unmasked and removed from it.
            if (!Card.IsChoose && CardManager.Instance.UseCardTargetFilter != null)
            {
                foreach (Player player in Room.Instance.PlayerList.Values)
                {
                    if (player.Selectable)
                    {
                        if (!player.IsSelect)
                        {
                            player.Selectable = CardManager.Instance.UseCardTargetFilter(player);
                            if (!player.Selectable)
                            {
                                player.SetMask(true);
                                CardManager.Instance.UseCardTargetCache.Add(player);
                            }
                        }
                    }
                    else if (CardManager.Instance.UseCardTargetCache.Contains(player))
                    {
                        player.Selectable = CardManager.Instance.UseCardTargetFilter(player);
                        if (player.Selectable)
                        {
                            player.SetMask(false);
                            CardManager.Instance.UseCardTargetCache.Remove(player);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Assigning HP again, clamped when the new maximum is lower, makes the HP setter recolour the
    /// gems against the new MaxHP, since the colour thresholds depend on it.
    /// </summary>
    public short MaxHP
    {
        get
        {
            return maxHp;
        }
        set
        {
            maxHp = value;
            m_MaxHPText.text = value.ToString();
            if (HP > maxHp)
            {
                HP = maxHp;
            }
            else
            {
                HP = HP;
            }
            // Only five gems exist. A maximum from 1 to 5 shows that many gems and hides the rest,
            // for example MaxHP 3 shows hp1 to hp3. Larger maximums leave the gems as they are,
            // because the HP setter switches to the number display.
            if (maxHp <= 5)
            {
                int i;
                for (i = 0; i < maxHp; i++)
                {
                    hpList[i].gameObject.SetActive(true);
                }
                while (i < 5)
                {
                    hpList[i].gameObject.SetActive(false);
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// Zero or a negative value hides the armour badge. Positive values show it with the number.
    /// </summary>
    public short DEF
    {
        get
        {
            return def;
        }
        set
        {
            def = value;
            if (def <= 0)
            {
                m_DEF.SetActive(false);
                return;
            }
            m_DEF.SetActive(true);
            m_DEFText.text = def.ToString();
        }
    }

    public short HP
    {
        get
        {
            return hp;
        }
        set
        {
            hp = value;
            Sprite glass;
            // Gem colour is set by integer thirds of MaxHP. With MaxHP 4, MaxHP/3 is 1 and
            // MaxHP*2/3 is 2, so HP 1 uses Glass3, HP 2 uses Glass2, and HP 3 or 4 uses Glass1.
            if (HP <= MaxHP / 3)
            {
                glass = HeroManager.Instance.Glass3;
            }
            else if (HP <= MaxHP * 2 / 3)
            {
                glass = HeroManager.Instance.Glass2;
            }
            else
            {
                glass = HeroManager.Instance.Glass1;
            }
            // Below a maximum of 6, the first hp gems take the colour and the rest up to five take
            // Glass0. This relies on hp not going over 5, because hpList has five entries.
            if (MaxHP < 6)
            {
                m_HpList.SetActive(true);
                m_HPTextList.SetActive(false);
                int i;
                for (i = 0; i < hp; i++)
                {
                    hpList[i].GetComponent<Image>().sprite = glass;
                }
                while (i < 5)
                {
                    hpList[i].GetComponent<Image>().sprite = HeroManager.Instance.Glass0;
                    i++;
                }
                return;
            }
            m_HpList.SetActive(false);
            m_HPTextList.SetActive(true);
            m_HPText.text = hp.ToString();
            m_HPTextGlass.sprite = glass;
        }
    }

    /// <summary>
    /// HP is set in the first step, which StartCoroutine runs at once, so the new value is visible
    /// when the caller continues. The routine then waits on Config.wait_0_2s.
    /// </summary>
    private IEnumerator _Hurt(int hp)
    {
        this.HP = (short)hp;
        yield return Config.wait_0_2s;
        yield break;
    }

    public IEnumerator _Heal(int hp)
    {
        this.HP = (short)hp;
        yield return Config.wait_0_2s;
        yield break;
    }

    /// <summary>
    /// A missing pile returns a new empty list. Adding to that list stores nothing in ExtraCard.
    /// </summary>
    public List<CardInfo> GetExtraCard(string name)
    {
        if (!ExtraCard.ContainsKey(name))
        {
            return new List<CardInfo>();
        }
        return ExtraCard[name];
    }

    public bool HasCardId(List<CardInfo> cards, int id)
    {
        foreach (CardInfo cardInfo in cards)
        {
            if (cardInfo.Id == id)
            {
                return true;
            }
        }
        return false;
    }

    public override string ToString()
    {
        return Core.GetTrans(Hero);
    }

    /// <summary>
    /// A non-negative value enables the slot and hides the disabled overlay. A negative value shows
    /// the overlay and hides the slot's card display, while EquipCard keeps its entry.
    /// </summary>
    public void SetEquip(int index, int value)
    {
        EquipSlot[index] = (short)value;
        if (value >= 0)
        {
            DEquip[index].SetActive(false);
            return;
        }
        DEquip[index].SetActive(true);
        Equip[index].SetActive(false);
    }

    /// <summary>
    /// Returns true when some slot position accepts the subtype. With empty set, that slot must
    /// also hold no card. With the default EquipSlot, subtype 3 checks position 2.
    /// </summary>
    public bool HasEquipSlot(int subtype, bool empty)
    {
        for (int i = 0; i < EquipSlot.Length; i++)
        {
            if(EquipSlot[i] == subtype)
            {
                if (!empty)
                {
                    return true;
                }
                if (EquipCard[i] == null)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Records the buff and marks this player as SystemGame's SetBuffPlayer. A repeated name
    /// overwrites the earlier numbers.
    /// </summary>
    public void SetBuff(string name, List<int> nums)
    {
        SystemGame.Instance.SetBuffPlayer = this;
        Buffs[name] = nums;
        // Buffs listed in CardBuffTip carry card ids. An empty list removes the buff; otherwise
        // its info panel is rebuilt from cards looked up through the GetCardById function
        // variable.
        if (HeroManager.Instance.CardBuffTip.ContainsKey(name))
        {
            if (nums.Count == 0)
            {
                RemoveBuff(name);
                return;
            }
            ExtraInfoWindow.Instance.RemoveInfo(SeatId, name);
            GetCardByIdFunc getCardByIdFunc = GameManager.GetVar<GetCardByIdFunc>("game/func", "GetCardById");
            List<CardInfo> list = new List<CardInfo>();
            foreach (int id in nums)
            {
                list.Add(getCardByIdFunc(id));
            }
            ExtraInfoWindow.Instance.AddInfo(SeatId, name, list, HeroManager.Instance.CardBuffTip[name]);
            ExtraInfoWindow.Instance.UpdateInfo(SeatId, name);
            return;
        }
        else
        {
            // Other buffs are shown through translations that take nums as arguments, and a result
            // equal to its key counts as no text. A _simple text goes on the badge, and a _buff
            // text updates the matching info entry or, if there is none, adds one.
            string buffKey = name + "_buff";
            string simpleKey = name + "_simple";
            string buffTrans = Core.GetTrans(buffKey, nums);
            string simpleTrans = Core.GetTrans(simpleKey, nums);
            if (simpleTrans != simpleKey)
            {
                m_BuffSimple.SetActive(true);
                m_BuffSimpleText.text = simpleTrans;
            }
            else
            {
                RemoveBuff(name);
            }
            if (buffTrans != buffKey && !ExtraInfoWindow.Instance.UpdateStatusInfo(SeatId, buffKey, buffTrans))
            {
                ExtraInfoWindow.Instance.AddInfo(SeatId, buffKey, buffTrans);
            }
            return;
        }
    }

    /// <summary>
    /// Card buffs only lose their info panel. Other buffs also lose their _buff info, and then the
    /// badge is reset from whatever non-card buffs are left.
    /// </summary>
    public void RemoveBuff(string name)
    {
        if (HeroManager.Instance.CardBuffTip.ContainsKey(name))
        {
            ExtraInfoWindow.Instance.RemoveInfo(SeatId, name);
            Buffs.Remove(name);
            return;
        }
        Buffs.Remove(name);
        string key = name + "_buff";
        ExtraInfoWindow.Instance.RemoveInfo(SeatId, key);
        bool onlyCardBuffs = true;
        foreach (string buff in Buffs.Keys)
        {
            if (!HeroManager.Instance.CardBuffTip.ContainsKey(buff))
            {
                onlyCardBuffs = false;
            }
        }
        // The single | evaluates both sides; with two bools the result matches ||. Either no buffs
        // left or only card buffs left hides the badge.
        if (Buffs.Count == 0 | onlyCardBuffs)
        {
            m_BuffSimple.SetActive(false);
            return;
        }
        List<string> list = Buffs.Keys.ToList<string>();
        // Scans the remaining keys from last to first and shows the first _simple translation it
        // finds. If none has one, the badge keeps its current text.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            string simpleKey = list[i] + "_simple";
            string trans = Core.GetTrans(simpleKey, Buffs[list[i]]);
            if (trans != simpleKey)
            {
                m_BuffSimple.SetActive(true);
                m_BuffSimpleText.text = trans;
                return;
            }
        }
    }

    /// <summary>
    /// The suit comes from Room.OverrideCardSuit on a hidden temporary Card, so effects that change
    /// suits are applied. Clubs and spades give black, hearts and diamonds give red, and any other
    /// suit gives none.
    /// </summary>
    public string GetColor(CardInfo card)
    {
        Card card2 = Cache.Instance.Create(card, null);
        card2.gameObject.SetActive(false);
        Suit suit = Room.Instance.OverrideCardSuit(this, card2);
        string result = "none";
        if (suit == Suit.Club || suit == Suit.Spade)
        {
            result = "black";
        }
        if (suit == Suit.Heart || suit == Suit.Diamond)
        {
            result = "red";
        }
        Cache.Instance.Destroy(card2);
        return result;
    }

    /// <summary>
    /// Returns null, not an empty list, when the buff is absent.
    /// </summary>
    public List<int> GetBuff(string buff)
    {
        List<int> result;
        if (Buffs.TryGetValue(buff, out result))
        {
            return result;
        }
        return null;
    }

    /// <summary>
    /// The HP change, sound and centred small heal effect all start in this call; the HP value is
    /// set at once through _Heal.
    /// </summary>
    public void Heal(int afterHP)
    {
        StartCoroutine(Core.PlaySE("effect/heal", true));
        StartCoroutine(_Heal(afterHP));
        PlayAnim(AnimType.Heal, true, true, false);
    }

    public bool IsTurnOver
    {
        get
        {
            return m_Turnover.activeSelf;
        }
    }

    /// <summary>
    /// True when some card whose id is in the comma-separated filter could move between the two
    /// players. That means an equip card going to the other player's empty matching slot, in either
    /// direction, or a judge card going to a player with no judge card of the same converted name.
    /// Never true with oneself as target.
    /// </summary>
    public bool CanMoveCard(Player target, string filter)
    {
        if (target == this)
        {
            return false;
        }
        string[] ids = filter.Split(',', StringSplitOptions.None);
        // Runs over five slots, matching the five entries Awake adds to EquipCard.
        for (int i = 0; i < 5; i++)
        {
            if (EquipCard[i] != null && target.HasEquipSlot(EquipSlot[i], true))
            {
                string id = EquipCard[i].Id.ToString();
                for (int j = 0; j < ids.Length; j++)
                {
                    if (ids[j] == id)
                    {
                        return true;
                    }
                }
            }
        }
        for (int k = 0; k < 5; k++)
        {
            if (target.EquipCard[k] != null && HasEquipSlot(target.EquipSlot[k], true))
            {
                string id = target.EquipCard[k].Id.ToString();
                for (int j = 0; j < ids.Length; j++)
                {
                    if (ids[j] == id)
                    {
                        return true;
                    }
                }
            }
        }
        foreach (CardInfo card in JudgeCard)
        {
            if (Core.GetIndex<CardInfo>(target.JudgeCard, (CardInfo c) => c.ConvertName == card.ConvertName) < 0 && ids.Contains(card.Id.ToString()))
            {
                return true;
            }
        }
        foreach (CardInfo card in target.JudgeCard)
        {
            if (Core.GetIndex<CardInfo>(JudgeCard, (CardInfo c) => c.ConvertName == card.ConvertName) < 0 && ids.Contains(card.Id.ToString()))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Updates HP and plays feedback according to how much was lost and the damage nature.
    /// </summary>
    public void Hurt(int afterHP, bool isLose, Nature nature)
    {
        // Damage is read before _Hurt starts, because StartCoroutine runs the routine up to its
        // first yield and HP already holds the new value after that call. For example, HP 4 going
        // to 1 is damage 3.
        int damage = HP - afterHP;
        bool bonus = HP - afterHP > 1;
        StartCoroutine(_Hurt(afterHP));
        // Health loss plays only its sound, with no hit animation and no screen effect.
        if (isLose)
        {
            StartCoroutine(Core.PlaySE("effect/losehp", true));
            return;
        }
        // Damage above 1 uses the heavy sound and animation for the nature. Exactly 3 adds one
        // screen-wide effect on SystemGame's main skeleton, and more than 3 adds another: HP 5
        // going to 0 is damage 5 and takes the second.
        if (bonus)
        {
            switch (nature)
            {
                case Nature.None:
                    StartCoroutine(Core.PlaySE("effect/hurt2", true));
                    PlayAnim(AnimType.BonusDamage, true, false, false);
                    break;
                case Nature.Thunder:
                    StartCoroutine(Core.PlaySE("effect/hthunder2", true));
                    PlayAnim(AnimType.BonusThunder, true, false, false);
                    break;
                case Nature.Fire:
                    StartCoroutine(Core.PlaySE("effect/hfire2", true));
                    PlayAnim(AnimType.BonusFire, true, false, false);
                    break;
            }
            if (damage == 3)
            {
                SkeletonGraphic skeleton = SystemGame.Instance.m_SkAnimMain;
                StartCoroutine(Core.PlaySE("effect/diankuang", true));
                SystemGame.Instance.PlayAnim(AnimType.DianKuang, skeleton, false);
                return;
            }
            if (damage > 3)
            {
                SkeletonGraphic skeleton = SystemGame.Instance.m_SkAnimMain;
                StartCoroutine(Core.PlaySE("effect/wushuang", true));
                SystemGame.Instance.PlayAnim(AnimType.WuShuang, skeleton, false);
                return;
            }
        }
        else
        {
            switch (nature)
            {
                case Nature.None:
                    StartCoroutine(Core.PlaySE("effect/hurt", true));
                    PlayAnim(AnimType.Damage, true, false, false);
                    return;
                case Nature.Thunder:
                    StartCoroutine(Core.PlaySE("effect/hthunder", true));
                    PlayAnim(AnimType.DamageThunder, true, false, false);
                    return;
                case Nature.Fire:
                    StartCoroutine(Core.PlaySE("effect/hfire", true));
                    PlayAnim(AnimType.DamageFire, true, false, false);
                    return;
                default:
                    return;
            }
        }
    }

    public void SetIdentity(string iden, bool clear = true)
    {
        // An Iden child is created on first use. Each call sets its size to 60 by 70, places it at
        // a fixed spot on the panel and sets the sprite from the iden name.
        Transform transform = base.transform.Find("Iden");
        if (transform == null)
        {
            GameObject gameObject = new GameObject("Iden");
            gameObject.AddComponent<RectTransform>();
            transform = gameObject.transform;
            transform.SetParent(base.transform);
            transform.localScale = Vector3.one;
            gameObject.AddComponent<Image>();
        }
        Image image = transform.GetComponent<Image>();
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(60f, 70f);
        transform.localPosition = new Vector2(103f, 86f);
        image.sprite = GaldeTro.Asset.GetAsset<Sprite>("img/player/i" + iden);
        // The none icon attaches an Iden component that points back to this player. Other icons,
        // when clear is set, remove that component if it is there.
        if (iden == "none")
        {
            transform.gameObject.AddComponent<Iden>().Player = this;
            return;
        }
        if (clear)
        {
            Iden attached = transform.GetComponent<Iden>();
            if (attached != null)
            {
                UnityEngine.Object.Destroy(attached);
                return;
            }
        }
    }

    /// <summary>
    /// Collects the slot objects by child name, five gems, five equip and five disabled-equip
    /// slots, plus four judge images, and fills EquipCard with five nulls.
    /// </summary>
    private void Awake()
    {
        for (int i = 1; i < 6; i++)
        {
            hpList.Add(m_HpList.transform.Find("hp" + i.ToString()).gameObject);
        }
        for (int j = 0; j < 5; j++)
        {
            EquipCard.Add(null);
            Equip.Add(m_EquipList.Find((j + 1).ToString()).gameObject);
            DEquip.Add(m_DEquipList.Find((j + 1).ToString()).gameObject);
        }
        for (int k = 0; k < 4; k++)
        {
            Judge[k] = m_JudgeList.Find((k + 1).ToString()).GetComponent<Image>();
        }
        // The static judge sprites are loaded only when they are still null, which happens on the
        // first panel to wake.
        if (le == null)
        {
            le = GaldeTro.Asset.GetAsset<Sprite>("img/player/lebu");
            bing = GaldeTro.Asset.GetAsset<Sprite>("img/player/bingliang");
            dian = GaldeTro.Asset.GetAsset<Sprite>("img/player/shandian");
            fei = GaldeTro.Asset.GetAsset<Sprite>("img/player/fei");
        }
    }

    public void SetMask(bool active)
    {
        m_Mask.SetActive(active);
    }

    /// <summary>
    /// Sets up the skill-word labels in game only, so WordList stays empty on menu screens.
    /// </summary>
    private void Start()
    {
        if (GameManager.status < 500)
        {
            return;
        }
        for (int i = 0; i < 4; i++)
        {
            WordList.Add(m_SkillWord.GetChild(i).GetComponent<TextMeshProUGUI>());
            WordAnim.Add(null);
        }
        // The local player's panel returns before the z-reset hook, and PlayAnim sends its
        // non-centred effects to SystemGame's skeleton.
        if (SeatId == Room.Instance.SeatId)
        {
            return;
        }
        // After each animation completes, the main skeleton is moved to world z -10 with x and y
        // kept.
        m_Anim.AnimationState.Complete += delegate (Spine.TrackEntry trackEntry)
        {
            Vector3 position = m_Anim.transform.position;
            m_Anim.transform.position = new Vector3(position.x, position.y, -10f);
        };
    }

    public void AddCardMark(int id, string mark)
    {
        // A mark starting with -- removes the mark named by the rest, so --abc removes abc.
        if (mark.StartsWith("--"))
        {
            RemoveCardMark(id, mark.Substring(2));
            return;
        }
        List<CardInfo> list;
        CardInfo cardInfo = GetCardInfo(id, out list);
        // When the card is in none of this player's zones, only the local client acts: it adds the
        // mark to the matching on-screen card's Info, if such a card exists.
        if (cardInfo == null)
        {
            if (Room.Instance.SeatId != SeatId)
            {
                return;
            }
            int index = Core.GetIndex<Card>(CardManager.Instance.list, (Card card) => card.Id == id);
            if (index < 0)
            {
                return;
            }
            Card card2 = CardManager.Instance.list[index];
            card2.Info.AddMark(mark);
            // Only marks with a translation are shown on the card badge. Others are stored without
            // any visible change.
            string trans = Core.GetTrans(mark);
            if (trans != mark)
            {
                card2.m_Mark.SetActive(true);
                card2.m_MarkText.text = trans;
            }
        }
        else
        {
            cardInfo.AddMark(mark);
            if (Room.Instance.SeatId != SeatId)
            {
                return;
            }
            int index = Core.GetIndex<Card>(CardManager.Instance.list, (Card card) => card.Id == id);
            if (index < 0)
            {
                return;
            }
            Card card3 = CardManager.Instance.list[index];
            string trans = Core.GetTrans(mark);
            if (trans != mark)
            {
                card3.m_Mark.SetActive(true);
                card3.m_MarkText.text = trans;
                return;
            }
        }
    }

    /// <summary>
    /// Removes the mark from the card's data on every client. Only the local player's client then
    /// updates the card object's badge.
    /// </summary>
    public void RemoveCardMark(int id, string mark)
    {
        List<CardInfo> list;
        CardInfo cardInfo = GetCardInfo(id, out list);
        if (cardInfo == null)
        {
            return;
        }
        cardInfo.RemoveMark(mark);
        if (Room.Instance.SeatId != SeatId)
        {
            return;
        }
        int index = Core.GetIndex<Card>(CardManager.Instance.list, (Card card) => card.Id == id);
        if (index < 0)
        {
            return;
        }
        Card card2 = CardManager.Instance.list[index];
        bool found = false;
        // The badge shows the newest remaining mark that has a translation, scanning Marks from
        // the end. If there is none, the badge is hidden.
        for (int i = cardInfo.Marks.Count - 1; i >= 0; i--)
        {
            string trans = Core.GetTrans(cardInfo.Marks[i]);
            if (trans != cardInfo.Marks[i])
            {
                card2.m_MarkText.text = trans;
                found = true;
                break;
            }
        }
        if (!found)
        {
            card2.m_Mark.SetActive(false);
        }
    }

    public Hero GetHero()
    {
        if (herocache == null)
        {
            herocache = Core.GetHero(Hero);
        }
        return herocache;
    }

    /// <summary>
    /// Plays the voice line for a skill or card and then shows the skill name as a character
    /// animation on the panel.
    /// </summary>
    public void DoSkill(string name, string audio)
    {
        // data is the SkillList entry's data value as text, with "0" changed to empty, and it
        // becomes the folder suffix: 0 gives skill/ and 2 gives skill2/. Names not in SkillList
        // also get an empty suffix.
        string data = string.Empty;
        if (SkillManager.Instance.SkillList.ContainsKey(name))
        {
            data = SkillManager.Instance.SkillList[name].data.ToString();
        }
        if (data == "0")
        {
            data = string.Empty;
        }
        // An explicit audio name plays that file directly. Shared skins go through
        // HeroManager.PlayShareSkill, convertible and above-100 skins use skin folders, and the
        // rest use the skill folder.
        if (audio != null)
        {
            if (Skin > 1000)
            {
                StartCoroutine(HeroManager.Instance.PlayShareSkill(name, Skin, audio, "skill" + data + "/" + audio, false));
            }
            else if (Core.IsConvertSkin(Skin))
            {
                StartCoroutine(
                    Core.PlaySE(
                        $"skin{data}/{Core.ConvertSkinIndex(Skin)}/{audio}_{Core.ConvertSkinIndex(Skin)}",
                        true
                    )
                );
            }
            else if (Skin > 100)
            {
                StartCoroutine(
                    Core.PlaySE(
                        $"skin{data}/{Skin}/{audio}_{Skin}",
                        true
                    )
                );
            }
            else
            {
                StartCoroutine(Core.PlaySE("skill" + data + "/" + audio, true));
            }
        }
        else if (CardManager.Instance.GameCardList.ContainsKey(name))
        {
            // Card names play their first line from skill/, whatever the data value or skin.
            StartCoroutine(Core.PlaySE("skill/" + name + "1", true));
        }
        else if (SkillManager.Instance.SkillList.ContainsKey(name))
        {
            // Random.Range with ints leaves out the upper bound, so line runs from 0 to
            // skill.audio minus 1 and the file suffix from 1 to skill.audio. With audio 2 the
            // suffix is 1 or 2.
            Skill skill = Core.GetSkill(name);
            int line = UnityEngine.Random.Range(0, skill.audio);
            // Heroes listed in audioother have their own lines, with the hero key in front of the
            // skill name. The skin branches below mirror the generic ones.
            if (skill.audioother != null && skill.audioother.Contains(Hero))
            {
                if (Skin > 1000)
                {
                    StartCoroutine(
                        HeroManager.Instance.PlayShareSkill(
                            name,
                            Skin,
                            $"{Hero}_{name}{line + 1}",
                            $"skill{data}/{Hero}_{name}{line + 1}",
                            true
                        )
                    );
                }
                else if (Core.IsConvertSkin(Skin))
                {
                    StartCoroutine(
                        Core.PlaySE(
                            $"skin{data}/{Core.ConvertSkinIndex(Skin)}/{Hero}_{name}{line + 1}_{Core.ConvertSkinIndex(Skin)}",
                            true
                        )
                    );
                }
                else if (Skin > 100)
                {
                    StartCoroutine(
                        Core.PlaySE(
                            $"skin{data}/{Skin}/{Hero}_{name}{line + 1}_{Skin}",
                            true
                        )
                    );
                }
                else
                {
                    StartCoroutine(
                        Core.PlaySE(
                            $"skill{data}/{Hero}_{name}{line + 1}",
                            true
                        )
                    );
                }
            }
            else if (Skin > 1000)
            {
                StartCoroutine(
                    HeroManager.Instance.PlayShareSkill(
                        name,
                        Skin,
                        $"{name}{line + 1}",
                        $"skill{data}/{name}{line + 1}",
                        false
                    )
                );
            }
            else if (Core.IsConvertSkin(Skin))
            {
                StartCoroutine(
                    Core.PlaySE(
                        $"skin{data}/{Core.ConvertSkinIndex(Skin)}/{name}{line + 1}_{Core.ConvertSkinIndex(Skin)}",
                        true
                    )
                );
            }
            else if (Skin > 100)
            {
                StartCoroutine(
                    Core.PlaySE(
                        $"skin{data}/{Skin}/{name}{line + 1}_{Skin}",
                        true
                    )
                );
            }
            else
            {
                StartCoroutine(
                    Core.PlaySE(
                        $"skill{data}/{name}{line + 1}",
                        true
                    )
                );
            }
        }
        else
        {
            // Names that are neither cards nor in SkillList choose between two lines, suffix 1 or
            // 2, using the same skin branches.
            int line = UnityEngine.Random.Range(0, 2);
            if (Skin > 1000)
            {
                StartCoroutine(
                    HeroManager.Instance.PlayShareSkill(
                        name,
                        Skin,
                        $"{name}{line + 1}",
                        $"skill{data}/{name}{line + 1}",
                        false
                    )
                );
            }
            else if (Core.IsConvertSkin(Skin))
            {
                StartCoroutine(
                    Core.PlaySE(
                        $"skin{data}/{Core.ConvertSkinIndex(Skin)}/{name}{line + 1}_{Core.ConvertSkinIndex(Skin)}",
                        true
                    )
                );
            }
            else if (Skin > 100)
            {
                StartCoroutine(
                    Core.PlaySE(
                        $"skin{data}/{Skin}/{name}{line + 1}_{Skin}",
                        true
                    )
                );
            }
            else
            {
                StartCoroutine(
                    Core.PlaySE(
                        $"skill{data}/{name}{line + 1}",
                        true
                    )
                );
            }
        }
        // Several long translated equipment names are shortened to two to four characters, so they
        // qualify for the word animation below.
        string skillName = Core.GetTrans(name);
        if (skillName == "青龙偃月刀")
        {
            skillName = "青龙刀";
        }
        else if (skillName == "雌雄双股剑")
        {
            skillName = "雌雄剑";
        }
        else if (skillName == "三尖两刃刀")
        {
            skillName = "三尖刀";
        }
        else if (skillName == "霹雳投石车")
        {
            skillName = "霹雳车";
        }
        else if (skillName == "元戎精械弩")
        {
            skillName = "精械弩";
        }
        else if (skillName == "照月狮子盔")
        {
            skillName = "照月狮子";
        }
        else if (skillName == "桐油百韧甲")
        {
            skillName = "百韧甲";
        }
        else if (skillName == "先天八卦阵")
        {
            skillName = "先天八卦";
        }
        else if (skillName == "仁王金刚盾")
        {
            skillName = "金刚盾";
        }
        // Only names of 2 to 4 characters animate. Running word animations are stopped and their
        // labels hidden first, and the backdrop starts at half alpha.
        if (skillName.Length <= 4 && skillName.Length >= 2)
        {
            for (int i = 0; i < 4; i++)
            {
                if (WordAnim[i] != null)
                {
                    StopCoroutine(WordAnim[i]);
                    WordList[i].gameObject.SetActive(false);
                }
            }
            m_SkillWordBack.color = new Color(m_SkillWordBack.color.r, m_SkillWordBack.color.g, m_SkillWordBack.color.b, 0.5f);
            for (int i = 0; i < skillName.Length; i++)
            {
                WordList[i].text = skillName[i].ToString();
                WordList[i].gameObject.SetActive(true);
                WordList[i].color = new Color(WordList[i].color.r, WordList[i].color.g, WordList[i].color.b, 1f);
            }
            // Two characters sit left and right, three form a triangle, and four form a square.
            // Each label starts 80 across and 60 up or down and flies toward a point closer to the
            // centre.
            if (skillName.Length == 2)
            {
                WordList[0].transform.localPosition = new Vector2(-80f, 0f);
                WordList[1].transform.localPosition = new Vector2(80f, 0f);
                WordAnim[0] = StartCoroutine(_DoSkill(0, new Vector2(-30f, 0f)));
                WordAnim[1] = StartCoroutine(_DoSkill(1, new Vector2(30f, 0f)));
                return;
            }
            if (skillName.Length == 3)
            {
                WordList[0].transform.localPosition = new Vector2(-80f, 60f);
                WordList[1].transform.localPosition = new Vector2(80f, 60f);
                WordList[2].transform.localPosition = new Vector2(0f, -60f);
                WordAnim[0] = StartCoroutine(_DoSkill(0, new Vector2(-30f, 20f)));
                WordAnim[1] = StartCoroutine(_DoSkill(1, new Vector2(30f, 20f)));
                WordAnim[2] = StartCoroutine(_DoSkill(2, new Vector2(0f, -25f)));
                return;
            }
            if (skillName.Length == 4)
            {
                WordList[0].transform.localPosition = new Vector2(-80f, 60f);
                WordList[1].transform.localPosition = new Vector2(80f, 60f);
                WordList[2].transform.localPosition = new Vector2(-80f, -60f);
                WordList[3].transform.localPosition = new Vector2(80f, -60f);
                WordAnim[0] = StartCoroutine(_DoSkill(0, new Vector2(-30f, 20f)));
                WordAnim[1] = StartCoroutine(_DoSkill(1, new Vector2(30f, 20f)));
                WordAnim[2] = StartCoroutine(_DoSkill(2, new Vector2(-30f, -25f)));
                WordAnim[3] = StartCoroutine(_DoSkill(3, new Vector2(30f, -25f)));
            }
        }
    }

    /// <summary>
    /// Moves one label for 0.3 seconds, holds on Config.wait_0_5s, then fades it over 0.3 seconds.
    /// The backdrop alpha is time/0.6, which starts at 0.5 to match DoSkill and falls to 0. Every
    /// label's routine writes the same values.
    /// </summary>
    private IEnumerator _DoSkill(int index, Vector2 target)
    {
        TextMeshProUGUI word = WordList[index];
        yield return StartCoroutine(Core.TransformAnim(word.transform, target, 0.3f));
        yield return Config.wait_0_5s;
        for (float time = 0.3f; time > 0f; time -= Time.deltaTime)
        {
            word.color = new Color(word.color.r, word.color.g, word.color.b, time / 0.3f);
            m_SkillWordBack.color = new Color(m_SkillWordBack.color.r, m_SkillWordBack.color.g, m_SkillWordBack.color.b, time / 0.6f);
            yield return null;
        }
        WordList[index].gameObject.SetActive(false);
        m_SkillWordBack.color = new Color(m_SkillWordBack.color.r, m_SkillWordBack.color.g, m_SkillWordBack.color.b, 0f);
        yield break;
    }

    /// <summary>
    /// Picks the small or main skeleton and sets its height: 0 when centred, -173 otherwise.
    /// </summary>
    public void PlayAnim(AnimType type, bool center = false, bool small = false, bool loop = false)
    {
        SkeletonGraphic skeletonGraphic = small ? m_SmallAnim : m_Anim;
        if (center)
        {
            skeletonGraphic.transform.localPosition = new Vector3(skeletonGraphic.transform.localPosition.x, 0f, skeletonGraphic.transform.localPosition.z);
        }
        else
        {
            skeletonGraphic.transform.localPosition = new Vector3(skeletonGraphic.transform.localPosition.x, -173f, skeletonGraphic.transform.localPosition.z);
        }
        // The local player's non-centred effects play on SystemGame's shared skeleton. Every other
        // case uses this panel's skeleton.
        if (SeatId == Room.Instance.SeatId && !center)
        {
            SystemGame.Instance.PlayAnim(type, SystemGame.Instance.m_SkAnim, loop);
            return;
        }
        SystemGame.Instance.PlayAnim(type, skeletonGraphic, loop);
    }

    /// <summary>
    /// Moves a card from target's zones into this player's hand and animates it according to who is
    /// local. Returns after one frame at most.
    /// </summary>
    public IEnumerator Gain(Player target, int id, bool anim, bool visual, bool onlyAnim = false)
    {
        List<CardInfo> list;
        CardInfo cardInfo = target.GetCardInfo(id, out list);
        // The card is removed from target's zone first. For equipment, RemoveEquipCard leaves the
        // card in EquipCard, so the loop below clears the slot.
        if (cardInfo != null)
        {
            if (list == target.EquipCard)
            {
                target.RemoveEquipCard(id);
                for (int i = 0; i < target.EquipCard.Count; i++)
                {
                    if (target.EquipCard[i] != null && target.EquipCard[i].Id == id)
                    {
                        target.EquipCard[i] = null;
                    }
                }
            }
            else if (list == target.JudgeCard)
            {
                target.RemoveJudgeCard(id);
            }
            else
            {
                list.Remove(cardInfo);
            }
            // With onlyAnim set, the draw motion plays for this player without adding the card to
            // HandCard.
            if (onlyAnim)
            {
                CardManager.Instance.OtherDraw(this, target.transform.localPosition, true);

            }
            else
            {
                HandCard.Add(cardInfo);
                if (SeatId == Room.Instance.SeatId)
                {
                    // When the local player takes from their own hand, the card object moves to
                    // the end of the hand row instead of being animated as a draw.
                    if (target == this && list == HandCard)
                    {
                        int index = Core.GetIndex<Card>(CardManager.Instance.list, (Card card) => card.Id == id);
                        if (index >= 0)
                        {
                            CardManager.Instance.CardSwap(index, CardManager.Instance.list.Count - 1);
                            CardManager.Instance.SetCardList();
                        }
                    }
                    else if (anim)
                    {
                        // Cards past CardCount are the ones not yet on screen. With CardCount 3
                        // and four cards in hand, HandCard[3] is drawn, and then CardCount catches
                        // up.
                        List<CardInfo> newCards = new List<CardInfo>();
                        for (int i = this.CardCount; i < this.HandCard.Count; i++)
                        {
                            newCards.Add(this.HandCard[i]);
                        }
                        CardManager.Instance.DrawCard(newCards.ToArray(), true);
                        this.CardCount = this.HandCard.Count;
                        target.CardCount = target.HandCard.Count;
                        if (Room.Instance.IsTeamVisual(target.SeatId))
                        {
                            ExtraInfoWindow.Instance.UpdateInfo(target.SeatId, "hand");
                        }
                        yield return null;
                    }
                }
                else if (anim)
                {
                    Card card2;
                    // When another player takes from the local player, each local card object
                    // flies from the hand to the taker and is cleared. A card not found on screen
                    // gets a temporary copy that starts at the target's panel.
                    if (target == Room.Instance.Self)
                    {
                        int i = CardCount;
                        while (i < HandCard.Count)
                        {
                            // The lambda reads i while GetIndex runs, in the same iteration, so it
                            // matches the current hand entry.
                            int index = Core.GetIndex<Card>(CardManager.Instance.list, (Card card) => card.Id == HandCard[i].Id);
                            if (index >= 0)
                            {
                                card2 = CardManager.Instance.list[index];
                                card2.Status = CardStatus.Process;
                                card2.transform.SetParent(CardManager.Instance.m_CardList);
                                CardManager.Instance.ListRemove(index);
                                StartCoroutine(CardManager.Instance.CardAnim(card2, this.transform.localPosition));
                                StartCoroutine(CardManager.Instance.ClearDraw(card2));
                            }
                            else
                            {
                                card2 = Cache.Instance.Create(cardInfo, CardManager.Instance.m_CardList);
                                card2.Status = CardStatus.Process;
                                card2.transform.localPosition = target.transform.localPosition;
                                StartCoroutine(CardManager.Instance.CardAnim(card2, transform.localPosition));
                                StartCoroutine(CardManager.Instance.ClearDraw(card2));
                            }
                            i++;
                        }
                    }
                    else
                    {
                        // Between two other players, the card is shown face up if visual is set or
                        // if either seat is team-visible.
                        CardManager.Instance.OtherDraw(this, target.transform.localPosition, visual || Room.Instance.IsTeamVisual(SeatId) || Room.Instance.IsTeamVisual(target.SeatId));
                        if (Room.Instance.IsTeamVisual(target.SeatId))
                        {
                            ExtraInfoWindow.Instance.UpdateInfo(target.SeatId, "hand");
                        }
                    }
                    CardCount = HandCard.Count;
                    target.CardCount = target.HandCard.Count;
                    if (Room.Instance.IsTeamVisual(SeatId))
                    {
                        ExtraInfoWindow.Instance.UpdateInfo(SeatId, "hand");
                    }
                }
            }
        }
        yield break;
    }

    /// <summary>
    /// Returns the seat before this one, wrapping seat 1 to PlayerNum (with 5 players, seat 1 gives
    /// 5). Players who are out are skipped by asking them for their own Previous. Returns null when
    /// that walk comes back to this player.
    /// </summary>
    public Player Previous()
    {
        Player player = Room.Instance.PlayerList[(SeatId - 1 == 0) ? Room.Instance.PlayerNum : (SeatId - 1)];
        if (player.IsIn)
        {
            return player;
        }
        if (player.Previous() != this)
        {
            return player.Previous();
        }
        return null;
    }

    /// <summary>
    /// Returns the seat after this one, wrapping PlayerNum to 1, and skips players who are out the
    /// same way as Previous. Returns null when the walk comes back to this player.
    /// </summary>
    public Player Next()
    {
        Player player = Room.Instance.PlayerList[(SeatId + 1 > Room.Instance.PlayerNum) ? 1 : (SeatId + 1)];
        if (player.IsIn)
        {
            return player;
        }
        if (player.Next() != this)
        {
            return player.Next();
        }
        return null;
    }

    /// <summary>
    /// Adds the card to the hand at once; anim controls only the visuals and the CardCount
    /// catch-up.
    /// </summary>
    public IEnumerator Draw(CardInfo card, bool anim, bool visual)
    {
        HandCard.Add(card);
        if (SeatId == Room.Instance.SeatId)
        {
            if (anim)
            {
                List<CardInfo> list = new List<CardInfo>();
                for (int i = this.CardCount; i < this.HandCard.Count; i++)
                {
                    list.Add(this.HandCard[i]);
                }
                CardManager.Instance.DrawCard(list.ToArray(), true);
                this.CardCount = this.HandCard.Count;
                yield return null;
            }
        }
        else if (anim)
        {
            // DrawMode is read before OtherDraw runs. The team-visible hand window is refreshed
            // here only in mode 0.
            short drawMode = CardManager.Instance.DrawMode;
            CardManager.Instance.OtherDraw(this, null, visual || Room.Instance.IsTeamVisual(SeatId));
            this.CardCount = this.HandCard.Count;
            if (drawMode == 0 && Room.Instance.IsTeamVisual(SeatId))
            {
                ExtraInfoWindow.Instance.UpdateInfo(SeatId, "hand");
            }
        }
    }

    public void ProcessCard(int id, bool rbs = true, int mode = 0, string convert = null)
    {
        int index = Core.GetIndex<CardInfo>(HandCard, (CardInfo card) => card.Id == id);
        // Modes -1 and -9 play a use effect for the converted card name before the card is
        // handled. Other names play none.
        if (mode == -1 || mode == -9)
        {
            switch (convert)
            {
                case "sha":
                case "cisha":
                    PlayAnim(AnimType.Sha, false, false, false);
                    break;
                case "shan":
                    PlayAnim(AnimType.Shan, false, false, false);
                    break;
                case "huosha":
                    PlayAnim(AnimType.HuoSha, false, false, false);
                    break;
                case "leisha":
                    PlayAnim(AnimType.LeiSha, false, false, false);
                    break;
                case "tao":
                    PlayAnim(AnimType.Tao, false, false, false);
                    break;
            }
        }
        // A card that is not in HandCard is handled by CardManager.OtherRemove alone, and the hand
        // is left unchanged.
        if (index == -1)
        {
            CardManager.Instance.OtherRemove(this, id, mode, convert);
            return;
        }
        HandCard[index].Marks.Clear();
        // When rbs is set, the card leaves the hand and CardCount goes down by one. Without it,
        // the card stays in HandCard and only the display is updated through CardManager.
        if (rbs)
        {
            CardCount--;
            if (SeatId == Room.Instance.SeatId)
            {
                CardManager.Instance.RemoveCard(id, true, mode, convert);
            }
            else
            {
                CardManager.Instance.OtherRemove(this, id, mode, convert);
            }
            HandCard[index].ClearState();
            HandCard.RemoveAt(index);
            if (Room.Instance.IsTeamVisual(SeatId))
            {
                ExtraInfoWindow.Instance.UpdateInfo(SeatId, "hand");
            }
            ExtraInfoWindow.Instance.UpdateInfo(SeatId, "vhand");
            return;
        }
        if (SeatId == Room.Instance.SeatId)
        {
            CardManager.Instance.RemoveCard(id, false, mode, convert);
            return;
        }
        CardManager.Instance.OtherRemove(this, id, mode, convert);
    }

    public Suit GetSuit(CardInfo info)
    {
        Card card = Cache.Instance.Create(info, CardManager.Instance.m_CardList);
        card.gameObject.SetActive(false);
        Suit result = Room.Instance.OverrideCardSuit(this, card);
        Cache.Instance.Destroy(card);
        return result;
    }

    /// <summary>
    /// MaxHP must come before HP, because the HP setter colours gems against MaxHP and the MaxHP
    /// setter clamps HP. Hero comes last.
    /// </summary>
    public void SetHero(string hero)
    {
        Dictionary<string, Hero> heroList = HeroManager.Instance.HeroList;
        Group = heroList[hero].Group;
        MaxHP = heroList[hero].MaxHP;
        HP = heroList[hero].HP;
        DEF = heroList[hero].DEF;
        Hero = hero;
    }

    /// <summary>
    /// Discards without animation. A hand card is cleared, removed and its local object destroyed.
    /// Otherwise an equip card with that id has its slot emptied.
    /// </summary>
    public void LoseCard(int id)
    {
        int index = Core.GetIndex<CardInfo>(HandCard, (CardInfo card) => card.Id == id);
        if (index >= 0)
        {
            CardCount--;
            HandCard[index].ClearState();
            HandCard.RemoveAt(index);
            if (SeatId == Room.Instance.SeatId)
            {
                index = Core.GetIndex<Card>(CardManager.Instance.list, (Card card) => card.Id == id);
                if (index >= 0)
                {
                    Cache.Instance.Destroy(CardManager.Instance.list[index]);
                    CardManager.Instance.ListRemove(index);
                }
            }
            if (Room.Instance.IsTeamVisual(SeatId))
            {
                ExtraInfoWindow.Instance.UpdateInfo(SeatId, "hand");
            }
            ExtraInfoWindow.Instance.UpdateInfo(SeatId, "vhand");
            return;
        }
        index = Core.GetIndex<CardInfo>(EquipCard, (CardInfo card) => card != null && card.Id == id);
        if (index >= 0)
        {
            EquipCard[index] = null;
            ExtraInfoWindow.Instance.UpdateInfo(SeatId, "equip");
        }
    }

    /// <summary>
    /// Marks the listed cards in target's hand as visible to this player's OriginSeat. On the local
    /// player's client, a vhand window for the target is created once and then refreshed.
    /// </summary>
    public void SetVisualCard(Player target, List<int> ids)
    {
        foreach (CardInfo cardInfo in target.HandCard)
        {
            if (ids.Contains(cardInfo.Id))
            {
                cardInfo.SetState((short)OriginSeat, 0, true);
            }
        }
        if (Room.Instance.Self == this)
        {
            if (!ExtraInfoWindow.Instance.Cache[target.SeatId].Any((ExtraWdBase wd) => wd.Name == "vhand"))
            {
                ExtraInfoWindow.Instance.AddInfo(target.SeatId, "vhand", target.HandCard, true);
            }
            ExtraInfoWindow.Instance.UpdateInfo(target.SeatId, "vhand");
        }
    }

    /// <summary>
    /// Handles a click in three modes, checked in this order: map choice, hero choice, then target
    /// selection, which toggles IsSelect when the player is Selectable and Actionable.
    /// </summary>
    public void OnClick()
    {
        if (MapChoose)
        {
            foreach (Player player in SingleManager.Instance.SingleReference.HeroList)
            {
                if (player.m_Select.activeSelf)
                {
                    player.m_Select.SetActive(false);
                }
            }
            m_Select.SetActive(true);
            SingleManager.Instance.Hero = Hero;
            return;
        }
        if (ChooseHero)
        {
            // A tip that already marks the hero as preselected or chosen blocks re-picking it.
            string text = m_ChooseHeroTipText.text;
            if (text.IndexOf("预选") >= 0 || text.IndexOf("已选") >= 0)
            {
                return;
            }
            bool inOtherList = false;
            foreach (Player player in SystemGame.Instance.Reference.HeroMeList)
            {
                if (player.m_Select.activeSelf)
                {
                    player.m_Select.SetActive(false);
                }
            }
            if (SystemGame.Instance.Reference.HeroOtherList != null)
            {
                foreach (Player player in SystemGame.Instance.Reference.HeroOtherList)
                {
                    if (player == this)
                    {
                        inOtherList = true;
                    }
                    if (player.m_Select.activeSelf)
                    {
                        player.m_Select.SetActive(false);
                    }
                }
            }
            m_Select.SetActive(true);
            Room.Instance.ChooseHero = Hero;
            // inOtherList is true when this hero is in the other list. Prepare is enabled for heroes
            // not in that list, help for heroes in it, and both in share mode.
            SystemGame.Instance.Reference.ChooseHeroPrepareButton.interactable = (!inOtherList || Room.Instance.ChooseShare);
            SystemGame.Instance.Reference.ChooseHeroHelpButton.interactable = (inOtherList || Room.Instance.ChooseShare);
            return;
        }
        if (!Selectable || !Actionable)
        {
            return;
        }
        if (IsSelect)
        {
            IsSelect = false;
            return;
        }
        IsSelect = true;
    }

    /// <summary>
    /// Null or empty hides the tip and clears its text. Any other string shows it.
    /// </summary>
    public void SetChooseTip(string tip)
    {
        if (tip == "" || tip == null)
        {
            m_ChooseHeroTip.SetActive(false);
            m_ChooseHeroTipText.text = string.Empty;
            return;
        }
        m_ChooseHeroTip.SetActive(true);
        m_ChooseHeroTipText.text = tip;
    }

    /// <summary>
    /// region letters pick the zones: h for hand, e for equipment with empty slots skipped, j for
    /// judge. "he" searches the hand, then equipment, and stops at the first match.
    /// </summary>
    public bool HasCard(ACardInfoFilter filter, string region = "h")
    {
        if (region.Contains('h'))
        {
            foreach (CardInfo cardInfo in HandCard)
            {
                if (filter(cardInfo))
                {
                    return true;
                }
            }
        }
        if (region.Contains('e'))
        {
            foreach (CardInfo cardInfo in EquipCard)
            {
                if (cardInfo != null && filter(cardInfo))
                {
                    return true;
                }
            }
        }
        if (region.Contains('j'))
        {
            foreach (CardInfo cardInfo in JudgeCard)
            {
                if (filter(cardInfo))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Disabling shows the fei icon on the first judge image. Enabling hides that image.
    /// </summary>
    public bool JudgeEnable
    {
        get
        {
            return judgeEnable;
        }
        set
        {
            judgeEnable = value;
            if (!judgeEnable)
            {
                SetJudgeImage(Judge[0], "fei");
                Judge[0].gameObject.SetActive(true);
                return;
            }
            Judge[0].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets an icon and tint for known judge names; unknown names leave the image as it was.
    /// </summary>
    private void SetJudgeImage(Image img, string name)
    {
      
        if (name == "lebusishu")
        {
            img.sprite = le;
            img.color = new Color(1f, 0.54f, 0.49f, 1f);
            return;
        }
        if (name == "bingliangcunduan" || name == "caomujiebing")
        {
            img.sprite = bing;
            img.color = (name == "bingliangcunduan" ? new Color(0.47f, 0.72f, 1f, 1f) : new Color(0.63f, 1f, 0.49f, 1f));
            return;
        }
        if (name == "shandian")
        {
            img.sprite = dian;
            img.color = new Color(1f, 1f, 1f, 1f);
            return;
        }
        if (name == "fei")
        {
            img.sprite = fei;
            img.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    /// <summary>
    /// The next free icon is at index JudgeCard.Count, so at most four judge cards can be shown.
    /// The card's ConvertName is set to name so RemoveJudgeCard can redraw the icons later.
    /// </summary>
    public void AddJudgeCard(CardInfo card, string name)
    {
        SetJudgeImage(Judge[JudgeCard.Count], name);
        Judge[JudgeCard.Count].gameObject.SetActive(true);
        card.ConvertName = name;
        JudgeCard.Add(card);
        ExtraInfoWindow.Instance.UpdateInfo(SeatId, "judge");
    }

    /// <summary>
    /// Icons after the removed card shift one place left, and then the last icon is hidden. With A,
    /// B, C and A removed, icon 0 shows B, icon 1 shows C and icon 2 is hidden. An id that is not
    /// found only refreshes the window.
    /// </summary>
    public void RemoveJudgeCard(int id)
    {
        for (int i = 0; i < JudgeCard.Count; i++)
        {
            if (JudgeCard[i].Id == id)
            {
                for (int j = i; j < JudgeCard.Count - 1; j++)
                {
                    SetJudgeImage(Judge[j], JudgeCard[j + 1].ConvertName);
                }
                JudgeCard.RemoveAt(i);
                Judge[JudgeCard.Count].gameObject.SetActive(false);
                break;
            }
        }
        ExtraInfoWindow.Instance.UpdateInfo(SeatId, "judge");
    }

    /// <summary>
    /// Puts the card into the given slot index, whereas AddEquipCard works out the slot from the
    /// card's subtype. The slot number picks the sound and the number label.
    /// </summary>
    public void AddEquipCardGenral(CardInfo card, int index)
    {
        EquipCard[index] = card;
        Equip[index].SetActive(true);
        Equip[index].transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Core.GetTrans(card.ConvertName);
        GameCard gameCard = Core.GetGameCard(card.ConvertName);
        switch (index + 1)
        {
            case 1:
                StartCoroutine(Core.PlaySE("effect/equip1", true));
                // The weapon slot shows atkRange plus one, so atkRange 2 shows 3. Slot 3 shows
                // +range and slot 4 shows range.
                Equip[index].transform.Find("Num").GetComponent<TextMeshProUGUI>().text = (gameCard.atkRange + 1).ToString();
                break;
            case 2:
                StartCoroutine(Core.PlaySE("effect/equip2", true));
                break;
            case 3:
                StartCoroutine(Core.PlaySE("effect/equip3", true));
                Equip[index].transform.Find("Num").GetComponent<TextMeshProUGUI>().text = string.Format("+{0}", gameCard.range);
                break;
            case 4:
                StartCoroutine(Core.PlaySE("effect/equip3", true));
                Equip[index].transform.Find("Num").GetComponent<TextMeshProUGUI>().text = gameCard.range.ToString();
                break;
            case 5:
                StartCoroutine(Core.PlaySE("effect/equip2", true));
                break;
        }
        ExtraInfoWindow.Instance.UpdateInfo(SeatId, "equip");
    }

    /// <summary>
    /// The slot is subtype minus one, so the subtype must be from 1 to 5.
    /// </summary>
    public void AddEquipCard(CardInfo card)
    {
        GameCard gameCard = Core.GetGameCard(card.ConvertName);
        EquipCard[gameCard.subtype - 1] = card;
        Equip[gameCard.subtype - 1].SetActive(true);
        Equip[gameCard.subtype - 1].transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Core.GetTrans(card.ConvertName);
        switch (gameCard.subtype)
        {
            case 1:
                StartCoroutine(Core.PlaySE("effect/equip1", true));
                Equip[gameCard.subtype - 1].transform.Find("Num").GetComponent<TextMeshProUGUI>().text = (gameCard.atkRange + 1).ToString();
                break;
            case 2:
                StartCoroutine(Core.PlaySE("effect/equip2", true));
                break;
            case 3:
                StartCoroutine(Core.PlaySE("effect/equip3", true));
                Equip[gameCard.subtype - 1].transform.Find("Num").GetComponent<TextMeshProUGUI>().text = string.Format("+{0}", gameCard.range);
                break;
            case 4:
                StartCoroutine(Core.PlaySE("effect/equip3", true));
                Equip[gameCard.subtype - 1].transform.Find("Num").GetComponent<TextMeshProUGUI>().text = gameCard.range.ToString();
                break;
            case 5:
                StartCoroutine(Core.PlaySE("effect/equip2", true));
                break;
        }
        ExtraInfoWindow.Instance.UpdateInfo(SeatId, "equip");
    }

    /// <summary>
    /// Hides the slot display and refreshes the equip window while the slot is empty, then puts the
    /// card back into EquipCard. Gain clears the slot itself afterwards.
    /// </summary>
    public void RemoveEquipCard(int id)
    {
        CardInfo cardInfo = null;
        int slot = -1;
        for (int i = 0; i < EquipCard.Count; i++)
        {
            if (EquipCard[i] != null && EquipCard[i].Id == id)
            {
                cardInfo = EquipCard[i];
                slot = i;
                Equip[i].SetActive(false);
                break;
            }
        }
        if (slot < 0)
        {
            return;
        }
        EquipCard[slot] = null;
        ExtraInfoWindow.Instance.UpdateInfo(SeatId, "equip");
        EquipCard[slot] = cardInfo;
    }

    /// <summary>
    /// Counts hand cards, occupied equip slots and judge cards according to the region letters.
    /// "hej" with 3 hand, 2 equip and 1 judge card gives 6.
    /// </summary>
    public int CountCard(string region)
    {
        int count = 0;
        if (region.Contains('h'))
        {
            count += HandCard.Count;
        }
        if (region.Contains('e'))
        {
            foreach (CardInfo cardInfo in EquipCard)
            {
                if (cardInfo != null)
                {
                    count++;
                }
            }
        }
        if (region.Contains('j'))
        {
            count += JudgeCard.Count;
        }
        return count;
    }

    /// <summary>
    /// A null filter counts every card in the chosen zones.
    /// </summary>
    public int CountCards(string region, BoolAction<CardInfo> filter)
    {
        int count = 0;
        if (region.Contains('h'))
        {
            foreach (CardInfo cardInfo in HandCard)
            {
                if (filter == null || filter(cardInfo))
                {
                    count++;
                }
            }
        }
        if (region.Contains('e'))
        {
            foreach (CardInfo cardInfo in EquipCard)
            {
                if (cardInfo != null && (filter == null || filter(cardInfo)))
                {
                    count++;
                }
            }
        }
        if (region.Contains('j'))
        {
            foreach (CardInfo cardInfo in JudgeCard)
            {
                if (filter == null || filter(cardInfo))
                {
                    count++;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// "x" returns 99 at once. When "h" is included, extra piles are also counted: those named in
    /// UseCardExtraSkill, or those in OutCardExtraSkill when useout is set.
    /// </summary>
    public int CountCardWhenUse(string region, bool useout)
    {
        int count = 0;
        if (region.Contains('x'))
        {
            return 99;
        }
        if (region.Contains('h'))
        {
            count += HandCard.Count;
        }
        if (region.Contains('e'))
        {
            foreach (CardInfo cardInfo in EquipCard)
            {
                if (cardInfo != null)
                {
                    count++;
                }
            }
        }
        if (region.Contains('j'))
        {
            count += JudgeCard.Count;
        }
        if (!region.Contains('h'))
        {
            return count;
        }
        if (!useout)
        {
            foreach (KeyValuePair<string, List<CardInfo>> keyValuePair in ExtraCard)
            {
                if (SkillManager.Instance.UseCardExtraSkill.Contains(keyValuePair.Key))
                {
                    count += keyValuePair.Value.Count;
                }
            }
            return count;
        }
        foreach (KeyValuePair<string, List<CardInfo>> keyValuePair in ExtraCard)
        {
            if (SkillManager.Instance.OutCardExtraSkill.Contains(keyValuePair.Key))
            {
                count += keyValuePair.Value.Count;
            }
        }
        return count;
    }

    /// <summary>
    /// huosha, leisha and cisha become sha with a Fire, Thunder or Stab nature, and sha resets the
    /// nature to None. Other names are stored as given, with the nature unchanged. The local
    /// player's on-screen card gets the raw convert string.
    /// </summary>
    public void SetConvertName(int id, string convert)
    {
        List<CardInfo> list;
        CardInfo cardInfo = GetCardInfo(id, out list);
        if (cardInfo == null)
        {
            return;
        }
        if (convert == "huosha")
        {
            cardInfo.ConvertName = "sha";
            cardInfo.ConvertNature = new Nature?(Nature.Fire);
        }
        else if (convert == "leisha")
        {
            cardInfo.ConvertName = "sha";
            cardInfo.ConvertNature = new Nature?(Nature.Thunder);
        }
        else if (convert == "cisha")
        {
            cardInfo.ConvertName = "sha";
            cardInfo.ConvertNature = new Nature?(Nature.Stab);
        }
        else if (convert == "sha")
        {
            cardInfo.ConvertName = "sha";
            cardInfo.ConvertNature = new Nature?(Nature.None);
        }
        else
        {
            cardInfo.ConvertName = convert;
        }
        if (SeatId == Room.Instance.SeatId)
        {
            foreach (Card card in CardManager.Instance.HandCardList.list)
            {
                if (card.Id == id)
                {
                    card.ConvertName = convert;
                }
            }
        }
    }

    /// <summary>
    /// Searches the hand, equipment, judge cards, then extra piles in that order. pos receives the
    /// list holding the card, or null, which lets callers such as Gain tell the zone by reference.
    /// </summary>
    public CardInfo GetCardInfo(int id, out List<CardInfo> pos)
    {
        foreach (CardInfo cardInfo in HandCard)
        {
            if (cardInfo.Id == id)
            {
                pos = HandCard;
                return cardInfo;
            }
        }
        foreach (CardInfo cardInfo in EquipCard)
        {
            if (cardInfo != null && cardInfo.Id == id)
            {
                pos = EquipCard;
                return cardInfo;
            }
        }
        foreach (CardInfo cardInfo in JudgeCard)
        {
            if (cardInfo.Id == id)
            {
                pos = JudgeCard;
                return cardInfo;
            }
        }
        foreach (KeyValuePair<string, List<CardInfo>> keyValuePair in ExtraCard)
        {
            foreach (CardInfo cardInfo in keyValuePair.Value)
            {
                if (cardInfo.Id == id)
                {
                    pos = keyValuePair.Value;
                    return cardInfo;
                }
            }
        }
        pos = null;
        return null;
    }

    /// <summary>
    /// Dictionary.Add throws if the skill is already present. Only the local player gets a button,
    /// and only for skills with ui set. The init hook runs after the skill is added.
    /// </summary>
    public void AddSkill(string name)
    {
        Skill skill = Core.GetSkill(name);
        if (SeatId == Room.Instance.SeatId && skill.ui)
        {
            SkillManager.Instance.AddSkillButton(name);
        }
        Skills.Add(name, 0);
        if (skill.init != null)
        {
            skill.init(this);
        }
    }

    public bool CanPinDian
    {
        get
        {
            return CountCard("h") > 0 && !HasBuff("pindian");
        }
    }

    /// <summary>
    /// With ignoreBan, a skill disabled through NoEffectSkill still counts.
    /// </summary>
    public bool HasSkill(string name, bool ignoreBan = false)
    {
        return ignoreBan ? TempSkill.Contains(name) : (TempSkill.Contains(name) && !NoEffectSkill.Contains(name));
    }

    public void RemoveSkill(string name)
    {
        Skill skill = Core.GetSkill(name);
        if (SeatId == Room.Instance.SeatId && skill.ui)
        {
            SkillManager.Instance.RemoveSkillButton(name);
        }
        Skills.Remove(name);
        if (skill.delete != null)
        {
            skill.delete(this);
        }
    }

    /// <summary>
    /// A new message restarts the bubble timer instead of queueing behind the old one.
    /// </summary>
    public void Chat(string msg)
    {
        if (ChatAnim != null)
        {
            StopCoroutine(ChatAnim);
        }
        ChatAnim = StartCoroutine(_Chat(msg));
    }

    /// <summary>
    /// The bubble stays up for both waits in sequence, then hides.
    /// </summary>
    private IEnumerator _Chat(string msg)
    {
        ChatWindow.SetActive(true);
        ChatText.text = msg;
        yield return GaldeTro.Config.wait_3s;
        yield return GaldeTro.Config.wait_1s;
        ChatWindow.SetActive(false);
        yield break;
    }

    /// <summary>
    /// The sound plays only when the state actually changes.
    /// </summary>
    public void SetLink(bool v)
    {
        if (m_Link.activeSelf != v)
        {
            StartCoroutine(Core.PlaySE("effect/link", true));
            m_Link.SetActive(v);
        }
    }

    /// <summary>
    /// Reads activeInHierarchy, so the player also reads as not linked while a parent is hidden.
    /// </summary>
    public bool IsLink
    {
        get
        {
            return m_Link.activeInHierarchy;
        }
    }

    /// <summary>
    /// The first card of a pile creates the list and its info window, which receives the list
    /// itself. Later additions appear on screen after UpdateInfo.
    /// </summary>
    public void AddExtraCard(string extra, CardInfo card, bool visual)
    {
        if (!ExtraCard.ContainsKey(extra))
        {
            ExtraCard.Add(extra, new List<CardInfo>());
            ExtraInfoWindow.Instance.AddInfo(SeatId, extra, ExtraCard[extra], visual);
        }
        ExtraCard[extra].Add(card);
        ExtraInfoWindow.Instance.UpdateInfo(SeatId, extra);
    }

    /// <summary>
    /// Mode -5 removes the card without ProcessCard; other modes pass it to ProcessCard with rbs
    /// set. The loop breaks after Remove because changing a List while foreach enumerates it
    /// throws. Emptied piles are deleted together with their window.
    /// </summary>
    public void RemoveExtraCard(string extra, int id, int mode)
    {
        if (!ExtraCard.ContainsKey(extra))
        {
            return;
        }
        foreach (CardInfo cardInfo in ExtraCard[extra])
        {
            if (cardInfo.Id == id)
            {
                if (mode != -5)
                {
                    ProcessCard(id, true, mode, null);
                }
                ExtraCard[extra].Remove(cardInfo);
                break;
            }
        }
        if (ExtraCard[extra].Count == 0)
        {
            ExtraInfoWindow.Instance.RemoveInfo(SeatId, extra);
            ExtraCard.Remove(extra);
            return;
        }
        ExtraInfoWindow.Instance.UpdateInfo(SeatId, extra);
    }

    /// <summary>
    /// Buffs here are declared by skills in Skills, not taken from the Buffs dictionary. Skills in
    /// NoEffectSkill are skipped.
    /// </summary>
    public bool HasBuff(string buff)
    {
        foreach (string skillName in Skills.Keys)
        {
            if (!NoEffectSkill.Contains(skillName))
            {
                Skill skill = Core.GetSkill(skillName);
                if (skill.buffs != null && skill.buffs.ContainsKey(buff))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Matches any of the listed buffs. This overload does not skip skills in NoEffectSkill.
    /// </summary>
    public bool HasBuff(List<string> buffs)
    {
        foreach (string skillName in Skills.Keys)
        {
            Skill skill = Core.GetSkill(skillName);
            if (skill.buffs != null)
            {
                foreach (string buff in skill.buffs.Keys)
                {
                    if (buffs.Contains(buff))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// False once the player is dead or any active skill grants the isout buff. Previous, Next and
    /// the selection logic skip such players.
    /// </summary>
    public bool IsIn
    {
        get
        {
            return !IsDead && !HasBuff("isout");
        }
    }

    public void Line(Player target)
    {
        StartCoroutine(_Line(target));
    }

    /// <summary>
    /// Draws a line to target that grows for 0.3 seconds, holds, then shrinks from its start.
    /// time*2/0.6 equals time/0.3, so the tip reaches the end at 0.3 seconds. The local player's
    /// end sits at a fixed world point (0, -2).
    /// </summary>
    private IEnumerator _Line(Player target)
    {
        if (target == this)
        {
            yield break;
        }
        Vector3 startPos;
        if (SeatId == Room.Instance.SeatId)
        {
            startPos = new Vector3(0f, -2f, 1f);
        }
        else
        {
            startPos = new Vector3(transform.position.x, transform.position.y, 1f);
        }
        Vector3 endPos;
        if (target.SeatId == Room.Instance.SeatId)
        {
            endPos = new Vector3(0f, -2f, 1f);
        }
        else
        {
            endPos = new Vector3(target.transform.position.x, target.transform.position.y, 1f);
        }
        int index = SystemGame.Instance.GetLineIndex();
        float time = 0f;
        while (time < 0.3f)
        {
            SystemGame.Instance.DrawLine(index, startPos, new Vector3(startPos.x + (endPos.x - startPos.x) * time * 2f / 0.6f, startPos.y + (endPos.y - startPos.y) * time * 2f / 0.6f, 1f));
            time += Time.deltaTime;
            yield return null;
        }
        time = 0f;
        yield return Config.wait_0_5s;
        while (time < 0.3f)
        {
            SystemGame.Instance.DrawLine(index, new Vector3(startPos.x + (endPos.x - startPos.x) * time * 2f / 0.6f, startPos.y + (endPos.y - startPos.y) * time * 2f / 0.6f, 1f), endPos);
            time += Time.deltaTime;
            yield return null;
        }
        SystemGame.Instance.ClearLine(index);
        yield break;
    }

    /// <summary>
    /// The local player's timer uses SystemGame's shared slider; others use their own. A countdown
    /// already running is restarted.
    /// </summary>
    public void SetClock(float time)
    {
        Slider slider = (SeatId == Room.Instance.SeatId) ? SystemGame.Instance.m_Progress : m_Progress;
        slider.gameObject.SetActive(true);
        if (clockAnim != null)
        {
            StopCoroutine(clockAnim);
        }
        clockAnim = StartCoroutine(_SetClock(slider, time));
    }

    /// <summary>
    /// With after set on the local client, this also clears pending waits, options, choices and
    /// use-card state after hiding the slider.
    /// </summary>
    public void StopClock(bool after)
    {
        if (clockAnim != null)
        {
            StopCoroutine(clockAnim);
        }
        ((SeatId == Room.Instance.SeatId) ? SystemGame.Instance.m_Progress : m_Progress).gameObject.SetActive(false);
        if (!after)
        {
            return;
        }
        if (SeatId == Room.Instance.SeatId)
        {
            global::Skill.evt.removeTemp = true;
            SystemGame.Instance.StopAllWait();
            SystemGame.Instance.ClearOptions();
            SystemGame.Instance.AfterChooseToUse();
            SystemGame.Instance.AfterChoose(true);
            CardManager.Instance.PostUseCard();
        }
    }

    /// <summary>
    /// Counts down from time, setting value to the remaining fraction each frame. With time 10 and
    /// 2.5 seconds gone, the value is 0.75.
    /// </summary>
    private IEnumerator _SetClock(Slider slider, float time)
    {
        slider.value = 1f;
        float now = time;
        while (now > 0f)
        {
            slider.value = now / time;
            now -= Time.deltaTime;
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// At status 150 this does nothing; taps there are still handled by OnClick from OnPointerUp.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (GameManager.status == 150)
        {
            return;
        }
        if (InSkin)
        {
            // In game, request 101 asks for the skin change only while skinTime is below 0.5, then
            // sets skinTime to 5 to slow repeat requests. Picking the current skin only shows an
            // alert. The picker closes in every case.
            if (GameManager.status >= 500)
            {
                if (Room.Instance.Self.Skin == Skin)
                {
                    SystemGame.Instance.Alert("当前已经是该皮肤了，无需更换");
                }
                else if (Room.Instance.skinTime < 0.5f)
                {
                    Core.Send(Core.CreateMessage(MSG.Type.Request, 101, new int[] { Skin }));
                    Room.Instance.skinTime = 5f;
                }
                else
                {
                    SystemGame.Instance.Alert("更换皮肤过于频繁！");
                }
                SystemGame.Instance.Reference.SkinWindow.gameObject.SetActive(false);
                return;
            }
            // In the menu, this panel becomes the highlighted skin, and its price is looked up
            // when the skin is not owned. With no price, buying stays disabled and ??? is shown.
            if (SystemMenu.Instance.Reference.ButtonMenu.ClickPlayer != null)
            {
                SystemMenu.Instance.Reference.ButtonMenu.ClickPlayer.m_Select.SetActive(false);
            }
            SystemMenu.Instance.Reference.ButtonMenu.ClickPlayer = this;
            m_Select.SetActive(true);
            for (int i = 0; i < SystemMenu.Instance.Reference.SkinSkillList.childCount; i++)
            {
                SystemMenu.Instance.Reference.SkinSkillList.GetChild(i).GetComponent<GameButton>().interactable = true;
            }
            SystemMenu.Instance.Reference.DeadSkin.interactable = true;
            int price = 0;
            if (Skin > 1000)
            {
                SkinInfo skinInfo = HeroManager.Instance.ShareSkin[Skin];
                Core.GetHero(skinInfo.hero);
                string str = string.Format("{0}_{1}", skinInfo.hero, skinInfo.skin);
                if (!Core.HasSkin(skinInfo.hero, skinInfo.skin))
                {
                    Dictionary<string, int> prices = GameManager.GetVar<Dictionary<string, int>>("game/shop", "Skin");
                    if (prices.ContainsKey(str))
                    {
                        price = prices[str];
                    }
                }
            }
            else
            {
                if (Skin > 0 && !Core.HasSkin(Hero, Skin))
                {
                    Dictionary<string, int> prices = GameManager.GetVar<Dictionary<string, int>>("game/shop", "Skin");
                    if (prices.ContainsKey(string.Format("{0}_{1}", Hero, Skin)))
                    {
                        price = prices[string.Format("{0}_{1}", Hero, Skin)];
                    }
                }
            }
            SystemMenu.Instance.Reference.BuySkin.interactable = (price > 0);
            SystemMenu.Instance.Reference.BuySkinText.text = ((price > 0) ? price.ToString() : "???");
            return;
        }
        if (InWindow)
        {
            ReferenceGame reference = SystemGame.Instance.Reference;
            Window instance = Window.Instance;
            // Selecting a hero adds it to ChooseSkill; while the list is longer than
            // ControlRange.y, the oldest entry is dropped and its panel unhighlighted. With y set
            // to 2, picking A, B and C leaves B and C. Clicking a selected panel does not deselect
            // it.
            if (!m_Select.activeInHierarchy)
            {
                m_Select.SetActive(true);
                instance.ChooseSkill.Add(hero);
                while (instance.ChooseSkill.Count > instance.ControlRange.y)
                {
                    string r = instance.ChooseSkill[0];
                    instance.ChooseSkill.RemoveAt(0);
                    for (int j = 0; j < reference.HeroWindowHeroList.childCount; j++)
                    {
                        if (reference.HeroWindowHeroList.GetChild(j).name == r)
                        {
                            reference.HeroWindowHeroList.GetChild(j).GetComponent<Player>().m_Select.SetActive(false);
                        }
                    }
                }
                if (instance.FenPeiNum > 0)
                {
                    instance.CreateSkillListFromHero(hero, true, 1);
                }
            }
            // Without distribution, meaning FenPeiNum is 0, Confirm is enabled once the count
            // reaches ControlRange.y.
            if (instance.FenPeiNum == 0)
            {
                if (instance.ChooseSkill.Count >= instance.ControlRange.y)
                {
                    instance.ConfirmButton.interactable = true;
                }
                else
                {
                    instance.ConfirmButton.interactable = false;
                }
            }
        }
        // Below status 500, the ban window opens for this hero after the branches above, including
        // for hero-window panels.
        if (GameManager.status >= 500)
        {
            return;
        }
        SystemMenu.Instance.SetBanWindow(Hero);
    }

    /// <summary>
    /// Stores the skin, loads its art and returns the file name used, or null for base art. Below
    /// 1000, paths use this hero's Data; from 1000 up they come from ShareSkin with the owner's
    /// Data. Convertible skins load from the fixed folder 50.
    /// </summary>
    public string SetSkin(int index)
    {
        Skin = (short)index;
        if (index == 0)
        {
            GameManager.Instance.StartCoroutine(GameManager.Instance.LoadHeroImage(this, "img/hero" + ((GetHero().Data == 0) ? "" : GetHero().Data.ToString()) + "/" + Hero, Hero, 0));
            return null;
        }
        if (index < 1000)
        {
            if (!Core.IsConvertSkin(index))
            {
                string file = string.Format("{0}_{1}", Hero, index);
                GameManager.Instance.StartCoroutine(GameManager.Instance.LoadHeroImage(this, string.Format("img/skin{0}/{1}/{2}", (GetHero().Data == 0) ? "" : GetHero().Data.ToString(), Skin, file), Hero, Skin));
                return file;
            }
            string convertFile = string.Format("{0}_{1}", Hero, index);
            GameManager.Instance.StartCoroutine(GameManager.Instance.LoadHeroImage(this, string.Format("img/skin{0}/50/{1}", (GetHero().Data == 0) ? "" : GetHero().Data.ToString(), convertFile), Hero, Skin));
            return convertFile;
        }
        else
        {
            string owner = HeroManager.Instance.ShareSkin[Skin].hero;
            Hero ownerHero = Core.GetHero(owner);
            int skin = HeroManager.Instance.ShareSkin[Skin].skin;
            string shareFile = string.Format("{0}_{1}", owner, skin);
            if (!Core.IsConvertSkin(skin))
            {
                GameManager.Instance.StartCoroutine(GameManager.Instance.LoadHeroImage(this, string.Format("img/skin{0}/{1}/{2}", (ownerHero.Data == 0) ? "" : ownerHero.Data.ToString(), skin, shareFile), Hero, Skin));
            }
            else
            {
                GameManager.Instance.StartCoroutine(GameManager.Instance.LoadHeroImage(this, string.Format("img/skin{0}/50/{1}", (ownerHero.Data == 0) ? "" : ownerHero.Data.ToString(), shareFile), Hero, Skin));
            }
            return shareFile;
        }
    }
}
