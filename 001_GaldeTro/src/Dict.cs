/*
 * An ordered key/value store kept as two parallel lists, so index i of keys pairs with index i of
 * values. Lookups are linear scans. Add does not check for duplicates, so the indexer and Remove
 * act on the first match.
 */
using System.Collections.Generic;

public class Dict<T1, T2>
{
    private List<T1> keys = new List<T1>();
    private List<T2> values = new List<T2>();
    public void Clear()
    {
        keys.Clear();
        values.Clear();
    }
    public bool ContainsKey(T1 key)
    {
        return keys.Contains(key);
    }
    public T2 this[T1 key]
    {
        get
        {
            // A missing key gives IndexOf -1, so the List indexer throws.
            return values[keys.IndexOf(key)];
        }
        set
        {
            values[keys.IndexOf(key)] = value;
        }
    }
    public int Count { get { return keys.Count; } }
    public void Add(T1 key, T2 value)
    {
        keys.Add(key);
        values.Add(value);
    }
    public T2 GetValue(int index)
    {
        return values[index];
    }
    public void RemoveAt(int index)
    {
        keys.RemoveAt(index);
        values.RemoveAt(index);
    }
    public void Remove(T1 key)
    {
        // A missing key makes RemoveAt(-1) throw before either list changes.
        int index = keys.IndexOf(key);
        keys.RemoveAt(index);
        values.RemoveAt(index);
    }
}
