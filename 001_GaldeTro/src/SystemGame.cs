/*
 * Runs the table UI of the game scene. It is a singleton MonoBehaviour that is set up in Awake and
 * Start, places player seats from a layout, runs the hero-selection window, and shows the
 * judgement, point-duel, chat and tip windows. Card and target selection run as a single coroutine
 * held in Wait, and each loop polls cardCache and targetCache every frame. The loop masks cards
 * and players through filters and enables the first option button once the selection fits
 * cardRange and targetRange. Option buttons come from a pool that grows as needed. Their click
 * handlers send a PLAY message carrying GameManager.op and then call ClearOptions, which clears
 * Card.Actionable and so ends the running loop; AfterChoose and AfterChooseToUse then reset card
 * status, temp cards and the period.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GaldeTro;
using GaldeTro.Net;
using GaldeTro.Protocol;
using Google.Protobuf.Collections;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static GaldeTro.Core;

public class SystemGame : MonoBehaviour
{
    /// <summary>
    /// Shared y position of every option button, used by both CreateOptions and
    /// CreateActionOptions.
    /// </summary>
    private float firstOptionY = -186f;

    /// <summary>
    /// Width and height of an option button. The width also feeds CreateOptions' usable span, and
    /// the height is kept for every button it sizes.
    /// </summary>
    private Vector2 optionInitSize = new(300, 62);

    /// <summary>
    /// Singleton handle assigned in Awake. The option lambdas below reach the scene through it
    /// because they are built in a field initializer, where they cannot use this.
    /// </summary>
    public static SystemGame Instance;

    public ReferenceGame Reference;

    public ReferenceSeGame ReferenceSe;

    public Player SetBuffPlayer;

    public int TiaoZhan;

    private int gameTime;

    private int pileNum;

    private int roundNum;

    public Player PlayerPrefab;

    public Button OptionPrefab;

    public Transform m_PlayerList;

    public Transform m_OptionsList;

    public GameObject m_JudgeWindow;

    public Card m_OriginJudge;

    public Card m_JudgeCard;

    public SkeletonGraphic m_JudgeAnimLeft;

    public SkeletonGraphic m_JudgeAnimRight;

    public TextMeshProUGUI m_JudgeLable;

    public Card m_NormalJudgeCard;

    public SkeletonGraphic m_NormalAnim;

    public GameObject m_CardJudgeObj;

    public GameObject m_NormalJudgeObj;

    public TextMeshProUGUI m_PileNum;

    public TextMeshProUGUI m_Tip;

    public GameObject m_TipBack;

    public TextMeshProUGUI m_TimeText;

    public TextMeshProUGUI m_RoundText;

    public Slider m_Progress;

    public SkeletonGraphic m_SkAnim;

    public SkeletonGraphic m_SkAnimMain;

    public AnimManager m_AnimManager;

    public Sprite PlayerHeadBack;

    public Sprite PlayerHeadSelect;

    /// <summary>
    /// Minimum (x) and maximum (y) number of target seats the current choice allows; _WaitChoose
    /// rewrites it from the filter.
    /// </summary>
    public Vector2Int targetRange;

    /// <summary>
    /// Minimum (x) and maximum (y) number of selected cards for the current choice.
    /// </summary>
    public Vector2Int cardRange;

    public bool isFinish;

    /// <summary>
    /// Seat ids of the selected players in selection order, so index 0 is the oldest pick. The
    /// trimming loops remove from the front.
    /// </summary>
    public List<int> targetCache = new();

    /// <summary>
    /// Selected cards in selection order. The trimming loop in _WaitChoose deselects cardCache[0]
    /// first.
    /// </summary>
    public List<Card> cardCache = new();

    public string tipCache = string.Empty;

    /// <summary>
    /// The single running selection coroutine. Every Wait* starter stops it before starting a new
    /// one, so two polling loops never fight over Options[0].
    /// </summary>
    private Coroutine Wait;

    public List<Button> Options = new();
    private List<TextMeshProUGUI> OptionsText = new();

    public CardManager CardManager;

    public List<Card> tempCard = new();

    private Period period;

    public Transform m_LineRenderer;

    /// <summary>
    /// Nine renderers used in rotation through GetLineIndex. They are filled in Start from the
    /// first nine children of m_LineRenderer.
    /// </summary>
    private LineRenderer[] lineRenderers = new LineRenderer[9];

    /// <summary>
    /// Index of the option the player clicked, or -1 while none is chosen. CreateOptions resets it
    /// to -1 and each Action entry sets its own index.
    /// </summary>
    public short ControlIndex = -1;

    private int lineIndex;

    private Sprite EggImg;

    private Sprite FlowerImg;

    public Sprite Egg2;

    /// <summary>
    /// Counter that ThrowAnim decrements once per throw, starting from 8.
    /// </summary>
    public int ThrowingNum = 8;

    public bool IsEgg;

    private bool initChoose;

    public Action<ChooseExtraParam> ChooseFilter;

    /// <summary>
    /// Step used to derive CreateOptions' span: 315 * 5 - 300 = 1275 units centred on
    /// optionCenterX.
    /// </summary>
    private float optionRange = 315f;

    private float optionCenterX = -250f;

    /// <summary>
    /// Flag that lets only one _SetDoubleHero coroutine load a hero bundle at a time. Others spin
    /// until it is cleared.
    /// </summary>
    private bool setTask;

    /// <summary>
    /// Click handlers for option positions 0 to 6, one per position. CreateOptions attaches
    /// Action[i] to Options[i]. Each handler reports its index to the server, records it in
    /// ControlIndex, and closes the options.
    /// </summary>
    private List<UnityAction> Action = new()
    {
        () =>
        {
            Send(CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_OPTION, new []{GameManager.op, 0}));
            Instance.ControlIndex = 0;
            Instance.ClearOptions();
        },
        () =>
        {
            Send(CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_OPTION, new []{GameManager.op, 1}));
            Instance.ControlIndex = 1;
            Instance.ClearOptions();
        },
        () =>
        {
            Send(CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_OPTION, new []{GameManager.op, 2}));
            Instance.ControlIndex = 2;
            Instance.ClearOptions();
        },
        () =>
        {
            Send(CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_OPTION, new []{GameManager.op, 3}));
            Instance.ControlIndex = 3;
            Instance.ClearOptions();
        },
        () =>
        {
            Send(CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_OPTION, new []{GameManager.op, 4}));
            Instance.ControlIndex = 4;
            Instance.ClearOptions();
        },
        () =>
        {
            Send(CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_OPTION, new []{GameManager.op, 5}));
            Instance.ControlIndex = 5;
            Instance.ClearOptions();
        },
        () =>
        {
            Send(CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_OPTION, new []{GameManager.op, 6}));
            Instance.ControlIndex = 6;
            Instance.ClearOptions();
        }
    };

    /// <summary>
    /// Elapsed game seconds; setting it also redraws the clock text without zero padding, so 125
    /// shows as "2 : 5".
    /// </summary>
    public int GameTime
    {
        get => gameTime;
        set
        {
            gameTime = value;
            var min = gameTime / 60;
            var sec = gameTime % 60;
            m_TimeText.text = $"{min} : {sec}";
        }
    }

    /// <summary>
    /// Draw-pile count; the setter keeps the on-screen number in step.
    /// </summary>
    public int PileNum
    {
        get => pileNum;
        set
        {
            pileNum = value;
            m_PileNum.text = pileNum.ToString();
        }
    }

    /// <summary>
    /// Round counter; the setter rewrites the round label through a fixed format string.
    /// </summary>
    public int RoundNum
    {
        get => roundNum;
        set
        {
            roundNum = value;
            m_RoundText.text = $"第 {roundNum} 轮";
        }
    }

    /// <summary>
    /// Current selection phase. Every assignment is pushed to SkillManager so skill buttons become
    /// clickable or not to match.
    /// </summary>
    public Period Period
    {
        get => period;
        set
        {
            period = value;
            SkillManager.Instance.SetButtonClickable(period);
        }
    }

    /// <summary>
    /// Runs before Start: it publishes the singleton, marks the game as running, and loads the egg
    /// and flower throw sprites.
    /// </summary>
    private void Awake()
    {
        // On screens narrower than 2:1 the canvas scales by width (match 0), so the wide layout is
        // not clipped at the sides.
        if (Screen.width < Screen.height * 2)
            Reference.Canvas.GetComponent<CanvasScaler>().matchWidthOrHeight = 0;
        GameManager.InGame = true;
        Instance = this;
        new Param();
        Player.IsLinkSelect = false;
        EggImg = Asset.GetAsset<Sprite>("img/player/egg");
        FlowerImg = Asset.GetAsset<Sprite>("img/player/flower");
        Egg2 = Asset.GetAsset<Sprite>("img/player/egg2");
    }

    /// <summary>
    /// Start runs as a coroutine. It configures the line renderers, pulls the filter delegates and
    /// hero loader from GameManager.GetVar, waits half a second, and only then lets the client
    /// handle messages.
    /// </summary>
    private IEnumerator Start()
    {
        AudioPlayer.Instance.cache.Clear();
        GameManager.status = 500;
        // Takes the first lineRenderers.Length (9) children of m_LineRenderer in order; fewer
        // children would make GetChild throw.
        for (int i = 0; i < lineRenderers.Length; i++)
        {
            lineRenderers[i] = m_LineRenderer.GetChild(i).GetComponent<LineRenderer>();
        }
        // Every line gets two world-space points and the same orange colour, widening slightly
        // from start to end.
        foreach (LineRenderer lr in lineRenderers)
        {
            lr.useWorldSpace = true;
            lr.positionCount = 2;
            lr.startColor = new Color(1f, 0.6f, 0f, 1f);
            lr.endColor = new Color(1f, 0.6f, 0f, 1f);
            lr.startWidth = 0.06f;
            lr.endWidth = 0.09f;
        }
        PlayerHeadBack = Asset.GetAsset<Sprite>("img/ui/view1");
        PlayerHeadSelect = Asset.GetAsset<Sprite>("img/ui/view2");
        System.Action loadHero = GameManager.GetVar<System.Action>("hero/load", "LoadHero");
        // The selection filter called from _WaitChoose. It is fetched here, so it is null until
        // Start has run.
        ChooseFilter = GameManager.GetVar<Action<ChooseExtraParam>>("game/func", "ChooseFilter");
        Window.Instance.HandleFilter = GameManager.GetVar<BoolAction<Card, bool>>("game/func", "HandleDoubleFilter");
        Window.Instance.ChooseFilter = GameManager.GetVar<BoolAction<Card>>("game/func", "WindowChooseFilter");
        loadHero();
        // Message handling is switched on only after this delay, so incoming messages arrive after
        // heroes are loaded and the scene objects are set up.
        yield return Config.wait_0_5s;
        ButtonGame.Instance.m_RecordWindow.transform.localPosition = new Vector2(1500, 0);
        Client.Instance.handleMsg = true;
        // After a reconnect, the server is asked to resend state and the flag is cleared so it is
        // sent only once.
        if (GameManager.reconnect)
        {
            Instance.Reference.ReconnectText.SetActive(true);
            Send(CreateMessage(MessageCategory.ROOM, RoomMessage.RECONNECT));
            GameManager.reconnect = false;
        }
    }

    /// <summary>
    /// Plays one thrown-object animation from source to target, egg or flower, over 0.6 seconds,
    /// and uses up one from ThrowingNum.
    /// </summary>
    public void ThrowAnim(Player source, Player target, bool egg)
    {
        ThrowingNum--;
        Sprite sprite = FlowerImg;
        if (egg) 
            sprite = EggImg;
        StartCoroutine(Core.ThrowEggAnim(source, target, sprite, 0.6f));
    }

    /// <summary>
    /// While IsEgg is set, any press of the left mouse button closes the egg window and clears the
    /// flag.
    /// </summary>
    void LateUpdate()
    {
        if (IsEgg && Input.GetMouseButton(0))
        {
            IsEgg = false;
            Reference.EggWindow.SetActive(false);
        }
    }

    #region 选将
    /// <summary>
    /// Sets up the hero-selection window once per scene. The initChoose guard makes later calls
    /// return at once. twoHero shows the second hero slot and twoRow shows a second candidate row
    /// for the other list.
    /// </summary>
    public void InitChooseHeroWindow(bool twoHero, bool twoRow, float time)
    {
        if (initChoose) 
            return;
        float oneX = 0;
        float heroMe = -163f;
        float heroOther = 195f;
        float heroX = 50f;
        Reference.ChooseHeroWindow.SetActive(true);
        Reference.HeroWindowHide.gameObject.SetActive(true);

        Reference.ChooseHeroMe.gameObject.SetActive(false);
        Reference.ChooseHeroOther.gameObject.SetActive(false);
        Reference.ChooseHeroOtherBack.gameObject.SetActive(twoHero);
        Reference.ChooseHeroPrepareButton.gameObject.SetActive(true);
        Reference.ChooseHeroConfirmButton.gameObject.SetActive(true);
        Reference.ChooseHeroPrepareButton.interactable = false;
        Reference.ChooseHeroConfirmButton.interactable = false;
        Reference.ChooseHeroHelpButton.gameObject.SetActive(twoRow);

        // With two heroes, the own slot sits at y -163 and the other slot at y 195; with one hero,
        // the own slot sits alone at y 50. All slots keep the x of ChooseHeroMeBack.
        if (twoHero)
        {
            Reference.ChooseHeroMe.transform.localPosition =
                new Vector2(Reference.ChooseHeroMeBack.transform.localPosition.x, heroMe);
            Reference.ChooseHeroMeBack.transform.localPosition =
                new Vector2(Reference.ChooseHeroMeBack.transform.localPosition.x, heroMe);
            Reference.ChooseHeroOther.transform.localPosition =
                new Vector2(Reference.ChooseHeroMeBack.transform.localPosition.x, heroOther);
            Reference.ChooseHeroOtherBack.transform.localPosition =
                new Vector2(Reference.ChooseHeroMeBack.transform.localPosition.x, heroOther);
        }
        else
        {
            Reference.ChooseHeroMe.transform.localPosition =
                new Vector2(Reference.ChooseHeroMeBack.transform.localPosition.x, heroX);
            Reference.ChooseHeroMeBack.transform.localPosition =
                new Vector2(Reference.ChooseHeroMeBack.transform.localPosition.x, heroX);
        }

        // The candidate rows use the same y values as the slots so each row lines up with the slot
        // it fills. The help button starts disabled.
        if (twoRow)
        {
            Reference.ChooseHeroMeList.localPosition = new Vector2(oneX, heroMe);
            Reference.ChooseHeroOtherList.localPosition = new Vector2(oneX, heroOther);
            Reference.ChooseHeroHelpButton.interactable = false;
        }
        else
        {
            Reference.ChooseHeroMeList.localPosition = new Vector2(oneX, heroX);
        }
        Player.ChooseHero = true;
        // Fresh lists receive the Player objects that SetChooseHeroList creates. HeroOtherList is
        // only recreated when a second hero is chosen.
        Reference.HeroMeList = new();
        if (twoHero)
            Reference.HeroOtherList = new();
        // Starts the countdown bar; it runs separately and nothing here stops it.
        StartCoroutine(_SetClock(Reference.ChooseHeroTime, time));
        initChoose = true;
    }

    /// <summary>
    /// Marks hero with the tip text, first clearing that tip from every other candidate so a tip is
    /// shown on one hero at a time.
    /// </summary>
    public void SetChooseHero(string hero, string tip)
    {
        Player player = ClearTip(tip, hero);
        // For the two tips matched here, the tip is cleared once more across both lists with no
        // hero lookup.
        if (tip == "队友预选")
            ClearTip("队友预选", null);
        else if (tip == "已预选")
            ClearTip("已预选", null);

        // An unknown hero (not among the candidates) leaves only the clearing done above.
        if (player == null)
            return;
        player.SetChooseTip(tip);
        // When the hero already carries a select mark and the tip contains either checked
        // substring, the mark is removed and the prepare and help buttons are disabled again.
        if (player.m_Select.activeSelf && (tip.IndexOf("预选") >= 0 || tip.IndexOf("已选") >= 0))
        {
            player.m_Select.SetActive(false);
            Reference.ChooseHeroPrepareButton.interactable = false;
            Reference.ChooseHeroHelpButton.interactable = false;
        }
    }

    /// <summary>
    /// Walks both candidate lists. Any player whose tip text equals tip has its tip cleared. It
    /// returns the last player whose Hero equals hero, or null when none matches; a null hero
    /// matches nothing.
    /// </summary>
    private Player ClearTip(string tip, string hero)
    {
        Player player = null;
        if (Reference.HeroMeList != null)
        {
            foreach (Player item in Reference.HeroMeList)
            {
                if (item.m_ChooseHeroTipText.text == tip)
                {
                    item.SetChooseTip(null);
                }
                if (item.Hero == hero)
                {
                    player = item;
                }
            }
        }
        if (Reference.HeroOtherList != null)
        {
            foreach (Player item in Reference.HeroOtherList)
            {
                if (item.m_ChooseHeroTipText.text == tip)
                {
                    item.SetChooseTip(null);
                }
                if (item.Hero == hero)
                {
                    player = item;
                }
            }
        }
        return player;
    }

    /// <summary>
    /// Shows a short message that slides from y 110 to y 360 over 0.5 seconds and hides after 1.3
    /// seconds.
    /// </summary>
    public void Alert(string tip)
    {
        // Stops the previous slide and hide coroutines, so a new alert restarts cleanly instead of
        // being hidden early by an older timer.
        if (AlertAnim[0] != null)
            StopCoroutine(AlertAnim[0]);
        if (AlertAnim[1] != null)
            StopCoroutine(AlertAnim[1]);
        Reference.Alert.gameObject.SetActive(true);
        Reference.Alert.localPosition = new Vector3(0, 110, 0);
        Reference.AlertText.text = tip;
        AlertAnim[0] = StartCoroutine(Core.TransformAnim(Reference.Alert, new Vector2(0, 360), 0.5f));
        AlertAnim[1] = StartCoroutine(Core.DelayAction(1.3f, () =>
        {
            Reference.Alert.gameObject.SetActive(false);
        }));
    }

    /// <summary>
    /// Slot 0 holds the slide coroutine and slot 1 holds the delayed hide.
    /// </summary>
    private Coroutine[] AlertAnim = new Coroutine[2];

    /// <summary>
    /// Leaves hero selection: it destroys every candidate object, empties both lists, and brings
    /// back the main table buttons.
    /// </summary>
    public void ChooseHeroEnd()
    {
        Player.ChooseHero = false;
        // HeroMeList is used without a null check, so InitChooseHeroWindow must have run first.
        foreach (Player item in Reference.HeroMeList)
        {
            Destroy(item.gameObject);
        }
        if (Reference.HeroOtherList != null)
        {
            foreach (Player item in Reference.HeroOtherList)
            {
                Destroy(item.gameObject);
            }
        }

        Reference.HeroMeList.Clear();
        if (Reference.HeroOtherList != null)
            Reference.HeroOtherList.Clear();

        Reference.ChooseHeroWindow.SetActive(false);
        Reference.HeroWindowHide.gameObject.SetActive(false);
        Reference.LeftButtons.SetActive(true);
        Reference.RightButtons.SetActive(true);
        Reference.LeaveRoomButton.interactable = true;
    }

    /// <summary>
    /// Full chat log. SetChatMsg appends to it even while the chat window is closed.
    /// </summary>
    public string chat = "";
    
    /// <summary>
    /// Creates one candidate Player per hero key under the own or the other list, copying group, HP
    /// and DEF from HeroManager.HeroList. Each key must exist there or the indexer throws.
    /// </summary>
    public void SetChooseHeroList(List<string> list, bool other, string tip)
    {
        var heros = HeroManager.Instance.HeroList;
        float distance = 240;
        for (int i = 0; i < list.Count; i++)
        {
            string heroKey = list[i];
            Player player = Instantiate(PlayerPrefab, other ? Reference.ChooseHeroOtherList : Reference.ChooseHeroMeList);
            player.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            // Fewer than 8 heroes fit in one row 240 apart starting at x -575. With 8 or more, i %
            // 7 wraps the columns: the first seven sit at y 180 and every later entry at y -120.
            // For example, entry 9 goes to column 2 of the lower row.
            if (list.Count < 8)
                player.transform.localPosition = new Vector2(-575 + distance * i, 0);
            else
                player.transform.localPosition = new Vector2(-575 + distance * (i % 7), i < 7 ? 180 : -120);
            player.m_CardCountObj.gameObject.SetActive(false);
            player.Group = heros[heroKey].Group;
            player.MaxHP = heros[heroKey].MaxHP;
            player.HP = heros[heroKey].HP;
            player.Hero = heroKey;
            player.DEF = heros[heroKey].DEF;
            // In challenge modes, sum counts completion bonuses. The pack search keeps the last
            // pack that lists the hero, and that pack counts as complete only when every hero in
            // it is in Data.Heros.
            if (TiaoZhan > 0)
            {
                var sum = 0;
                List<string> pack = null;
                foreach (var columns in HeroManager.Instance.PackInfo.Values)
                {
                    foreach (var groups in columns.Values)
                    {
                        foreach (var valid in groups.Values)
                        {
                            if (valid.Contains(heroKey))
                            {
                                pack = valid;
                            }
                        }
                    }
                }
                if (pack != null)
                {
                    var all = true;
                    foreach (var item in pack)
                    {
                        if (!Data.Heros.Contains(item))
                            all = false;
                    }
                    if (all)
                    {
                        sum++;
                    }
                }
                // Above mode 1 the tip is only a blank marker: spaces when the pack is complete,
                // nothing otherwise.
                if (TiaoZhan > 1)
                {
                    if (sum > 0)
                        player.SetChooseTip("          ");
                    else
                        player.SetChooseTip(null);
                }
                else if (TiaoZhan == 1)
                {
                    // Mode 1 also adds one when every skin id below 1000 is owned. A hero with no
                    // such skins adds nothing, so a complete pack and full skins show "+2".
                    var hero = heroKey.GetHero();
                    int allnum = 0;
                    int hasnum = 0;
                    if (hero.Skin != null)
                    {
                        foreach (var item in hero.Skin)
                        {
                            if (item < 1000)
                            {
                                allnum++;
                                if (Core.HasSkin(heroKey, item))
                                    hasnum++;
                            }
                        }
                    }
                    if (allnum > 0 && hasnum == allnum)
                        sum++;
                    if (sum > 0)
                        player.SetChooseTip("      +" + sum.ToString());
                    else
                        player.SetChooseTip(null);
                }
            }
            if (other)
                Reference.HeroOtherList.Add(player);
            else
                Reference.HeroMeList.Add(player);
        }

        // Hides the loading mask and starts the game music. Only the own list updates the header
        // tip. Then all loaded bundles are released.
        Reference.MaskMain.SetActive(false);
        PlayBGM("bgm/game");
        if (!other)
            Reference.ChooseHeroTip.text = tip;
        Bundle.RemoveAllBundle();
    }

    /// <summary>
    /// Moves slider from 1 down toward 0 across time seconds, one step per frame. The last frame
    /// leaves a small positive value, and a time of 0 or less leaves it at 1.
    /// </summary>
    private IEnumerator _SetClock(Slider slider, float time)
    {
        slider.value = 1;
        float now = time;
        while (now > 0)
        {
            slider.value = now / time;
            now -= Time.deltaTime;
            yield return null;
        }
    }
    #endregion

    #region 公共方法

    public void PlayAnim(AnimType type, SkeletonGraphic sk, bool loop = false)
    {
        m_AnimManager.PlayAnim(sk, type, loop);
    }

    /// <summary>
    /// Hands out renderer indices round-robin: 0, 1, … 8, then back to 0. A tenth line reuses
    /// renderer 0 even if it is still drawn.
    /// </summary>
    public int GetLineIndex()
    {
        int chosen = lineIndex;
        lineIndex++;
        if (lineIndex == lineRenderers.Length)
            lineIndex = 0;
        return chosen;
    }

    /// <summary>
    /// Draws a straight segment on one pooled renderer. It restores two points when ClearLine has
    /// set the count to 0.
    /// </summary>
    public void DrawLine(int index, Vector3 start, Vector3 end)
    {
        LineRenderer lr = lineRenderers[index];
        if (lr.positionCount == 0)
            lr.positionCount = 2;
        lr.SetPosition(0, start);
        lr.SetPosition(1, end);
    }

    /// <summary>
    /// Hides a line by dropping its points; DrawLine brings them back on the next use.
    /// </summary>
    public void ClearLine(int index)
    {
        lineRenderers[index].positionCount = 0;
    }

    /// <summary>
    /// Removes a card from the selection, and relays out the hand once nothing is selected.
    /// </summary>
    public void RemoveSelectCard(Card card)
    {
        cardCache.Remove(card);
        if (cardCache.Count == 0)
            CardManager.SetCardList();
    }

    /// <summary>
    /// Shows the translated tip. The backing panel appears only when the text wraps onto more than
    /// one line.
    /// </summary>
    public void SetTip(string txt)
    {
        string tip = txt.TransTip();
        m_Tip.text = tip;
        if (m_Tip.GetTextInfo(tip).lineCount > 1)
            m_TipBack.SetActive(true);
        else
            m_TipBack.SetActive(false);
    }

    /// <summary>
    /// Places the other players' seats from a named layout chosen by mode id and starts the game
    /// clock. Ids 15 to 21 map to Nm2 to Nm8, and id 30 also uses Nm8. An id with no case leaves
    /// poss null.
    /// </summary>
    public void CreateLayout(int id)
    {
        Vector2[] poss = null;
        StartCoroutine(_StartClock());

        switch (id)
        {
            case 1:
                poss = GameManager.GetVar<Vector2[]>("anim/layout", "VS2v2_24");
                break;
            case 2:
                poss = GameManager.GetVar<Vector2[]>("anim/layout", "VS2v2_13");
                break;
            case 3:
                poss = GameManager.GetVar<Vector2[]>("anim/layout", "DouDiZhu_Zhu");
                break;
            case 4:
                poss = GameManager.GetVar<Vector2[]>("anim/layout", "DouDiZhu_Fan1");
                break;
            case 5:
                poss = GameManager.GetVar<Vector2[]>("anim/layout", "DouDiZhu_Fan2");
                break;
            case 6:
                poss = GameManager.GetVar<Vector2[]>("anim/layout", "Idt5");
                break;
            case 10:
                poss = GameManager.GetVar<Vector2[]>("anim/layout", "TiaoZhan");
                break;
            case >= 15 and <= 21:
                poss = GameManager.GetVar<Vector2[]>("anim/layout", $"Nm{id - 13}");
                break;
            case 30:
                poss = GameManager.GetVar<Vector2[]>("anim/layout", "Nm8");
                break;
            case 31:
                poss = GameManager.GetVar<Vector2[]>("anim/layout", "VS2v2_24");
                // Modes 31 and 32 also mirror the seat for SeSeat: seat 1 pairs with 4 and seat 2
                // with 3.
                Room.Instance.SeSeat = 5 - Room.Instance.SeatId;
                break;
            case 32:
                poss = GameManager.GetVar<Vector2[]>("anim/layout", "VS2v2_13");
                Room.Instance.SeSeat = 5 - Room.Instance.SeatId;
                break;
        }

        // Each layout point is a seat after the own one, wrapping over poss.Length + 1 seats. With
        // 4 points and SeatId 3, the seats are 4, 5, then 6→1 and 7→2.
        for (int i = 0; i < poss.Length; i++)
        {
            Player player = Instantiate(PlayerPrefab, m_PlayerList);
            player.transform.localPosition = poss[i];
            player.name = (i + 1).ToString();

            int k = Room.Instance.SeatId + i + 1;
            if (k > poss.Length + 1)
                k -= poss.Length + 1;
            player.SeatId = k;
            Room.Instance.PlayerList[k] = player;
        }
        // The own seat reuses the existing Self player rather than a new instance.
        Room.Instance.PlayerList[Room.Instance.SeatId] = Room.Instance.Self;

        foreach (var item in Room.Instance.PlayerList.Values)
        {
            Room.Instance.Players.Add(item);
        }

        // Assumes seats are numbered 1 to Count with no gaps. Each seat gets an info cache holding
        // its equip and judge cards, and hand cards are added only for visible teammates other
        // than self.
        for (int i = 1; i <= Room.Instance.PlayerList.Count; i++)
        {
            ExtraInfoWindow.Instance.Cache.Add(i, new());
            ExtraInfoWindow.Instance.AddInfo(i, "equip", Room.Instance.PlayerList[i].EquipCard);
            ExtraInfoWindow.Instance.AddInfo(i, "judge", Room.Instance.PlayerList[i].JudgeCard);
            if (Room.Instance.IsTeamVisual(i) && i != Room.Instance.SeatId)
            {
                ExtraInfoWindow.Instance.AddInfo(i, "hand", Room.Instance.PlayerList[i].HandCard);
            }
        }
        ExtraInfoWindow.Instance.InitRecordList(Room.Instance.PlayerNum + 1);
        ExtraInfoWindow.Instance.CreatePlayerHead(ExtraInfoWindow.Instance.m_HeadList, Room.Instance.SeatId, CreatePlayerHeadMode.Info);
        ExtraInfoWindow.Instance.CreatePlayerHead(ExtraInfoWindow.Instance.m_RecordHeadList, 0, CreatePlayerHeadMode.Record);
    }

    /// <summary>
    /// Counts game seconds without end; SetTime adjusts it when the server time drifts.
    /// </summary>
    private IEnumerator _StartClock()
    {
        GameTime = 0;
        while (true)
        {
            GameTime++;
            yield return Config.wait_1s;
        }
    }
    #endregion


    #region 选牌/选人
    /// <summary>
    /// Starts the play-phase card loop as the single Wait coroutine. Setting Card.Actionable first
    /// keeps the loop alive until ClearOptions clears it.
    /// </summary>
    public IEnumerator WaitChooseCardToUse(bool init = true)
    {
        if (Wait != null)
            StopCoroutine(Wait);
        Card.Actionable = true;
        Wait = StartCoroutine(_WaitChooseCardToUse(init));

        yield return null;
    }

    /// <summary>
    /// Stops the current selection loop without the PostUseCard cleanup the loop runs when it exits
    /// normally.
    /// </summary>
    public void StopWait()
    {
        if (Wait != null)
            StopCoroutine(Wait);
    }

    /// <summary>
    /// Stops both this class's loop and SkillManager's, and resets the event and send flags so
    /// skill handling is no longer waiting.
    /// </summary>
    public void StopAllWait()
    {
        Skill.evt.wait = false;
        GameManager.send = true;
        if (Wait != null)
            StopCoroutine(Wait);
        if (SkillManager.Instance.Wait != null)
            StopCoroutine(SkillManager.Instance.Wait);
    }

    /// <summary>
    /// Each frame, decides whether the confirm button (Options[0]) may be pressed for the card
    /// named in CardManager. An empty CardName means no card is chosen yet.
    /// </summary>
    private IEnumerator _WaitChooseCardToUse(bool init)
    {
        if (init)
        {
            CardManager.Instance.PreUseCard();
            cardRange = new Vector2Int(1, 1);
            Period = Period.UseCard;
            string tip = "出牌阶段，请选择一张卡牌";
            tipCache = tip;
            SetTip(tip);
        }
        while (Card.Actionable)
        {
            if (CardManager.Instance.CardName != "")
            {
                var cardname = CardManager.CardName;
                var nature = CardManager.Nature;
                GameCard gamecard = cardname.GetGameCard();
                int targetNum = Room.Instance.OverrideCardTargetNum(new(){ cardname = cardname, cards = CardManager.GetSelectRealCard(), nature = CardManager.Nature});

                // A pending choice window blocks confirm. A card flagged rechange may be confirmed
                // with no targets, but only during the phase action and when the card is in hand.
                if (Card.IsChoose)
                    Options[0].interactable = false;
                else if (targetCache.Count == 0 && gamecard.rechange && Skill.evt.isPhaseAction && CardManager.InHand)
                    Options[0].interactable = true;
                else if (targetNum == -1 && targetCache.Count > 0)
                    Options[0].interactable = true;
                else if (targetNum > 0 && targetCache.Count > 0)
                {
                    // Extra targets are dropped from the oldest one. The loop only moves forward
                    // because clearing IsSelect takes the seat out of targetCache.
                    while (targetCache.Count > targetNum)
                        Room.Instance.PlayerList[targetCache[0]].IsSelect = false;
                    Options[0].interactable = true;
                }
                else
                    Options[0].interactable = false;

                // Writes back the name and nature read at the top of this frame, so anything the
                // calls above change on CardManager is undone.
                CardManager.CardName = cardname;
                CardManager.Nature = nature;
            }
            else Options[0].interactable = false;
            yield return null;
        }
        // Reached once Card.Actionable turns false; lets CardManager undo its play-phase setup.
        CardManager.PostUseCard();
    }

    #endregion

    public void ReconnectSuccess()
    {
        Reference.MaskMain.SetActive(false);
        Reference.ReconnectText.SetActive(false);
    }

    /// <summary>
    /// Splits a translated hero name of the form "&lt;b&gt;X&lt;/b&gt;rest" into a one-character
    /// tag (S widened to SP) and the rest. The tag goes in the Text label and the name in the Name
    /// label.
    /// </summary>
    private void SetHeroText(Transform m_Name, string value)
    {
        string value_trans = value.GetTrans();
        int index = value_trans.IndexOf("<b>");
        string type = "";
        string heroname;
        if (index >= 0)
        {
            type = value_trans.Substring(index + 3, 1);
            index = value_trans.IndexOf("</b>");
            if (type == "S")
                type = "SP";
            heroname = value_trans.Substring(index + 4);
        }
        else
            heroname = value_trans;
        var text = m_Name.Find("Text").GetComponent<TextMeshProUGUI>();
        var name = m_Name.Find("Name").GetComponent<TextMeshProUGUI>();
        text.text = type;
        text.fontSize = 32;
        name.fontSize = 32;
        // Without a tag the name is shown plainly at size 32 and the tag label is emptied.
        if (type.Length == 0)
        {
            name.text = heroname; 
            return;
        }
        name.text = "  " + heroname;
        // The tag's y and the font sizes follow the name length. Names of four or five characters
        // get smaller fonts and more lead spaces, and longer names keep the size-32 layout with no
        // new y.
        switch (heroname.Length)
        {
            case 1:
                text.transform.localPosition = new Vector2(text.transform.localPosition.x, 55);
                break;
            case 2:
                text.transform.localPosition = new Vector2(text.transform.localPosition.x, 72); 
                break;
            case 3: 
                text.transform.localPosition = new Vector2(text.transform.localPosition.x, 90);
                break;
            case 4:
                text.transform.localPosition = new Vector2(text.transform.localPosition.x, 97);
                name.fontSize = 27;
                name.text = "   " + heroname;
                break;
            case 5:
                text.transform.localPosition = new Vector2(text.transform.localPosition.x, 102);
                name.fontSize = 24;
                text.fontSize = 27;
                name.text = "    " + heroname;
                break;
        }
    }

    /// <summary>
    /// Shows two heroes on one seat. It clones the Name and Image children once (found later by
    /// their new names) and splits the portrait into two 125-wide halves at x -62.5 and 62.5.
    /// </summary>
    public void SetDoubleHero(int seat, string hero1, string hero2)
    {
        Player player = Room.Instance.PlayerList[seat];
        var name = player.transform.Find("dname");
        if (name == null)
        {
            name = Instantiate(player.transform.Find("Name"), player.transform);
            name.name = "dname";
            name.SetSiblingIndex(player.transform.Find("MaskList").GetSiblingIndex());
            name.localPosition = new Vector2(13, 28);
        }
        // The original Name label shows hero1 and the clone shows hero2.
        SetHeroText(player.transform.Find("Name"), hero1);
        SetHeroText(name, hero2);
        Transform m_img;
        // Releases every cached bundle, keeping the objects already loaded from them, before the
        // two portrait loads below.
        foreach (var item in GameManager.cache)
        {
            item.Value.Unload(false);
        }
        GameManager.cache.Clear();
        m_img = player.transform.Find("dimg1");
        if (m_img == null)
        {
            m_img = Instantiate(player.transform.Find("Image"), player.transform);
            m_img.name = "dimg1";
            m_img.SetSiblingIndex(player.transform.Find("Image").GetSiblingIndex() + 1);
            m_img.GetComponent<RectTransform>().sizeDelta = new Vector2(125, 320);
            m_img.localPosition = new Vector2(-62.5f, 0);
        }
        // The two loads are queued in call order by the setTask flag, so hero1's bundle is loaded
        // and unloaded before hero2's.
        StartCoroutine(_SetDoubleHero(m_img, hero1));
        m_img = player.transform.Find("dimg2");
        if (m_img == null)
        {
            m_img = Instantiate(player.transform.Find("Image"), player.transform);
            m_img.name = "dimg2";
            m_img.SetSiblingIndex(player.transform.Find("Image").GetSiblingIndex() + 1);
            m_img.GetComponent<RectTransform>().sizeDelta = new Vector2(125, 320);
            m_img.localPosition = new Vector2(62.5f, 0);
        }
        StartCoroutine(_SetDoubleHero(m_img, hero2));
    }

    /// <summary>
    /// Loads one hero portrait from a bundle in persistent storage. A nonzero hero Data value is
    /// appended to the file name to pick the bundle.
    /// </summary>
    private IEnumerator _SetDoubleHero(Transform m_img, string hero)
    {
        // Waits until no other portrait load is running, then takes the flag.
        while (setTask)
        {
            yield return null;
        }
        setTask = true;
        var task = AssetBundle.LoadFromFileAsync(Application.persistentDataPath + "/img/hero" + (hero.GetHero().Data == 0 ? "" : hero.GetHero().Data.ToString()));
        while (!task.isDone)
        {
            yield return null;
        }
        var sprite = task.assetBundle.LoadAssetAsync<Sprite>(hero);
        while (!sprite.isDone)
        {
            yield return null;
        }
        m_img.GetComponent<Image>().sprite = (sprite.asset as Sprite);
        // Passing false keeps the sprite loaded above after the bundle unloads. The next load
        // waits for the unload, since it may open the same file.
        yield return task.assetBundle.UnloadAsync(false);
        setTask = false;
    }

    /// <summary>
    /// Same start pattern as WaitChooseCardToUse, but for a card used under a given tip.
    /// </summary>
    public IEnumerator WaitChooseSpecialCardUse(string tip, bool init = true)
    {
        if (Wait != null)
            StopCoroutine(Wait);
        Card.Actionable = true;
        Wait = StartCoroutine(_WaitChooseSpecialCardUse(tip, init));

        yield return null;
    }

    /// <summary>
    /// Like _WaitChooseCardToUse, but isUseOut skips all target checks, and a target count of 0
    /// allows confirm with no targets.
    /// </summary>
    private IEnumerator _WaitChooseSpecialCardUse(string tip, bool init)
    {
        if (init)
        {
            CardManager.PreUseCard();
            cardRange = new Vector2Int(1, 1);
            SetTip(tip);
            // The period shows whether the card is played out or used, which decides which skill
            // buttons are clickable.
            if (CardManager.isUseOut)
                Period = Period.OutCard;
            else
                Period = Period.UseCard;
        }
        while (Card.Actionable)
        {
            if (CardManager.CardName != "")
            {
                var cardname = CardManager.CardName;
                var nature = CardManager.Nature;
                // In play-out mode confirm is always on, and the rest of the frame is skipped.
                if (CardManager.isUseOut)
                {
                    Options[0].interactable = true;
                    yield return null;
                    continue;
                }
                GameCard gamecard = cardname.GetGameCard();
                int targetNum = Room.Instance.OverrideCardTargetNum(new () { cardname = cardname, cards = CardManager.GetSelectRealCard(), nature = nature });
                if (Card.IsChoose)
                    Options[0].interactable = false;
                else if (targetNum == -1 && targetCache.Count > 0)
                    Options[0].interactable = true;
                else if (targetNum == 0)
                    Options[0].interactable = true;
                else if (targetNum > 0 && targetCache.Count > 0)
                {
                    while (targetCache.Count > targetNum)
                        Room.Instance.PlayerList[targetCache[0]].IsSelect = false;
                    Options[0].interactable = true;
                }
                else
                    Options[0].interactable = false;
                CardManager.CardName = cardname;
                CardManager.Nature = nature;
            }
            else Options[0].interactable = false;
            yield return null;
        }
        CardManager.PostUseCard();
    }

    /// <summary>
    /// Starts a general card-and-target choice loop with the given ranges. It does not set
    /// Card.Actionable, so the caller must have made it true or the loop exits at once.
    /// </summary>
    public IEnumerator WaitChoose(int cardMin, int cardMax, int targetMin = 0, int targetMax = 0, ChooseExtraParam param = null)
    {
        if (Wait != null)
            StopCoroutine(Wait);
        Wait = StartCoroutine(_WaitChoose(cardMin, cardMax, targetMin, targetMax, param));

        yield return null;
    }

    /// <summary>
    /// Each frame, keeps the selection within cardRange and targetRange, masks cards and players
    /// through the filters, and sets the confirm button. ChooseFilter may rewrite the ranges,
    /// confirm and auto flags whenever the selection changes.
    /// </summary>
    private IEnumerator _WaitChoose(int cardMin, int cardMax, int targetMin, int targetMax, ChooseExtraParam param)
    {
        // A maximum below the minimum is raised to it, so 2 and 0 become a range of 2 to 2.
        if (targetMax < targetMin)
            targetMax = targetMin;
        cardRange = new Vector2Int(cardMin, cardMax);
        targetRange = new Vector2Int(targetMin, targetMax);

        // A cardMax of 0 allows no cards: every hand card is masked and temp cards are removed.
        if (cardMax == 0)
        {
            foreach (var item in CardManager.Instance.list)
            {
                item.Selectable = false;
                item.m_Mask.SetActive(true);
            }
            RemoveTempCards();
        }
        // Snapshots of the last seen selection (count and last element). Comparing them detects a
        // change so the filter runs only when needed; cardLast starts at -1 to force a first pass.
        int targetLast = 0;
        int cardLast = -1;
        Card last = null;
        bool reset = false;
        List<Player> selects = new();
        int plast = 0;
        while (Card.Actionable)
        {
            // With a positive ChooseLimit, the filter decides the ranges and masks. reset forces a
            // rerun after targets were trimmed.
            if (CardManager.ChooseLimit > 0)
            {
                if (reset || cardCache.Count != cardLast || (cardCache.Count > 0 && cardCache.Last() != last) || targetLast != targetCache.Count || (targetCache.Count > 0 && targetCache.Last() != plast))
                {
                    reset = false;
                    // The same param object is reused across passes, its inputs refilled each
                    // time. Its confirm and auto flags are reset here before the filter may set
                    // them.
                    param ??= new ChooseExtraParam();
                    param.num = cardMin;
                    param.num2 = cardMax;
                    param.targetNum = targetMin;
                    param.targetNum2 = targetMax;
                    param.cards = cardCache;
                    param.confirm = true;
                    param.auto = false;
                    selects ??= new List<Player>();
                    selects.Clear();
                    foreach (var item in targetCache)
                    {
                        selects.Add(Room.Instance.PlayerList[item]);
                    }
                    param.players = selects;
                    ChooseFilter(param);
                    // The filter's output is clamped the same way as the inputs, so a maximum
                    // never falls below its minimum.
                    cardRange = new Vector2Int(param.num, param.num2 < param.num ? param.num : param.num2);
                    targetRange = new Vector2Int(param.targetNum, param.targetNum2 < param.targetNum ? param.targetNum : param.targetNum2);
                    cardLast = cardCache.Count;
                    if (cardCache.Count > 0)
                        last = cardCache.Last();
                    targetLast = targetCache.Count;
                    if (targetCache.Count > 0)
                        plast = targetCache.Last();
                    if (CardManager.ChooseCardFilter != null)
                    {
                        foreach (var item in CardManager.list)
                        {
                            if (!CardManager.ChooseCardFilter(item))
                            {
                                item.m_Mask.SetActive(true);
                                item.Selectable = false;
                            }
                            else
                            {
                                item.m_Mask.SetActive(false);
                                item.Selectable = true;
                            }
                        }
                    }
                    // Players are offered only once enough cards are chosen and targets are
                    // allowed. With auto set, every selectable seat not yet chosen is picked at
                    // once.
                    if (CardManager.GetSelectCardCount() >= cardRange.x && targetRange.y > 0)
                    {
                        foreach (Player player in Room.Instance.PlayerList.Values)
                        {
                            if (player.IsIn && !player.IsSelect)
                            {
                                var can = CardManager.Instance.ChoosePlayerFilter == null || CardManager.Instance.ChoosePlayerFilter(player);
                                player.SetMask(!can);
                                player.Selectable = can;
                                if (param.auto && player.Selectable)
                                {
                                    player.IsSelect = true;
                                }
                            }
                        }
                    }
                }
            }
            // Card masks are also refreshed on a selection change outside the ChooseLimit path,
            // and the snapshots are updated to match.
            if ((cardCache.Count != cardLast || (cardCache.Count > 0 && cardCache.Last() != last)) && CardManager.ChooseCardFilter != null)
            {
                foreach (var item in CardManager.list)
                {
                    if (!CardManager.ChooseCardFilter(item))
                    {
                        item.m_Mask.SetActive(true);
                        item.Selectable = false;
                    }
                    else
                    {
                        item.m_Mask.SetActive(false);
                        item.Selectable = true;
                    }
                }
                cardLast = cardCache.Count;
                if (cardCache.Count > 0)
                    last = cardCache.Last();
            }
            // Too many targets are trimmed from the oldest pick, and reset makes the filter run
            // again next frame.
            while (targetCache.Count > targetRange.y)
            {
                Room.Instance.PlayerList[targetCache[0]].IsSelect = false;
                reset = true;
            }
            // Below the card minimum, confirm stays off. Without a choose limit, player picking is
            // switched off once so seats cannot be chosen early.
            if (CardManager.GetSelectCardCount() < cardRange.x)
            {
                Options[0].interactable = false;
                if (CardManager.ChooseLimit == 0 && Player.Actionable)
                {
                    ResetPlayerSelectable();
                    Player.Actionable = false;
                }
                yield return null;
                continue;
            }
            // Too many cards are deselected from the oldest: each goes back to its in-hand or
            // window-in-hand status through OnCardSelect, which has to take it out of cardCache
            // for the loop to end.
            while (CardManager.GetSelectCardCount() > cardRange.y)
            {
                Card card = Instance.cardCache[0];
                card.Status = card.Status == CardStatus.WindowSelect ? CardStatus.WindowInHand : CardStatus.InHand;
                card.CardList.OnCardSelect(card);
            }

            if (targetRange.y > 0)
            {
                // Player masks are rebuilt when picking has just been turned on or the target set
                // has changed. Seats already chosen keep their state.
                if (!Player.Actionable || targetLast != targetCache.Count || (targetCache.Count > 0 && plast != targetCache.Last()))
                {
                    Player.Actionable = true;
                    targetLast = targetCache.Count;
                    if (targetCache.Count > 0)
                        plast = targetCache.Last();
                    foreach (Player player in Room.Instance.PlayerList.Values)
                    {
                        if (player.IsIn && !player.IsSelect)
                        {
                            var can = CardManager.Instance.ChoosePlayerFilter == null ||
                                      CardManager.Instance.ChoosePlayerFilter(player);
                            player.SetMask(!can);
                            player.Selectable = can;
                        }
                    }
                }
            }
            // Confirm needs at least the minimum targets. With a choose limit and a param, the
            // filter's confirm flag decides the button; otherwise it is enabled.
            if (GetSelectTargetCount() >= targetRange.x)
            {
                while (targetCache.Count > targetRange.y)
                {
                    Room.Instance.PlayerList[targetCache[0]].IsSelect = false;
                    reset = true;
                }
                if (CardManager.ChooseLimit > 0 && param != null)
                    Options[0].interactable = param.confirm;
                else
                    Options[0].interactable = true;
            }
            else Options[0].interactable = false;
            yield return null;
        }
        CardManager.PostUseCard();
    }

    /// <summary>
    /// Makes every seat unselectable and unmasked.
    /// </summary>
    public void ResetPlayerSelectable()
    {
        foreach (Player player in Room.Instance.PlayerList.Values)
        {
            player.Selectable = false;
            player.m_Mask.SetActive(false);
        }
    }

    /// <summary>
    /// Adds cards to the hand view as temporary extras, by default replacing earlier ones. They are
    /// dimmed to 0.8 alpha, tracked in tempCard and, if tip is given, marked on self.
    /// </summary>
    public void AddTempCards(CardInfo[] cards, bool remove = true, string tip = null)
    {
        if (remove)
        {
            RemoveTempCards();
        }
        CardManager.DrawCard(cards, false);
        // Temp cards sit after the real hand, which fills the first Self.CardCount entries of
        // CardManager.list, so only that tail is scanned.
        for (int i = Room.Instance.Self.CardCount; i < CardManager.list.Count; i++)
        {
            if (!tempCard.Contains(CardManager.list[i]))
            {
                CardManager.list[i].SetAlpha(0.8f);
                tempCard.Add(CardManager.list[i]);
                if (tip != null)
                    Room.Instance.Self.AddCardMark(CardManager.list[i].Id, tip);

            }
        }
    }

    /// <summary>
    /// Removes temp cards from the hand list and destroys them, but only while the current event
    /// allows it. Otherwise they stay.
    /// </summary>
    private void RemoveTempCards()
    {
        if (!Skill.evt.removeTemp)
            return;
        foreach (Card card in tempCard)
        {
            int index = CardManager.list.IndexOf(card);
            if (index >= 0)
                CardManager.ListRemove(index);
            Cache.Instance.Destroy(card);
        }
        tempCard.Clear();
    }

    /// <summary>
    /// Sets every hand and temp card selectable or masked, the mask always the opposite of
    /// selectable.
    /// </summary>
    public void SetAllCardSelectable(bool v)
    {
        foreach (Card card in CardManager.list)
        {
            card.m_Mask.SetActive(!v);
            card.Selectable = v;
        }
        foreach (Card card in tempCard)
        {
            card.m_Mask.SetActive(!v);
            card.Selectable = v;
        }
    }

    /// <summary>
    /// Lays out one button per entry across a 1275-unit span centred on x -250, with the space left
    /// over shared as equal gaps. It stops any running selection loop first.
    /// </summary>
    public void CreateOptions(RepeatedField<string> list)
    {
        if (Wait != null)
            StopCoroutine(Wait);
        AdjustOptionsArray(list.Count);
        ControlIndex = -1;
        float range = optionRange * 5 - optionInitSize.x;
        float x = optionCenterX - range / 2;
        float len = 0f;
        List<string> text = new();
        for (int i = 0; i < list.Count; i++)
        {
            text.Add(list[i].TransTip());
        }
        // Visible length subtracts markup: a '<' followed by '/' counts as 4 hidden characters,
        // any other '<' as 3, and a '<' at the very end as 1. This matches one-letter tags such as
        // <b> and </b>.
        for (int i = 0; i < text.Count; i++)
        {
            int count = 0;
            for (int j = 0; j < text[i].Length; j++)
            {
                if (text[i][j] == '<')
                {
                    if (j == text[i].Length - 1)
                        count += 1;
                    else if (text[i][j + 1] == '/')
                        count += 4;
                    else count += 3;
                }
            }
            // Up to 7 visible characters get width 300; each extra character adds 40, so 10
            // characters give 420.
            len += text[i].Length - count < 8 ? 300 : 300 + 40 * (text[i].Length - count - 7);
        }
        // With two 300-wide buttons the gap is (1275 - 600) / 3 = 225, which puts their centres at
        // -512.5 and 12.5.
        float gap = (range - len) / (text.Count + 1);
        for (int i = 0; i < text.Count; i++)
        {
            int count = 0;
            for (int j = 0; j < text[i].Length; j++)
            {
                if (text[i][j] == '<')
                {
                    if (j == text[i].Length - 1)
                        count += 1;
                    else if (text[i][j + 1] == '/')
                        count += 4;
                    else count += 3;
                }
            }
            float width = text[i].Length - count < 8 ? 300 : 300 + 40 * (text[i].Length - count - 7);
            x += gap + width / 2;
            // Each button keeps the shared y and height, takes the width above, and gets the
            // Action handler of its position.
            Options[i].transform.localPosition = new Vector2(x, firstOptionY);
            Options[i].GetComponent<RectTransform>().sizeDelta = new Vector2(width, optionInitSize.y);
            Options[i].onClick.AddListener(Action[i]);
            OptionsText[i].text = text[i];
            x += width / 2;
            Options[i].interactable = true;
        }
    }

    /// <summary>
    /// Opens a choice among the player's own cards. region containing 'e' adds equipped cards as
    /// temp cards, and without 'h' the hand cards are masked. The choice buttons are added only
    /// when option is true.
    /// </summary>
    public void CreateChooseOptions(string region, bool cancel = true, bool option = true, bool cleartemp = true, int maxnum = 0)
    {
        Card.Actionable = true;
        Card.IsChoose = true;
        Player player = Room.Instance.Self;
        // Clears the cards and targets recorded for the last choice, so the confirm handler starts
        // from empty lists.
        Skill.evt.cards.Clear();
        Skill.evt.targets.Clear();
        if (region.Contains('e'))
        {
            List<CardInfo> list = new();
            foreach (CardInfo item in player.EquipCard)
            {
                if (item != null)
                    list.Add(item);
            }
            AddTempCards(list.ToArray(), cleartemp);
        }
        // Everything is made selectable first, and then the hand restriction and the card filter
        // can only take cards away.
        foreach (Card item in CardManager.list)
        {
            item.m_Mask.SetActive(false);
            item.Selectable = true;
        }
        if (!region.Contains('h'))
        {
            for (int i = 0; i < player.CardCount; i++)
            {
                CardManager.list[i].m_Mask.SetActive(true);
                CardManager.list[i].Selectable = false;
            }
        }
        if (CardManager.ChooseCardFilter != null)
        {
            foreach (Card item in CardManager.list)
            {
                if (!CardManager.ChooseCardFilter(item))
                {
                    item.m_Mask.SetActive(true);
                    item.Selectable = false;
                }
            }
        }
        if (!option)
            return;
        // ClearEvent removes the Action handlers that CreateOptions attached, so only the handlers
        // below run.
        if (cancel)
        {
            if (maxnum >= 5)
                CreateOptions(new (){ "确定", "取消", "一键选择" });
            else
                CreateOptions(new (){ "确定", "取消" });
            ClearEvent();
            Options[1].onClick.AddListener(() =>
            {
                // Cancel sends -1 in place of a card list.
                Send(CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_CHOOSE, new[] {GameManager.op, -1}));
                ClearOptions();
                AfterChoose();
            });
            // With maxnum 5 or more, a one-click button selects up to maxnum selectable cards in
            // list order. n lengthens the scan by one for each skipped card: with maxnum 5 and
            // card 2 unselectable, cards 0, 1, 3, 4 and 5 are clicked.
            if (maxnum >= 5)
                Options[2].onClick.AddListener(() =>
                {
                    for (int n = 0, i = 0; i < maxnum + n && i < CardManager.list.Count; i++)
                    {
                        if (CardManager.list[i].Selectable)
                            CardManager.list[i].OnClick();
                        else
                            n++;
                    }
                });
        }
        else
        {
            if (maxnum >= 5)
                CreateOptions(new (){ "确定", "一键选择" });
            else
                CreateOptions(new (){ "确定" });
            ClearEvent();
            if (maxnum >= 5)
                Options[1].onClick.AddListener(() =>
                {
                    for (int n = 0, i = 0; i < maxnum + n && i < CardManager.list.Count; i++)
                    {
                        if (CardManager.list[i].Selectable)
                            CardManager.list[i].OnClick();
                        else
                            n++;
                    }
                });
        }
        // Confirm sends op, the selected card ids, a -1 separator, then the target seats, and
        // records the cards and targets on Skill.evt.
        Options[0].onClick.AddListener(() =>
        {
            List<int> list = new()
            {
                GameManager.op
            };
            list.AddRange(CardManager.GetSelectCardId());
            list.Add(-1);
            list.AddRange(GetSelectTarget());
            Skill.evt.Yes = true;
            Skill.evt.cards.AddRange(CardManager.GetSelectCard());
            Skill.evt.targets.AddRange(GetSelectTarget());
            Send(CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_CHOOSE, list.ToArray()));
            ClearOptions();
            AfterChoose();
        });
    }

    /// <summary>
    /// Builds the play-phase buttons. The special form uses CreateOptions with confirm disabled.
    /// The normal form places fixed 300-wide buttons at x -420 and 213, and its confirm stays
    /// disabled until the card loop enables it.
    /// </summary>
    public void CreateActionOptions(bool special = false)
    {
        if (special)
        {
            CreateOptions(new () { "确定", "取消" });
            Options[0].interactable = false;
            ClearEvent();
        }
        else
        {
            AdjustOptionsArray(2);
            Options[0].GetComponent<RectTransform>().sizeDelta = optionInitSize;
            Options[1].GetComponent<RectTransform>().sizeDelta = optionInitSize;

            Options[0].transform.localPosition = new Vector2(-200 - 220f, firstOptionY);
            OptionsText[0].text = "确定";

            Options[1].transform.localPosition = new Vector2(123 + 90f, firstOptionY);
            OptionsText[1].text = "结束出牌";
            Options[1].interactable = true;
        }
        Card.Actionable = true;
        // Confirm sends op, card ids, -1 and the targets, plus the card name, nature number, skill
        // and effect index. isUseOut picks the play-out message type.
        Options[0].onClick.AddListener(() =>
        {
            List<int> list = new()
            {
                GameManager.op
            };
            list.AddRange(CardManager.GetSelectCardId());
            list.Add(-1);
            list.AddRange(targetCache);
            Send(CreateMessage(MessageCategory.PLAY,
                CardManager.isUseOut ? PlayerMessage.YES_USEOUT : PlayerMessage.YES_USE, list.ToArray(),
                Config.floatEmpty,
                new[]
                {
                    CardManager.Instance.CardName, ((int) CardManager.Instance.Nature).ToString(),
                    CardManager.Skill, CardManager.EffectIndex.ToString()
                }));
            ClearOptions();
            AfterChooseToUse();
            AfterChoose();
        });
        // The second button sends only op with one empty string, which ends play without a card.
        Options[1].onClick.AddListener(() =>
        {
            Send(CreateMessage(MessageCategory.PLAY, PlayerMessage.YES_USE, new[] {GameManager.op}, Config.floatEmpty,
                new[] {""}));
            ClearOptions();
            AfterChooseToUse();
            AfterChoose();
        });
    }

    /// <summary>
    /// Cleanup after a play-phase action: cards return to hand, seats become unselectable, temp
    /// cards are destroyed whatever the event flag, and the period, tip and link selection are
    /// reset.
    /// </summary>
    public void AfterChooseToUse()
    {
        foreach (var item in CardManager.list)
        {
            item.Status = CardStatus.InHand;
        }
        foreach (Player player in Room.Instance.PlayerList.Values)
        {
            player.Selectable = false;
        }
        foreach (Card card in tempCard)
        {
            int index = CardManager.list.IndexOf(card);
            if (index >= 0)
                CardManager.ListRemove(index);
            Cache.Instance.Destroy(card);
        }
        tempCard.Clear();
        SkillManager.Instance.SetMask(false);
        Period = Period.None;
        tipCache = "";
        SetTip("");
        Player.IsLinkSelect = false;
    }

    /// <summary>
    /// Cleanup after any choice. removetemp also clears the skill name, but temp cards are removed
    /// only as far as RemoveTempCards' event flag allows.
    /// </summary>
    public void AfterChoose(bool removetemp = true)
    {
        Card.IsChoose = false;
        foreach (var item in CardManager.list)
        {
            item.Status = CardStatus.InHand;
        }
        if (removetemp)
        {
            RemoveTempCards();
            CardManager.Skill = "";
        }
        CardManager.Nature = Nature.None;
        CardManager.HandCardList.StopSelectAnim();
        CardManager.SetCardList();
    }

    /// <summary>
    /// Hides every option and resets it to interactable. Clearing Card.Actionable ends whichever
    /// selection loop is running.
    /// </summary>
    public void ClearOptions()
    {
        foreach (Button option in Options)
        {
            option.gameObject.SetActive(false);
            option.interactable = true;
        }
        Card.Actionable = false;
        Player.Actionable = false;
    }

    public void ClearEvent()
    {
        foreach (Button option in Options)
        {
            option.onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Sets up the first count pooled buttons for reuse, making new ones when the pool is short and
    /// hiding the rest.
    /// </summary>
    private void AdjustOptionsArray(int count)
    {
        // The pool grows but never shrinks. Listeners are removed so that handlers never stack,
        // and the first count buttons stay disabled until a caller enables them.
        for (int i = 0; i < Options.Count; i++)
        {
            Options[i].onClick.RemoveAllListeners();
            Options[i].gameObject.SetActive(true);
        }
        for (int i = Options.Count; i < count; i++)
        {
            Button option = Instantiate(OptionPrefab, m_OptionsList);
            option.name = i.ToString();
            Options.Add(option);
            OptionsText.Add(option.transform.Find("Text").GetComponent<TextMeshProUGUI>());
        }
        for (int i = count; i < Options.Count; i++)
        {
            Options[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < count; i++)
        {
            Options[i].interactable = false;
        }
    }

    /// <summary>
    /// Copies the selected seats in selection order.
    /// </summary>
    public int[] GetSelectTarget()
    {
        return targetCache.ToArray();
    }

    public int GetSelectTargetCount()
    {
        return targetCache.Count;
    }

    /// <summary>
    /// Waits until something else sets isFinish, keeping confirmButton enabled only while
    /// targetCount seats are chosen, then runs action once. It starts from an empty target list.
    /// </summary>
    public IEnumerator WaitSelectTarget(Button confirmButton, System.Action action, int targetCount = 1)
    {
        targetCache.Clear();
        isFinish = false;

        while (!isFinish)
        {
            // Confirm is enabled only with exactly targetCount targets.
            if (targetCache.Count == targetCount)
                confirmButton.interactable = true;
            else
                confirmButton.interactable = false;
            yield return null;
        }
        action();
    }

    /// <summary>
    /// Shows the point-duel window for two seats: "you" replaces the hero name for the own seat. A
    /// card that cannot be found leaves the previous one shown on that side.
    /// </summary>
    public void OpenPinDianWindow(int left, int leftid, int right, int rightid, string label)
    {
        Reference.PinDianLable.text = label;
        if (left == Room.Instance.SeatId)
            Reference.PinDianLeftText.text = "你";
        else
            Reference.PinDianLeftText.text = Room.Instance.PlayerList[left].Hero.GetTrans();
        CardInfo leftcard = Room.Instance.PlayerList[left].GetCardInfo(leftid, out _);
        if (leftcard != null)
        {
            Reference.PinDianLeftCard.Info = leftcard;
        }
        CardInfo rightcard = Room.Instance.PlayerList[right].GetCardInfo(rightid, out _);
        if (rightcard != null)
        {
            Reference.PinDianRightCard.Info = rightcard;
        }
        if (right == Room.Instance.SeatId)
            Reference.PinDianRightText.text = "你";
        else
            Reference.PinDianRightText.text = Room.Instance.PlayerList[right].Hero.GetTrans();
        Reference.PinDianWindow.SetActive(true);
    }

    /// <summary>
    /// Shows the card-judgement view: it puts the origin card and label in place, hides the result
    /// card and right animation, and loops the before-judgement animation.
    /// </summary>
    public void OpenJudgeWindow(Player player, string lable, int cardId, string convert)
    {
        m_NormalJudgeObj.SetActive(false);
        m_CardJudgeObj.SetActive(true);
        m_OriginJudge.Info = player.GetCardInfo(cardId, out _);
        m_JudgeAnimLeft.gameObject.SetActive(true);
        m_JudgeAnimRight.gameObject.SetActive(false);
        m_JudgeCard.gameObject.SetActive(false);
        SetJudgeAnim(AnimType.JudgeBefore, 0);
        m_OriginJudge.ConvertName = convert;
        m_JudgeLable.text = lable.GetTrans();
        m_JudgeWindow.SetActive(true);
    }

    /// <summary>
    /// The before-judgement types loop on the left animation. The result types play once, on the
    /// plain judgement animation when mode is 1 and on the right-hand animation otherwise.
    /// </summary>
    public void SetJudgeAnim(AnimType type, int mode)
    {
        switch (type)
        {
            case AnimType.JudgeBefore:
            case AnimType.JudgeBeforeSuccess:
            case AnimType.JudgeBeforeFail:
                PlayAnim(type, m_JudgeAnimLeft, true);
                break;
            case AnimType.JudgeSuccess:
            case AnimType.JudgeFail:
                if (mode == 1)
                    PlayAnim(type, m_NormalAnim);
                else
                    PlayAnim(type, m_JudgeAnimRight);
                break;
        }
    }

    public void CloseJudgeWindow()
    {
        m_JudgeWindow.SetActive(false);
        ButtonGame.Instance.CloseNowWindow();
    }

    /// <summary>
    /// Stops the countdown clock of every seat, passing after through.
    /// </summary>
    public void StopAllClock(bool after)
    {
        foreach (var item in Room.Instance.PlayerList.Values)
        {
            item.StopClock(after);
        }
    }

    /// <summary>
    /// Adds a line "name(hero)  text" to the log, refreshes and scrolls the chat window to the
    /// bottom only if it is open, and shows the bubble on the speaker.
    /// </summary>
    public void SetChatMsg(int seat, string text)
    {
        Player player = Room.Instance.PlayerList[seat];
        chat += $"{player.Name}({player.Hero.GetTrans()})  {text}\n";
        if (Reference.ChatWindow.activeSelf)
        {
            Reference.ChatText.text = chat;
            Reference.ChatContent.sizeDelta = new Vector2(Reference.ChatContent.sizeDelta.x,
                Reference.ChatText.preferredHeight + 60);
            Reference.ChatSW.normalizedPosition = new Vector2(0, 0);
        }
        player.Chat(text);
    }

    /// <summary>
    /// Shows a scrollable tip: the content grows to the text height plus 100 and the view scrolls
    /// to the top.
    /// </summary>
    public void SetTipWindow(string text)
    {
        Reference.TipWindow.SetActive(true);
        Reference.TipWindowText.text = text;
        Reference.TipWindowContent.sizeDelta = new Vector2(Reference.TipWindowContent.sizeDelta.x,
            Reference.TipWindowText.preferredHeight + 100);
        Reference.TipWindowSW.normalizedPosition = new Vector2(0, 1);
    }


    /// <summary>
    /// Marks the game as over at once, then returns to the menu scene after one second.
    /// </summary>
    public void GameOver()
    {
        GameManager.InGame = false;
        StartCoroutine(_GameOver());
    }

    /// <summary>
    /// Same as GameOver, but loads the single-player scene.
    /// </summary>
    public void ZhengZhanEnd()
    {
        GameManager.InGame = false;
        StartCoroutine(_ZhengZhanEnd());
    }

    private IEnumerator _GameOver()
    {
        yield return Config.wait_1s;
        Core.LoadScene("Menu");
    }

    private IEnumerator _ZhengZhanEnd()
    {
        yield return Config.wait_1s;
        Core.LoadScene("Single");
    }

    /// <summary>
    /// Accepts the server time only when it drifts from the local clock by more than 15 seconds, so
    /// 100 against 110 is ignored while 100 against 120 resets it to 120.
    /// </summary>
    public void SetTime(int time)
    {
        if (Mathf.Abs(GameTime - time) > 15)
            GameTime = time;
    }
}
