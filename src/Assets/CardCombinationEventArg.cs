/*
 * Event argument types: one carries a card combination in a public field, the other wraps any
 * value, exposed read-only through Info.
 */
using UnityEngine;

public class CardCombinationEventArgs : System.EventArgs
{
	public CardCombination combination;
	
	public CardCombinationEventArgs(CardCombination comb)
	{
		combination = comb;
	}
}

public class TEventArgs<T> : System.EventArgs
{
    private T _info;
    
    public TEventArgs(T info)
    {
        _info = info;
    }
    
    public T Info
    {
        get { return _info; }
    }
}
