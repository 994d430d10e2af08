using System.Collections.Generic;

/// <summary>
/// Dictionary whose indexer gives the default value for a missing key instead of throwing.
/// </summary>
public class FailSafeDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    public new TValue this[TKey key]
    {
        get
        {
            TValue value;
            TryGetValue(key, out value);
            return value;
        }
        set { base[key] = value; }
    }
}
