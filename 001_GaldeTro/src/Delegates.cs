/*
 * Declares delegate types for filters, value mappers and callbacks over game types; most return
 * bool as a yes/no test, the rest return an int, string, suit or card data.
 */
using System.Collections.Generic;

public delegate bool ACardFilter(Card card);
public delegate bool ACardInfoFilter(CardInfo cardInfo);
public delegate bool AFilter(Player target);
public delegate string ANumTrans(List<int> num);
public delegate bool AParamFilter(Param param);
public delegate bool APlayerFilter(Player player);
public delegate CardInfo[] AfterChooseFunc();

public delegate bool BoolAction();
public delegate bool BoolAction<T>(T t);
public delegate bool BoolAction<T1, T2>(T1 t1, T2 t2);

public delegate CardInfo GetCardByIdFunc(int id);
public delegate Suit GetSuitAction(Player player, Card card);

public delegate int IntAction<T>(T t);
public delegate int IntAction<T1, T2>(T1 t1, T2 t2);
public delegate int IntAction<T1, T2, T3>(T1 t1, T2 t2, T3 t3);

/// <summary>
/// Besides its bool result, the implementation must assign the out flag change before returning.
/// </summary>
public delegate bool OverrideCardFilter(CanUseParam param, out bool change);
