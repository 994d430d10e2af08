using UnityEngine;
using System.Collections.Generic;

public class Credits : MonoBehaviour 
{
	private const float FIELD_HEIGHT = 1200f; // 80*15
	private const float LAST_CREDIT_HEIGHT = 1500f;
	private const float OUTSIDE_Y = 1800f;
	
	private const float MOVE_Y = 50f;
	
	private bool mStarted = false;
	private bool mDone = false;
	
	public delegate void EndCreditCallback ();
	public EndCreditCallback endCreditCallBack = null;
	
	public bool mOnTimer = true;
	
	public List<TextFieldMesh> textFields;
	
	// load credits string
	public List<string> credits;
	
	private int curCreditIndex;
	
	private float time;
	
	private void Awake () 
	{
		curCreditIndex = 0;
		mStarted = false;
		time = 0;
	}
	
	// Use this for initialization
	private void Start () 
	{
		for (int i = 0; i < textFields.Count; i++)
			textFields[i].SetText (StringTable.Instance.GetStringWithTags (credits[curCreditIndex++]));
	}
	
	public void StartCredit ()
	{
		mStarted = true;
	}
	
	// Update is called once per frame
	private void Update () 
	{
		if (mOnTimer)
		{
			time += Time.deltaTime;
			if (time > 16f)
				mStarted = true;
		}
		
		if (mStarted && !mDone)
		{
			// move all textfields
			for (int i = 0; i < textFields.Count; i++)
			{
				TextFieldMesh curField = textFields[i];
				curField.transform.position = new Vector3 (curField.transform.position.x,
				                                           curField.transform.position.y + MOVE_Y * Time.deltaTime,
				                                           curField.transform.position.z);
			}
			// remove first textfield if it is out of screen
			
			if (textFields.Count > 2)
			{
				Vector3 firstTextFieldPos = textFields[0].transform.position; 
				if (firstTextFieldPos.y > OUTSIDE_Y)
				{
					TextFieldMesh thisTextField = textFields[0];
					textFields.RemoveAt (0);
					// add to back of textFields list
					if (curCreditIndex < credits.Count)
					{
						// reassign position first and add to last
						thisTextField.transform.position = new Vector3 (thisTextField.transform.position.x,
						                                                textFields[textFields.Count - 1].transform.position.y - FIELD_HEIGHT,
						                                                thisTextField.transform.position.z);
						// Load new text
						thisTextField.SetText (StringTable.Instance.GetStringWithTags (credits[curCreditIndex++]));
						
						textFields.Add (thisTextField);
					}
					else // no more to add
					{
						thisTextField.gameObject.SetActiveRecursively (false);
					}
				}
			}
			else
			{
				if (!mDone)
				{
					// check if last textfield passed height
					if (textFields[1].transform.position.y > LAST_CREDIT_HEIGHT)
					{
						mDone = true;
						if (endCreditCallBack != null)
							endCreditCallBack ();
					}
				}
			}
		}
	}
}
