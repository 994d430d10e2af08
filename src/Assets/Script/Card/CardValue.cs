/*
 * Holds a card's suit and rank and derives bit encodings from them. SetCardValue fills every field
 * from a zero-based rank and a suit index. Implicit conversions turn the value into its packed int
 * or into a Card object.
 */
using UnityEngine;

/// <summary>
/// Value of a playing card, with its color (suit) and number (rank) and their bit encodings.
/// </summary>
[System.Serializable]
public class CardValue
{
    public int mColor;
    public int mNumber;
    private int mValue;
    private int mBitColor;
    private int mBitValue;

    public static int[] primes = new int[] { 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37, 41 };

    public CardValue(int value, int color)
    {
        SetCardValue(value, color);
    }

    public int Color
    {
        get { return mColor; }
    }

    public int Number
    {
        get { return mNumber; }
    }

    public int Value
    {
        get { return mValue; }
    }

    public int BitColor
    {
        get { return mBitColor; }
    }

    public int BitValue
    {
        get { return mBitValue; }
    }

    /// <summary>
    /// Takes a zero-based rank, so value 0 gives mNumber 2 and value 12 gives 14 (Ace). For value
    /// 3, color 2: mBitColor 4, mBitValue 16, mValue 4|128 = 132, mNumber 5.
    /// </summary>
    public void SetCardValue(int value, int color)
    {
        mBitColor = 1 << color;
        mBitValue = 1 << (value + 1);
        // Suit bits sit in the low four bits and the rank bit starts at bit 4, so both fit in one
        // int.
        mValue = (1 << color) | (1 << (4 + value));
        mColor = color;
        mNumber = value + 2;
    }

    /// <summary>
    /// Check whether the given name is one of the card combinations.
    /// </summary>
    public static bool IsPokerblitzType(string type)
    {
        // Exact, case-sensitive comparison against every CardCombination name.
        return System.Array.Exists(System.Enum.GetNames(typeof(CardCombination)), name => string.Compare(name, type) == 0);
    }

    public override string ToString()
    {
        string text;
        switch (mNumber)
        {
            case 11:
                text = "Jack";
                break;
            case 12:
                text = "Queen";
                break;
            case 13:
                text = "King";
                break;
            case 14:
                text = "Ace";
                break;
            default:
                text = mNumber.ToString();
                break;
        }
        text += " of ";
        // Suits 0 to 3 only; any other color leaves the text ending in " of ".
        switch (mColor)
        {
            case 0:
                text += "club";
                break;
            case 1:
                text += "diamond";
                break;
            case 2:
                text += "heart";
                break;
            case 3:
                text += "spade";
                break;
        }
        return text;
    }

    public static implicit operator Card(CardValue value)
    {
        // Outside play mode in the editor, a bare Card is built with no prefab or texture update.
        if (Application.isEditor && !Application.isPlaying)
        {
            Card editorCard = new Card();
            editorCard.CardValue = value;
            return editorCard;
        }
        // Each conversion instantiates a new Card prefab, mirrored on x by the -1 scale.
        GameObject cardObject = Object.Instantiate(Resources.Load("Card"), Vector3.zero, Quaternion.identity) as GameObject;
        Card card = cardObject.GetComponent<Card>();
        card.transform.localScale = new Vector3(-1f, 1f, 1f);
        card.CardValue = value;
        card.UpdateTexture();
        return card;
    }

    public static implicit operator int(CardValue value)
    {
        // Yields the packed mValue, not the rank number.
        return value.Value;
    }
}
