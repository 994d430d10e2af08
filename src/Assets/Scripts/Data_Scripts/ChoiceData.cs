/*
 * Holds one dialog choice read from XML: its text key, the dialog it leads to, and the actions and
 * conditions attached to it. Load fills these from an element's attributes and child nodes and
 * gives each action and condition this choice as its owner. Export writes one spreadsheet row for
 * the choice, and Instantiate wraps the data in a runtime Choice bound to a live Dialog.
 */
using System.Collections.Generic;
using System.Xml;
using SmartXLS;
using System;
using UnityEngine;

public class ChoiceData
{
    //---------- VARIABLES -----------
    private int mId;
    /// <summary>
    /// Name of the dialog to go to next, read from the "goto" attribute.
    /// </summary>
    private string mNextDialog;
    public string mTextId;

    private List<DialogAction> mActions;
    private List<DialogCondition> mConditionList;
    public DialogData mOwner;

    //---------- METHODS -------------
    public ChoiceData(int choiceId, DialogData owner)
    {
        mId = choiceId;
        mOwner = owner;
        
        // The lists are created here, so HasActions and CanGiveCards work even before Load runs.
        mActions = new List<DialogAction>();
        mConditionList = new List<DialogCondition>();
    }

    //|||||||||||||| PROPERTIES ||||||||||||||
    public int Id
    { get { return mId; } }

    public string NextDialog
    { get { return mNextDialog; } }

    public string TextId
    { get { return mTextId; } }

    public List<DialogCondition> ConditionList
    { get { return mConditionList; } }

    public List<DialogAction> Actions
    { get { return mActions; } }

    public DialogData Owner
    { get { return mOwner; } }

    public bool HasActions
    { get { return mActions.Count > 0; } }

    public void Load(XmlElement element)
    {
        // Any exception from a malformed element is caught below, so the lists keep whatever was
        // added before the failure.
        try
        {
            mTextId = XMLHelper.QueryAttribute(element, "text");
            mNextDialog = XMLHelper.QueryAttribute(element, "goto");
            
            XmlNodeList actionElementList = element.SelectNodes("actions/action");
            DialogAction action;
            // Actions keep document order, which is the order Choice.Activate runs them.
            for (int i = 0; i < actionElementList.Count; ++i)
            {
                action = new DialogAction(this);
                action.Load(actionElementList[i] as XmlElement);
                mActions.Add(action);
            }



            XmlNodeList conditionElementList = element.SelectNodes("conditions/condition");
            DialogCondition condition;
            for (int i = 0; i < conditionElementList.Count; ++i)
            {
				condition = new DialogCondition(this);
                condition.Load(conditionElementList[i] as XmlElement);
                mConditionList.Add(condition);
            }
			
        }
        catch
        {
            GameManager.Instance.ShowErrorMsg(new ErrorMessage(GetType().ToString(), "Error during XML Loading"));
        }
    }

    public void Export(WorkBook sheet)
    {
        // Columns are the text key, a label such as "Choice_3" for id 3, and the current string
        // for that key.
        ExcelHelper.AddRow(sheet, new string[] { mTextId, "Choice_" + mId.ToString(), 
            StringTable.Instance.GetString(mTextId) });
    }

    public bool CanGiveCards(string id)
    {
        foreach (DialogAction da in mActions)
        {
            // Only the first parameter is compared, so a gain-card action matches when Params[0]
            // equals id.
            if (da.Type == DialogAction.DialogAction_Type.GAINPOWERCARD && da.Params[0] == id)
            { return true; }
        }
        return false;
    }

    public Choice Instantiate(Dialog owner)
    {
        return new Choice(this, owner);
    }
}
