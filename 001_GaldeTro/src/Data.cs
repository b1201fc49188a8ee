using System.Collections.Generic;

/// <summary>
/// The logged-in player's profile, filled from the server's replies (through Lua) and cleared by
/// Init on logout or before a re-login.
/// </summary>
public static class Data
{
    public static string name = "";
    public static int money;
    public static int baohe;
    public static int mint;
    public static int gem;
    public static int headId;
    public static List<string> Heros = new List<string>();
    public static List<string> XianMian = new List<string>();
    public static Dictionary<string, List<byte>> Ban = new Dictionary<string, List<byte>>();
    public static Dictionary<string, List<short>> Skin = new Dictionary<string, List<short>>();
    public static List<Friend> Friends = new List<Friend>();

    public static void Init()
    {
        name = "";
        money = 0;
        baohe = 0;
        mint = 0;
        gem = 0;
        headId = 0;
        Heros.Clear();
        XianMian.Clear();
        Ban.Clear();
        Skin.Clear();
        Friends.Clear();
    }
}

/// <summary>
/// One row of the friend list. status: 0 idle, 1 in game, 2 request, -1 offline (SetFriend's 3
/// clears the list).
/// </summary>
public class Friend
{
    public string name;
    public short head;
    public short status;
}
