/*
 * Holds the client-side state of a seated card-game room, the helpers that skill scripts use to
 * run card and target choices, and the button handlers of a single-player map screen. Room is a
 * scene singleton that keeps players by seat and fetches its rule hooks by name from GameManager
 * in Start. Param reaches Room, SystemGame, CardManager and SkillManager through their static
 * Instance fields. Each public Choose or Discard coroutine first calls StopWait, then stores an
 * inner coroutine in SkillManager.Wait and yields on it; the inner one turns GameManager.send off
 * until the player finishes or wait is cleared. ButtonSingle turns UI presses into Core messages
 * whose first argument is 9.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Google.Protobuf.Collections;
using GaldeTro;
using GaldeTro.UI;
using GaldeTro.Protocol;

/// <summary>
/// Scene-wide room singleton; other scripts reach it through Room.Instance rather than holding
/// their own copies.
/// </summary>
public class Room : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is unset before this component has awoken, and a later Room
    /// replaces it.
    /// </summary>
    public static Room Instance;
    //以下均为描述性属性 信息来自服务器
    //在其他地方请用此引用
    public Dictionary<Player, List<string>> HuaShenPool = new Dictionary<Player, List<string>>();
    /// <summary>
    /// Keyed by seat number; SwapSeat wraps seats from PlayerNum back to 1, so seats are expected
    /// to run 1..PlayerNum with no gaps.
    /// </summary>
    public Dictionary<int, Player> PlayerList = new Dictionary<int, Player>();
    /// <summary>
    /// Ordered list that Param's index helpers and alive counts use; SwapSeat reorders PlayerList
    /// but never this list.
    /// </summary>
    public List<Player> Players = new List<Player>();
    public int layout = 0;
    public int SeatId = 0; //进入房间座号
    public int SeSeat; //行动者座号
    /// <summary>
    /// Zero means no current actor, which GetNowPhasePlayer reports as null.
    /// </summary>
    public int NowSeat = 0; //当前行动者座号
    public List<int> Teammates = new List<int>();
    public Player Self; //自己
    public string ChooseHero;
    public bool ChooseShare;
    public bool Normal;
    /// <summary>
    /// These rule delegates stay null until Start fills them from GameManager, so calling them
    /// earlier fails.
    /// </summary>
    public IntAction<Player, Player> GetRange;
    public IntAction<Player> GetAtkRange;
    public BoolAction<Player, Player> InAtkRange;
    public BoolAction<CanUseParam> CanUse;
    public BoolAction<string> OverrideCardAuto;
    public IntAction<CanUseParam> OverrideCardTargetNum;
    public GetSuitAction OverrideCardSuit;
    public Action<Player, Card> OverrideCard;
    /// <summary>
    /// Counts down by frame time in Update and stops changing once it reaches zero or below.
    /// </summary>
    public float skinTime;

    public void Awake()
    {
        Instance = this;
    }

    public Player SeSelf //结算者
    {
        get
        {
            // The dictionary indexer throws KeyNotFoundException when SeSeat has no player.
            return PlayerList[SeSeat];
        }
    }

    public int PlayerNum
    {
        get
        {
            return PlayerList.Count;
        }
    }

    private void Start()
    {
        // Passes Self to the game script before the hooks below are fetched, so Self must already
        // be assigned when Start runs.
        GameManager.GetVar<Action<Player>>("import/game", "SetPlayer")(Self);
        GetAtkRange = GameManager.GetVar<IntAction<Player>>("game/player", "GetAtkRange");
        GetRange = GameManager.GetVar<IntAction<Player, Player>>("game/player", "GetRange");
        InAtkRange = GameManager.GetVar<BoolAction<Player, Player>>("game/player", "InAtkRange");
        CanUse = GameManager.GetVar<BoolAction<CanUseParam>>("game/player", "CanUse");
        OverrideCardAuto = GameManager.GetVar<BoolAction<string>>("game/player", "OverrideCardAuto");
        OverrideCardTargetNum = GameManager.GetVar<IntAction<CanUseParam>>("game/player", "OverrideCardTargetNum");
        OverrideCardSuit = GameManager.GetVar<GetSuitAction>("game/player", "OverrideCardSuit");
        OverrideCard = GameManager.GetVar<Action<Player, Card>>("game/player", "OverrideCard");
    }
    private void Update()
    {
        if (skinTime > 0)
        {
            skinTime -= Time.deltaTime;
        }
    }
    /// <summary>
    /// True for the local seat and for any seat listed in Teammates.
    /// </summary>
    public bool IsTeamVisual(int seat)
    {
        return SeatId == seat || Teammates.Contains(seat);
    }

    public Player GetNowPhasePlayer() //若无则为null
    {
        if (NowSeat == 0)
        {
            return null;
        }
        // Throws if NowSeat is nonzero but has no entry in PlayerList.
        return PlayerList[NowSeat];
    }

    //筛选玩家是否可选
    public int SetPlayerSelectable(AFilter filter, bool mask = true)
    {
        // Runs the filter on every player in PlayerList, masks those it rejects and counts those
        // it accepts. With mask false, the filter still runs but every player ends unmasked and
        // unselectable, and the result is 0.
        int count = 0;
        foreach (Player p in PlayerList.Values)
        {
            bool b = filter(p);
            p.Selectable = false;
            if (!mask)
            {
                p.SetMask(false);
                p.Selectable = false;
                continue;
            }
            p.SetMask(!b);
            p.Selectable = b;
            if (b)
            {
                ++count;
            }
        }
        return count;
    }

    /// <summary>
    /// Swaps the players at two seats and updates every seat-keyed record: positions, PlayerList,
    /// SeatId fields, ExtraInfoWindow cache, Teammates, NowSeat and heads. If neither seat is the
    /// local one, only the two players trade screen positions.
    /// </summary>
    public void SwapSeat(int s1, int s2)//交换座次
    {
        Player p1 = PlayerList[s1];
        Player p2 = PlayerList[s2];
        if (s1 != SeatId && s2 != SeatId) {
            Vector3 v = p1.transform.localPosition;
            Vector3 v2 = p2.transform.localPosition;
            p1.transform.localPosition = v2;
            p2.transform.localPosition = v;
            PlayerList[s2] = p1;
            PlayerList[s1] = p2;
        }
        else
        {
            // The local player's seat is involved, so all other players are repositioned so the
            // local player keeps its screen spot. Example with 4 seats, SeatId 1, swap 1 and 3:
            // poss collects the positions of seats 2, 3, 4, 1; after the swap the walk from the
            // new local seat 3 gives seats 4, 1, 2 the first three of those positions.
            int k = SeatId;
            List<Vector3> poss = new List<Vector3>();
            for (int i = 0; i < PlayerNum; ++i)
            {
                ++k;
                if (k == PlayerNum + 1)
                {
                    k = 1;
                }
                poss.Add(PlayerList[k].transform.localPosition);
            }
            PlayerList[s2] = p1;
            PlayerList[s1] = p2;
            k = s1 == SeatId ? s2 : s1;
            int l = 0;
            for (int i = 1; i < PlayerNum; ++i) {
                ++k;
                if (k == PlayerNum + 1) {
                    k = 1;
                }
                if (k != (s1 == SeatId ? s2 : s1))
                {
                    PlayerList[k].transform.localPosition = poss[l];
                    ++l;
                }
            }
            // SeatId moves to whichever of the two seats was not the local one, following the
            // local player.
            SeatId = s1 == SeatId ? s2 : s1;
        }
        p1.SeatId = s2;
        p2.SeatId = s1;
        // ExtraInfoWindow's cache is indexed by seat, so its entries must swap along with the
        // players, or the extra info would stay with the old seats.
        List<ExtraWdBase> cache = ExtraInfoWindow.Instance.Cache[s1];
        ExtraInfoWindow.Instance.Cache[s1] = ExtraInfoWindow.Instance.Cache[s2];
        ExtraInfoWindow.Instance.Cache[s2] = cache;
        // Teammates holds seat numbers, so any entry equal to s1 or s2 is remapped to the other
        // seat.
        if (Teammates.Count > 0)
        {
            for (int i = 0; i < Teammates.Count; i++)
            {
                if (Teammates[i] == s1 || Teammates[i] == s2)
                {
                    Teammates[i] = Teammates[i] == s1 ? s2 : s1;
                }
            }
        }
        if (NowSeat == s1 || NowSeat == s2)
        {
            NowSeat = NowSeat == s1 ? s2 : s1;
        }
        // Heads store seat numbers too; leaving them unmapped would attach them to the wrong
        // players.
        foreach (PlayerHead head in ExtraInfoWindow.Instance.HeadList)
        {
            if (head.Seat == s1 || head.Seat == s2)
            {
                head.Seat = head.Seat == s1 ? s2 : s1;
            }
        }
    }

    public void ChangeMain()
    {
    }
}
/// <summary>
/// Optional rule hooks a skill can attach through Skill.extra; any of them may be null. Param's
/// discard filters read DiscardBan and skip it when it is null.
/// </summary>
public class SkillExtra //技能特性负面条件
{
    public BoolAction<CanUseParam> Distance;
    public BoolAction<CanUseParam> CardBan;
    public BoolAction<CanUseParam> UseOutBan;
    public BoolAction<CanUseParam> NoUseCount;
    public AfterChooseFunc AfterChoose;
    public IntAction<CanUseParam, int> TargetNum;
    public BoolAction<string> CardAuto;
    public OverrideCardFilter CardFilter;
    public BoolAction<Player, Player> LinkSelect;
    public BoolAction<CanUseParam> TargetBan;
    public BoolAction<CanUseParam> TargetBanOther;
    public BoolAction<CanUseParam> NoUseCountHero;
    public IntAction<Player, Player, int> ToGlobalRange;
    public IntAction<Player, Player, int> GlobalToRange;
    public BoolAction<Player, Player> InAtkRange;
    public BoolAction<Card> DiscardBan;
}
/// <summary>
/// Input for the CanUse checks. The constructor leaves everything empty except limit, which starts
/// true.
/// </summary>
public class CanUseParam
{
    public CanUseParam()
    {
        cardname = null;
        nature = Nature.None;
        cards = null;
        target = null;
        limit = true;
    }
    public string cardname;
    public Nature nature;
    public List<Card> cards;
    public Player target;
    public bool limit;
}
/// <summary>
/// Definition data for one skill. Card, filter, count and text fields start null or zero, and
/// content or hooks run with a Param.
/// </summary>
public class Skill
{
    public Period[] period;
    public bool ui;
    public CardInfo[] card;
    public ACardFilter cardFilter;
    public string region;
    public short audio;
    public string[] audioother;
    public short num;
    public string tip;
    public Action<Param> content, before;
    public AParamFilter filter;
    public short use;
    public Dictionary<string, BuffParam> buffs;
    public Action<Player> init, delete;
    /// <summary>
    /// Constant bound shared by skill code through Skill.MaxCount.
    /// </summary>
    public const short MaxCount = 100;
    public short data;
    public SkillExtra extra;
    public Skill()
    {
        card = null;
        cardFilter = null;
        num = 0;
        use = 0;
        data = 0;
        content = null;
        filter = null;
        region = null;
        period = null;
        tip = null;
    }
    /// <summary>
    /// Gives skill code the shared Param without passing it around; null until a Param has been
    /// constructed.
    /// </summary>
    public static Param evt { get { return Param.Instance; } }
}
public class BuffParam
{
    public BuffParam()
    {
    }
}
/// <summary>
/// Shared context that skill scripts use to query room state and to run card, target and option
/// choices.
/// </summary>
public class Param
{
    public static Param Instance;
    public List<CardInfo> cards { get; set; } = new List<CardInfo>();
    public List<int> targets { get; set; } = new List<int>();
    public BoolAction<Player> PlayerFilter;
    public bool Yes;
    /// <summary>
    /// Each wait loop in the choose coroutines runs only while this is true; StopWait sets it back
    /// to true.
    /// </summary>
    public bool wait = true;
    public bool removeTemp = true;
    public Param()
    {
        // The first Param constructed becomes Instance; later ones never replace it.
        if (Instance == null)
        {
            Instance = this;
        }
    }
    public Player GetPlayerByIndex(int index)
    {
        // Indexes Room.Players directly, so an index outside 0..Count-1 throws.
        return Room.Instance.Players[index];
    }
    public int GetIndexByPlayer(Player player)
    {
        for (int i = 0; i < (Room.Instance.Players.Count); i++)
        {
            if (Room.Instance.Players[i] == player)
            {
                return i;
            }
        }
        // Returns -1 when the player is not in Room.Players.
        return -1;
    }
    public int GetIndexBySeat(int seat)
    {
        // Converts a seat into an index in Room.Players. Example: if seat 3 holds Players[1], this
        // returns 1.
        return GetIndexByPlayer(Room.Instance.PlayerList[seat]);
    }
    /// <summary>
    /// Empty equip slots are null and are skipped, so only real equipment becomes temporary cards.
    /// </summary>
    public void AddTempEquip(bool clear)
    {
        List<CardInfo> list = new List<CardInfo>();
        foreach (CardInfo card in Room.Instance.Self.EquipCard)
        {
            if (card != null)
            {
                list.Add(card);
            }
        }
        SystemGame.Instance.AddTempCards(list.ToArray(), clear);
    }
    /// <summary>
    /// Adds the extra piles that skills allow in the current period, each tagged with its pile key.
    /// Clear is false so several piles build up together.
    /// </summary>
    public void AddTempExtraOnUse()
    {
        if (SystemGame.Instance.Period == Period.UseCard)
        {
            foreach (KeyValuePair<string, List<CardInfo>> r in Room.Instance.Self.ExtraCard)
            {
                if (SkillManager.Instance.UseCardExtraSkill.Contains(r.Key))
                {
                    SystemGame.Instance.AddTempCards(r.Value.ToArray(), false, tip: r.Key);
                }
            }
        }
        if (SystemGame.Instance.Period == Period.OutCard)
        {
            foreach (KeyValuePair<string, List<CardInfo>> r in Room.Instance.Self.ExtraCard)
            {
                if (SkillManager.Instance.OutCardExtraSkill.Contains(r.Key))
                {
                    SystemGame.Instance.AddTempCards(r.Value.ToArray(), false, tip: r.Key);
                }
            }
        }
        return;
    }
    /// <summary>
    /// Counts every entry in Players that is not dead, unlike GetPlayers, which filters on IsIn.
    /// </summary>
    public int AliveNum //所有存活玩家总数
    {
        get
        {
            int count = 0;
            foreach (var player in Room.Instance.Players)
            {
                if (!player.IsDead)
                {
                    ++count;
                }
            }
            return count;
        }
    }
    public Player player
    {
        get
        {
            return Room.Instance.Self;
        }
    }
    /// <summary>
    /// True unless CardManager is in a special choose, and used to pick between the normal-use wait
    /// and the special-use wait.
    /// </summary>
    public bool isPhaseAction
    {
        get
        {
            return !CardManager.Instance.SpecialChoose;
        }
    }
    public short ControlIndex
    {
        get
        {
            return SystemGame.Instance.ControlIndex;
        }
    }
    public Period Period
    {
        get
        {
            return SystemGame.Instance.Period;
        }
    }
    /// <summary>
    /// Creates a one-item list for a new buff. For an existing buff it appends to the current list
    /// and passes it back through SetBuff.
    /// </summary>
    public void AppendBuff(string name, int param)
    {
        if (!player.Buffs.ContainsKey(name))
        {
            player.SetBuff(name, new List<int> { param });
            return;
        }
        List<int> list = player.Buffs[name];
        list.Add(param);
        player.SetBuff(name, list);
    }
    /// <summary>
    /// Does nothing when the player lacks the skill, so no new key is ever added.
    /// </summary>
    public void AddSkillCount(string name)
    {
        if (player.Skills.ContainsKey(name))
        {
            player.Skills[name]++;
        }
    }
    public List<Player> GetPlayers(BoolAction<Player> filter = null)
    {
        List<Player> list = new List<Player>();
        // A null filter accepts everyone, so only the IsIn check applies.
        if (filter == null) filter = (player) => { return true; };
        foreach (var player in Room.Instance.Players)
        {
            if (player.IsIn && filter(player))
            {
                list.Add(player);
            }
        }
        return list;
    }
    /// <summary>
    /// Cancels the coroutine stored in SkillManager.Wait and SystemGame's own waits, then
    /// re-enables sending and resets wait for the next choose.
    /// </summary>
    public void StopWait()
    {
        if (SkillManager.Instance.Wait != null)
        {
            SkillManager.Instance.StopCoroutine(SkillManager.Instance.Wait);
        }
        SystemGame.Instance.StopWait();
        GameManager.send = true;
        wait = true;
    }
    /// <summary>
    /// Builds the integer payload as op, each chosen card id, a -1 separator, then the target
    /// seats. Example: op 5, cards 12 and 30, target 2 gives 5,12,30,-1,2.
    /// </summary>
    public void SendUseCardMsg()
    {
        List<int> list = new List<int>();
        list.Add(GameManager.op);
        foreach (CardInfo card in cards)
        {
            list.Add(card.Id);
        }
        list.Add(-1);
        list.AddRange(targets);
        // The string arguments carry CardManager's card name, its nature as an integer string, the
        // skill name and the effect index.
        Core.Send(Core.CreateMessage(MessageCategory.PLAY, CardManager.Instance.isUseOut ? PlayerMessage.YES_USEOUT : PlayerMessage.YES_USE, list.ToArray(), Config.floatEmpty, new string[]
        {
            CardManager.Instance.CardName,
            ((int)CardManager.Instance.Nature).ToString(),
            CardManager.Instance.Skill,
            CardManager.Instance.EffectIndex.ToString()
        }));
        // The local choose UI is cleared right after sending, in the same order SkillEnd uses.
        SystemGame.Instance.ClearOptions();
        SystemGame.Instance.AfterChooseToUse();
        SystemGame.Instance.AfterChoose(true);
    } //发送“使用”消息
    public bool ForbidSkillHas(string skill)
    {
        return SkillManager.Instance.ForbidSkill.Contains(skill);
    }
    /// <summary>
    /// Adds the given cards as temporary cards and sets which of them are selectable with the
    /// CanUse hook. Sets tipCache so the tip shown now can be restored later.
    /// </summary>
    public void ChooseTempCardToUse(CardInfo[] cards, bool clear = true)
    {
        Card.IsChoose = false;
        Card.Actionable = true;
        SystemGame.Instance.SetAllCardSelectable(false);
        SystemGame.Instance.AddTempCards(cards, clear);
        // Walks CardManager.list from its end for at most cards.Length entries, so only the newly
        // added cards at its end are checked.
        for (int i = CardManager.Instance.list.Count - 1, j = 0; i >= 0 && j < cards.Length; --i, ++j)
        {
            Card card = CardManager.Instance.list[i];
            if (Room.Instance.CanUse(new CanUseParam() { cardname = card.ConvertName, nature = card.Nature,
                limit = !CardManager.Instance.SpecialChoose || (CardManager.Instance.PlayerFilter != null && Core.GetGameCard(card.ConvertName).targetNum != 0),
                cards = CardManager.Instance.GetSelectRealCard() }))
            {
                card.m_Mask.SetActive(false);
                card.Selectable = true;
                continue;
            }
            card.m_Mask.SetActive(true);
            card.Selectable = false;
        }
        // With exactly one card that passed CanUse, it is selected at once, so the player only
        // confirms.
        if (cards.Length == 1)
        {
            if (SystemGame.Instance.tempCard[SystemGame.Instance.tempCard.Count - 1].Selectable)
            {
                SystemGame.Instance.tempCard[SystemGame.Instance.tempCard.Count - 1].OnSelect();
                CardManager.Instance.SetCardList();
            }
        }
        SystemGame.Instance.tipCache = SystemGame.Instance.m_Tip.text;
        // Limits this choice to exactly one card.
        SystemGame.Instance.cardRange = new Vector2Int(1, 1);
    }
    /// <summary>
    /// Restarts the card-use wait for the current period: UseCard picks the phase or special wait
    /// from isPhaseAction, and OutCard always uses the special wait. Both restarts pass true and
    /// reuse tipCache.
    /// </summary>
    private void _ReWait()
    {
        if (SystemGame.Instance.Period == Period.UseCard)
        {
            CardManager.Instance.PreUseCard();
            if (isPhaseAction)
            {
                SystemGame.Instance.CreateActionOptions(false);
                SystemGame.Instance.StartCoroutine(SystemGame.Instance.WaitChooseCardToUse(true));
            }
            else
            {
                // The special wait reads CardManager's player filter, so Param's filter is copied
                // there first.
                CardManager.Instance.PlayerFilter = Instance.PlayerFilter;
                SystemGame.Instance.CreateActionOptions(true);
                SystemGame.Instance.StartCoroutine(SystemGame.Instance.WaitChooseSpecialCardUse(SystemGame.Instance.tipCache, true));
            }
        }
        if (Period == Period.OutCard)
        {
            CardManager.Instance.PreUseCard();
            SystemGame.Instance.CreateActionOptions(true);
            SystemGame.Instance.StartCoroutine(SystemGame.Instance.WaitChooseSpecialCardUse(SystemGame.Instance.tipCache, true));
        }
    }
    /// <summary>
    /// Order matters: existing waits stop before AfterChoose tidies the choice and before _ReWait
    /// starts a new wait. The removetemp argument decides whether temporary cards are dropped.
    /// </summary>
    public void ReWait(bool removetemp = true)
    {
        wait = false;
        StopWait();
        SystemGame.Instance.AfterChoose(removetemp);
        Player.Actionable = false;
        _ReWait();
    }
    /// <summary>
    /// Takes a plain array and waits on ChooseControl until the option choice ends.
    /// </summary>
    public IEnumerator ChooseControlArray(string[] options)
    {
        yield return ChooseControl(options);
    }
    public IEnumerator ChooseControl(params string[] options)
    {
        // Stops any earlier wait so only one choose coroutine is stored in SkillManager.Wait at a
        // time.
        StopWait();
        SkillManager.Instance.Wait = SkillManager.Instance.StartCoroutine(_ChooseControl(options));
        yield return SkillManager.Instance.Wait;
    }
    private IEnumerator _ChooseControl(string[] options)
    {
        // During UseCard and OutCard, cards stop being actionable while options are open, unless
        // Card.preuse is set.
        if (Period == Period.UseCard || Period == Period.OutCard)
        {
            if (!Card.preuse)
            {
                Card.Actionable = false;
            }
        }
        // The loop below waits until an option sets ControlIndex to 0 or more, so -1 here marks
        // the choice as not made.
        SystemGame.Instance.ControlIndex = -1;
        RepeatedField<string> list = new RepeatedField<string>();
        list.AddRange(options);
        SystemGame.Instance.CreateOptions(list);
        // Sending stays off while the options are open and is turned back on once the loop ends.
        GameManager.send = false;
        while (wait && ControlIndex < 0)
        {
            yield return null;
        }
        GameManager.send = true;
    }
    public void SetTip(string tip)
    {
        // Saves the current tip into tipCache before replacing it, so later waits can restore the
        // previous text.
        SystemGame.Instance.tipCache = SystemGame.Instance.m_Tip.text;
        SystemGame.Instance.SetTip(tip);
    }
    /// <summary>
    /// Target-only choice: WaitChoose receives zero cards and min..max targets.
    /// </summary>
    public IEnumerator ChooseTarget(int min, int max, BoolAction<Player> filter, bool cancel = true, bool option = true)
    {
        StopWait();
        SkillManager.Instance.Wait = SkillManager.Instance.StartCoroutine(_ChooseTarget(min, max, filter, cancel, option));
        yield return SkillManager.Instance.Wait;
    }
    private IEnumerator _ChooseTarget(int min, int max, BoolAction<Player> filter, bool cancel, bool option)
    {
        StopWait();
        // Yes is cleared before the choice starts, so a stale value from an earlier choice is not
        // read.
        Yes = false;
        GameManager.send = false;
        CardManager.Instance.InitChooseParam();
        SystemGame.Instance.CreateChooseOptions("h", cancel, option);
        // Set after InitChooseParam, which would otherwise reset it.
        CardManager.Instance.ChoosePlayerFilter = filter;
        yield return SystemGame.Instance.StartCoroutine(SystemGame.Instance.WaitChoose(0, 0, min, max));
        while (wait && Card.IsChoose)
        {
            yield return null;
        }
        GameManager.send = true;
    }

    public bool CanDis
    {
        get
        {
            // Discarding is blocked while the local player has the nodis buff.
            return !player.HasBuff("nodis");
        }
    }
    /// <summary>
    /// Like ChooseCard, but each card must also pass DiscardBan for every TempSkill not listed in
    /// NoEffectSkill and must lack the nodis mark.
    /// </summary>
    public IEnumerator Discard(int min, int max, string region, ACardFilter filter = null, bool cancel = false, bool option = true, bool clear = true)
    {
        StopWait();
        // The caller's filter is kept in origin because filter is reassigned below; calling filter
        // inside the new lambda would call the lambda itself.
        ACardFilter origin = filter;
        if (filter == null)
        {
            filter = (c) =>
            {
                foreach (string name in Room.Instance.Self.TempSkill)
                {
                    if (!Room.Instance.Self.NoEffectSkill.Contains(name))
                    {
                        Skill skill = Core.GetSkill(name);
                        if (skill != null && skill.extra != null && skill.extra.DiscardBan != null && skill.extra.DiscardBan(c))
                        {
                            return false;
                        }
                    }
                }
                return !c.Info.HasMark("nodis");
            }
            ;
        }
        else
        {
            filter = (c) =>
            {
                foreach (string name in Room.Instance.Self.TempSkill)
                {
                    if (!Room.Instance.Self.NoEffectSkill.Contains(name))
                    {
                        Skill skill = Core.GetSkill(name);
                        if (skill != null && skill.extra != null && skill.extra.DiscardBan != null && skill.extra.DiscardBan(c))
                        {
                            return false;
                        }
                    }
                }
                return !c.Info.HasMark("nodis") && origin(c);
            }
            ;
        }
        SkillManager.Instance.Wait = SkillManager.Instance.StartCoroutine(_ChooseCard(min, max, region, filter, cancel, option, clear));
        yield return SkillManager.Instance.Wait;
    }
    /// <summary>
    /// Plain card choice with no discard rules added; a null filter leaves the filter from
    /// InitChooseParam in place.
    /// </summary>
    public IEnumerator ChooseCard(int min, int max, string region, ACardFilter filter = null, bool cancel = false, bool option = true, bool clear = true)
    {
        StopWait();
        SkillManager.Instance.Wait = SkillManager.Instance.StartCoroutine(_ChooseCard(min, max, region, filter, cancel, option, clear));
        yield return SkillManager.Instance.Wait;
    }
    private IEnumerator _ChooseCard(int min, int max, string region, ACardFilter filter, bool cancel, bool option, bool clear)
    {
        StopWait();
        Yes = false;
        GameManager.send = false;
        CardManager.Instance.InitChooseParam();
        // A null filter leaves whatever InitChooseParam set.
        if (filter != null) CardManager.Instance.ChooseCardFilter = filter;
        SystemGame.Instance.CreateChooseOptions(region, cancel, option, clear, max);
        yield return SystemGame.Instance.StartCoroutine(SystemGame.Instance.WaitChoose(min, max, 0, 0));
        while (wait && Card.IsChoose)
        {
            yield return null;
        }
        GameManager.send = true;
    }
    /// <summary>
    /// Card-and-target choice. When param.discard is set, param.cardFilter is replaced in the
    /// caller's object with the same discard wrapping Discard uses.
    /// </summary>
    public IEnumerator ChooseCardTarget(ChooseParam param)
    {
        StopWait();
        ACardFilter origin = param.cardFilter;
        if (param.discard)
        {
            if (param.cardFilter == null)
            {
                param.cardFilter = (c) =>
                {
                    foreach (string name in Room.Instance.Self.TempSkill)
                    {
                        if (!Room.Instance.Self.NoEffectSkill.Contains(name))
                        {
                            Skill skill = Core.GetSkill(name);
                            if (skill != null && skill.extra != null && skill.extra.DiscardBan != null && skill.extra.DiscardBan(c))
                            {
                                return false;
                            }
                        }
                    }
                    return !c.Info.HasMark("nodis");
                }
                ;
            }
            else
            {
                param.cardFilter = (c) =>
                {
                    foreach (string name in Room.Instance.Self.TempSkill)
                    {
                        if (!Room.Instance.Self.NoEffectSkill.Contains(name))
                        {
                            Skill skill = Core.GetSkill(name);
                            if (skill != null && skill.extra != null && skill.extra.DiscardBan != null && skill.extra.DiscardBan(c))
                            {
                                return false;
                            }
                        }
                    }
                    return !c.Info.HasMark("nodis") && origin(c);
                }
                ;
            }
        }
        SkillManager.Instance.Wait = SkillManager.Instance.StartCoroutine(_ChooseCardTarget(param));
        yield return SkillManager.Instance.Wait;
    }
    private IEnumerator _ChooseCardTarget(ChooseParam param)
    {
        StopWait();
        Yes = false;
        GameManager.send = false;
        CardManager.Instance.InitChooseParam();
        if (param.cardFilter != null) CardManager.Instance.ChooseCardFilter = param.cardFilter;
        if (param.filter != null) CardManager.Instance.ChoosePlayerFilter = param.filter;
        // CreateChooseOptions receives num2 as given, before the bounds are adjusted below.
        SystemGame.Instance.CreateChooseOptions(param.region, param.cancel, param.option, maxnum: param.num2);
        // Upper bounds are raised to at least the lower bounds. Example: num 2 and num2 1 make
        // WaitChoose receive 2 and 2 cards.
        if (param.num2 < param.num) param.num2 = param.num;
        if (param.targetNum2 < param.targetNum) param.targetNum2 = param.targetNum;
        CardManager.Instance.ChooseLimit = param.limit;
        yield return SystemGame.Instance.StartCoroutine(SystemGame.Instance.WaitChoose
        (param.num, param.num2, param.targetNum, param.targetNum2));
        while (wait && Card.IsChoose)
        {
            yield return null;
        }
        GameManager.send = true;
    }
    /// <summary>
    /// Starts the card-use wait like _ReWait but passes false, and chooses the phase or special
    /// wait from isPhaseAction whatever the period.
    /// </summary>
    public void CreateUseCardOptions()
    {
        if (isPhaseAction)
        {
            SystemGame.Instance.CreateActionOptions(false);
            SystemGame.Instance.StartCoroutine(SystemGame.Instance.WaitChooseCardToUse(false));
        }
        else
        {
            SystemGame.Instance.CreateActionOptions(true);
            SystemGame.Instance.StartCoroutine(SystemGame.Instance.WaitChooseSpecialCardUse(SystemGame.Instance.tipCache, false));
        }
    }
    /// <summary>
    /// Does nothing if the player has no pile with that key. Otherwise it replaces the temporary
    /// cards with the pile and restarts the wait.
    /// </summary>
    public void ChooseExtraCardToUse(string extra)
    {
        if (!player.ExtraCard.ContainsKey(extra))
        {
            return;
        }
        SystemGame.Instance.AddTempCards(player.ExtraCard[extra].ToArray(), true);
        SystemGame.Instance.tipCache = SystemGame.Instance.m_Tip.text;
        _ReWait();
    }
    /// <summary>
    /// Ends a skill: stops every wait, clears options and runs both after-choose steps, with
    /// temporary cards removed.
    /// </summary>
    public void SkillEnd()
    {
        SystemGame.Instance.StopAllWait();
        SystemGame.Instance.ClearOptions();
        SystemGame.Instance.AfterChooseToUse();
        SystemGame.Instance.AfterChoose(true);
    }
}
/// <summary>
/// Settings for ChooseCardTarget. The defaults ask for exactly one card from region he and one
/// target, and allow cancel.
/// </summary>
public class ChooseParam
{
    /// <summary>
    /// Passed to CardManager.ChooseLimit as given.
    /// </summary>
    public int limit;
    public int num;
    public int num2;
    public int targetNum;
    public int targetNum2;
    public bool cancel;
    public bool option;
    public BoolAction<Player> filter;
    public ACardFilter cardFilter;
    public string region;
    public bool discard;
    public ChooseParam()
    {
        limit = 0;
        num = 1;
        num2 = 1;
        targetNum = 1;
        targetNum2 = 1;
        cancel = true;
        option = true;
        filter = null;
        cardFilter = null;
        region = "he";
        discard = false;
    }
}
public class ChooseExtraParam
{
    public int num;
    public int num2;
    public int targetNum;
    public int targetNum2;
    public bool confirm;
    public List<Player> players;
    public List<Card> cards;
    public bool auto;
}
/// <summary>
/// Button handlers for the single-player screen; each sends a Core message or opens or closes a
/// window through OpenWindowButton or WaitTimeButton.
/// </summary>
public class ButtonSingle : ButtonCore
{
    /// <summary>
    /// Shortcut to the SingleManager singleton used throughout these handlers.
    /// </summary>
    private SingleManager Func
    {
        get
        {
            return SingleManager.Instance;
        }
    }
    public void OpenEquipWindow()
    {
        // Open handlers pass false and close handlers pass true as the last OpenWindowButton
        // argument; the callback here shows the current hero in the equip window.
        StartCoroutine(OpenWindowButton(Func.SingleReference.TipWindowButton, Func.SingleReference.EquipWindow.transform, "main/button2", delegate ()
        {
            Func.SingleReference.EquipPlayer.SetHero(Func.Hero);
        }, false));
    }
    public void OpenRongHeWindow()
    {
        StartCoroutine(OpenWindowButton(Func.SingleReference.TipWindowButton, Func.SingleReference.RongHeWindow.transform, "main/button2", delegate ()
        {
            Func.SingleReference.RongHePlayer.SetHero(Func.Hero);
        }, false));
    }
    public void CloseRongHeWindwo()
    {
        StartCoroutine(OpenWindowButton(Func.SingleReference.TipWindowButton, Func.SingleReference.RongHeWindow.transform, "main/button1", delegate ()
        {
        }, true));
    }
    public void RongHe()
    {
        // Sends nothing unless both RongHe1 and RongHe2 are nonzero.
        if (SingleManager.Instance.RongHe1 == 0 || SingleManager.Instance.RongHe2 == 0)
        {
            return;
        }
        StartCoroutine(WaitTimeButton(Func.SingleReference.RongHeButton, 0.5f, "main/button2", delegate ()
        {
            Core.Send(Core.CreateMessage(9, 8, new int[] { GameManager.op, SingleManager.Instance.RongHe1, SingleManager.Instance.RongHe2 }));
        }));
    }
    public void Select1()
    {
        // Select1, Select2 and Select3 send the same message with index 0, 1 and 2.
        Core.Send(Core.CreateMessage(9, 2, new int[] { GameManager.op, 0 }));
    }
    public void Select2()
    {
        Core.Send(Core.CreateMessage(9, 2, new int[] { GameManager.op, 1 }));
    }
    public void Select3()
    {
        Core.Send(Core.CreateMessage(9, 2, new int[] { GameManager.op, 2 }));
    }
    /// <summary>
    /// Finds the NPC in front of the player and sends its Pos. Facing comes from LeftOp.last and
    /// defaults to Up; the player's position is the negated Back position.
    /// </summary>
    public void ActionButton()
    {
        SingleReference Ref = SingleManager.Instance.SingleReference;
        FaceTo Face = FaceTo.Up;
        // Ranges are checked in order and do not overlap: 36 to 38 gives Down, 24 to 26 Left, 12
        // to 14 Right, and anything else stays Up.
        if (Ref.LeftOp.last >= 36 && Ref.LeftOp.last <= 38)
        {
            Face = FaceTo.Down;
        }
        if (Ref.LeftOp.last >= 24 && Ref.LeftOp.last <= 26)
        {
            Face = FaceTo.Left;
        }
        if (Ref.LeftOp.last >= 12 && Ref.LeftOp.last <= 14)
        {
            Face = FaceTo.Right;
        }
        float numx = -Ref.Back.localPosition.x;
        float numy = -Ref.Back.localPosition.y;
        int index = -1;
        // Matches NPCs whose facing equals the player's and that lie within 48 sideways. Up
        // accepts a distance from 0 to 126 and Down one from 0 to 78; Right and Left accept 0 to
        // 126 along x. The last match wins. Example: Up with numx 100, numy 50 matches an NPC at
        // 80, 0.
        for (int i = 0; i < Ref.NPCFace.Count; ++i)
        {
            if (Ref.NPCFace[i] == Face)
            {
                if (Face == FaceTo.Up || Face == FaceTo.Down)
                {
                    if (numx > Ref.NPCX[i] - 48 && numx < Ref.NPCX[i] + 48)
                    {
                        if (Face == FaceTo.Up && numy > Ref.NPCY[i] && numy < Ref.NPCY[i] + 96 + 30)
                        {
                            index = i;
                        }
                        if (Face == FaceTo.Down && numy < Ref.NPCY[i] && numy > Ref.NPCY[i] - 48 - 30)
                        {
                            index = i;
                        }
                    }
                }
                if (Face == FaceTo.Left || Face == FaceTo.Right)
                {
                    if (numy > Ref.NPCY[i] - 48 && numy < Ref.NPCY[i] + 48)
                    {
                        if (Face == FaceTo.Right && numx > Ref.NPCX[i] && numx < Ref.NPCX[i] + 96 + 30)
                        {
                            index = i;
                        }
                        if (Face == FaceTo.Left && numx < Ref.NPCX[i] && numx > Ref.NPCX[i] - 96 - 30)
                        {
                            index = i;
                        }
                    }
                }
            }
        }
        // Inactive NPCs are ignored even when they are in range.
        if (index >= 0 && Ref.NPC[index].gameObject.activeSelf)
        {
            Func.HideOp();
            Send(Ref.NPC[index].Pos);
        }
    }
    public void ConfirmChoose()
    {
        Core.Send(Core.CreateMessage(9, 4, new int[] { GameManager.op }, null, new string[] { SingleManager.Instance.Hero }));
    }
    public void NPC1()
    {
        Func.HideOp();
        Send(1);
    }
    private void Send(int id)
    {
        // Id 19 also switches the music to bgm/boss before sending.
        if (id == 19)
        {
            Core.PlayBGM("bgm/boss");
        }
        // Sends op, the id and the Back position truncated to integers.
        Core.Send(Core.CreateMessage(9, 1,
            new int[] { GameManager.op, id, (int)Func.SingleReference.Back.localPosition.x, (int)Func.SingleReference.Back.localPosition.y }));
    }
    public void CloseTipWindow()
    {
        StartCoroutine(OpenWindowButton(Func.SingleReference.TipWindowButton, Func.SingleReference.TipWindow.transform, "main/button1", delegate ()
        {
        }, true));
    }
    public void ClosePrizeWindow()
    {
        StartCoroutine(OpenWindowButton(Func.SingleReference.TipWindowButton, Func.SingleReference.PrizeWindow.transform, "main/button1", delegate ()
        {
        }, true));
    }
    public void CloseEquipWindow()
    {
        StartCoroutine(OpenWindowButton(Func.SingleReference.TipWindowButton, Func.SingleReference.EquipWindow.transform, "main/button1", delegate ()
        {
        }, true));
    }
    public void ConfirmSay()
    {
        // The dialog object is hidden locally before the confirm message is sent.
        SingleManager.Instance.SingleReference.SayObj.SetActive(false);
        Core.Send(Core.CreateMessage(9, 5, new int[] { GameManager.op }));
    }
    public void ConfirmBuy()
    {
        // Sends op and SingleManager.BuyItem after the 0.5 second button wait.
        StartCoroutine(WaitTimeButton(Func.SingleReference.BuyConfirm, 0.5f, "main/button2", delegate ()
        {
            Core.Send(Core.CreateMessage(9, 7, new int[] { GameManager.op, SingleManager.Instance.BuyItem }));
        }));
    }
    public void CancelBuy()
    {
        // Closes the shop window and sends the buy message with 4 in the item slot.
        StartCoroutine(OpenWindowButton(Func.SingleReference.TipWindowButton, Func.SingleReference.ShopWindow, "main/button1", delegate ()
        {
            Core.Send(Core.CreateMessage(9, 7, new int[] { GameManager.op, 4 }));
        }, true));
    }
    public void Exit()
    {
        // Replaces the current scene with Menu.
        Core.LoadScene("Menu", LoadSceneMode.Single);
    }
}
