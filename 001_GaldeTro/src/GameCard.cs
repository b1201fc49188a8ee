/*
 * Holds rule data for one card kind: type, target filter, range limit, target count, distances,
 * flags, a tip and a preuse callback. The constructor sets every field except limit to None, zero,
 * false or null.
 */
using System;

public class GameCard
{
    public CardType type;
    public short subtype;
    public AFilter filter;
    public RangeLimit limit;
    public short targetNum;
    public bool auto;
    public short range;
    public short atkRange;
    public bool rechange;
    public string tip;
    public Action<Card> preuse;
    public bool damageCard;

    public GameCard()
    {
        type = CardType.None;
        subtype = 0;
        filter = null;
        targetNum = 0;
        auto = false;
        range = 0;
        atkRange = 0;
        rechange = false;
        tip = null;
        preuse = null;
        damageCard = false;
    }
}
