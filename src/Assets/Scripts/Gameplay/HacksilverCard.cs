/*
 * A sellable power card that costs nothing to buy and takes its name from its selling worth; Clone
 * copies it through the base copy constructor.
 */
using UnityEngine;
using System;



public class HacksilverCard : PowerCardBase
{
    public HacksilverCard() { }

    public HacksilverCard(int sellingWorth)
    {
        mIsSellable = true;
        BuyingCost = 0;
        Type = PowerCardType.HackSilver;
        StringType = "HACKSILVER";
        SellingWorth = sellingWorth;
        // A worth of 3 gives the name "HACKSILVER 3", which also becomes the full name.
        Name = "HACKSILVER " + sellingWorth.ToString();
        mFullName = Name;
    }

    public HacksilverCard(HacksilverCard card) : base(card) { }

    public override PowerCardBase Clone()
    {
        return new HacksilverCard(this);
    }
}
