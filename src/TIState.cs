/*
 * Declares two separate enums whose members share names but are distinct types.
 */
using UnityEngine;

/// <summary>
/// INVENTORY is the zero default, not NONE.
/// </summary>
public enum TIState { INVENTORY, TRADEBUY, TRADESELL, NONE }
public enum TIInterface { INVENTORY, TRADE, TRADESELL }
