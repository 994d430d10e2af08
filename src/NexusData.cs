/*
 * Holds one nexus read from XML: id, localized name key, warning message key, arena and talk-show
 * flags, a location string and eight NPC location slots. Load fills the fields from attributes and
 * builds a NexusLocationData for each npc element with a non-empty npc attribute. Nexus.Initialize
 * turns the slots into runtime locations, Export writes the name and warning keys with their
 * localized text to a spreadsheet, and Instantiate creates the runtime Nexus.
 */
using System.Xml;
using SmartXLS;

public class NexusData : IData<Nexus>
{
    #region Member

    string mId;

    // Localized name
    string mLocaleName;

    // Talkshow or not
    bool mIsTalkshow;
    /// <summary>
    /// Read from the setArena attribute; when true, leaving the nexus requires every duel action's
    /// battle to be won.
    /// </summary>
    bool mIsArena;

    // Msgbox msg
    string mWarningMsg;

    /// <summary>
    /// Fixed at eight slots, the same count Nexus.Initialize reads; slot i holds the i-th npc
    /// element.
    /// </summary>
    NexusLocationData[] mLocations;

    string mLocation;

    #endregion //Member

    #region Constructor

    public NexusData()
    {
        mLocations = new NexusLocationData[8];
    }

    #endregion //Constructor

    #region Properties

    public string Id
    {
        get { return mId; }
    }

    public string LocaleName
    {
        get { return mLocaleName; }
    }

    public bool IsTalkshow
    {
        get { return mIsTalkshow; }
    }

    public bool IsArena
    {
        get { return mIsArena; }
    }

    public string WarningMsg
    {
        get { return mWarningMsg; }
    }

    public NexusLocationData[] Locations
    {
        get { return mLocations; }
    }



    public string Location
    {
        get
        {
            return mLocation;
        }
    }

    #endregion //Properties

    #region Methods

    public void Load(XmlElement element)
    {
        //Base Information
        try
        {
            XMLHelper.QueryAttribute(element, "id", out mId);
            XMLHelper.QueryAttribute(element, "Name", out mLocaleName);
            XMLHelper.QueryAttribute(element, "Message", out mWarningMsg);
            XMLHelper.QueryAttribute(element, "setArena", out mIsArena);
            XMLHelper.QueryAttribute(element, "setTalkshow", out mIsTalkshow);
            XMLHelper.QueryAttribute(element, "nexusLocation", out mLocation);
            // npc elements are taken in document order; a ninth one would index past the array,
            // and the catch below reports it as a load error.
            XmlNodeList locationListElement = element.SelectNodes("npc");
            int locationNb = locationListElement.Count;
            for (int i = 0; i < locationNb; i++)
            {
                XmlElement locationElement = locationListElement[i] as XmlElement;
                string location = XMLHelper.QueryAttribute(locationElement, "npc");
                // An empty npc attribute leaves the slot null, so later code skips that position
                // while the other slots keep their indexes.
                if (location.Length > 0)
                {
                    mLocations[i] = new NexusLocationData(i, mId);
                    mLocations[i].Load(locationElement);
                }
                else
                {
                    mLocations[i] = null;
                }
            }
        }
        catch
        {
            // Any exception while reading is reported instead of thrown; fields read before it
            // keep their values.
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(this.GetType().ToString(), "Error during XML Loading"));
        }

    }

    public void Export(WorkBook sheet)
    {
        // Each row is key, label, then the localized text for the key.
        ExcelHelper.AddRow(sheet, new string[] { mLocaleName, "Nexus Name", StringTable.Instance.GetString(mLocaleName) });
        ExcelHelper.AddRow(sheet, new string[] { mWarningMsg, "Warning Message", StringTable.Instance.GetString(mWarningMsg) });
    }

    public Nexus Instantiate()
    {
        return new Nexus(this);
    }

    #endregion //Methods
}
