/*
 * Places a button for each of the local player's skills in a two-column grid, decides which
 * buttons are clickable in each game period, and runs a skill when its button is clicked. A click
 * turns on the button's "Mask" child and disables the other buttons, and that mask state is what
 * SetButtonClickable, IsClickingSkill and the click handler read as "a skill is in progress".
 * DoSkill runs content-only skills at once. For card skills it prepares a card choice and starts
 * WaitChoose, which polls each frame until enough cards are picked and then offers the converted
 * cards as temporary cards. Instance is set in Awake and the extra-skill name arrays are loaded in
 * Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GaldeTro;
using Action = System.Action;
public class SkillManager : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites this, so it refers to the most recently awakened SkillManager.
    /// </summary>
    public static SkillManager Instance;
    public Button SkillPrefab;
    public Transform m_SkillList;
    /// <summary>
    /// Handle of the running WaitChoose coroutine, so a new card skill can stop the previous wait
    /// before starting its own.
    /// </summary>
    public Coroutine Wait;
    /// <summary>
    /// Skill keys whose ExtraCard piles DoSkill offers as temporary cards during UseCard
    /// (OutCardExtraSkill does the same during OutCard).
    /// </summary>
    public string[] UseCardExtraSkill;
    public string[] OutCardExtraSkill;
 
    void Awake()
    {
        Instance = this;
           
    }
    void Start()
    {
        UseCardExtraSkill = GameManager.GetVar<string[]>("skill/config","UseCardExtraSkill");   //额外的技能牌 
        OutCardExtraSkill = GameManager.GetVar<string[]>("skill/config","OutCardExtraSkill");   //额外的技能牌 
    }

    /// <summary>
    /// Anchor of the button grid: columns step left by SkillRange.x and rows step by SkillRange.y.
    /// For example, index 3 gives x=1, y=1 and a position of (500,-405).
    /// </summary>
    Vector2 InitSkillPos = new Vector2(680,-480);
    Vector2 SkillRange = new Vector2(180,75);
    /// <summary>
    /// Skill keys that the period-based SetButtonClickable always disables.
    /// </summary>
    public List<string> ForbidSkill = new List<string>();
    /// <summary>
    /// DoSkill looks up skills here by button name, so a button without an entry here makes the
    /// indexer throw.
    /// </summary>
    public Dictionary<string,Skill> SkillList = new Dictionary<string,Skill>();
    /// <summary>
    /// Enumeration order of this dictionary decides each button's grid slot on relayout.
    /// </summary>
    public Dictionary<string,Button> SkillButtons = new Dictionary<string,Button>();
    /// <summary>
    /// Sets every button at once and ignores ForbidSkill and periods.
    /// </summary>
    public void SetButtonClickable(bool v)
    {
        foreach(var b in SkillButtons.Values)
        {
            b.interactable = v;
        }
    }
    public void SetButtonClickable(Period period)
    {
        // Outside mPlaying, an active mask means a skill is in progress. Only masked buttons stay
        // enabled so the player can cancel, and the method returns. With no mask active, it falls
        // through to the normal per-skill check.
        if(period != Period.mPlaying)
        {
            bool has = false;
            foreach(var b in SkillButtons.Values)
            {
                if(b.transform.Find("Mask").gameObject.activeInHierarchy)
                {
                    b.interactable = true;
                    has = true;
                    continue;
                }
                b.interactable = false;
            }
            if(has) return;
        }

        foreach(var j in SkillButtons)
        {
            if(ForbidSkill.Contains(j.Key))
            {
                j.Value.interactable = false;
                continue;
            }
            // A skill can only be enabled when its definition lists the current period. A null
            // period list disables it.
            var status = Core.GetSkill(j.Key);
            if(status.period != null && Core.Contains(status.period,period))
            {
                // A card skill needs at least num cards in its region and a passing filter. It
                // also needs at least one listed card that Room.CanUse accepts. When
                // extra.NoUseCount is set, that CanUse check is skipped, so any listed card is
                // enough. An empty card list leaves the button disabled, and so do too few cards when
                // the skill has no content.
                if(status.card != null && Room.Instance.Self.CountCardWhenUse(status.region,period == Period.OutCard) >= status.num)
                {
                    bool usable = false;
                    if(status.filter == null || status.filter(Skill.evt))
                    {
                        usable = true;
                    }
                    if(usable)
                    {
                        usable = false;
                        foreach(var l in status.card)
                        {
                            if(status.extra == null || status.extra.NoUseCount == null)
                            {
                                if(!Room.Instance.CanUse(
                                    new CanUseParam()
                                    {
                                        cardname = l.Name,
                                        nature = l.Nature,
                                        limit = !CardManager.Instance.SpecialChoose || (CardManager.Instance.PlayerFilter != null && Core.GetGameCard(l.Name).targetNum != 0),
                                        cards = new(),
                                    }
                                )) continue;
                            }
                            usable = true;
                        }
                    }
                    j.Value.interactable = usable;
                }
                else if(status.content != null)
                {
                    // For a content skill, the filter decides first, and then a per-use cap can
                    // still turn the button off.
                    if(status.filter == null || status.filter(Skill.evt))
                    {
                        j.Value.interactable = true;
                    }
                    else
                    {
                        j.Value.interactable = false;
                    }
                    // With use > 0, the skill needs a phase action and a player who has it and
                    // whose counter in Skills is below use. For example, use 1 with a counter of 1
                    // disables it.
                    if(status.use > 0)
                    {
                        if(!Skill.evt.isPhaseAction)
                        {
                            j.Value.interactable = false;
                        }
                        else if(!Skill.evt.player.HasSkill(j.Key,false) ||
                            Skill.evt.player.Skills[j.Key] >= status.use)
                        {
                            j.Value.interactable = false;
                        }
                    }
                }
                else if(status.card != null)
                {
                    j.Value.interactable = false;
                }
            }
            else
            {
                // Reached when the current period is not among the skill's periods.
                j.Value.interactable = false;
            }
        }
    }
    /// <summary>
    /// Unknown names are ignored. Remaining buttons are re-laid out from index 0 so the grid has no
    /// gap, and then the removed button's GameObject is destroyed.
    /// </summary>
    public void RemoveSkillButton(string name)
    {
        if(!SkillButtons.ContainsKey(name)) return;
        var v = SkillButtons[name];
        SkillButtons.Remove(name);
        int i = 0;
        foreach(var j in SkillButtons.Values)
        {
            int x = i%2;
            int y = i/2;
            j.transform.localPosition = new Vector2(InitSkillPos.x - x * SkillRange.x,InitSkillPos.y + y * SkillRange.y);
            i++;
        }
        Destroy(v.gameObject);
    }

    /// <summary>
    /// Duplicate names are ignored. The new button takes slot Count, which matches the layout
    /// RemoveSkillButton rebuilds. It starts disabled until SetButtonClickable runs.
    /// </summary>
    public void AddSkillButton(string name)
    {
        if(SkillButtons.ContainsKey(name)) return;
        Button b = Instantiate(SkillPrefab,m_SkillList);
        int x = SkillButtons.Count%2;
        int y = SkillButtons.Count/2;
        b.name = name;
        b.interactable = false;
        // The click toggles the skill: an inactive mask starts it and an active mask cancels it.
        b.onClick.AddListener(
            delegate{
                GameObject mask = b.transform.Find("Mask").gameObject;
                if(!mask.activeInHierarchy) //开启
                {
                    mask.SetActive(true);
                    foreach(var j in SkillButtons)
                    {
                        if(j.Key != b.name)
                        j.Value.interactable = false;
                    }
                    // The coroutine runs on SkillManager, not on the button.
                    StartCoroutine(DoSkill(b.name));
                }
                else //关闭
                {
                    mask.SetActive(false);
                    // Cancelling hands control back through the shared Skill.evt with
                    // ReWait(true).
                    Skill.evt.ReWait(true);
                }
            }
        );
        b.transform.localPosition = new Vector2(InitSkillPos.x - SkillRange.x * x,InitSkillPos.y + SkillRange.y * y);
        // The visible label comes from Core.GetTrans, while the GameObject name stays the skill
        // key that the handler uses.
        b.transform.Find("Text").GetComponent<TextMeshProUGUI>().text = Core.GetTrans(name);
        SkillButtons.Add(name,b);
    }

    public IEnumerator DoSkill(string name)
    {
        var skill = SkillList[name];
        if(skill.card != null)
        {
            // InitChooseParam resets the choose state. The player filter is saved and restored
            // around it, and the card filter is then set to the skill's own cardFilter or cleared.
            var cardTmp = CardManager.Instance.ChooseCardFilter;
            var playerTmp = CardManager.Instance.PlayerFilter;
            CardManager.Instance.InitChooseParam();
            CardManager.Instance.ChooseCardFilter = cardTmp;
            CardManager.Instance.PlayerFilter = playerTmp;

            if(skill.cardFilter != null)
            {
                CardManager.Instance.ChooseCardFilter = skill.cardFilter;
            }
            else
            {
                CardManager.Instance.ChooseCardFilter = null;
            }

            // During UseCard, ExtraCard piles whose key is in UseCardExtraSkill are added as
            // temporary cards tagged with that key.
            if(SystemGame.Instance.Period == Period.UseCard) 
            {
                foreach(var j in Room.Instance.Self.ExtraCard)
                {
                    if(UseCardExtraSkill.Contains(j.Key))
                    SystemGame.Instance.AddTempCards(j.Value.ToArray(),false,j.Key);
                }
            }

            if(SystemGame.Instance.Period == Period.OutCard) 
            {
                foreach(var j in Room.Instance.Self.ExtraCard)
                {
                    if(OutCardExtraSkill.Contains(j.Key))
                    SystemGame.Instance.AddTempCards(j.Value.ToArray(),false,j.Key);
                }
            }

            // The before hook runs after extra piles are added and before the choose options are
            // built.
            if(skill.before != null)
            {
                skill.before(Skill.evt);
            }

            SystemGame.Instance.CreateChooseOptions(skill.region,true,false,false,0);
            if(skill.tip != null)
            SystemGame.Instance.SetTip(skill.tip);

            // Stopping an earlier wait keeps two WaitChoose loops from polling the same selection.
            if(Wait != null)
            StopCoroutine(Wait);
            CardManager.Instance.Skill = name;
        Wait = StartCoroutine(WaitChoose(skill));
        // DoSkill ends only when WaitChoose breaks out of its loop.
        yield return Wait;
        } 
        else if(skill.content != null)
        {
            // Content-only skills act immediately and have no card selection.
            skill.content(Skill.evt);
        }
    }

    public IEnumerator WaitChoose(Skill skill)
    {
        // The required selection is exactly num cards.
        SystemGame.Instance.cardRange = new Vector2Int(skill.num,skill.num);

        // A negative num widens the range to 99 and preselects every card that passes the filter.
        // Because any count is at least a negative num, the loop finishes on its first pass.
        if(skill.num < 0)
        {
            SystemGame.Instance.cardRange = new Vector2Int(99,99);
            foreach(var v in CardManager.Instance.list)
            {
                if(CardManager.Instance.ChooseCardFilter == null || CardManager.Instance.ChooseCardFilter(v))
                v.OnSelect();
            }
        }
        // Holds the last seen cardCache size, so masks are only recomputed when that size changes.
        int regionCount = 0;
        while(true)
        {
                if(CardManager.Instance.GetSelectCardCount() >= skill.num)
                {
                    Card.IsChoose = false;
                    Card.Actionable = true;
                    SystemGame.Instance.SetAllCardSelectable(false);
                    SystemGame.Instance.cardRange = new Vector2Int(1,1);
                    // The skill's own cards are the default conversion result, and AfterChoose can
                    // replace them.
                    var convertCards = skill.card;
                    if(skill.extra != null)
                    {
                        if(skill.extra.AfterChoose != null)
                        convertCards = skill.extra.AfterChoose();
                    }
                    SystemGame.Instance.AddTempCards(convertCards,false,null);
                    // The converted cards are checked from the end of CardManager.list backwards,
                    // one per converted card. With 10 entries and 2 converted cards, indexes 9 and
                    // 8 are checked.
                    for(int i = CardManager.Instance.list.Count - 1,j = 0;i >= 0 && j < convertCards.Length;i--,j++)
                    {
                        var v = CardManager.Instance.list[i];
                        // Each converted card is masked unless CanUse accepts it together with the
                        // real cards selected so far.
                        if(!Room.Instance.CanUse(new CanUseParam()
                        {
                            cardname = v.ConvertName,
                            nature = v.Nature,
                            limit = !CardManager.Instance.SpecialChoose || (CardManager.Instance.PlayerFilter != null && Core.GetGameCard(v.ConvertName).targetNum != 0),
                            cards = CardManager.Instance.GetSelectRealCard()
                        }))
                        {
                            v.m_Mask.SetActive(true);
                            v.Selectable = false;
                        }
                        else 
                        {
                            v.m_Mask.SetActive(false);
                            v.Selectable = true;
                        }
                    }
                    // When exactly one converted card results and it is usable, it is selected
                    // automatically and the card list is refreshed.
                    if(convertCards.Length == 1 && SystemGame.Instance.tempCard[SystemGame.Instance.tempCard.Count - 1].Selectable)
                    {
                        SystemGame.Instance.tempCard[SystemGame.Instance.tempCard.Count - 1].OnSelect();
                        CardManager.Instance.SetCardList();
                    }
                    break;
                }
                else
                {
                    // While too few cards are picked, the filter masks are reapplied whenever the
                    // cached region changes size.
                    if(SystemGame.Instance.cardCache.Count != regionCount)
                    {
                        if(CardManager.Instance.ChooseCardFilter != null)
                        {
                            foreach(var v in CardManager.Instance.list)
                            {
                                if(!CardManager.Instance.ChooseCardFilter(v))
                                {
                                    v.m_Mask.SetActive(true);
                                    v.Selectable = false;
                                }
                                else 
                                {
                                    v.m_Mask.SetActive(false);
                                    v.Selectable = true;
                                }
                            }
                        }
                        regionCount = SystemGame.Instance.cardCache.Count;
                    }
                }
            yield return null;
        }
    }

    /// <summary>
    /// Shows or hides the mask on every button, and with it the "skill in progress" state the other
    /// methods read.
    /// </summary>
    public void SetMask(bool v)
    {
        foreach(var j in SkillButtons)
        {
            j.Value.transform.Find("Mask").gameObject.SetActive(v);
        }
    }
    /// <summary>
    /// True when any button's mask is active. It checks activeSelf, which ignores parent objects,
    /// while SetButtonClickable checks activeInHierarchy.
    /// </summary>
    public bool IsClickingSkill
    {
        get
        {
            foreach(var j in SkillButtons)
            {
                if(j.Value.transform.Find("Mask").gameObject.activeSelf)
                return true;
            }
            return false;
        }
    }
}
