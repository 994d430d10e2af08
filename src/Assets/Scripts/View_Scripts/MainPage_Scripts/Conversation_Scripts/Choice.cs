/*
 * Draws and handles one choice of a live dialog in Unity's immediate-mode GUI. Start runs first to
 * pick the number key and build the numbered label. CalculateRect then measures the label inside a
 * layout and offsets it, and Render draws only after that gives a real size. Update tracks whether
 * the mouse hovers the label, which Render shows in red. CheckInput picks the choice on its number
 * key or a left click.
 */
using System;
using UnityEngine;

public class Choice
{
    //----------- VARIABLES ------------
    private ChoiceData mData;

    /// <summary>
    /// Styles are static, so every choice shares one font and colour pair.
    /// </summary>
    public static GUIStyle mNormalStyle;
    private static GUIStyle mOverStyle;

    private bool mInside;
    private Rect mRectangle;
    private Dialog mOwner;
    private GUIContent mContent;

    private string mText;
    private bool mInitialized;
    private KeyCode mKey;

    //----------- METHODS --------------
    public Choice(ChoiceData data, Dialog owner)
    {
        mData = data;
        mInitialized = false;
        mOwner = owner;
    }

    /// <summary>
    /// Runs on first use of Choice, so GameManager.Instance and its DialogFont must be ready by
    /// then.
    /// </summary>
    static Choice()
    {
        mNormalStyle = new GUIStyle();
        mNormalStyle.normal.textColor = Color.black;
        mNormalStyle.font = GameManager.Instance.DialogFont;
        mNormalStyle.padding.right += 20;
        mNormalStyle.wordWrap = true;
        mNormalStyle.clipping = TextClipping.Clip;

        mOverStyle = new GUIStyle(mNormalStyle);
        mOverStyle.normal.textColor = Color.red;
    }

    public Rect Rectangle
    {
        set { mRectangle = value; }  
    }

    public string Text
    { get { return mText; } }

    public string NextDialog
    { get { return mData.NextDialog; } }

    public int Id
    { get { return mData.Id; } }

    public bool IsInitialized
    { get { return mInitialized; } }

    public KeyCode Key
    { get { return mKey; } }

    public void Start(int choiceIndex)
    {     
        // Index 0 maps to Alpha1, and Enum.Parse finds only Alpha0 to Alpha9, so indices 0 to 8
        // parse.
        mKey = (KeyCode)Enum.Parse(typeof(KeyCode), string.Format("Alpha{0}", choiceIndex + 1));
        string text = StringTable.Instance.GetString(mData.TextId);
        // For index 0 and text "Yes", this gives "1- Yes". An empty string stays empty with no
        // number.
        mText = text.Length <= 0 ? string.Empty : string.Format("{0}- {1}", choiceIndex + 1, text);
        mContent = new GUIContent(mText);
    }

    public void Render()
    {
        if (mInitialized)
        {
            if (mInside)
            { GUI.Label(mRectangle, mContent, mOverStyle); }
            else
            { GUI.Label(mRectangle, mContent, mNormalStyle); }
        }
    }

    public void CalculateRect(Rect rectPosition)
    {
        GUILayout.Label(mContent, mNormalStyle);
        mRectangle = GUILayoutUtility.GetLastRect();
        mRectangle.x += rectPosition.x;
        mRectangle.y += rectPosition.y;
        // During Unity's layout pass, GetLastRect returns a placeholder rect one unit wide, so
        // that width means the label is not measured yet.
        if (mRectangle.width != 1f)
        { mInitialized = true; }
        else
        { mInitialized = false; }
    }

    public void CheckInput()
    {
        if (Input.GetKeyDown(mKey))
        {
            Activate();
            mOwner.Conversation.GoTo(mData.NextDialog);
        }
        else if (mInside && Input.GetMouseButtonUp(0))
        {
            Activate();
            mOwner.Conversation.GoTo(mData.NextDialog);
        }
    }

    /// <summary>
    /// Reports the choice to the conversation, moves it to the next dialog, then runs every action
    /// in list order.
    /// </summary>
    public void Activate()
    {
        mOwner.Conversation.OnChoice(this);
        mOwner.Conversation.GoTo(mData.NextDialog);
        mData.Actions.ForEach(delegate(DialogAction action) { action.Activate(); });

    }

    public void Update()
    {
        // The mouse position must be in the same coordinates as mRectangle, which CalculateRect
        // offsets by rectPosition.
        mInside = mRectangle.Contains(GameManager.Instance.MousePosition);
    }
}
