/// <summary>
/// Maps type strings to float factors and returns 1.0 for any type without an entry; AddWeakness
/// overwrites an existing value and Reset swaps in a new empty map.
/// </summary>
public class Weakness
{
    public FailSafeDictionary<string, float> mWeakness;

	public Weakness()
    {
        mWeakness = new FailSafeDictionary<string, float>();
    }

    public float GetWeakness(string type)
    {
        float weakness;
        if(!mWeakness.TryGetValue(type, out weakness))
        {
            weakness = 1.0f;
        }

        return weakness;
    }

    public void AddWeakness(string type, float value)
    {
        if (mWeakness.ContainsKey(type))
            mWeakness[type] = value;
        else
            mWeakness.Add(type, value);
    }

    public bool GotWeakness(string type)
    {
        return mWeakness.ContainsKey(type);
    }

    public void Reset()
    {
        mWeakness = new FailSafeDictionary<string, float>();
    }
}
