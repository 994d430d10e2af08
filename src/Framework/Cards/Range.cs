/*
 * Holds an integer range, fixed or random, parsed from text such as "2|5" or "3" and read through
 * Value.
 */
using System;

[System.ComponentModel.TypeConverter(typeof(RangeConverter))]
public class Range
{
    private static Random sRandom = new Random();
    public Range(string value)
    {
        mIsRandom = false;
        string[] tokens = value.Split('|');

        // Only the first two tokens are used, and any count other than exactly two gives a fixed
        // value.
        mMinValue = int.Parse(tokens[0]);
        if (tokens.Length == 2)
        {
            mMaxValue = int.Parse(tokens[1]);
            mIsRandom = true;
        }
        else
        {
            mMaxValue = mMinValue;
            mIsRandom = false;
        }
    }

    public Range(int min, int max)
    {
        mMinValue = min;
        mMaxValue = max;
        mIsRandom = (min == max) ? false : true;
    }

    public Range()
    {
        mMinValue = 0;
        mMaxValue = 0;
        mIsRandom = false;
    }

    public int MinValue
    {
        get
        {
            return mMinValue;
        }
    }

    public int MaxValue
    {
        get
        {
            return mMaxValue;
        }
    }

    public int Value
    {
        get
        {
            // Random.Next excludes its upper bound, so the +1 makes MaxValue reachable: "2|5"
            // yields 2 to 5.
            return (mIsRandom) ? sRandom.Next(mMinValue, mMaxValue + 1) : mMinValue;
        }
    }

    /// <summary>
    /// Negates and swaps the bounds so the minimum stays at or below the maximum: 2..5 becomes
    /// -5..-2.
    /// </summary>
    public void Negate()
    {
        int temp = -mMaxValue;
        mMaxValue = -mMinValue;
        mMinValue = temp;
    }

    /// <summary>
    /// Random ranges print with a dash, as "2-5".
    /// </summary>
    public override string ToString()
    {
        return (mMinValue.ToString()) + ((mIsRandom) ? string.Format("-{0}", mMaxValue) : "");
    }

    public static implicit operator Range(string value)
    {
        return new Range(value);
    }

    bool mIsRandom;
    int mMaxValue;
    int mMinValue;
}
