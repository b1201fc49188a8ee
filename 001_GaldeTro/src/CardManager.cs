/*
 * Drives the local player's hand and the shared discard display. DrawCard and RemoveCard move Card
 * objects between HandCardList and ClearCardList, and OtherDraw and OtherRemove animate other
 * players' draws and plays. After any change, SetCardList and SetClearList re-lay each row by
 * index. The hand and discard contents live in the two CardList objects and are read through list
 * and listClear, while Card objects are taken from and returned to Cache.Instance. Selection state
 * such as filters, CardName, Skill and choose limits is shared with other systems as public fields
 * and is reset by InitParam and InitChooseParam.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using GaldeTro;
using GameCardCache = System.Collections.Generic.Dictionary<string, GameCard>;

public class CardManager : MonoBehaviour
{
    public static CardManager Instance;
    public Card CardPrefab;
    public Transform m_CardList;
    public CardList HandCardList;
    public CardList ClearCardList;

    private string cardName;
    public Nature Nature;
    public int EffectIndex;
    public bool InHand;
    public ACardFilter CardFilter;
    public bool SpecialChoose;
    public bool MoveCard;
    public ACardFilter ChooseCardFilter;
    public BoolAction<Player> PlayerFilter;
    public BoolAction<Player> ChoosePlayerFilter;
    public BoolAction<Player> UseCardTargetFilter;
    public GameCardCache GameCardList = new GameCardCache();
    public int ChooseLimit;
    public int ChooseParam;
    /// <summary>
    /// Reset to 0 at the end of every OtherDraw and DrawCard call.
    /// </summary>
    public short DrawMode = 0;

    public string Skill = "";
    /// <summary>
    /// Accumulates frame time so Update runs its hand check only once per second.
    /// </summary>
    private float time;
    public List<Player> UseCardTargetCache = new List<Player>();
    public bool isUseOut;
    public int ChooseNum = 100;
    public List<Card> list
    {
        get => HandCardList.list;
    }
    private List<Card> listClear
    {
        get => ClearCardList.list;
    }

    private const float drawCardTime = 0.3f;

    /// <summary>
    /// Slot width in local units used by GetClearPos for the discard row.
    /// </summary>
    public const float range = 160;
    private Vector2 centerPos = new Vector2(720, 455);
    private Vector2 startClearPos = new Vector2(0, 45);
    /// <summary>
    /// Order of basic cards in CardSort; a lower index sorts earlier.
    /// </summary>
    private string[] basicSort = new string[] { "sha", "shan", "tao", "jiu" };
    /// <summary>
    /// Cooldown in seconds for CardSort, counted down in Update; it starts at 1, so sorting is
    /// refused during the first second.
    /// </summary>
    private float sortTime = 1;

    private void Awake()
    {
        Instance = this;
    }

    private void Update()
    {
        time += Time.deltaTime;
        if (sortTime > 0) sortTime -= Time.deltaTime;
        // Once per second, logs "card error" for each hand card that Cache.Instance.Contains
        // reports as held.
        if (time < 1) return;
        time = 0;
        foreach (Card card in list)
        {
            if (Cache.Instance.Contains(card))
            {
                Debug.Log("card error");
            }
        }
    }

    public string CardName
    {
        get => cardName;
        // While a card choice is in progress (Card.IsChoose or SpecialChoose) only the name is
        // stored. An empty name restores SystemGame's cached tip, except while a skill is being
        // clicked, and a non-empty name shows that card's tip when it has one.
        set
        {
            cardName = value;
            if (Card.IsChoose || SpecialChoose) return;
            if (cardName == string.Empty)
            {
                if (!SkillManager.Instance.IsClickingSkill) SystemGame.Instance.SetTip(SystemGame.Instance.tipCache);
                return;
            }
            GameCard card = cardName.GetGameCard();
            if (card.tip != null)
            {
                SystemGame.Instance.SetTip(card.tip);
            }
        }
    }


    /// <summary>
    /// Clears the per-action use state; assigning CardName through the property also refreshes the
    /// tip. Skill survives while a skill button is being clicked, so this reset does not drop the
    /// active skill.
    /// </summary>
    public void InitParam()
    {
        CardName = string.Empty;
        CardFilter = null;
        PlayerFilter = null;
        UseCardTargetFilter = null;
        isUseOut = false;
        Card.preuse = false;
        if (!SkillManager.Instance.IsClickingSkill) Skill = "";
        EffectIndex = 0;
        SpecialChoose = false;
        MoveCard = false;
        SkillManager.Instance.ForbidSkill.Clear();
    }
    /// <summary>
    /// Clears choose-mode state; PlayerFilter is reset by both this method and InitParam.
    /// </summary>
    public void InitChooseParam()
    {
        CardName = string.Empty;
        ChooseCardFilter = null;
        ChoosePlayerFilter = null;
        PlayerFilter = null;
        MoveCard = false;
        ChooseLimit = 0;
        ChooseParam = 0;
    }


    /// <summary>
    /// Refuses calls made within a second of the last sort, then sorts the hand in place and
    /// re-lays it.
    /// </summary>
    public void CardSort()
    {
        if (sortTime > 0)
        {
            SystemGame.Instance.Alert("您的操作过于频繁");
            return;
        }
        sortTime = 1;
        // Cards in SystemGame.Instance.tempCard go last. Basic cards come first, ordered by
        // basicSort index, with two "sha" ordered by Nature. Trick cards follow, then delay cards,
        // each ordered by name, then the rest by subtype and then name. Example: a hand of [trick,
        // shan, sha] becomes [sha, shan, trick].
        list.Sort((a, b) =>
        {
            if (SystemGame.Instance.tempCard.Contains(a)) return SystemGame.Instance.tempCard.Contains(b) ? 0 : 1;
            if (SystemGame.Instance.tempCard.Contains(b)) return -1;
            CardType atype = a.Info.Name.GetGameCard().type;
            CardType btype = b.Info.Name.GetGameCard().type;
            if (atype == CardType.Basic)
            {
                if (btype != CardType.Basic) return -1;
                if (a.Info.Name != b.Info.Name)
                {
                    var aindex = basicSort.GetIndex(a.Info.Name);
                    var bindex = basicSort.GetIndex(b.Info.Name);
                    if (aindex < bindex) return -1;
                    if (aindex > bindex) return 1;
                    return 0;
                }
                if (a.Info.Name == "sha" && b.Info.Name == "sha") return a.Info.Nature.CompareTo(b.Info.Nature);
                return 0;
            }
            if (btype == CardType.Basic) return 1;
            if (atype == CardType.Trick)
            {
                if (btype != CardType.Trick) return -1;
                return a.Info.Name.CompareTo(b.Info.Name);
            }
            if (btype == CardType.Trick) return 1;
            if (atype == CardType.Delay)
            {
                if (btype != CardType.Delay) return -1;
                return a.Info.Name.CompareTo(b.Info.Name);
            }
            if (btype == CardType.Delay) return 1;
            int asub = a.Info.Name.GetGameCard().subtype;
            int bsub = b.Info.Name.GetGameCard().subtype;
            if (asub == bsub) return a.Info.Name.CompareTo(b.Info.Name);
            return asub.CompareTo(bsub);
        });
        // Moving each card to last sibling in list order makes the UI draw order match the new
        // sort.
        foreach (Card card in list)
        {
            card.transform.SetAsLastSibling();
        }
        SetCardList();
    }

    /// <summary>
    /// Shows a card in the discard row, labelled for player by mode and placed straight at its slot
    /// before SetClearList animates the whole row.
    /// </summary>
    public void CardDisplay(CardInfo card, Player player, int mode)
    {
        Card c = Cache.Instance.Create(card, ClearCardList.m_CardList);
        c.CardList = ClearCardList;
        c.Status = CardStatus.Process;
        SetTip(player, c, mode, card.ConvertName);
        ClearCardList.list.Add(c);
        int index = ClearCardList.list.GetIndex(t => t == c);
        c.transform.localPosition = ClearCardList.GetPos(index);
        SetClearList();
    }

    /// <summary>
    /// Shows another player's newly drawn cards (HandCard entries from CardCount up) as a row that
    /// slides toward the player's seat and is destroyed after ClearDraw's delay.
    /// </summary>
    public void OtherDraw(Player player, Vector2? startPos = null, bool visual = true)
    {
        // The row widens by 40 per card. For 3 new cards Range is 240, so the first card sits at
        // start.x - 40 and the others at start.x and start.x + 40, centred on start.
        float Range = 160 + 40 * (player.HandCard.Count - player.CardCount - 1);
        // The default start is halfway between the parent origin and the player's position shifted
        // by startClearPos.
        Vector2 start = (new Vector2(player.transform.localPosition.x + startClearPos.x, player.transform.localPosition.y + startClearPos.y)) / 2;
        if (startPos != null) start = startPos.Value;
        Vector2 target = new Vector2(start.x - Range / 2 + 80, start.y);
        Vector2 cardTarget = new Vector2(player.transform.localPosition.x - Range / 2 + 80, player.transform.localPosition.y);
        bool fromClear = false;
        for (int i = player.CardCount; i < player.HandCard.Count; i++)
        {
            //判断是不是从弃牌堆抽的
            int index = ClearCardList.list.GetIndex(c => c.Id == player.HandCard[i].Id);
            if (index >= 0)
            {
                fromClear = true;
                Card c2 = listClear[index];
                // Removing the discard copy keeps the same card from showing in two places at
                // once.
                listClear.RemoveAt(index);
                Cache.Instance.Destroy(c2);
            }
            Card c = Cache.Instance.Create(player.HandCard[i], m_CardList);
            // A card that came from the discard area was seen there, so it stays face up; the
            // others are face down unless visual.
            if (index < 0 && !visual)
            {
                c.SetCardBack();
            }
            c.Status = CardStatus.Process;
            Room.Instance.OverrideCard(player, c);
            c.transform.localPosition = new Vector2(target.x + (i - player.CardCount) * 40, target.y);
            StartCoroutine(CardAnim(c, new Vector2(cardTarget.x + (i - player.CardCount) * 40, cardTarget.y)));
            StartCoroutine(ClearDraw(c));
        }
        // The discard row is re-laid only if a card left it.
        if (fromClear) SetClearList();
        DrawMode = 0;
    }

    /// <summary>
    /// Waits Config.wait_1s and then Config.wait_0_2s before returning the card to the cache, which
    /// leaves time for CardAnim's 0.3 s slide to finish.
    /// </summary>
    public IEnumerator ClearDraw(Card card)
    {
        yield return Config.wait_1s;
        yield return Config.wait_0_2s;
        Cache.Instance.Destroy(card);
    }

    /// <summary>
    /// Adds cards to the local hand; with reuseRubbish, a matching card shown in the discard row is
    /// removed first.
    /// </summary>
    public void DrawCard(CardInfo[] cards, bool reuseRubbish = true)
    {
        int index = list.Count;
        bool fromClear = false;
        for (int i = 0; i < cards.Length; i++)
        {
            if (reuseRubbish)
            {
                //判断是不是从弃牌堆抽的
                int tempIndex = ClearCardList.list.GetIndex(c => c.Id == cards[i].Id);
                if (tempIndex >= 0)
                {
                    fromClear = true;
                    Card c = listClear[tempIndex];
                    listClear.RemoveAt(tempIndex);
                    Cache.Instance.Destroy(c);
                }
            }
            Card cc = Cache.Instance.Create(cards[i], HandCardList.m_CardList);
            // Each new card starts halfway between its final slot (index + i, after the existing
            // cards) and centerPos. SetCardList then slides it in from there.
            Vector2 target = HandCardList.GetPos(index + i, cc.Status == CardStatus.Select);
            cc.transform.localPosition = new Vector2((target.x + centerPos.x) / 2, (target.y + centerPos.y) / 2);
            cc.Status = CardStatus.InHand;
            cc.CardList = HandCardList;
            Room.Instance.OverrideCard(Room.Instance.Self, cc);
            list.Add(cc);
        }
        SetCardList();
        if (fromClear) SetClearList();
        DrawMode = 0;
    }

    /// <summary>
    /// These readers scan SystemGame.Instance.cardCache, where a positive Id marks a real card and
    /// Id &lt;= 0 a virtual one. The two counters also require Selectable; the three lists do not.
    /// </summary>
    public int[] GetSelectCardId()
    {
        List<int> result = new List<int>();
        foreach (Card card in SystemGame.Instance.cardCache)
        {
            if (card.Id > 0) result.Add(card.Id);
        }
        return result.ToArray();
    }

    public List<CardInfo> GetSelectCard()
    {
        List<CardInfo> list = new List<CardInfo>();
        foreach (Card card in SystemGame.Instance.cardCache)
        {
            if (card.Id > 0) list.Add(card.Info);
        }
        return list;
    }

    public List<Card> GetSelectRealCard()
    {
        List<Card> list = new List<Card>();
        foreach (Card card in SystemGame.Instance.cardCache)
        {
            if (card.Id > 0) list.Add(card);
        }
        return list;
    }

    public int GetVirtualCardCount()
    {
        int n = 0;
        foreach (Card card in SystemGame.Instance.cardCache)
        {
            if (card.Id <= 0 && card.Selectable) n += 1;
        }
        return n;
    }

    public int GetSelectCardCount()
    {
        int n = 0;
        foreach (Card card in SystemGame.Instance.cardCache)
        {
            if (card.Id > 0 && card.Selectable) n += 1;
        }
        return n;
    }


    /// <summary>
    /// Coroutine that dims and then removes every discard-row card with this id, one at a time.
    /// </summary>
    public IEnumerator ClearCard(int id)
    {
        bool found = true;
        // After each two-second wait the scan restarts from the top, since listClear may have
        // changed meanwhile. The loop ends when a full pass finds no unmarked match.
        while (found)
        {
            found = false;
            for (int i = 0; i < listClear.Count; i++)
            {
                if (listClear[i].Id == id && !listClear[i].IsRemove)
                {
                    Card card = listClear[i];
                    // IsRemove keeps this card from being picked again by a later pass or by
                    // another ClearCard call.
                    card.IsRemove = true;
                    card.SetAlpha(0.6f);
                    card.Selectable = false;
                    yield return Config.wait_1s;
                    yield return Config.wait_1s;
                    // Another call may already have removed the card during the wait, so it is
                    // destroyed only if it is still listed.
                    if (listClear.Contains(card))
                    {
                        Cache.Instance.Destroy(card);
                        listClear.Remove(card);
                        SetClearList();
                    }
                    found = true;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Row size below which GetClearPos spaces discard cards a full range apart.
    /// </summary>
    private const int maxClearCard = 7;



    /// <summary>
    /// Moves another player's card to the discard row, starting at the player's position; returns
    /// at once if the player has no card with this id.
    /// </summary>
    public void OtherRemove(Player player, int id, int mode = -1, string convert = null)//删除使用过的牌
    {
        List<CardInfo> list;
        CardInfo card = player.GetCardInfo(id, out list);
        if (card == null) return;
        if (list == player.EquipCard)
        {
            // An equipment card's slot is cleared to null, except with mode -4, where the
            // equipment stays in place.
            int index = player.EquipCard.GetIndex(card => card != null && card.Id == id);
            if (mode != -4) player.EquipCard[index] = null;
        }
        Card c = Cache.Instance.Create(card, ClearCardList.m_CardList);
        // Mode -9 shows the card face down.
        if (mode == -9) c.SetCardBack();
        c.transform.position = player.transform.position;
        c.Status = CardStatus.Process;
        SetTip(player, c, mode, convert);
        listClear.Add(c);
        SetClearList();
    }

    /// <summary>
    /// Labels a discard card for its action according to mode. Modes -1, -2 and -9 also apply
    /// convert as the shown name when it is given, and any mode not listed leaves no tip.
    /// </summary>
    private void SetTip(Player player, Card c, int mode, string convert)
    {
        switch (mode)
        {
            case -1:
                c.SetTip(player, "使用");
                if (convert != null) c.ConvertName = convert;
                break;
            case -2:
                c.SetTip(player, "打出");
                if (convert != null) c.ConvertName = convert;
                break;
            case -3:
                c.SetTip(player, "弃置");
                break;
            case -4:
                c.SetTip(player, "展示");
                break;
            case -7:
                c.SetTip(player, "置入弃牌堆");
                break;
            case -8:
                c.SetTip(player, "判定");
                break;
            case -9:
                c.SetTip(player, "背置");
                if (convert != null) c.ConvertName = convert;
                break;
        }
    }

    /// <summary>
    /// Replaces the Info of every discard-row card with this id, as when a face-down card is
    /// revealed.
    /// </summary>
    public void SetCardUnBack(int id, CardInfo info)
    {
        foreach (Card card in listClear)
        {
            if (card.Id == id)
            {
                card.Info = info;
            }
        }
    }

    /// <summary>
    /// Moves the local player's card with this id to the discard row. With rbs the hand Card itself
    /// is moved and taken out of the hand; otherwise a copy is created at its position and the hand
    /// card stays.
    /// </summary>
    public void RemoveCard(int id, bool rbs = true, int mode = -1, string convert = null)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].Id == id)
            {
                Card c;
                if (rbs)
                {
                    c = list[i];
                    c.m_Mark.SetActive(false);
                    c.transform.SetParent(ClearCardList.m_CardList);
                    list.RemoveAt(i);
                    if (c.cardAnim != null)
                    {
                        // The hand slide runs as a coroutine on HandCardList, so it is stopped
                        // there; left running, it would keep pulling the card toward its old hand
                        // slot.
                        HandCardList.StopCoroutine(c.cardAnim);
                        c.cardAnim = null;
                    }
                }
                else
                {
                    c = Cache.Instance.Create(list[i].Info, ClearCardList.m_CardList);
                    c.transform.position = list[i].transform.position;
                }
                if (mode == -9) c.SetCardBack();
                c.Status = CardStatus.Process;
                c.CardList = ClearCardList;
                c.transform.SetAsLastSibling();
                SetTip(Room.Instance.Self, c, mode, convert);
                listClear.Add(c);
            }
        }
        // Both rows are re-laid after the scan, which closes the gaps in the hand.
        SetClearList();
        SetCardList();
    }

    /// <summary>
    /// Animates every hand card to its slot by index and passes whether the card is selected; call
    /// this after any change to list.
    /// </summary>
    public void SetCardList()
    {
        for (int i = 0; i < list.Count; i++)
        {
            HandCardList.StartCardAnim(list[i], HandCardList.GetPos(i, list[i].Status == CardStatus.Select));
        }
    }

    private void SetClearList()
    {
        for (int i = 0; i < listClear.Count; i++)
        {
            ClearCardList.StartCardAnim(listClear[i], ClearCardList.GetPos(i, listClear[i].Status == CardStatus.Select));
        }
    }

    /// <summary>
    /// Returns the x for a discard slot. Fewer than 7 cards are spaced range apart and centred: 3
    /// cards give -160, 0 and 160. From 7 cards on they spread across 960 units: 7 cards step 160
    /// from -480 to 480, and 9 cards step 120.
    /// </summary>
    private Vector2 GetClearPos(int index)
    {
        if (listClear.Count < maxClearCard)
        {
            var width = listClear.Count * range;
            return new Vector2((range - width) / 2 + range * index, startClearPos.y);
        }
        else
        {
            float width = 1920 / 2;
            float step = width / (listClear.Count - 1);
            return new Vector2(-width / 2 + index * step, startClearPos.y);
        }
    }

    /// <summary>
    /// Slides the card linearly over drawCardTime, stopping early if the card is deactivated, then
    /// snaps it to target either way.
    /// </summary>
    public IEnumerator CardAnim(Card card, Vector2 target)
    {
        float time = 0f;
        Vector2 now = card.transform.localPosition;
        while (time < drawCardTime && card.gameObject.activeInHierarchy)
        {
            card.transform.localPosition = new Vector2(now.x + (target.x - now.x) * time / drawCardTime, now.y + (target.y - now.y) * time / drawCardTime);
            time += Time.deltaTime;
            yield return null;
        }
        card.transform.localPosition = target;
    }

    /// <summary>
    /// Marks which hand cards can be used now. Room.Instance.CanUse is asked once per card, using
    /// its converted name and nature, and rejected cards are masked and made unselectable.
    /// </summary>
    public void PreUseCard()
    {
        Card.Actionable = true;
        foreach (Card card in list)
        {
            if (Room.Instance.CanUse(new CanUseParam()
            {
                cardname = card.ConvertName,
                nature = card.Nature,
                limit = !SpecialChoose || (PlayerFilter != null && card.ConvertName.GetGameCard().targetNum != 0),
                cards = new List<Card>() { card }
            }))
            {
                card.m_Mask.SetActive(false);
                card.Selectable = true;
            }
            else
            {
                card.m_Mask.SetActive(true);
                card.Selectable = false;
            }
        }
    }

    /// <summary>
    /// Ends the use phase: unmasks all hand cards but leaves them unselectable, resets player
    /// selection and clears the chosen targets.
    /// </summary>
    public void PostUseCard()
    {
        Card.Actionable = false;
        foreach (Card card in list)
        {
            card.m_Mask.SetActive(false);
            card.Selectable = false;
        }
        SystemGame.Instance.ResetPlayerSelectable();
        UseCardTargetCache.Clear();
    }

    /// <summary>
    /// Swaps two hand entries without re-laying them; call SetCardList afterwards to move the cards
    /// on screen.
    /// </summary>
    public void CardSwap(int a, int b)
    {
        Card c = list[a];
        list[a] = list[b];
        list[b] = c;
    }

    public void ListRemove(int index)
    {
        list.RemoveAt(index);
        SetCardList();
    }



}
