/*
 * Builds and drives the in-game choice windows: card pickers over one or two lists, distribution
 * piles, a two-player equipment and judge move view, option grids, and hero and skill pickers.
 * Each Create method fills one window's widgets, labels and limits (cardRange or ControlRange) and
 * points the shared ConfirmButton at that window's Confirm. WindowEnter slides a window in, and a
 * Send or Cancel method posts the answer through Core.Send, always starting with GameManager.op,
 * then slides the window out. Window cards come from the Cache pool and are tracked in cache until
 * ClearCache hands them back. The Handle methods apply incoming distribution and two-list moves,
 * re-laying cards and re-running the filters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using GaldeTro;
using GaldeTro.Protocol;

/// <summary>
/// Awake stores the latest instance in Instance. Every window shares the fields below, so opening a
/// window overwrites the ConfirmButton, ControlRange and target left by the previous one.
/// </summary>
public class Window : MonoBehaviour
{
    public static Window Instance;
    void Awake()
    {
        Instance = this;
    }
    /// <summary>
    /// Every Card this component has taken from Cache.Instance for a window. ClearCache hands them
    /// all back and empties the list, and the selection helpers scan only this list.
    /// </summary>
    public List<Card> cache=new List<Card>();
    /// <summary>
    /// Seconds since the last check made in Update.
    /// </summary>
    private float time;
    /// <summary>
    /// Runs the check about once a second. Once time reaches 1 it resets to 0, dropping any
    /// overshoot, and logs "card error" for each card in cache that Cache.Instance.Contains
    /// reports.
    /// </summary>
    void Update()
    {
        time += Time.deltaTime;
        if (time < 1) { return; }
        else {
            time = 0;
            foreach (Card card in cache)
            {
                if (Cache.Instance.Contains(card))
                {
                    Debug.Log("card error");
                }
            }
        }
    }
    /// <summary>
    /// The window currently on screen. It is set when _WindowEnter starts and cleared as soon as
    /// _WindowExit starts, so the Send methods skip the exit slide when nothing is shown.
    /// </summary>
    public Transform Now;
    public Transform ChooseFullCardWindow;
    public CardList FullCardWindowHand;
    public Transform ChooseLittleCardWindow;
    public Transform ChooseMiddleCardWindow;
    public Transform ChooseDoubleCardWindow;
    public Transform ChooseSkillWindow;
    public HeroHead HeroHeadPrefab;
    public Button SkillPrefab;
    public Transform ChooseSkillList;
    public Transform ChooseSkillHeroList;
    /// <summary>
    /// Player whose visibility rules CreateCardList applies. Each card window sets it before
    /// building its lists, and while it is null, hidden lists show every card face down.
    /// </summary>
    private Player target;

    public CardList MiddleCardWindowHand;
    public CardList DoubleCardUp;
    public CardList DoubleCardDown;
    public TextMeshProUGUI CardUpName;
    public TextMeshProUGUI CardDownName;
    public Transform MoveCardWindow;
    public TextMeshProUGUI MoveWindowName1;
    public TextMeshProUGUI MoveWindowName2;
    public Transform FenPeiWindow;
    public CardList FenPeiCard;
    public CardList FenPeiCard1;
    public CardList FenPeiCard2;
    public CardList FenPeiCard3;
    public TextMeshProUGUI FenPeiCardName;
    public TextMeshProUGUI FenPeiCardName1;
    public TextMeshProUGUI FenPeiCardName2;
    public TextMeshProUGUI FenPeiCardName3;

    /// <summary>
    /// Set to true by CreateFenPeiWindow and back to false by CreateChooseDoubleCardsWindow.
    /// </summary>
    public bool IsFenPei;
    /// <summary>
    /// Number of distribution piles in CreateFenPeiWindow. CreateChooseHeroWindow reuses it to hold
    /// its skill mode, which SendChooseHeroMsg reads.
    /// </summary>
    public int FenPeiNum;


    /// <summary>
    /// Card sources for rows 0 to 3 of CreateSortCardWindow. The first list also fills the main
    /// pile of CreateFenPeiWindow. They are only read here.
    /// </summary>
    public List<CardInfo> ChooseCache = new List<CardInfo>();
    public List<CardInfo> ChooseCache2 = new List<CardInfo>();
    public List<CardInfo> ChooseCache3 = new List<CardInfo>();
    public List<CardInfo> ChooseCache4 = new List<CardInfo>();
    public Transform ControlWindow;
    public Transform ControlPrefab;
    public Transform ControlWindowList;
    public Transform ChooseHeroWindow;
    public Transform MultiWindowList;
    public Transform MultiList;
    public Transform MultiWindow;
    public Button ConfirmButton;
    /// <summary>
    /// Per-card test for the two-list window, called with true for the upper list and false for the
    /// lower one. A false result masks the card and makes it unselectable.
    /// </summary>
    public BoolAction<Card, bool> HandleFilter;
    /// <summary>
    /// Per-card test for the middle and full windows. Only cards still selectable are tested, and a
    /// false result masks them.
    /// </summary>
    public BoolAction<Card> ChooseFilter;
    /// <summary>
    /// Extra gate on Confirm, re-checked whenever a distribution or two-list window changes.
    /// </summary>
    public BoolAction ConfirmFilter;
    /// <summary>
    /// Option buttons picked in the multi and control windows, in click order. When a limit is
    /// passed the oldest is dropped first, and SendControlWindowMsg sends their argi in this order.
    /// </summary>
    private List<GameButton> SelectControlCache = new List<GameButton>();
    /// <summary>
    /// Default options for CreateMultiWindow when it gets no cons. Each "@" closes a column made of
    /// the entries since the previous "@".
    /// </summary>
    private string[] NumberoCons = new string[] { "A", "8", "@", "2", "9", "@", "3", "10", "@", "4", "J", "@", "5", "Q", "@", "6", "K", "@", "7", "@" };

    /// <summary>
    /// Limits for the current option window. In CreateMultiWindow x is the total to pick and y the
    /// cap per column; in the sort, control and hero windows it is (min, max).
    /// </summary>
    public Vector2Int ControlRange;
    /// <summary>
    /// Records whether the current two-list window was opened in choose mode.
    /// </summary>
    public bool HandleDoubleChoose;

    /// <summary>
    /// Live views of the two lists' cards. The filters in the two-list window iterate them
    /// directly.
    /// </summary>
    public List<Card> DoubleUp
    {
        get { return DoubleCardUp.list; }
    }
    public List<Card> DoubleDown
    {
        get { return DoubleCardDown.list; }
    }

    /// <summary>
    /// Names picked in the skill window, in click order; this is the payload of SendChooseSkillMsg.
    /// </summary>
    public List<string> ChooseSkill = new List<string>();

    /// <summary>
    /// Sets Selectable on every card in cache, not only on the cards of the window on screen.
    /// </summary>
    public void SetCardSelectable(bool v)
    {
        foreach (Card card in cache)
        {
            card.Selectable = v;
        }
    }
    /// <summary>
    /// Returns the ids of cards in cache whose Status is WindowSelect, in cache order, which is
    /// creation order.
    /// </summary>
    public int[] GetSelectCardId()
    {
        List<int> rec = new List<int>();
        foreach (Card card in cache)
        {
            if (card.Status == CardStatus.WindowSelect)
            {
                rec.Add(card.Id);
            }
        }
        return rec.ToArray();
    }
    /// <summary>
    /// Applies the same test as GetSelectCardId but only counts, without building an array.
    /// </summary>
    public int GetSelectCardCount()
    {
        int count = 0;
        foreach (Card card in cache)
        {
            if (card.Status == CardStatus.WindowSelect)
            {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Linear search of cache. Returns the first card with the id, or null if no card was created
    /// for it.
    /// </summary>
    private Card GetCard(int id)
    {
        foreach (Card card in cache)
        {
            if (card.Id == id)
            {
                return card;
            }
        }
        return null;
    }
    /// <summary>
    /// Rebuilds the multi-column option window from cons. Entries are grouped into columns ended by
    /// "@", and each option button gets a running argi across all columns. Each button's listener
    /// scans every button for the one flagged IsClick. seat is not used here.
    /// </summary>
    public void CreateMultiWindow(int seat,bool cancel, int max, int column, string lable, string tip, string[] cons)
    {
        // Drops picks from any earlier option window before new buttons exist.
        SelectControlCache.Clear();
        // Destroys every column except the child named "0". Destroy is deferred to the end of the
        // frame, so childCount stays stable while this loop runs.
        for (int i = 0; i < MultiWindowList.childCount;i++)
        {
            if (MultiWindowList.GetChild(i).name != "0") { Destroy(MultiWindowList.GetChild(i).gameObject); }
        }
        // x is the total number of picks and y the number allowed in one column.
        ControlRange = new Vector2Int(max, column);
        if (cons.Length == 0)
        {
            cons = NumberoCons;
        }
        List<string> option = new List<string>();
        // argi numbers options across all columns; count numbers the columns.
        int argi = 0;
        int count = 0;
        // Trace with the defaults. A and 8 form column 1 with argi 0 and 1, then 2 and 9 form
        // column 2 with argi 2 and 3, and so on to the lone 7 in column 7 with argi 12: 13 options
        // in all.
        for (int i = 0; i < cons.Length; i++)
        {
            if (cons[i] != "@")
            {
                option.Add(cons[i]);
            }
            else
            {
                // A "@" emits one column from the options gathered so far. Columns sit 210 apart
                // starting at x -580, so column 7 lands at 680, and they are named from "1" up.
                Transform t = Instantiate(MultiList, MultiWindowList);
                t.localPosition = new Vector2(-580 + count * 210, 170);
                t.name = (count + 1).ToString();
                // The column template's first row is reused for option 0 and cloned for the rest,
                // with rows 100 apart going down.
                Transform first = t.GetChild(0);
                for (int j = 0; j < option.Count; j++)
                {
                    Transform now = null;
                    if (j == 0) { now = first; }
                    else { now = Instantiate(first, t); }
                    now.localPosition = new Vector2(0, -100 * j);
                    now.Find("Select").gameObject.SetActive(false);
                    var button = now.Find("Button").GetComponent<GameButton>();
                    button.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = option[j];
                    button.argi = argi;
                    argi++;
                    // The listener walks every column from index 1, skipping the kept child 0, and
                    // acts on whichever button has IsClick set. It then clears IsClick on every
                    // button it passes.
                    button.onClick.AddListener(() =>
                    {
                        for (int x = 1; x < MultiWindowList.childCount; x++)
                        {
                            for (int y = 0; y < MultiWindowList.GetChild(x).childCount; y++)
                            {
                                GameButton click = MultiWindowList.GetChild(x).GetChild(y).Find("Button").GetComponent<GameButton>();
                                if (click.IsClick)
                                {
                                    // A visible Confirm means multi-pick mode, which is set when
                                    // max is not 1; otherwise a single click answers at once.
                                    if (ConfirmButton.gameObject.activeSelf)
                                    {
                                        if (!MultiWindowList.GetChild(x).GetChild(y).Find("Select").gameObject.activeSelf)
                                        {
                                            int n = 0;
                                            // Counts the selected rows in the clicked button's own
                                            // column so the per-column cap y can be enforced.
                                            for(int z = 0; z < click.transform.parent.parent.childCount; z++)
                                            {
                                                if (click.transform.parent.parent.GetChild(z).Find("Select").gameObject.activeSelf) { n++; }
                                            }
                                            
                                            if (n < ControlRange.y)
                                            {
                                                MultiWindowList.GetChild(x).GetChild(y).Find("Select").gameObject.SetActive(true);
                                                SelectControlCache.Add(click);
                                                // Past the total x, the oldest picks are unselected
                                                // first. For example, with x at 2, picking a third
                                                // option clears the first.
                                                while (SelectControlCache.Count > ControlRange.x)
                                                {
                                                    GameButton remove = SelectControlCache[0];
                                                    SelectControlCache.RemoveAt(0);
                                                    remove.transform.parent.Find("Select").gameObject.SetActive(false);
                                                }
                                            }

                                        }
                                        else
                                        {
                                            MultiWindowList.GetChild(x).GetChild(y).Find("Select").gameObject.SetActive(false);
                                            SelectControlCache.Remove(click);
                                        }

                                        // Confirm opens only once exactly the full total max is
                                        // picked, not at any lower count.
                                        if (SelectControlCache.Count >= max)
                                        {

                                            ConfirmButton.interactable = true;
                                        }
                                        else { ConfirmButton.interactable = false; }
                                    }
                                    else
                                    {
                                        // Single-pick answer: the current GameManager.op followed
                                        // by the option's argi.
                                        List<int> re = new List<int>();
                                        re.Add(GameManager.op);
                                        re.Add(click.argi);
                                        Core.Send(Core.CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_OPTION, re.ToArray()));
                                    }
                                }
                                click.IsClick = false;
                            }
                        }


                    });
                }
                // Options are cleared only when the next entry starts a new column, so two "@" in
                // a row would repeat the same options in a second column.
                if (i + 1 < cons.Length && cons[i + 1] != "@") { option.Clear(); }
                count++;
            }
        }
        MultiWindow.Find("Lable").GetComponent<TextMeshProUGUI>().text = lable;
        MultiWindow.Find("Tip").GetComponent<TextMeshProUGUI>().text = Core.TransTip(tip);
        // With max at 1 there is no Confirm, which switches the listener to send on the first
        // click.
        if (max == 1)
        {
            MultiWindow.Find("Confirm").gameObject.SetActive(false);
        }
        else
        {
            MultiWindow.Find("Confirm").gameObject.SetActive(true);
        }
        MultiWindow.Find("Cancel").gameObject.SetActive(cancel);
        // The listeners read ConfirmButton when clicked, not while the window is being built.
        ConfirmButton = MultiWindow.Find("Confirm").GetComponent<Button>();
        ConfirmButton.interactable = false;
    }
    /// <summary>
    /// Shows up to four sortable card rows, with names giving both the row count and the titles.
    /// Row i is filled from ChooseCache, ChooseCache2, ChooseCache3 or ChooseCache4 in that order.
    /// Only the player at seat may select, and other seats get no Confirm or Cancel.
    /// </summary>
    public void CreateSortCardWindow(int seat,bool visual,bool cancel, int min, int max, string lable, string tip,string[] names)
    {
        ReferenceGame Reference = SystemGame.Instance.Reference;
        ConfirmButton = Reference.SortCardWindow.Find("Confirm").GetComponent<Button>();
        target = Core.GetPlayer(seat);

        // i is kept after the first loop so the second loop hides the rows left over; with two
        // names, rows 2 and 3 are hidden.
        int i = 0;
        ControlRange = new Vector2Int(min, max);
        for (; i < names.Length; i++)
        {
            Reference.SortWindowList[i].gameObject.SetActive(true);
            Reference.SortWindowList[i].GetComponent<TextMeshProUGUI>().text = names[i];
            Reference.SortLists[i].IsSelect = false;
            Reference.SortLists[i].CanSelect = (seat == Room.Instance.SeatId);
            List<CardInfo> cards = ChooseCache;
            if (i == 1) { cards = ChooseCache2; }
            else if (i == 2) { cards = ChooseCache3; }
            else if (i == 3) { cards = ChooseCache4; }
            // A row's cards stay hidden only when visual is false and
            // Room.Instance.IsTeamVisual(seat) is also false.
            if (!visual && !Room.Instance.IsTeamVisual(seat))
            {
                CreateCardList(Reference.SortWindowList[i].Find("List").GetComponent<CardList>(), cards, false, false);
            }
            else
            {
                CreateCardList(Reference.SortWindowList[i].Find("List").GetComponent<CardList>(), cards, false, true);
            }
        }
        for (; i < 4; i++)
        {
            Reference.SortWindowList[i].gameObject.SetActive(false);
            Reference.SortLists[i].IsSelect = false;
        }

        Reference.SortCardWindow.Find("Lable").GetComponent<TextMeshProUGUI>().text = lable;
        Reference.SortCardWindow.Find("Tip").GetComponent<TextMeshProUGUI>().text = Core.TransTip(tip);

        // Confirm is switched on for everyone here and then hidden again below for other seats.
        Reference.SortCardWindow.Find("Confirm").gameObject.SetActive(true);
        Reference.SortCardWindow.Find("Cancel").gameObject.SetActive(cancel);
        Reference.SortCardWindow.Find("Cancel").GetComponent<Button>().interactable = cancel;

        if(seat != Room.Instance.SeatId)
        {
            ConfirmButton.gameObject.SetActive(false);
            Reference.SortCardWindow.Find("Cancel").gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Sends only the op, with no row index, as the cancel answer, then slides the window out.
    /// </summary>
    public void SortCardCancel()
    {
        Core.Send(Core.CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_OPTION, new int[] { GameManager.op }));
        if (Now != null)
        {
            StartCoroutine(WindowExit(Now));
        }
    }
    /// <summary>
    /// Sends op followed by the Index of each row flagged IsSelect, in SortLists order.
    /// </summary>
    public void SendSortCardWindowMsg()
    {
        List<int> op = new List<int>();
        op.Add(GameManager.op);
        foreach (SortList list in SystemGame.Instance.Reference.SortLists)
        {
            if (list.IsSelect)
            {
                op.Add(list.Index);
            }
        }
        Core.Send(Core.CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_OPTION, op.ToArray()));
        if (Now != null)
        {
            StartCoroutine(WindowExit(Now));
        }
    }

    /// <summary>
    /// Sends op followed by the picked buttons' argi in the order they were picked.
    /// </summary>
    public void SendControlWindowMsg()
    {
        List<int> rec = new List<int>();
        rec.Add(GameManager.op);
        foreach (GameButton button in SelectControlCache)
        {
            rec.Add(button.argi);
        }
        Core.Send(Core.CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_OPTION, rec.ToArray()));
        if (Now != null)
        {
            StartCoroutine(WindowExit(Now));
        }
    }
    /// <summary>
    /// Builds a two-column list of text options, numbered from 0 in cons order. min and max bound
    /// the pick count, and when both are 1 a click answers at once instead of waiting for Confirm.
    /// </summary>
    public void CreateControlWindow(List<string> cons, string lable, string tip, int min, int max)
    {
        SelectControlCache.Clear();
        // Clears the buttons of the previous control window. Destroy is deferred, so childCount
        // stays stable during the loop.
        for (int i = 0; i < ControlWindowList.childCount; i++)
        {
            Destroy(ControlWindowList.GetChild(i).gameObject);
        }
        ControlRange = new Vector2Int(min, max);
        for (int i = 0; i < cons.Count; i++)
        {
            Transform t = Instantiate(ControlPrefab, ControlWindowList);
            // Even options go left at x -268 and odd ones right at x 250, with each pair 78 lower
            // than the last; option 3 sits at (250, 30).
            t.localPosition = new Vector2(i % 2 == 0 ? -268 : 250, 108 - (78 * (i / 2)));

            t.Find("Select").gameObject.SetActive(false);
            var button = t.Find("Button").GetComponent<GameButton>();
            button.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Core.TransTip(cons[i]);
            button.argi = i;
            // The listener scans every button and acts on the one with IsClick set, then clears
            // IsClick on all of them.
            button.onClick.AddListener(() =>
            {
                for (int i = 0; i < ControlWindowList.childCount; i++)
                {
                    GameButton click= ControlWindowList.GetChild(i).Find("Button").GetComponent<GameButton>();
                    if (click.IsClick)
                    {
                        if (ConfirmButton.gameObject.activeSelf)
                        {
                            if (!ControlWindowList.GetChild(i).Find("Select").gameObject.activeSelf)
                            {
                                ControlWindowList.GetChild(i).Find("Select").gameObject.SetActive(true);
                                SelectControlCache.Add(click);
                                // Past max the oldest pick is dropped, and its Select mark is
                                // found by matching the button. With max at 2, a third pick
                                // unmarks the first.
                                while (SelectControlCache.Count > ControlRange.y)
                                {
                                    GameButton remove = SelectControlCache[0];
                                    SelectControlCache.RemoveAt(0);
                                    for(int x = 0; x < ControlWindowList.childCount; x++)
                                    {
                                        if (ControlWindowList.GetChild(x).Find("Button").GetComponent<GameButton>() == remove)
                                        {
                                            ControlWindowList.GetChild(x).Find("Select").gameObject.SetActive(false);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                ControlWindowList.GetChild(i).Find("Select").gameObject.SetActive(false);
                                SelectControlCache.Remove(click);
                            }

                            // Confirm needs at least min selections.
                            if (SelectControlCache.Count >= min)
                            {

                                ConfirmButton.interactable = true;
                            }
                            else { ConfirmButton.interactable = false; }
                        }
                        else
                        {
                            // Single-pick answer sent right away: op followed by the option's
                            // index.
                            List<int> re = new List<int>();
                            re.Add(GameManager.op);
                            re.Add(click.argi);
                            Core.Send(Core.CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_OPTION, re.ToArray()));
                        }
                    }
                    click.IsClick = false;
                }

            });
        }
        ControlWindow.Find("Lable").GetComponent<TextMeshProUGUI>().text = lable;
        ControlWindow.Find("Tip").GetComponent<TextMeshProUGUI>().text = Core.TransTip(tip);
        // There is no Confirm for exactly one pick, which makes the listener send on click.
        if (min == 1 && max == 1)
        {
            ControlWindow.Find("Confirm").gameObject.SetActive(false);
        }
        else
        {
            ControlWindow.Find("Confirm").gameObject.SetActive(true);
        }
        ConfirmButton = ControlWindow.Find("Confirm").GetComponent<Button>();
        // Confirm starts enabled only when zero picks are allowed.
        ConfirmButton.interactable = min == 0;
    }
    /// <summary>
    /// Opens the distribution window. Every card from ChooseCache starts in the main pile, and
    /// names titles the target piles, whose width shrinks as more are shown. names[0] is read
    /// unconditionally, so names needs at least one entry. Moves arrive later through
    /// HandleFenPeiCard.
    /// </summary>
    public void CreateFenPeiWindow(int seat, bool visual, string lable, string tip, string main, string[] names)
    {
        ClearCache();
        target = Core.GetPlayer(seat);
        IsFenPei = true;
        FenPeiNum = names.Length;
        SystemGame.Instance.cardRange = new Vector2Int(99,99);
        bool idvisual = Room.Instance.IsTeamVisual(seat);
        // All three piles are switched back on before the pile count decides which ones to hide.
        FenPeiCard1.transform.parent.gameObject.SetActive(true);
        FenPeiCard2.transform.parent.gameObject.SetActive(true);
        FenPeiCard3.transform.parent.gameObject.SetActive(true);
        // Only the deciding seat can select. Cards show face up when visual is set or the seat's
        // team is visible.
        CreateCardList(FenPeiCard, ChooseCache, seat == Room.Instance.SeatId, visual||idvisual);
        FenPeiCardName.text = main;
        FenPeiCard1.transform.parent.localPosition = new Vector3(-787, -180);
        FenPeiCardName1.text = Core.GetTrans(names[0]);
        // One pile takes the full width of 1100. Two piles get 590 each. Three piles get 300 each,
        // placed at x -787, -229 and 335.
        if (names.Length == 1)
        {
            FenPeiCard1.length = 1100;
            FenPeiCard2.transform.parent.gameObject.SetActive(false);
            FenPeiCard3.transform.parent.gameObject.SetActive(false);
        }
        if (names.Length == 2)
        {
            FenPeiCard2.transform.parent.localPosition = new Vector3(60, -180);
            FenPeiCardName2.text = Core.GetTrans(names[1]);
            FenPeiCard1.length = 590;
            FenPeiCard2.length = 590;
            FenPeiCard3.transform.parent.gameObject.SetActive(false);

        }
        if (names.Length == 3)
        {
            FenPeiCard2.transform.parent.localPosition = new Vector3(-229, -180);
            FenPeiCardName2.text = Core.GetTrans(names[1]);
            FenPeiCard3.transform.parent.localPosition = new Vector3(335, -180);
            FenPeiCardName3.text = Core.GetTrans(names[2]);
            FenPeiCard1.length = 300;
            FenPeiCard2.length = 300;
            FenPeiCard3.length = 300;
        }
        // The deciding player's cards get WindowSwap status; everyone else's get plain Window.
        foreach (Card card in cache)
        {
            if (seat == Room.Instance.SeatId)
            {
                card.Status = CardStatus.WindowSwap;
            }
            else { card.Status = CardStatus.Window; }
        }





        FenPeiWindow.Find("Lable").GetComponent<TextMeshProUGUI>().text = lable;
        FenPeiWindow.Find("Tip").GetComponent<TextMeshProUGUI>().text = Core.TransTip(tip);

        FenPeiWindow.Find("Confirm").gameObject.SetActive(true);
        ConfirmButton = FenPeiWindow.Find("Confirm").GetComponent<Button>();
        if (seat != Room.Instance.SeatId)
        {
            ConfirmButton.gameObject.SetActive(false);
        }

        // Confirm starts enabled unless ConfirmFilter says otherwise.
        ConfirmButton.interactable = true;
        if (ConfirmFilter != null)
        {
            ConfirmButton.interactable = ConfirmFilter.Invoke();
        }
    }

    /// <summary>
    /// Shows two players' equipment and judge areas and unmasks only the cards that may move to the
    /// other player. filter is a comma-separated list of allowed card ids, compared as strings.
    /// </summary>
    public void CreateMoveCardWindow(int s1,int s2,string lable,string tip,string filter)
    {
        ClearCache();
        CardManager.Instance.MoveCard = true;
        string[] fs = filter.Split(',');
        // Exactly one card may be picked.
        SystemGame.Instance.cardRange = new Vector2Int(1, 1);

        // s1 and s2 index Room.Instance.PlayerList directly.
        Player p1 = Room.Instance.PlayerList[s1];
        MoveWindowName1.text =Core.GetTrans(p1.Hero);
        // Equip rows hold up to 5 slots and judge rows up to 4. An empty equip slot leaves a gap
        // at its slot position.
        CreateCardList(MoveCardWindow.Find("Equip1"), new Vector2(150, -50), 5, p1.EquipCard, false);
        CreateCardList(MoveCardWindow.Find("Judge1"), new Vector2(150, -50), 4, p1.JudgeCard, false);

        Player p2 = Room.Instance.PlayerList[s2];
        MoveWindowName2.text = Core.GetTrans(p2.Hero);
        CreateCardList(MoveCardWindow.Find("Equip2"), new Vector2(150, -50), 5, p2.EquipCard, false);
        CreateCardList(MoveCardWindow.Find("Judge2"), new Vector2(150, -50), 4, p2.JudgeCard, false);

        // Every card starts masked, then the loops below unmask the movable ones.
        foreach (Card card in cache)
        {
            card.m_Mask.SetActive(true);
            card.Selectable = false;
        }
        // Walks five equip slots, so both EquipCard arrays need at least five entries. An equipped
        // card becomes movable when the other player HasEquipSlot for that slot and the card's id
        // is in the filter.
        for (int i = 0; i < 5; i++)
        {
            if(p1.EquipCard[i]!=null  )
            {
                if(p2.HasEquipSlot(p1.EquipSlot[i],true) && fs.Contains(p1.EquipCard[i].Id.ToString()))
                {
                    // GetCard finds the Card object created above for this id.
                    Card card = GetCard(p1.EquipCard[i].Id);
                    card.m_Mask.SetActive(false);
                    card.Selectable = true;
                }
            }
            if (p2.EquipCard[i] != null )
            {
                if (p1.HasEquipSlot(p2.EquipSlot[i],true) && fs.Contains(p2.EquipCard[i].Id.ToString()))
                {
                    Card card = GetCard(p2.EquipCard[i].Id);
                    card.m_Mask.SetActive(false);
                    card.Selectable = true;
                }
            }
        }
        // A judge card may move only if the other player has no judge card with the same
        // ConvertName and its id is in the filter.
        foreach (CardInfo c in p1.JudgeCard)
        {
            if (Core.GetIndex< CardInfo>(p2.JudgeCard, c2 => c2.ConvertName == c.ConvertName) < 0 && fs.Contains(c.Id.ToString()))
            {
                Card card = GetCard(c.Id);
                card.m_Mask.SetActive(false);
                card.Selectable = true;
            }
        }
        foreach (CardInfo c in p2.JudgeCard)
        {
            if (Core.GetIndex< CardInfo>(p1.JudgeCard, c2 => c2.ConvertName == c.ConvertName) < 0 && fs.Contains(c.Id.ToString()))
            {
                Card card = GetCard(c.Id);
                card.m_Mask.SetActive(false);
                card.Selectable = true;
            }
        }



        MoveCardWindow.Find("Lable").GetComponent<TextMeshProUGUI>().text = lable;
        MoveCardWindow.Find("Tip").GetComponent<TextMeshProUGUI>().text = Core.TransTip(tip);

        // This window has no Cancel, and Confirm starts enabled.
        MoveCardWindow.Find("Cancel").gameObject.SetActive(false);
        MoveCardWindow.Find("Confirm").gameObject.SetActive(true);
        ConfirmButton = MoveCardWindow.Find("Confirm").GetComponent<Button>();


        ConfirmButton.interactable = true;
    }
    /// <summary>
    /// Sends message code 8 with op and the picked skill names as strings, in pick order.
    /// </summary>
    public void SendChooseSkillMsg()
    {
        Core.Send(Core.CreateMessage(MessageCategory.PLAY, 8, new int[] { GameManager.op }, new float[0], ChooseSkill.ToArray()));
        if (Now != null)
        {
            StartCoroutine(WindowExit(Now));
        }
    }
    /// <summary>
    /// Answers the hero window. With skill mode on (FenPeiNum above 0), it sends the first entry of
    /// ChooseSkill plus, if a skill button is masked, that skill's name; otherwise it sends all of
    /// ChooseSkill. Index 0 is read in skill mode, so ChooseSkill must hold an entry then.
    /// </summary>
    public void SendChooseHeroMsg()
    {
        if(FenPeiNum > 0)
        {
            ReferenceGame Reference = SystemGame.Instance.Reference;
            string hua = null;
            // If several masks were on, the last one in the list would win;
            // CreateSkillListFromHero keeps at most one masked.
            for (int i = 0; i < Reference.HeroWindowSkillList.childCount; i++)
            {
                if (Reference.HeroWindowSkillList.GetChild(i).Find("Mask").gameObject.activeInHierarchy)
                {
                    hua = Reference.HeroWindowSkillList.GetChild(i).name;
                }
            }
            if (hua == null)
            {
                Core.Send(Core.CreateMessage(MessageCategory.PLAY, 8, new int[] { GameManager.op }, new float[0], new string[] { ChooseSkill[0] }));
            }
            else
            {
                Core.Send(Core.CreateMessage(MessageCategory.PLAY, 8, new int[] { GameManager.op }, new float[0], new string[] { ChooseSkill[0], hua }));
            }
        }
        else { Core.Send(Core.CreateMessage(MessageCategory.PLAY, 8, new int[] { GameManager.op }, new float[0], ChooseSkill.ToArray())); }
        if (Now != null)
        {
            StartCoroutine(WindowExit(Now));
        }
    }
    public void SendFenPeiConfirm()
    {
        // Sends message code 10 with op only; the pile contents are not sent here.
        Core.Send(Core.CreateMessage(MessageCategory.PLAY, 10, new int[] { GameManager.op }));
        if (Now != null)
        {
            StartCoroutine(WindowExit(Now));
        }
    }
    /// <summary>
    /// Fills the hero window's skill row for hero h. In mode 1, a skill is left out if its info
    /// text contains any of the listed markers or if it appears in the HuaShenBan list under
    /// skill/config. click sets whether the buttons respond.
    /// </summary>
    public void CreateSkillListFromHero(string h,bool click,int mode)
    {
        Hero hero = Core.GetHero(h);
        ReferenceGame Reference = SystemGame.Instance.Reference;
        for (int i = 0; i < Reference.HeroWindowSkillList.childCount; i++)
        {
            Destroy(Reference.HeroWindowSkillList.GetChild(i).gameObject);
        }
        // Confirm waits until a skill is masked.
        ConfirmButton.interactable = false;
        for (int i = 0; i < hero.Skill.Length; i++)
        {
            if (mode == 1)
            {
                string info = Core.GetTrans(hero.Skill[i] + "_info");
                if (info.Contains("限定技，") || info.Contains("主公技，") || info.Contains("使命技，") || info.Contains("觉醒技，") || info.Contains("隐匿技，"))
                {
                    continue;
                }
                else
                {
                    // The config list is fetched again for each skill that passes the text check.
                    string[] jf = GameManager.GetVar<string[]>("skill/config", "HuaShenBan");
                    if (jf.Contains(hero.Skill[i]))
                    {
                        continue;
                    }
                }
            }
            // Positions use i from hero.Skill, so each left-out skill leaves a gap of 250 in the
            // row.
            var sk = Instantiate(SkillPrefab, Reference.HeroWindowSkillList);
            sk.name = hero.Skill[i];
            // Single choice: masking one skill unmasks all the others, and clicking the masked one
            // again unmasks it and disables Confirm.
            sk.onClick.AddListener(() =>
            {
                GameObject mask = sk.transform.Find("Mask").gameObject;
                if (!mask.activeInHierarchy)
                {
                    for (int i = 0; i < Reference.HeroWindowSkillList.childCount; i++)
                    {
                        if (Reference.HeroWindowSkillList.GetChild(i).Find("Mask").gameObject.activeInHierarchy)
                        {
                            Reference.HeroWindowSkillList.GetChild(i).Find("Mask").gameObject.SetActive(false);
                        }
                    }
                    mask.SetActive(true);

                    ConfirmButton.interactable = true;
                }
                else
                {
                    mask.SetActive(false);
                    ConfirmButton.interactable = false;
                }
            });
            sk.transform.localPosition = new Vector2(-525 + i * 250, -205);
            sk.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Core.GetTrans(sk.name);
            sk.interactable = click;
        }
    }
    /// <summary>
    /// Shows heros as heads in rows of five after clearing the old heads and skill buttons, and
    /// stores skillmode in FenPeiNum for SendChooseHeroMsg. Only the player at seat gets in-window
    /// heads and a Confirm, which starts enabled only when min is 0.
    /// </summary>
    public void CreateChooseHeroWindow(int seat,int min, int max,int skillmode,List<string> heros, string lable, string tip)
    {
        ReferenceGame Reference = SystemGame.Instance.Reference;
        ChooseSkill.Clear();
        ControlRange = new Vector2Int(min, max);
        FenPeiNum = skillmode;

        for (int i = 0; i < Reference.HeroWindowHeroList.childCount; i++)
        {
            Destroy(Reference.HeroWindowHeroList.GetChild(i).gameObject);
        }
        for (int i = 0; i < Reference.HeroWindowSkillList.childCount; i++)
        {
            Destroy(Reference.HeroWindowSkillList.GetChild(i).gameObject);
        }

        for (int i = 0; i < heros.Count; i++)
        {
            var head = Instantiate(SystemGame.Instance.PlayerPrefab, Reference.HeroWindowHeroList);
            // Heads sit five per row, 290 apart from x -580, with rows 350 apart from y -37. Index
            // 5 starts row two at (-580, -387).
            head.transform.localPosition = new Vector2(-580 + 290 * (i % 5), -37 - ((i / 5) * 350));
            head.name = heros[i];
            head.InWindow = seat == Room.Instance.Self.SeatId;
            head.m_CardCountObj.SetActive(false);
            head.SetHero(heros[i]);
            head.Selectable = false;
        }
        // Scroll height is 350 per row plus 80: 7 heroes give (7-1)/5+1 = 2 rows and a height of
        // 780.
        Reference.HeroWindowContent.sizeDelta = new Vector2(Reference.HeroWindowContent.sizeDelta.x, 350 * ((heros.Count - 1) / 5 + 1) + 80);
        // Scrolls back to the top.
        Reference.HeroWindowSR.normalizedPosition = new Vector2(0, 1);
        ChooseHeroWindow.Find("Lable").GetComponent<TextMeshProUGUI>().text = lable;
        ChooseHeroWindow.Find("Tip").GetComponent<TextMeshProUGUI>().text =Core.TransTip(tip);
        ChooseHeroWindow.Find("Confirm").gameObject.SetActive(seat == Room.Instance.SeatId);
        ConfirmButton = ChooseHeroWindow.Find("Confirm").GetComponent<Button>();
        ConfirmButton.interactable = min == 0;
        ChooseHeroWindow.Find("Cancel").gameObject.SetActive(false);
    }
    /// <summary>
    /// Builds skill buttons grouped under hero heads from str, written as hero:skill,skill with "|"
    /// between heroes. Every entry needs a ":" because seq[1] is read. Picks are capped at max with
    /// the oldest dropped, and Confirm tracks whether at least min are picked.
    /// </summary>
    public void CreateChooseSkillWindow(int seat, int min, int max, string str, string lable, string tip)
    {
        ChooseSkill.Clear();
        string[] sstk = str.Split('|');
        int count = 0;
        for (int i = 0; i < ChooseSkillList.childCount; i++)
        {
            Destroy(ChooseSkillList.GetChild(i).gameObject);
        }
        for (int i = 0; i < ChooseSkillHeroList.childCount; i++)
        {
            Destroy(ChooseSkillHeroList.GetChild(i).gameObject);
        }


        foreach (string single in sstk)
        {
            string[] seq = single.Split(':');
            string hero = seq[0];
            string[] skills = seq[1].Split(',');
            var t = Instantiate(HeroHeadPrefab, ChooseSkillHeroList);
            // Each hero gets a column 180 wide from x -640, with its skills stacked 80 apart from
            // y 50. For "a:x,y|b:z", skill y sits at (-640, -30) and skill z at (-460, 50).
            t.transform.localPosition = new Vector2(-640 + count * 180, 176);
            t.Hero = hero;
            int i = 0;
            foreach (var skill in skills)
            {
                var sk = Instantiate(SkillPrefab, ChooseSkillList);
                sk.name = skill;
                sk.onClick.AddListener(() =>
                {
                    GameObject mask = sk.transform.Find("Mask").gameObject;

                    if (!mask.activeInHierarchy)
                    {
                        mask.SetActive(true);
                        ChooseSkill.Add(sk.name);
                        // Picks beyond max drop the oldest first. It is unmasked by name, so
                        // every skill button with that name is cleared.
                        while (ChooseSkill.Count > max)
                        {
                            string name = ChooseSkill[0];
                            ChooseSkill.Remove(name);
                            for (int x = 0; x < ChooseSkillList.childCount; ++x)
                            {
                                if (ChooseSkillList.GetChild(x).name == name)
                                {
                                    ChooseSkillList.GetChild(x).Find("Mask").gameObject.SetActive(false);
                                }
                            }
                        }
                        if (ChooseSkill.Count >= min)
                        {
                            ConfirmButton.interactable = true;
                        }
                    }
                    else
                    {
                        mask.SetActive(false);
                        ChooseSkill.Remove(sk.name);
                    }

                    // Settles Confirm after every click, including an unpick that drops the count
                    // below min.
                    if (ChooseSkill.Count >= min)
                    {
                        ConfirmButton.interactable = true;
                    }
                    else
                    {
                        ConfirmButton.interactable = false;
                    }
                });
                sk.transform.localPosition = new Vector2(-640 + count * 180, 50 - (80 * i));
                sk.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Core.GetTrans(sk.name);
                // The buttons respond only at the choosing seat.
                sk.interactable = (seat == Room.Instance.SeatId);
                i++;
            }
            count++;
        }

        ChooseSkillWindow.Find("Lable").GetComponent<TextMeshProUGUI>().text = lable;
        ChooseSkillWindow.Find("Tip").GetComponent<TextMeshProUGUI>().text = Core.TransTip(tip);
        ChooseSkillWindow.Find("Confirm").gameObject.SetActive(seat==Room.Instance.SeatId);
        ConfirmButton = ChooseSkillWindow.Find("Confirm").GetComponent<Button>();
        ConfirmButton.interactable = min == 0;
        ChooseSkillWindow.Find("Cancel").gameObject.SetActive(false);
    }
    /// <summary>
    /// Opens the two-list window with cards1 on top and cards2 below; cardRange (min, max) applies
    /// to the lower list's size. In choose mode Cancel shows and the cards keep Window status;
    /// otherwise the deciding seat's cards get WindowSwap. Moves and swaps arrive later through
    /// HandleDoubleCard.
    /// </summary>
    public void CreateChooseDoubleCardsWindow(int seat, bool visual, List<CardInfo> cards1, List<CardInfo> cards2, int min, int max, string label, string tip, string upname, string downname, bool choose,int advisual)
    {
        ClearCache();
        target = Core.GetPlayer(seat);
        HandleDoubleChoose = choose;
        IsFenPei = false;
        SystemGame.Instance.cardRange = new Vector2Int(min, max);
        // Both lists are face down unless visual is set or the seat's team is visible. When they
        // are shown, advisual 3 hides both lists, 4 hides only the upper one and 5 only the lower
        // one.
        if (!visual && !Room.Instance.IsTeamVisual(seat))
        {
            CreateCardList(DoubleCardUp, cards1, seat == Room.Instance.SeatId, false);
            CreateCardList(DoubleCardDown, cards2, seat == Room.Instance.SeatId, false);
        }
        else
        {
            CreateCardList(DoubleCardUp, cards1, seat == Room.Instance.SeatId, (advisual == 3 || advisual == 4)?false:true);
            CreateCardList(DoubleCardDown, cards2, seat == Room.Instance.SeatId, (advisual == 3 || advisual == 5)?false:true);
        }
        
            foreach (Card card in cache)
            {
                if(seat == Room.Instance.SeatId && !choose)
                {
                card.Status = CardStatus.WindowSwap;
            }
            else{ card.Status = CardStatus.Window; }
            }
        ChooseDoubleCardWindow.Find("Lable").GetComponent<TextMeshProUGUI>().text = label;
        ChooseDoubleCardWindow.Find("Tip").GetComponent<TextMeshProUGUI>().text = Core.TransTip(tip);

        ChooseDoubleCardWindow.Find("Confirm").gameObject.SetActive(true);
        ChooseDoubleCardWindow.Find("Cancel").gameObject.SetActive(choose);
        ChooseDoubleCardWindow.Find("Cancel").GetComponent<Button>().interactable = choose;
        ConfirmButton = ChooseDoubleCardWindow.Find("Confirm").GetComponent<Button>();
        if (seat != Room.Instance.SeatId)
        {
            ConfirmButton.gameObject.SetActive(false);
        }
        CardDownName.text = downname;
        CardUpName.text = upname;
        // The lower list's size is the count checked against min.
        ConfirmButton.interactable = DoubleDown.Count >= min;
        // With a choose limit, the deciding seat's cards are masked according to HandleFilter,
        // which must be set then. ConfirmFilter can only turn an enabled Confirm off.
        if(CardManager.Instance.ChooseLimit > 0 && seat == Room.Instance.SeatId)
        {
            foreach(var card in DoubleUp)
            {
                if (!HandleFilter.Invoke(card, true))
                {
                    card.m_Mask.SetActive(true);
                    card.Selectable = false;
                }
                else
                {
                    card.m_Mask.SetActive(false);
                    card.Selectable = true;
                }
            }
            foreach (var card in DoubleDown)
            {
                if (!HandleFilter.Invoke(card, false))
                {
                    card.m_Mask.SetActive(true);
                    card.Selectable = false;
                }
                else
                {
                    card.m_Mask.SetActive(false);
                    card.Selectable = true;
                }
            }
            if (ConfirmButton.interactable && ConfirmFilter != null)
            {
                ConfirmButton.interactable = ConfirmFilter.Invoke();
            }
        }
    }
    /// <summary>
    /// Shows player's hand for picking between min and max cards. The hand is face down unless
    /// visual is set or the seat's team is visible. ChooseFilter is applied only when visual is set
    /// and a choose limit is active.
    /// </summary>
    public void CreateChooseMiddleCardWindow(Player player, bool cancel, int min, int max, string lable, string tip, bool visual = false)
    {
        ClearCache();
        target = player;
        SystemGame.Instance.cardRange = new Vector2Int(min, max);
        if (!visual && !Room.Instance.IsTeamVisual(player.SeatId))
        {
            // Cards are selectable only when max > 0. Confirm is enabled up front only when max
            // is 0.
            CreateCardList(MiddleCardWindowHand, player.HandCard, max > 0, false);
        }
        else
        {
            CreateCardList(MiddleCardWindowHand, player.HandCard, max > 0, true);
        }
        if (visual && CardManager.Instance.ChooseLimit > 0)
        {
            foreach (var card in cache)
            {
                if (card.Selectable && !ChooseFilter.Invoke(card))
                {
                    card.m_Mask.SetActive(true);
                    card.Selectable = false;
                }
            }
        }
        ChooseMiddleCardWindow.Find("Lable").GetComponent<TextMeshProUGUI>().text = lable;
        ChooseMiddleCardWindow.Find("Tip").GetComponent<TextMeshProUGUI>().text = Core.TransTip(tip);



        ChooseMiddleCardWindow.Find("Cancel").GetComponent<Button>().interactable = cancel;
        ChooseMiddleCardWindow.Find("Cancel").gameObject.SetActive(cancel);
        ChooseMiddleCardWindow.Find("Confirm").gameObject.SetActive(true);
        ConfirmButton = ChooseMiddleCardWindow.Find("Confirm").GetComponent<Button>();
        ConfirmButton.interactable = max == 0;
    }
    /// <summary>
    /// Shows the areas of player named in region: 'h' for the hand, 'e' for equipment, 'j' for
    /// judge. Equip and judge rows missing from region are hidden, while the hand list is left as
    /// it was. Confirm appears only when max is above 1 and starts disabled.
    /// </summary>
    public void CreateChooseFullCardWindow(Player player, bool cancel, int min, int max, string lable, string tip, string region, bool visual = false)
    {
        ClearCache();
        target = player;
        SystemGame.Instance.cardRange = new Vector2Int(min, max);
        if (region.Contains('h'))
        {
            if (!visual && !Room.Instance.IsTeamVisual(player.SeatId))
            {
                CreateCardList(FullCardWindowHand, player.HandCard, true, false);
            }
            else
            {
                CreateCardList(FullCardWindowHand, player.HandCard, true, true);
            }
        }
        if (region.Contains('e'))
        {
            CreateCardList(ChooseFullCardWindow.Find("Equip"), new Vector2(150, -50), 5, player.EquipCard, false);
        }
        else { ChooseFullCardWindow.Find("Equip").gameObject.SetActive(false); }
        if (region.Contains('j'))
        {
            CreateCardList(ChooseFullCardWindow.Find("Judge"), new Vector2(150, -50), 4, player.JudgeCard, false);
        }
        else { ChooseFullCardWindow.Find("Judge").gameObject.SetActive(false); }
        // When visual is set and either a choose limit or ChooseCardFilter is present, each
        // selectable card is tested by ChooseFilter, then by ChooseCardFilter if set. Failing
        // either test masks the card.
        if (visual)
        {
            if (CardManager.Instance.ChooseLimit > 0 || CardManager.Instance.ChooseCardFilter != null)
            {
                foreach (var card in cache)
                {
                    if (card.Selectable && !ChooseFilter.Invoke(card))
                    {
                        card.m_Mask.SetActive(true);
                        card.Selectable = false;
                    }
                    if (CardManager.Instance.ChooseCardFilter != null && card.Selectable && !CardManager.Instance.ChooseCardFilter.Invoke(card))
                    {
                        card.m_Mask.SetActive(true);
                        card.Selectable = false;
                    }
                }
            }
        }

        ChooseFullCardWindow.Find("Lable").GetComponent<TextMeshProUGUI>().text = lable;
        ChooseFullCardWindow.Find("Tip").GetComponent<TextMeshProUGUI>().text = Core.TransTip(tip);
        ChooseFullCardWindow.Find("Cancel").GetComponent<Button>().interactable = cancel;
        ChooseFullCardWindow.Find("Cancel").gameObject.SetActive(cancel);

        ChooseFullCardWindow.Find("Confirm").gameObject.SetActive(max > 1);
        ConfirmButton = ChooseFullCardWindow.Find("Confirm").GetComponent<Button>();
        ConfirmButton.interactable = false;
    }
    /// <summary>
    /// Shows a loose set of cards centered in a row, up to six across from (-384, -30); more than
    /// six squeeze into the same width, and three sit at -160, 0 and 160. Confirm appears when max
    /// is above 1 and starts enabled only when min is 0.
    /// </summary>
    public void CreateChooseLittleCardWindow(List<CardInfo> cards, bool cancel, string lable, string tip, int min, int max)
    {
        ClearCache();
        SystemGame.Instance.cardRange = new Vector2Int(min, max);
        CreateCardList(ChooseLittleCardWindow.Find("List"), new Vector2(-384, -30), 6, cards, true);
        ChooseLittleCardWindow.Find("Lable").GetComponent<TextMeshProUGUI>().text = lable;
        ChooseLittleCardWindow.Find("Tip").GetComponent<TextMeshProUGUI>().text = Core.TransTip(tip);
        ChooseLittleCardWindow.Find("Cancel").GetComponent<Button>().interactable = cancel;
        ChooseLittleCardWindow.Find("Cancel").gameObject.SetActive(cancel);
        ChooseLittleCardWindow.Find("Confirm").gameObject.SetActive(max > 1);
        ConfirmButton = ChooseLittleCardWindow.Find("Confirm").GetComponent<Button>();
        ConfirmButton.interactable = min == 0;
    }
    /// <summary>
    /// Sends op, the ids of cards marked WindowSelect and a closing -1, then starts the exit slide
    /// and locks every cached card. The cards stay in cache until the slide ends.
    /// </summary>
    public void SendSelectMsg()
    {
        List<int> rec = new List<int>();
        rec.Add(GameManager.op);
        rec.AddRange(GetSelectCardId());
        rec.Add(-1);
        Core.Send(Core.CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_CHOOSE, rec.ToArray()));
        if (Now != null)
        {
            StartCoroutine(WindowExit(Now));
        }
        SetCardSelectable(false);
    }
    /// <summary>
    /// Does nothing when no window is shown. Cancel is disabled first so a second press cannot send
    /// again. The answer is op with -1 and no card ids.
    /// </summary>
    public void CancelChooseCard()
    {
        if (Now == null) { return; }
        Now.Find("Cancel").GetComponent<Button>().interactable = false;
        Core.Send(Core.CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_CHOOSE, new int[] { GameManager.op, -1 }, Config.floatEmpty, Config.stringEmpty));
        if (Now != null)
        {
            StartCoroutine(WindowExit(Now));
        }
        SetCardSelectable(false);
    }
    /// <summary>
    /// The running enter or exit slide. Starting either one stops the previous one, so only one
    /// slide runs at a time.
    /// </summary>
    private Coroutine WindowAnim;
    /// <summary>
    /// Has to be run with StartCoroutine. It parks the eight picker windows above the screen at y
    /// 1035, then starts the slide of window to target.
    /// </summary>
    public IEnumerator WindowEnter(Transform window, Vector2 target)
    {
        if (WindowAnim != null)
        {
            StopCoroutine(WindowAnim);
        }
        ChooseFullCardWindow.localPosition = new Vector2(ChooseFullCardWindow.localPosition.x, 1035);
        ChooseLittleCardWindow.localPosition = new Vector2(ChooseLittleCardWindow.localPosition.x, 1035);
        ChooseMiddleCardWindow.localPosition = new Vector2(ChooseMiddleCardWindow.localPosition.x, 1035);
        ChooseDoubleCardWindow.localPosition = new Vector2(ChooseDoubleCardWindow.localPosition.x, 1035);
        ChooseSkillWindow.localPosition = new Vector2(ChooseSkillWindow.localPosition.x, 1035);
        MoveCardWindow.localPosition = new Vector2(MoveCardWindow.localPosition.x, 1035);
        FenPeiWindow.localPosition = new Vector2(FenPeiWindow.localPosition.x, 1035);
        ControlWindow.localPosition = new Vector2(ControlWindow.localPosition.x, 1035);
        WindowAnim = StartCoroutine(_WindowEnter(window, target));
        yield return null;
    }
    /// <summary>
    /// Applies one distribution move. Card id leaves its current pile, the rest of that pile
    /// re-lay, and the card joins pile target (0 is the main pile, 1 to 3 the named ones). Unknown
    /// ids are ignored. The target parameter hides the target field here.
    /// </summary>
    public void HandleFenPeiCard(int seat,int id, int target)
    {

            Card card = GetCard(id);
            if (card != null)
            {
                card.CardList.list.Remove(card);
                for (int i = 0; i < card.CardList.list.Count; ++i)
                {
                    Vector2 pos = card.CardList.GetPos(i);
                    card.CardList.StartCardAnim(card.CardList.list[i], pos);
                }
                switch (target)
                {
                    case 0:
                        card.CardList = FenPeiCard;
                        card.transform.SetParent(FenPeiCard.m_CardList);
                        FenPeiCard.list.Add(card); break;
                    case 1:
                        card.CardList = FenPeiCard1;
                        card.transform.SetParent(FenPeiCard1.m_CardList);
                        FenPeiCard1.list.Add(card); break;
                    case 2:
                        card.CardList = FenPeiCard2;
                        card.transform.SetParent(FenPeiCard2.m_CardList);
                        FenPeiCard2.list.Add(card); break;
                    case 3:
                        card.CardList = FenPeiCard3;
                        card.transform.SetParent(FenPeiCard3.m_CardList);
                        FenPeiCard3.list.Add(card); break;
                }
                // Re-lays the receiving pile so the newly added last card animates into place.
                for (int i = 0; i < card.CardList.list.Count; ++i)
                {
                    Vector2 pos = card.CardList.GetPos(i);
                    card.CardList.StartCardAnim(card.CardList.list[i], pos);
                }
            // Status changes only at the deciding seat; elsewhere the card keeps its previous
            // status.
            if(seat == Room.Instance.SeatId)
            {
                card.Status = CardStatus.WindowSwap;
            }
            
            if (ConfirmFilter != null)
            {
                ConfirmButton.interactable = ConfirmFilter.Invoke();
            }
        }
    }
    /// <summary>
    /// Applies a move in the two-list window. With c2 negative, card c1 moves to the end of the
    /// other list; otherwise c1 and c2 swap places inside one list. Ids that are not found, or a
    /// pair split across the two lists, are ignored.
    /// </summary>
    public void HandleDoubleCard(int seat,int c1, int c2)
    {
        if (c2 < 0)
        {
            List<Card> destination;
            List<Card> source;
            int index;

            // The index is searched twice: once to pick the side and once to store it.
            if (Core.GetIndex<Card>(DoubleCardUp.list, c => { return c.Id == c1; }) >= 0)
            {
                destination = DoubleCardDown.list;
                source = DoubleCardUp.list;
                index = Core.GetIndex<Card>(DoubleCardUp.list, c => { return c.Id == c1; });
            }
            else if (Core.GetIndex<Card>(DoubleCardDown.list, c => { return c.Id == c1; }) >= 0)
            {
                destination = DoubleCardUp.list;
                source = DoubleCardDown.list;
                index = Core.GetIndex<Card>(DoubleCardDown.list, c => { return c.Id == c1; });
            }
            else { return; }
            var card = source[index];
            // Reparented and placed last so it draws above the cards already in that list.
            card.transform.SetParent((destination == DoubleCardUp.list) ? DoubleCardUp.m_CardList : DoubleCardDown.m_CardList);
            card.transform.SetAsLastSibling();
            if(seat == Room.Instance.SeatId)
            {
                card.Status = CardStatus.WindowSwap;
            }
            source.RemoveAt(index);
            destination.Add(card);
            card.CardList = (destination == DoubleCardUp.list) ? DoubleCardUp : DoubleCardDown;
            // Both lists are re-laid because each one changed length.
            for (int i = 0; i < DoubleCardDown.list.Count; ++i)
            {
                Vector2 p = DoubleCardDown.GetPos(i);
                DoubleCardDown.StartCardAnim(DoubleCardDown.list[i], p);
            }
            for (int i = 0; i < DoubleCardUp.list.Count; ++i)
            {
                Vector2 p = DoubleCardUp.GetPos(i);
                DoubleCardUp.StartCardAnim(DoubleCardUp.list[i], p);
            }


            // After the move, the filters are re-run over both lists so masks follow the new
            // membership.
            if(CardManager.Instance.ChooseLimit > 0 && seat == Room.Instance.SeatId)
            {
                foreach (var card1 in DoubleUp)
                {
                    if (!HandleFilter.Invoke(card1, true))
                    {
                        card1.m_Mask.SetActive(true);
                        card1.Selectable = false;
                    }
                    else
                    {
                        card1.m_Mask.SetActive(false);
                        card1.Selectable = true;
                    }
                }
                foreach (var card1 in DoubleDown)
                {
                    if (!HandleFilter.Invoke(card1, false))
                    {
                        card1.m_Mask.SetActive(true);
                        card1.Selectable = false;
                    }
                    else
                    {
                        card1.m_Mask.SetActive(false);
                        card1.Selectable = true;
                    }
                }
            }

            // Confirm depends on the lower list staying within cardRange. With (1, 2), one or two
            // cards below enable it, and three do not.
            ConfirmButton.interactable = DoubleCardDown.list.Count >= SystemGame.Instance.cardRange.x && DoubleCardDown.list.Count <= SystemGame.Instance.cardRange.y;
            if (ConfirmButton.interactable && ConfirmFilter != null)
            {
                ConfirmButton.interactable = ConfirmFilter.Invoke();
            }
        }
        else
        {
            CardList cl;
            int first;
            int second;
            // The swap needs both ids in the list where c1 was found.
            if (Core.GetIndex<Card>(DoubleCardUp.list, c => { return c.Id == c1; }) >= 0)
            {
                cl = DoubleCardUp;
                first = Core.GetIndex<Card>(DoubleCardUp.list, c => { return c.Id == c1; });
                second = Core.GetIndex<Card>(DoubleCardUp.list, c => { return c.Id == c2; });
                if (second < 0) { return; }
            }
            else if (Core.GetIndex<Card>(DoubleCardDown.list, c => { return c.Id == c1; }) >= 0)
            {
                cl = DoubleCardDown;
                first = Core.GetIndex<Card>(DoubleCardDown.list, c => { return c.Id == c1; });
                second = Core.GetIndex<Card>(DoubleCardDown.list, c => { return c.Id == c2; });
                if (second < 0) { return; }
            }
            else return;
            // cl.Swap reorders the list, and the loop then animates every card to its new slot.
            cl.Swap(first, second);
            for (int i = 0; i < cl.list.Count; ++i)
            {
                Vector2 p = cl.GetPos(i);
                cl.StartCardAnim(cl.list[i], p);
            }
        }
    }
    /// <summary>
    /// Slides window linearly from y 1000 to target.y over 0.5 s, with x fixed at target.x; at 0.25
    /// s toward y 0 it is at y 500. The loop stops just short of 0.5 s, so the last line snaps it
    /// to target.
    /// </summary>
    private IEnumerator _WindowEnter(Transform window, Vector2 target)
    {
        window.gameObject.SetActive(true);
        float time = 0;
        float total = 0.5f;
        Vector2 Start = new Vector2(window.localPosition.x, 1000);
        window.localPosition = Start;
        // Now is set at the start, so a Send during the slide still closes this window.
        Now = window;
        while (time < total)
        {
            window.localPosition = new Vector2(target.x, Start.y + (target.y - Start.y) * time / total);
            time += Time.deltaTime;
            yield return null;
        }
        window.localPosition = target;
    }
    public IEnumerator WindowExit(Transform window)
    {
        if (WindowAnim != null)
        {
            StopCoroutine(WindowAnim);
        }
        WindowAnim = StartCoroutine(_WindowExit(window));
        yield return null;
    }
    /// <summary>
    /// Slides window back to y 1000 over 0.5 s and only then hands its cards back with ClearCache.
    /// If WindowEnter stops this coroutine first, that ClearCache is skipped; most card windows
    /// call ClearCache at their start.
    /// </summary>
    public IEnumerator _WindowExit(Transform window)
    {
        float time = 0;
        float total = 0.5f;
        Vector2 Target = new Vector2(window.localPosition.x, 1000);
        Vector2 Start = window.localPosition;
        // Now is cleared before any movement, so repeated Send or Cancel calls see no window and
        // start no second exit.
        Now = null;
        while (time < total)
        {
            window.localPosition = new Vector2(Target.x, Start.y + (Target.y - Start.y) * time / total);
            time += Time.deltaTime;
            yield return null;
        }
        window.transform.localPosition = Target;
        ClearCache();
    }
    /// <summary>
    /// Hands cards back from the end of cache, detaching each from its CardList first so that list
    /// keeps no returned card.
    /// </summary>
    private void ClearCache()
    {
        while (cache.Count > 0)
        {
            Card card = cache[cache.Count - 1];
            if (card.CardList != null)
            {
                card.CardList.list.Remove(card);
            }
            Cache.Instance.Destroy(card);
            cache.RemoveAt(cache.Count - 1);
        }
    }
    /// <summary>
    /// Creates a Card in list for each entry of cards, adds it to cache and list.list, and gives it
    /// Window status. When visual is false, cards that Room.Instance.Self may see stay face up and
    /// move to the front, the rest show backs, and Core.RandomSort reorders the list. list.list
    /// must start empty, because positions are laid from index 0 for cards.Count entries.
    /// </summary>
    void CreateCardList(CardList list, List<CardInfo> cards, bool select, bool visual)
    {
        List<Card> faceUpCards = null;
        for (int i = 0; i < cards.Count; i++)
        {
            Card card = Cache.Instance.Create(cards[i], list.m_CardList);
            card.Selectable = select;
            card.CardList = list;
            card.Status = CardStatus.Window;

            if (!visual)
            {
                // A card stays face up in a hidden list only if Room.Instance.Self may see it and
                // target, the player each window sets (the cards' owner, or the window's seat),
                // lacks the "hidevh" buff.
                if (card.Info.IsVisual(Room.Instance.Self) && target != null && !target.HasBuff("hidevh"))
                {
                    if(faceUpCards == null) { faceUpCards = new List<Card>(); }
                    faceUpCards.Add(card);
                }
                else
                {
                    card.SetCardBack();
                }
            }
            cache.Add(card);
            list.list.Add(card);
        }
        if (!visual)
        {
            if(faceUpCards != null)
            {
                // Moves each face-up card into slot i in order. For [x, y, z] with only y face up,
                // index 1 trades with index 0 to give [y, x, z].
                for(int i = 0; i < faceUpCards.Count; i++)
                {
                    var c = list.list.IndexOf(faceUpCards[i]);
                    if (c >= 0)
                    {
                        list.list[c] = list.list[i];
                        list.list[i] = faceUpCards[i];
                    }
                }
                // The face-up count is passed to Core.RandomSort along with the list.
                Core.RandomSort(list.list, faceUpCards.Count);
            }
            else
            {
                Core.RandomSort(list.list);
            }
        }
        for (int i = 0; i < cards.Count; ++i)
        {
            list.list[i].transform.localPosition = list.GetPos(i);
            list.list[i].transform.SetAsLastSibling();
        }
    }
    /// <summary>
    /// Lays cards in one row from startPos without a CardList; it is used for the equip, judge and
    /// loose-card rows. Up to maxCard cards sit 160 apart; more are squeezed into the span of
    /// maxCard, so with maxCard 5 and 8 cards the gap is 640/7, about 91. centermargin centers rows
    /// shorter than maxCard.
    /// </summary>
    void CreateCardList(Transform parent, Vector2 startPos, int maxCard, List<CardInfo> cards, bool centermargin = false)
    {
        parent.gameObject.SetActive(true);
        float gap;
        float length = (maxCard - 1) * 160;
        Vector2 start = startPos;
        if (cards.Count < maxCard)
        {
            gap = 160;
            if (centermargin)
            {
                length = (cards.Count - 1) * 160;
                start = new Vector2(-length / 2, start.y);
            }
        }
        else
        {
            gap = length / (cards.Count - 1);
        }
        for (int i = 0; i < cards.Count; i++)
        {
            // A null entry, such as an empty equip slot, gets no card but keeps its slot's place
            // in the row.
            if (cards[i] == null) { continue; }
            Card card = Cache.Instance.Create(cards[i], parent);
            card.Selectable = true;
            card.Status = CardStatus.Window;
            card.transform.localPosition = new Vector2(start.x + gap * i, start.y);
            cache.Add(card);
        }
    }
}
