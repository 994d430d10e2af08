using System.Collections.Generic;

/// <summary>
/// Dictionary whose indexer gives the default value for a missing key instead of throwing.
/// </summary>
[System.Serializable]
public class FailSafeDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    public FailSafeDictionary() { }
    // saved with the player (PlayerBonus)
    protected FailSafeDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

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
