/// <summary>
/// Plain record for an item: its name, info text and byte type code.
/// </summary>
public class Item
{
    public string name;
    public string info;
    public byte type;
}
