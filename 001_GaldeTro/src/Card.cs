/*
 * Drives one interactive playing card in the UI, backed by a CardInfo that holds its data.
 * Assigning Info draws the art, suit, number and newest mark. Pointer down and up either feed a
 * long-press timer, which Update turns into a tooltip, or count as a tap that calls OnClick.
 * OnClick acts on the current Status, and the Status setter keeps CardManager's selection fields
 * and SystemGame's selection cache in step with each card. In the WindowSwap state, dragging moves
 * the card and releasing it sends a swap or distribute request. Static flags such as Actionable,
 * IsChoose, CardControl and preuse are shared by every card.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
using GaldeTro;

/// <summary> 卡牌脚本 </summary>
//*作用：对卡牌预制物添加后续功能
//*功能摘要：预制物的图片与文本生成，当点击卡牌触发OnClick()方法
public class Card : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler
{
    //需要用到的游戏物体组件
    public GameObject m_Select;
    public GameObject m_Mask;
    public const float selectY = -385;
    public const float handY = -405;
    /// <summary>
    /// Coroutine started by the owning CardList; Cache stops it on that list before pooling the
    /// card.
    /// </summary>
    public Coroutine cardAnim;
    public Image m_Image;
    public TextMeshProUGUI m_SuitText;
    public TextMeshProUGUI m_NumberText;
    public TextMeshProUGUI m_TipText;
    public GameObject m_Tip;
    public TextMeshProUGUI m_ConvertText;
    public GameObject m_Convert;
    public TextMeshProUGUI m_MarkText;
    public GameObject m_Mark;//以上依据生成的卡牌预制的子物体赋值


    private CardStatus status;//卡牌状态
    private CardInfo info;//卡牌数据

    /// <summary>
    /// Static, so the flags hold for every card at once rather than for this one.
    /// </summary>
    public static bool Actionable;
    public bool Selectable;
    public static bool IsChoose;
    public bool IsRemove;
    public const string Heart = "<color=\"red\"><font=\"mibetia\">{</font></color>";
    public const string Diamond = "<color=\"red\"><font=\"mibetia\">[</font></color>";
    public const string Spade = "<color=\"black\"><font=\"mibetia\">}</font></color>";
    public const string Club = "<color=\"black\"><font=\"mibetia\">]</font></color>";
    public static bool CardControl;
    public static bool preuse;

    /// <summary>
    /// Returns false as soon as any temporary skill of the local player has a DiscardBan that
    /// rejects this card. An empty skill list yields true.
    /// </summary>
    public bool CanDis { get { foreach (string s in Room.Self.TempSkill) { Skill skill = Core.GetSkill(s); if (skill != null && skill.extra != null && skill.extra.DiscardBan != null && skill.extra.DiscardBan(this)) { return false; } } return true; } }


    private float timer;//长按计时器
    private bool press;
    /// <summary>
    /// Long-press detection. press is set by OnPointerDown except in WindowSwap, and timer is reset
    /// there on each press.
    /// </summary>
    private void Update()
    {
        if (status != CardStatus.WindowSwap && press)
        {
            timer += Time.deltaTime;
            // Past 0.8 s a tooltip is shown. OnPointerUp treats only releases under 0.5 s as taps,
            // so a long press never also clicks.
            if (timer > 0.8f)
            {




                // Translation keys use the nature variant of sha, for example ConvertName sha with
                // Thunder nature looks up leisha and leisha_info.
                string cardName = ConvertName;
                if (ConvertName == "sha" && Nature == Nature.Thunder)
                {
                    cardName = "leisha";

                }
                else if (ConvertName == "sha" && Nature == Nature.Fire)
                {
                    cardName = "huosha";
                }
                else if (ConvertName == "sha" && Nature == Nature.Stab)
                {
                    cardName = "cisha";
                }
                string text = "<b>" + Core.GetTrans(cardName) + "</b>\n";
                text += Core.GetTrans(cardName + "_info");
                // The mark header is added only when marks exist. A mark whose translation comes
                // back equal to its key is skipped.
                if (Info.Marks.Count > 0)
                    text += "\n\n<i>当前拥有标记：</i>";
                foreach (string s in Info.Marks)
                {
                    string mark = Core.GetTrans(s);
                    if (mark == s)
                        continue;
                    text += mark + "  ";
                }
                // Clearing press makes the tip appear once per press instead of on every later
                // frame.
                SystemGame.Instance.SetTipWindow(text); press = false;

            }
        }




    }
    /// <summary> 设置卡牌数据，并且动态生成显示卡面 </summary>
    //*作用：卡牌数据的赋值，并据此获取卡牌图片等资源
    //* info：要生成的卡牌脚本对象数据
    public CardInfo Info
    {
        get => info;
        set
        {
            info = value;
            // The sprite is first looked up by the base Name. For sha it is replaced further down
            // according to Nature.
            m_Image.sprite = Asset.GetAsset<Sprite>("img/card/" + Name);
            m_SuitText.gameObject.SetActive(true);
            // Suit glyphs come from a font and are coloured by suit. Suit.None hides the suit text
            // entirely.
            switch (info.Suit)
            {
                case Suit.Club:
                    m_SuitText.text = "]";
                    m_NumberText.color = Color.black;
                    m_SuitText.color = Color.black;
                    break;
                case Suit.Spade:
                    m_SuitText.text = "}";
                    m_NumberText.color = Color.black;
                    m_SuitText.color = Color.black;
                    break;
                case Suit.Heart:
                    m_SuitText.text = "{";
                    m_NumberText.color = Color.red;
                    m_SuitText.color = Color.red;
                    break;
                case Suit.Diamond:
                    m_SuitText.text = "[";
                    m_NumberText.color = Color.red;
                    m_SuitText.color = Color.red;
                    break;
                case Suit.None:
                    m_SuitText.gameObject.SetActive(false);
                    break;

            }
            m_NumberText.gameObject.SetActive(true);
            // 1 and 11 to 13 map to letters, 2 to 9 to digits and 10 to a single glyph. Any other
            // value, such as the 0 used by SetCardBack, hides the number.
            switch (info.Number)
            {
                case 1:
                    m_NumberText.text = "A";
                    break;
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                    m_NumberText.text = info.Number.ToString();
                    break;
                case 10:
                    m_NumberText.text = "=";
                    break;
                case 11:
                    m_NumberText.text = "J";
                    break;
                case 12:
                    m_NumberText.text = "Q";
                    break;
                case 13:
                    m_NumberText.text = "K";
                    break;
                default:
                    m_NumberText.gameObject.SetActive(false);
                    break;

            }
            // Nature prefers ConvertNature, so a converted nature also changes the art of a sha
            // card.
            if (Name == "sha")
                switch (Nature)
                {
                    case Nature.Thunder:
                        m_Image.sprite = Asset.GetAsset<Sprite>("img/card/leisha");
                        break;
                    case Nature.Fire:
                        m_Image.sprite = Asset.GetAsset<Sprite>("img/card/huosha");
                        break;
                    case Nature.Stab:
                        m_Image.sprite = Asset.GetAsset<Sprite>("img/card/cisha");
                        break;

                }

            // Only the last mark is shown. AddMark moves a repeated mark to the end, so the last
            // mark is the newest one.
            if (value.Marks.Count > 0)
            {
                m_Mark.SetActive(true);
                m_MarkText.text = Core.GetTrans(value.Marks[value.Marks.Count - 1]);
            }
            else
                m_Mark.SetActive(false);

        }
    }
    //重设卡牌时
    public void SetCardBack()
    {
        // The Info setter replaces the whole data object, so the Id is saved and then written back
        // onto the placeholder data.
        int id = Id;
        // Suit.None and number 0 make the setter hide both the suit text and the number text.
        Info = new CardInfo("sha", Suit.None, 0);
        Id = id;
        // The card-back sprite overrides the sha art the setter just loaded.
        m_Image.sprite = SystemGame.Instance.Reference.CardBack;
        m_Tip.gameObject.SetActive(false);
        m_Convert.gameObject.SetActive(false);
        m_Mark.gameObject.SetActive(false);

    }

    public string ConvertName
    {
        get
        {
            // Data built with the full constructor starts with ConvertName equal to Name. Only
            // default-constructed data falls back to Name here.
            if (Info.ConvertName != null)
                return Info.ConvertName;
            else
                return info.Name;
        }
        set
        {
            // A value that matches the card itself (sha with its own nature, or the card's own
            // name) hides the conversion badge and leaves the data unchanged.
            if ((value == "huosha" && Name == "sha" && Info.Nature == Nature.Fire) ||
            (value == "leisha" && Name == "sha" && Info.Nature == Nature.Thunder) ||
            (value == "cisha" && Name == "sha" && Info.Nature == Nature.Stab) ||
            (value == "sha" && Name == "sha" && Info.Nature == Nature.None) ||
            ((value == Name && Name != "sha")))
            {
                m_Convert.SetActive(false);
                m_ConvertText.gameObject.SetActive(false);
                return;
            }
            else if (value == "huosha")
            {
                Info.ConvertName = "sha";
                Info.ConvertNature = Nature.Fire;
            }
            else if (value == "leisha")
            {
                Info.ConvertName = "sha";
                Info.ConvertNature = Nature.Thunder;
            }
            else if (value == "cisha")
            {
                Info.ConvertName = "sha";
                Info.ConvertNature = Nature.Stab;
            }
            else if (value == "sha")
            {
                Info.ConvertName = "sha";
                Info.ConvertNature = Nature.None;

            }
            else
                Info.ConvertName = value;
            SetConvert(value);

        }
    }
    /// <summary> 卡牌状态 </summary>
    //*这是一种枚举类型，代表卡牌的不同状态
    public CardStatus Status
    {
        get => status;
        set
        {

            // Repeats of the same status, None and WindowSwap are stored without any side effects.
            if (status == value || value == CardStatus.None || value == CardStatus.WindowSwap) { status = value; return; }
            status = value;
            // Window and WindowSelect are handled by the window code, so they also skip the hand
            // selection bookkeeping.
            if (value == CardStatus.Window || value == CardStatus.WindowSelect) { status = value; return; }


            // Leaving Select, for example to InHand or Process, clears the highlight,
            // CardManager's chosen card name and effect index, and removes the card from
            // SystemGame's selection.
            if (value != CardStatus.Select)
            {
                SetSelect(false);
                CardManager.CardName = string.Empty;
                CardManager.EffectIndex = 0;
                SystemGame.Instance.RemoveSelectCard(this);
                // If CardControl was set, it is cleared. When cards are actionable, the skill
                // event wait is also restarted, with a flag that is true when this card is not in
                // tempCard.
                if (CardControl)
                {
                    CardControl = false;
                    if (Actionable)
                        Skill.evt.ReWait(!SystemGame.Instance.tempCard.Contains(this));

                }


            }
            else
            {
                // Entering Select publishes this card's converted name and nature to CardManager
                // and appends the card to cardCache. InHand is true only when the same CardInfo
                // object is found in the local player's hand.
                SetSelect(true);
                CardManager.CardName = ConvertName;
                CardManager.Nature = Nature;
                SystemGame.Instance.cardCache.Add(this);
                CardManager.InHand = Room.Instance.Self.HandCard.GetIndex(card => card == Info) >= 0;
            }


        }
    }
    //卡牌标记增加
    //*参数：string类型-标记名
    public void AddMark(string mark)
    {
        // The badge text is updated at once instead of waiting for a new Info assignment.
        Info.AddMark(mark);
        m_Mark.SetActive(true);
        m_MarkText.text = Core.GetTrans(mark);
    }
    //设置2个小提示文本，第一个是杀的来源，第二个是来源名称
    public void SetTip(Player player, string tip)
    {
        m_Tip.SetActive(true);
        m_TipText.gameObject.SetActive(true);
        // The local player gets a fixed label; other players are shown by the translation of their
        // hero.
        if (player.SeatId == Room.SeatId)
            m_TipText.text = "你\n" + tip;
        else
            m_TipText.text = Core.GetTrans(player.Hero) + "\n" + tip;
    }
    public void SetConvert(string cardname)
    {
        m_Convert.SetActive(true);
        m_ConvertText.gameObject.SetActive(true);
        m_ConvertText.text = Core.GetTrans(cardname);
    }
    /// <summary>
    /// Only the alpha changes, and only on the image, the number and the suit; the tip, convert and
    /// mark texts stay as they are.
    /// </summary>
    public void SetAlpha(float v)
    {
        m_Image.color = new Color(m_Image.color.r, m_Image.color.g, m_Image.color.b, v);
        m_NumberText.color = new Color(m_NumberText.color.r, m_NumberText.color.g, m_NumberText.color.b, v);
        m_SuitText.color = new Color(m_SuitText.color.r, m_SuitText.color.g, m_SuitText.color.b, v);

    }


    //引用卡牌管理器
    private CardManager CardManager { get => SystemGame.Instance.CardManager; }
    /// <summary>
    /// Looks up the card definition by its converted name, so a converted card gets the rules of
    /// what it is played as.
    /// </summary>
    private GameCard Config
    {
        get
        {
            if (ConvertName != null)
                return CardManager.GameCardList[ConvertName];
            return Core.GetGameCard(Name);
        }
    }
    private Room Room { get => Room.Instance; }
    public CardList CardList;
    /// <summary> 卡牌id </summary>
    public int Id { get => Info.Id; set => Info.Id = value; }
    /// <summary> 卡牌名字 </summary>
    public string Name { get => Info.Name; }
    /// <summary> 卡牌花色 </summary>
    public Suit Suit { get => Room.Instance.OverrideCardSuit(Room.Self, this); }
    /// <summary> 卡牌属性 </summary>
    public Nature Nature { get => Info.ConvertNature ?? Info.Nature; }
    /// <summary> 卡牌点数 </summary>
    public int Number { get => Info.Number; }
    /// <summary> 执行一张牌 </summary>
    public void OnClick()
    {

        //没有被选中、正在处理或不在限定选择中
        if (Status == CardStatus.None || status == CardStatus.Process || !Selectable)
            return;
        // A tap on a hand card while cards are actionable starts selection and targeting.
        if (status == CardStatus.InHand && Actionable)
        {

            OnSelect();

        }

        else if (status == CardStatus.Select && Actionable)
        {

            // A second tap on a selected card cancels it. Player selection is reset through Room,
            // and the InHand status runs the setter's cleanup.
            Room.SetPlayerSelectable(p => true, false);
            Status = CardStatus.InHand;

            // Assigning Period to itself runs its setter again when no choice is in progress.
            if (!IsChoose)
                SystemGame.Instance.Period = SystemGame.Instance.Period;

            Player.Actionable = false;
            // The skill wait is restarted only while it is pending, outside a choice and for a
            // real card (Id above 0).
            if (Skill.evt.wait && !IsChoose&&Id>0)
                Skill.evt.ReWait(!SystemGame.Instance.tempCard.Contains(this));
        }
        else if (status == CardStatus.Window)
        {

            // The window's upper limit, cardRange.y, is already reached, so no further card can be
            // added.
            if (Window.Instance.GetSelectCardCount() == SystemGame.Instance.cardRange.y) return;
            SetSelect(true);
            Status = CardStatus.WindowSelect;
            // In move mode the card jumps between the two containers whose names end in 1 and 2,
            // by swapping that digit, and slides to y -50.
            if (CardManager.MoveCard)
            {
                if (transform.parent.name.Last() == '1')
                    transform.SetParent(Window.Instance.MoveCardWindow.Find(transform.parent.name.Replace('1', '2')));
                else transform.SetParent(Window.Instance.MoveCardWindow.Find(transform.parent.name.Replace('2', '1')));
                CardManager.HandCardList.StartCardAnim(this, new Vector2(transform.localPosition.x, -50));
                return;


            }
            else
            {
                // With more than one card allowed, Confirm becomes active once cardRange.x cards
                // are chosen. With a single card allowed, the choice is sent at once.
                if (SystemGame.Instance.cardRange.y > 1)
                {
                    if (Window.Instance.ConfirmButton != null)
                        Window.Instance.ConfirmButton.interactable = Window.Instance.GetSelectCardCount() >= SystemGame.Instance.cardRange.x;
                }
                else
                {
                    Window.Instance.SendSelectMsg();
                }
            }


        }
        else if (status == CardStatus.WindowSelect)
        {

            // Deselecting in a window mirrors the branch above, but never sends the choice by
            // itself.
            SetSelect(false);
            Status = CardStatus.Window;
            if (CardManager.MoveCard)
            {
                if (transform.parent.name.Last() == '1')
                    transform.SetParent(Window.Instance.MoveCardWindow.Find(transform.parent.name.Replace('1', '2')));
                else transform.SetParent(Window.Instance.MoveCardWindow.Find(transform.parent.name.Replace('2', '1')));
                CardManager.HandCardList.StartCardAnim(this, new Vector2(transform.localPosition.x, -50));
                return;


            }
            else
            {
                if (SystemGame.Instance.cardRange.y > 1)
                {
                    if (Window.Instance.ConfirmButton != null)
                        Window.Instance.ConfirmButton.interactable = Window.Instance.GetSelectCardCount() >= SystemGame.Instance.cardRange.x;

                }
            }

        }
        else if (status == CardStatus.WindowSwap)
        {
            // In distribute mode, cards move only by dragging, so taps are ignored.
            if (Window.Instance.IsFenPei)
                return;

            // A tap in swap mode sends a SwapCard request with -1 as the third value and returns
            // the card to Window.
            Core.Send(Core.CreateMessage(MSG.Type.Request, MSG.RequestType.SwapCard, new int[] { GameManager.op, Id, -1 }));
            Status = CardStatus.Window;
        }

        // In double-choose windows, every click re-runs the filter on the upper row (flag true)
        // and the lower row (flag false), masking and locking the cards it rejects.
        if (Status == CardStatus.Window || Status == CardStatus.WindowSelect)
        {
            if (Window.Instance.HandleDoubleChoose && CardManager.ChooseLimit > 0)
            {
                foreach (Card c in Window.Instance.DoubleUp)
                {
                    if (!Window.Instance.HandleFilter(c, true))
                    {
                        c.m_Mask.SetActive(true);
                        c.Selectable = false;
                    }
                    else
                    {
                        c.m_Mask.SetActive(false); c.Selectable = true;
                    }
                }
                foreach (Card c in Window.Instance.DoubleDown)
                {
                    if (!Window.Instance.HandleFilter(c, false))
                    {
                        c.m_Mask.SetActive(true);
                        c.Selectable = false;
                    }
                    else
                    {
                        c.m_Mask.SetActive(false); c.Selectable = true;
                    }
                }
                // ConfirmFilter can only switch off a Confirm button that is already active.
                if (Window.Instance.ConfirmButton.interactable && Window.Instance.ConfirmFilter != null)
                    Window.Instance.ConfirmButton.interactable = Window.Instance.ConfirmFilter();
            }
        }
        // The owning list is told about the click unless it is CardManager's ClearCardList.
        if (CardList != null && CardList != CardManager.Instance.ClearCardList)
            CardList.OnCardSelect(this);
    }
    /// <summary> 选牌逻辑方法 </summary>
    //*作用：点击后确定选择，这时候可以选择目标
    //*1.确定选择时就设置卡牌状态为选择状态
    public void OnSelect()
    {
        // Choosing a virtual card (Id 0 or below) first sets every virtual card in cardCache back
        // to InHand. The loop stops when the virtual count reaches 0 or none is left in the cache.
        if (Id <= 0)
        {
            while (CardManager.Instance.GetVirtualCardCount() > 0)
            {
                int index = SystemGame.Instance.cardCache.GetIndex(c => c.Id <= 0);
                if (index < 0)
                    break;
                SystemGame.Instance.cardCache[index].Status = CardStatus.InHand;
            }

        }
        // Deselects from the front of cardCache until there is room for this card. For example,
        // with cardRange.y 2 and two cards selected, the first one is dropped.
        while (CardManager.GetSelectCardCount() > SystemGame.Instance.cardRange.y - 1)
        {

            {

                if (SystemGame.Instance.cardCache.Count > 0)
                {
                    Card t = SystemGame.Instance.cardCache[0];
                    // A card in WindowSelect is given that same status again; any other card goes
                    // back to InHand.
                    t.Status = t.Status == CardStatus.WindowSelect ? CardStatus.WindowSelect : CardStatus.InHand;

                }
                else
                {
                    // With nothing left to drop, the loop ends. Player selection is reset only
                    // outside a choice.
                    if (IsChoose) break;
                    Room.SetPlayerSelectable(p => true, false);
                    break;
                }
                if (!IsChoose) Room.SetPlayerSelectable(p => true, false);

            }
        }

        Status = CardStatus.Select;

        //chooseCardFilter是Windows逻辑类设置的变量
        //确定选牌之后立刻过滤相同，没选择的那张牌
        if (IsChoose)
        {
            if (CardManager.Instance.ChooseCardFilter != null)
                foreach (Card c in CardManager.list)
                {
                    if (c.Status == CardStatus.Select) continue;
                    if (!CardManager.ChooseCardFilter(c))
                    {
                        c.m_Mask.SetActive(true);
                        c.Selectable = false;
                    }
                    else
                    {
                        c.m_Mask.SetActive(false); c.Selectable = true;
                    }


                }
            return;
        }
        if (CardManager.isUseOut)
            return;
        // Skill buttons are disabled while the card waits for targets.
        SkillManager.Instance.SetButtonClickable(false);
        // A card with its own preuse hook handles targeting itself. The static preuse flag is true
        // only for the length of that call.
        if (Config.preuse != null)
        {
            preuse = true;
            Config.preuse(this);
            preuse = false;
            return;
        }

        SelectTarget();


    }

    /// <summary> 设置卡牌选中状态 </summary>
    public void SetSelect(bool active)
    {
        m_Select.SetActive(active);
    }



    /// <summary> 根据特征设置玩家状态 </summary>
    //*  Player.Actionable = !autoSet; 这里用来标记玩家是否可以进行其他操作
    //*  CardManager.PlayerFilter 调用CardManager类的属性字段，可以根据这个字段确定玩家是否可选
    //*  最后各自方法生成玩家的可选性状态
    public void SelectTarget()
    {
        // Room.OverrideCardAuto decides whether targets are picked automatically. When they are,
        // players cannot pick manually.
        bool autoSet = Room.OverrideCardAuto(ConvertName);

        Player.Actionable = !autoSet;

        if (CardManager.PlayerFilter != null)
        {

            // With a PlayerFilter, masks are shown only when targets are not automatic, and CanUse
            // runs with limit false.
            FilterTarget(!autoSet, autoSet, CardManager.PlayerFilter);

        }
        else if (autoSet)
        {
            // Automatic without a filter: masks are hidden and every usable player is marked
            // selected.
            FilterTarget(false, autoSet);
        }
        else
        {
            FilterTarget();
        }
    }

    /// <summary> 根据用卡后的状态设置玩家状态，用于用卡后遍历玩家 </summary>
    public int FilterTarget(bool isMask = true, bool autoSet = false, BoolAction<Player> filter = null)
    {
        // Returns the number of usable targets. A card definition without a filter returns 0 and
        // leaves players untouched.
        if (Config.filter == null) return 0;

        int ctarget = 0;
        foreach (Player player in Room.PlayerList.Values)
        {
            // Players that are not IsIn are made unselectable and are not counted; their mask is
            // left as it was.
            if (!player.IsIn)
            {
                player.Selectable = false;
                continue;
            }
            bool useable = false;
            List<Card> cards;
            // A virtual card is checked against the real cards that are currently selected.
            if (Id <= 0)
                cards = CardManager.GetSelectRealCard();
            else cards = new List<Card>() { this };
            //filter用于额外筛选玩家是否可选
            if (filter == null)
                useable = Room.CanUse(new CanUseParam() { cardname = ConvertName, nature = Nature, target = player, cards = cards, limit = true });
            else useable = filter(player) && Room.CanUse(new CanUseParam() { cardname = ConvertName, nature = Nature, target = player, cards = cards, limit = false });

            //isMask为false时不显示遮罩，玩家也不可手动选择
            if (!isMask)
            {
                player.SetMask(false);
                player.Selectable = false;
            }

            //设置玩家状态为是否可选，true表示代入条件则用
            else
            {
                player.SetMask(!useable);
                player.Selectable = useable;
            }
            //如果可选设置玩家剩余条件ctarget+1
            if (useable)
            {
                // Usable players are counted whether or not they are masked. With autoSet, each of
                // them is also marked selected.
                ctarget++;
                //如果可选，但是不能手动选择直接设置为选中
                if (autoSet)
                {
                    player.IsSelect = true;
                }

            }
        }



        //如果玩家被选中的状态
        if (Player.IsLinkSelect)
        {
            // When linked selection is on, each selected, selectable player has IsSelect set to
            // false and then back to true.
            foreach (Player player in Room.PlayerList.Values)
            {
                if (player.Selectable && player.IsSelect)
                {
                    player.IsSelect = false;
                    player.IsSelect = true;
                }
            }
        }

        return ctarget;
    }


    ///通过调用IPointerUpHandler和IPointerDownHandler提供的方法实现卡牌按压和拖动的效果
    public void OnPointerUp(PointerEventData eventData)
    {
        // Releasing always ends the long press, and an inactive card ignores the release.
        press = false;
        if(!gameObject.activeSelf)return;
        int ins=0;

        // Only a release under 0.5 s counts as a tap. Between 0.5 and 0.8 s, nothing happens.
        if (timer < 0.5f)
        {
            if (status != CardStatus.WindowSwap)
                OnClick();
            else if (!Window.Instance.IsFenPei)
            {
                
                // When not distributing, a tap in swap mode counts only if the drop slot is still
                // the card's own index in its list.
                ins=CardList.list.GetIndex(c=>c.Id==Id);
                if(CardList.GetClickIndex(transform.localPosition) == ins)
                    OnClick();

            }
        }




        if (status == CardStatus.WindowSwap)
        {
            int targetIndex;
            if (Window.Instance.IsFenPei)
            {
                // In distribute mode, a drop above the midpoint of the first two areas goes to
                // area 0.
                float mid = (Window.Instance.FenPeiCard.transform.parent.position.y + Window.Instance.FenPeiCard1.transform.parent.position.y) / 2;

                if (transform.position.y > mid)
                {
                    Core.Send(Core.CreateMessage(MSG.Type.Request, MSG.RequestType.DistributeCard, new int[] { GameManager.op, Id, 0 }));
                }
                else
                {
                    // Below that midpoint, the x position picks among FenPeiNum areas. For
                    // example, with 3 areas, a card right of FenPeiCard3's parent goes to area 3.
                    switch (Window.Instance.FenPeiNum)
                    {
                        case 1:
                            Core.Send(Core.CreateMessage(MSG.Type.Request, MSG.RequestType.DistributeCard, new int[] { GameManager.op, Id, 1 }));
                            break;
                        case 2:
                            Core.Send(Core.CreateMessage(MSG.Type.Request, MSG.RequestType.DistributeCard, new int[] { GameManager.op, Id, transform.position.x > Window.Instance.FenPeiCard2.transform.parent.position.x ? 2 : 1 }));
                            break;
                        case 3:
                            int t = 1;
                            if (transform.position.x > Window.Instance.FenPeiCard2.transform.parent.position.x) t = 2;
                            if (transform.position.x > Window.Instance.FenPeiCard3.transform.parent.position.x) t = 3;
                            Core.Send(Core.CreateMessage(MSG.Type.Request, MSG.RequestType.DistributeCard, new int[] { GameManager.op, Id, t }));
                            break;
                    }
                }
            }
            else
            {
                // A drop on a different slot than ins swaps this card with the card in that slot.
                targetIndex = CardList.GetClickIndex(transform.localPosition);
                if (targetIndex != ins)
                    Core.Send(Core.CreateMessage(MSG.Type.Request, MSG.RequestType.SwapCard, new int[] { GameManager.op, CardList.list[ins].Id, CardList.list[targetIndex].Id }));
            }



        }

    }
    public void OnPointerDown(PointerEventData eventData)
    {

        // Outside swap mode, a press starts the long-press timer.
        if (status != CardStatus.WindowSwap)
        {
            press = true;
        }
        else//交换状态下记录拖动起点
        {

            // In swap mode, the start position and the pointer in canvas-local coordinates are
            // recorded for OnDrag, and the card is drawn on top.
            ReferenceGame reference = SystemGame.Instance.Reference;
            pos = GetComponent<RectTransform>().anchoredPosition;
            //拖动
            Camera uiCamera = eventData.pressEventCamera;
            //获取鼠标的位置,这段计算的是鼠标点击后在预置物上的位置
            RectTransformUtility.ScreenPointToLocalPointInRectangle(reference.Canvas.transform as RectTransform, eventData.position, uiCamera, out mousePos);

            transform.SetAsLastSibling();
        }
        timer = 0;
    }
    Vector3 pos;
    Vector2 mousePos;//鼠标位置

    public void OnDrag(PointerEventData eventData)
    {
        // 拖动卡牌
        if(!gameObject.activeSelf)return;
        ReferenceGame reference = SystemGame.Instance.Reference;
        if (status == CardStatus.WindowSwap)
        {
            Vector2 localPoint; //用来存储触摸点的临时值
                                //本次触摸点相对于切片图左下角的坐标 
            RectTransformUtility.ScreenPointToLocalPointInRectangle(reference.Canvas.transform as RectTransform,
                                                                                        eventData.position,
                                                                                        eventData.pressEventCamera,
                                                                                        out localPoint);
            // The card follows the pointer: its new position is the recorded start plus the
            // pointer's offset from the press point.
            Vector3 offectPoint = new Vector3(localPoint.x - mousePos.x, localPoint.y - mousePos.y, 0);

            //设置当前切片位置等于(原始位置+移动位置)
            if (Window.Instance.IsFenPei)
            {
                (transform as RectTransform).anchoredPosition = new Vector2(pos.x + offectPoint.x, pos.y + offectPoint.y);
            }
            else
            {
                (transform as RectTransform).anchoredPosition = new Vector2(pos.x + offectPoint.x, pos.y);

            }
        }
    }
}
/// <summary>
/// Plain card data shared by the view and the hand lists, including per-seat visibility, conversion
/// and marks.
/// </summary>
public class CardInfo
{
    public int Id;
    public string Name;
    public int Number;
    public Suit Suit;
    public Nature Nature;
    /// <summary>
    /// Flags stored per seat, created only when first needed.
    /// </summary>
    private Dictionary<short,CardState> State;
    /// <summary>
    /// Only index 0 changes the Visual flag. Any other index merely creates an empty entry for the
    /// seat.
    /// </summary>
    public void SetState(short seat,int index,bool value)
    {
        if(State==null)State=new Dictionary<short,CardState>();
        if (!State.TryGetValue(seat, out var v))
            State[seat] = CardState.None;
        if (value)
        {
            if(index==0)
                State[seat] |= CardState.Visual;
        }
        else
        {
            if (index == 0)
                State[seat] &= ~CardState.Visual;
        }
    }
    public void ClearState()
    {
        State=null;
    }
    
    /// <summary>
    /// Visible when the entry under key 0 or the entry for the player's OriginSeat carries Visual.
    /// A null map means hidden for everyone.
    /// </summary>
    public bool IsVisual(Player player)
    {
        if (State != null)
		{
			if (State.TryGetValue(0, out var v) && (v & CardState.Visual) == CardState.Visual)
					return true;	
			if (State.TryGetValue((short)player.OriginSeat, out var v1) && (v1 & CardState.Visual) == CardState.Visual)
				return true;
		}
        return false;
    }
    /// <summary>
    /// Stays null only for data built with the parameterless constructor.
    /// </summary>
    public string ConvertName;//转化卡名，比如武发打闪就是转闪，这个属性就是"shan"
    /// <summary>
    /// Null means no override; Card.Nature then uses Nature.
    /// </summary>
    public Nature? ConvertNature;//转换属性
    public List<string> Marks = new List<string>();//卡牌标记
    public CardInfo()
    {
    }
    /// <summary> 卡牌数据实例生成 </summary>
    public CardInfo(string name, Suit suit, int number, Nature nature = Nature.None)
    {
        Id = 0;
        Name = name;
        Number = number;
        Suit = suit;
        Nature = nature;
        // ConvertName starts equal to Name, so a fresh card counts as unconverted.
        ConvertName = Name;
    }
    public void AddMark(string name)
    {
        // A repeated mark is moved to the end, so each name appears once and the last entry is the
        // newest.
        if (Marks.Contains(name))
            Marks.Remove(name);
        Marks.Add(name);
    }
    public void RemoveMark(string name)
    {
        Marks.Remove(name);
    }
    public bool HasMark(string name)
    {
        return Marks.Contains(name);
    }

}
