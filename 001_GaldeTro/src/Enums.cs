/*
 * Declares the game's enumerations for card kinds, card states and statuses, animation kinds, game
 * modes, factions, damage natures, turn phases, range limits, sexes, suits and tiers.
 */
using System;

public enum AnimType
{
    None,
    Sha,
    Shan,
    HuoSha,
    LeiSha,
    Tao,
    Damage,
    DamageThunder,
    DamageFire,
    BonusDamage,
    BonusThunder,
    BonusFire,
    Heal,
    JudgeBefore,
    JudgeSuccess,
    JudgeFail,
    JudgeBeforeSuccess,
    JudgeBeforeFail,
    DianKuang,
    WuShuang,
}

/// <summary>
/// Marked [Flags], so values combine bitwise; None = 0 means no bit is set and Visual = 1 is the
/// single bit defined.
/// </summary>
[Flags]
public enum CardState
{
    None = 0,
    Visual = 1,
}

public enum CardStatus
{
    None,
    InHand,
    Select,
    Process,
    Window,
    WindowSelect,
    WindowSwap,
    WindowInHand,
}

public enum CardType
{
    None,
    Basic,
    Trick,
    Delay,
    Equip,
}

public enum CreatePlayerHeadMode
{
    Info,
    Record,
}

public enum FaceTo
{
    Down,
    Up,
    Left,
    Right,
}

public enum GameMode
{
    None,
    VS2v2,
    DouDiZhu,
    TiaoZhan,
    ZhengZhan,
    ShenFen,
}

public enum Group
{
    None,
    Shu,
    Wei,
    Wu,
    Qun,
    Zhan,
    Wen,
    Huan,
    Shen,
}

public enum LoadType
{
    Image,
    Font,
    Video,
}

public enum Nature
{
    None,
    Thunder,
    Fire,
    Stab,
}

public enum Period
{
    None,
    UseCard,
    OutCard,
    SelectTarget,
    mPlaying,
}

/// <summary>
/// Members take 0 through 7 in declared order, so phases compare as ascending from Out to End.
/// </summary>
public enum PhaseStage
{
    Out,
    Start,
    Prepare,
    Judge,
    Draw,
    Action,
    Discard,
    End,
}

public enum RangeLimit
{
    None,
    Range1,
    AtkRange,
    Own,
    LuLiTongXin,
}

public enum Sex
{
    None,
    Male,
    Female,
    Both,
}

public enum Suit
{
    None,
    Club,
    Heart,
    Spade,
    Diamond,
}

/// <summary>
/// Stored as a byte, with members numbered 0 through 6 in declared order, so C &lt; B &lt; A &lt; S
/// &lt; SS &lt; SSR &lt; SSS when compared.
/// </summary>
public enum Tier : byte
{
    C,
    B,
    A,
    S,
    SS,
    SSR,
    SSS,
}
