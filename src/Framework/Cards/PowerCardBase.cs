/*
 * Holds the data shared by every kind of card: ids, localized names and description, prices, sell
 * and use flags, type, quest and owner. Create picks a concrete card class from the XML Type
 * attribute and calls its Load, which subclasses extend after calling this base Load. Subclasses
 * implement Clone and use the copy constructor here for the shared fields. Export writes the text
 * ids and localized strings as spreadsheet rows.
 */
using System.Xml;

public abstract class PowerCardBase
{
    public PowerCardBase()
    { }

    /// <summary>
    /// Copies the shared fields but sets the owner to null, so a copy starts unowned until Owner is
    /// assigned.
    /// </summary>
    public PowerCardBase(PowerCardBase pwc)
        :
        this()
    {
        mId = pwc.Id;
        mName = pwc.mName;
        mName2 = pwc.mName2;
        mFullName = pwc.mFullName;
        mDescription = pwc.Description;
        mBuyingCost = pwc.BuyingCost;
        mSellingWorth = pwc.SellingWorth;
        mIsSellable = pwc.IsSellable;
        mUsable = pwc.Usable;
        mType = pwc.Type;
        mOwner = null;
        mQuest = pwc.QuestId;
        mAllyAvatarId = pwc.AllyAvatarId;
        mRunicType = pwc.RunicType;
        mStringType = pwc.StringType;
        mSummary = pwc.Summary;
        mExceptionImage = pwc.ExceptionImage;
    }

    public string Id
    {
        get
        {
            return mId;
        }
        set
        {
            if (mId == value)
                return;
            mId = value;
        }
    }

    public string AllyAvatarId
    {
        get
        {
            return mAllyAvatarId;
        }
        set
        {
            mAllyAvatarId = value;
        }
    }

    public string RunicType
    {
        get
        {
            return mRunicType;
        }
    }

    public bool Usable
    {
        get
        {
            return mUsable;
        }
    }

    public string FullName
    {
        get
        {
            return mFullName;
        }
    }

    public string Name
    {
        get
        {
            return mName;
        }
        set
        {
            if (mName == value)
                return;
            mName = value;
        }
    }

    public string Name2
    {
        get
        {
            return mName2;
        }
        set
        {
            if (mName2 == value)
                return;
            mName2 = value;
        }
    }

    public string Description
    {
        get
        {
            return mDescription;
        }
        set
        {
            if (mDescription == value)
                return;
            mDescription = value;
        }
    }

    public string Summary
    {
        get
        {
            return mSummary;
        }
        set
        {
            if (mSummary == value)
                return;
            mSummary = value;
        }
    }

    public string ExceptionImage
    {
        get
        {
            return mExceptionImage;
        }
        set
        {
            if (mExceptionImage == value)
                return;
            mExceptionImage = value;
        }
    }

    public int BuyingCost
    {
        get
        {
            return mBuyingCost;
        }
        set
        {
            if (mBuyingCost == value)
                return;
            mBuyingCost = value;
        }
    }

    public int SellingWorth
    {
        get
        {
            return mSellingWorth;
        }
        set
        {
            if (mSellingWorth == value)
                return;
            mSellingWorth = value;
        }
    }

    public bool IsSellable
    {
        get
        {
            return mIsSellable;
        }
        set
        {
            if (mIsSellable == value)
                return;
            mIsSellable = value;
        }
    }

    public PowerCardType Type
    {
        get
        {
            return mType;
        }
        set
        {
            if (mType == value)
                return;
            mType = value;
        }
    }

    public string StringType
    {
        get
        {
            return mStringType;
        }
        set
        {
            mStringType = value;
        }
    }

    public Controller Owner
    {
        get
        {
            return mOwner;
        }
        set
        {
            mOwner = value;
        }
    }

    public string QuestId
    {
        get
        {
            return mQuest;
        }
    }

    /// <summary>
    /// Reads attributes from the card element and resolves Name, Name2 and Description through the
    /// string table by their ids. The Type attribute is kept both as raw text in StringType and
    /// parsed into the PowerCardType enum.
    /// </summary>
    public virtual void Load(XmlElement element)
    {
        mId = XMLHelper.QueryAttribute(element, "id");
        mAllyAvatarId = XMLHelper.QueryAttribute(element, "allyAvatar");
        mNameId = XMLHelper.QueryAttribute(element, "Name");
        mName2Id = XMLHelper.QueryAttribute(element, "Name2");
        mDescriptionId = XMLHelper.QueryAttribute(element, "Description");
        mName = StringTable.Instance.GetString(mNameId);
        mName2 = StringTable.Instance.GetString(mName2Id);
        mDescription = StringTable.Instance.GetString(mDescriptionId);
        mIsSellable = XMLHelper.QueryBoolAttribute(element, "sellable");
        mQuest = XMLHelper.QueryAttribute(element, "quest");

        mBuyingCost = XMLHelper.QueryIntAttribute(element, "price");
        mSellingWorth = XMLHelper.QueryIntAttribute(element, "worth");
        mRunicType = XMLHelper.QueryAttribute(element, "RunicType");
        mStringType = XMLHelper.QueryAttribute(element, "Type");
        mExceptionImage = XMLHelper.QueryAttribute(element, "exceptionImage");
        XMLHelper.QueryEnumAttribute<PowerCardType>(element, "Type", out mType);
        mUsable = XMLHelper.QueryBoolAttribute(element, "usable");
        // FullName joins the two name lines with a space when the second is non-empty: "A" and "B"
        // give "A B", while an empty Name2 gives just "A".
        if (mName2.Length > 0)
        {
            mFullName = mName + " " + mName2;
        }
        else
        {
            mFullName = mName;
        }
    }

    /// <summary>
    /// Writes one row each for the name, the second name and the description, each holding string
    /// id, label and text; PowerCard adds its action rows after these.
    /// </summary>
    public virtual void Export(SmartXLS.WorkBook sheet)
    {
        ExcelHelper.AddRow(sheet, new string[] { mNameId, "Card Name(1st Line)", mName});
        ExcelHelper.AddRow(sheet, new string[] { mName2Id, "Name(2nd Line)", mName2 });
        ExcelHelper.AddRow(sheet, new string[] { mDescriptionId, "Card Description", mDescription });
    }

    /// <summary>
    /// Empty hooks for subclasses to override around taking, selling and buying a card.
    /// </summary>
    public virtual void OnTake()
    {
    }

    public virtual void OnSell()
    {
    }

    public virtual void OnBuy()
    {
    }

    /// <summary>
    /// Builds the card class for the element's Type attribute, compared case-sensitively. TROPHY,
    /// QUEST and HACKSILVER get their own classes, and BLESSING, SECRET, ALLY and RUNIC all become
    /// PowerCard. A missing or other type returns null without reading the element, so callers must
    /// check the result.
    /// </summary>
    public static PowerCardBase Create(XmlElement element)
    {
        PowerCardBase card = null;
        string type = XMLHelper.QueryAttribute(element, "Type");
        if (type != null)
        {
            if (type == "TROPHY")
            {
                card = new TrophyCard();
            }
            else if (type == "QUEST")
            {
                card = new QuestCard();
            }
            else if (type == "HACKSILVER")
            {
                card = new HacksilverCard();
            }
            else if (type == "BLESSING"
                || type == "SECRET"
                || type == "ALLY"
                || type == "RUNIC"
                )
            {
                card = new PowerCard();
            }
        }

        if (card != null)
        {
            card.Load(element);
        }

        return card;
    }

    /// <summary>
    /// Each subclass returns a new instance of its own type; PowerCard returns new PowerCard(this).
    /// </summary>
    public abstract PowerCardBase Clone();

    protected string mId;
    protected string mAllyAvatarId;
    protected string mRunicType;
    protected bool mUsable;
    protected string mFullName;
    /// <summary>
    /// mNameId, mName2Id and mDescriptionId are private string-table keys kept for Export;
    /// subclasses see only the resolved texts.
    /// </summary>
    private string mNameId;
    protected string mName;
    private string mName2Id;
    protected string mName2;

    private string mDescriptionId;
    protected string mDescription;
    /// <summary>
    /// Summary and ExceptionImage start empty rather than null, and PowerCard.Load rebuilds Summary
    /// from its actions.
    /// </summary>
    protected string mSummary = "";
    protected string mExceptionImage = "";

    protected int mBuyingCost;
    protected int mSellingWorth;
    protected bool mIsSellable;

    protected PowerCardType mType;
    protected string mStringType;

    /// <summary>
    /// Owner is not read from XML; it is set at runtime and cleared by the copy constructor.
    /// </summary>
    protected Controller mOwner;
    protected string mQuest;
}
