/*
 * Runs an on-screen conversation as a state machine over BattleConversationState. Assigning
 * CurrentConversation shows the panel and loads its current dialog. Assigning CurrentDialog either
 * sets up that dialog in ShowDialog or, for null, ends the conversation. Update reveals the dialog
 * text as its character count changes, enabling continue between pages and, on the last page,
 * either offering continue or spawning choice objects. Continue, skip and choice handlers move the
 * Conversation on and feed its new dialog back through CurrentDialog, and CheckInput maps Escape,
 * Return/Space and each choice key onto those handlers.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UnityConversation:MonoBehaviour
{	
	#region Const
	const float SKIP_BLOCK_DELAY = 0.5f;
	#endregion

	#region Field
	public BattleConversationState currentState;
	public List<UnityConversationChoice> choices = new List<UnityConversationChoice> ();	
	public int maxLines;
	public GUIButton skipButton;
	public GUIButton continueButton;
	public GUIGraphic npcPortrait;	
	public TextFieldMesh npcText;
	
	public UnityEngine.TextMesh npcName;
	public UnityEngine.TextMesh npcNameShadow;	
	
	public UnityEngine.GameObject changelingInfo;
	public GUIGraphic changelingPortrait;
	public GameObject choicePrefab;
	public GameObject choicesPosition;
	
	public Dialog currentDialog;
	/// <summary>
	/// Last character count drawn; Update compares it with the dialog's NbCharacters so the text
	/// mesh is redrawn only when the count changes.
	/// </summary>
	protected int nbCharacters;
	public bool isSkipped;
	float skipBlockDelay;
	
	public Conversation currentConversation;
	/// <summary>
	/// Set once the final page is fully shown, which stops further reveal work until a new page or
	/// dialog clears it.
	/// </summary>
	protected bool isParsedTextFinish;
	/// <summary>
	/// When true, ending the conversation destroys this object instead of returning the level to
	/// idle and restoring the nexus locations.
	/// </summary>
	public bool specialCase=false;

	#endregion
	
	#region Accessor
	public Dialog CurrentDialog
	{
		get { return currentDialog; }
		// npcText.Show(false) runs after either branch, so it always follows the SetText done in
		// OnNewDialog.
		set
		{
			nbCharacters = 0;	
			currentDialog = value;
			if (currentDialog != null)
			{
				currentState = BattleConversationState.NewDialog;
				OnNewDialog();
			}
			else
			{
				currentState = BattleConversationState.EndConversation;
				OnEndConversation();
			}
			npcText.Show(false);	
		}
	}
	
	public bool Visible
	{
		set
		{
			// Reassigning CurrentDialog to itself on reactivation rebuilds the portrait, name,
			// text and choices; if that dialog is null, this instead ends the conversation and
			// deactivates the object again.
			if (value && !gameObject.active)
			{
				gameObject.SetActiveRecursively(value);
				CurrentDialog = CurrentDialog;	
			}
			else
				gameObject.SetActiveRecursively(value);
		}
	}

	public Conversation CurrentConversation
	{
		get { return currentConversation; }
		set 
		{ 
			currentConversation = value;
			// Assigning null only clears the field and does not end or hide what is on screen.
			if(value!=null)
			{
				currentState= BattleConversationState.BeginConversation;
				OnNewConversation ();	
			}
		}
	}
	#endregion
	
	#region Unity Method
	void OnEnable()
	{
		// Keeps LevelManager.HasConversation in step with this object's active state, and
		// ForfeitButton hides itself while the flag is true.
		LevelManager.Instance.HasConversation = true;
	}
	
	void OnDisable()
	{
		LevelManager.Instance.HasConversation = false;
	}

	void Awake()
	{	
		isSkipped=false;
		
		npcText.SetMaxLines (maxLines);
		continueButton.SetButtonClickedDelegate(OnContinueButtonClicked);
		skipButton.SetButtonClickedDelegate(OnSkipButtonClicked);
		
		// Outside cut-scenes, every nexus location is faded to near-zero alpha while the
		// conversation is up, and OnEndConversation fades them back.
		if(UnityNexus.Instance != null && LevelManager.Instance.CurrentSubState.GetType() != typeof(LevelManager_SubState_CutScene))
			foreach(UnityNexusLocation item in UnityNexus.Instance.locations)
				iTween.fadeTo(item.gameObject, 0.01f, 0f, 0f);
	}

	void Start()
	{
		isSkipped=false;
		
	}
			
	protected virtual void Update ()
	{
		if(currentConversation != null)
		{
			if(currentState== BattleConversationState.ShowDialog)
			{			
				// The conversation is only updated while in ShowDialog.
				currentConversation.Update();
						
				// For example, as the count goes from 0 to 1 to 2, each change calls Show once;
				// when Show returns true the page is treated as done, and continue is offered if
				// more pages remain.
				if (!isParsedTextFinish && currentDialog != null && nbCharacters != (int)currentDialog.NbCharacters)
				{		
					nbCharacters = (int)currentDialog.NbCharacters;
					if (npcText.Show(nbCharacters))			
					{
						if (npcText.HasNext())
							continueButton.gameObject.SetActiveRecursively(true);
						else
						{
							isParsedTextFinish = true;
							// A single choice with empty text counts as no choice, so continue is
							// offered and the continue handler follows Choices[0].NextDialog.
							if (currentDialog.Choices.Count == 0 || (currentDialog.Choices.Count == 1 && currentDialog.Choices[0].Text.Length == 0))
								continueButton.gameObject.SetActiveRecursively(true);
							else
							{
								currentState= BattleConversationState.ShowChoice;
								OnShowChoice ();
							} 
						}
					}
				}		
			}
		
		}
		
		// Throttles continue: with delay 0.25, further clicks are ignored until about 0.25 s of
		// frame time has passed.
		if (mScriptBusy)
		{
			if ((cTimer -= Time.deltaTime) <= 0f)
			{
				mScriptBusy = false;
			}
		}
		
	}
	
	protected float cTimer;
	protected bool mScriptBusy;
	protected float delay = 0.25f;

	#endregion
	
	#region Button Event
	protected virtual void OnContinueButtonClicked()
	{		
		if (!mScriptBusy)
		{
			Debug.Log("Other Continue");
			mScriptBusy = true;
			cTimer = delay;
			
			continueButton.gameObject.SetActiveRecursively(false);					
			// Another page resets the character count and restarts the reveal; otherwise the
			// conversation jumps to an empty target when there are no choices, or to the first
			// choice's NextDialog, and the resulting dialog may be null, which ends the
			// conversation.
			if (npcText.HasNext())
			{
				currentDialog.NbCharacters = 0;
				npcText.Next();
				isParsedTextFinish = false;
			}	
			else if(currentDialog.Choices.Count == 0)
			{
					currentConversation.GoTo(string.Empty);
					CurrentDialog = currentConversation.CurrentDialog;	
			}							
			else
			{
					currentConversation.GoTo(currentDialog.Choices[0].NextDialog);
					CurrentDialog = currentConversation.CurrentDialog;	
			}
		}
	}
	
	void OnSkipButtonClicked()
	{	
		// isSkipped makes skipping one-shot; the log entry is written before the jump to the SKIP
		// dialog.
		if(currentConversation.IsSkipable && !isSkipped)
		{
			isSkipped=true;
			LevelManager.Instance.Player.ConversationLogs.Add(currentConversation.Data.Id,new ConversationLog(currentConversation));
			currentConversation.GoTo("SKIP");
			CurrentDialog = currentConversation.CurrentDialog;			
		}
	}
	#endregion

	#region Event	
	protected virtual void OnNewConversation()
	{
		gameObject.SetActiveRecursively(true);		
		skipButton.gameObject.SetActiveRecursively(currentConversation.IsSkipable);
		CurrentDialog = currentConversation.CurrentDialog;
	}
	
	protected virtual void OnEndConversation()
	{
		// Records the finished conversation in the player's logs under its data id before
		// teardown.
		if(currentConversation!=null)
			LevelManager.Instance.Player.ConversationLogs.Add(currentConversation.Data.Id,new ConversationLog(currentConversation));
		
		gameObject.SetActiveRecursively(false);
		
		// Spawned choices are destroyed and the list is emptied, so the next conversation starts
		// with none.
		for (int i = 0; i < choices.Count; i++)
			Object.Destroy (choices[i].gameObject);
		choices.Clear ();

		
		if (!specialCase)
		{
			LevelManager.Instance.ChangeSubState(typeof(LevelManager_SubState_Idle));
			
			if((UnityNexus.Instance)!=null)
				foreach(UnityNexusLocation item in UnityNexus.Instance.locations)
				{
					// Each renderer whose shared material has _Color gets its own material set to
					// alpha 0 first, so the iTween fade then starts from fully transparent.
					foreach(Renderer render in item.gameObject.GetComponentsInChildren<Renderer>(true))
						if(render.sharedMaterial.HasProperty("_Color"))
						{
							Color newColor=render.sharedMaterial.color;
							newColor.a=0f;
							render.material.color=newColor;
						}
					iTween.fadeTo(item.gameObject, 0.5f, 0f, 1f, null);
				}
		}
		else
			Destroy(gameObject);
		
		LevelManager.Instance.HasConversation = false;
		
		// In the demo build, ending the conversation with this id jumps to the scene named in
		// StartDemoEndingSequence.
		if( this.currentConversation != null && currentConversation.Id == "1e311b273e3736bce2a0136517eeb88f" && GameManager.Instance.isDemo )
			StartDemoEndingSequence();
		
	}
	
	void StartDemoEndingSequence () 
	{
		Manager<ConversationData, ConversationManager>.Instance.GoToScene( "5cebd78f03c05020b9bd7c91b1e13705");	
	}
	
	protected virtual void OnNewDialog()
	{		
		changelingInfo.SetActiveRecursively(false);			
			
		isParsedTextFinish = false;	
		// Restarts the reveal from the first character of the new dialog.
		currentDialog.NbCharacters = 0;
		
		continueButton.gameObject.SetActiveRecursively(false);
		
		// A dialog's SecondaryNPC, when set, overrides the conversation's PrimaryNPC for both the
		// portrait material and the name.
		npcPortrait.renderer.material = currentDialog.SecondaryNPC != null ? 
			currentDialog.SecondaryNPC.Material : currentConversation.PrimaryNPC.Material;
		npcName.text = currentDialog.SecondaryNPC != null ? 
			currentDialog.SecondaryNPC.Name : currentConversation.PrimaryNPC.Name;	
		
		if(npcNameShadow!=null)	
			npcNameShadow.text=npcName.text;
		
		// Clears choices left over from the previous dialog before the new text is set.
		for (int i = 0; i < choices.Count; i++)
			Object.Destroy (choices[i].gameObject);
		choices.Clear ();
		
		npcText.SetText (currentDialog.Texts);	
		
		
		
		currentState= BattleConversationState.ShowDialog;
	}
		
	public virtual void OnShowChoice()
	{
		continueButton.gameObject.SetActiveRecursively(false);
		changelingInfo.SetActiveRecursively(true);
				
		// Choices stack downward from the anchor; with 2 lines and lineSpace 10, for instance, the
		// next choice sits 2 × 10 × 1.5 = 30 lower.
		Vector3 newPosition = Vector3.zero;
		foreach (Choice item in currentDialog.Choices)
		{
			GameObject newChoiceObj = Object.Instantiate (choicePrefab) as GameObject;
			UnityConversationChoice choice = newChoiceObj.GetComponent<UnityConversationChoice> ();
			newChoiceObj.transform.parent = choicesPosition.transform;
			
			choice.SetChoice (item);
			choice.choiceDelegate = OnChoiceDone;
			choices.Add (choice);
			newChoiceObj.transform.localPosition = newPosition;
			
			TextFieldMesh text = choice.GetComponent<TextFieldMesh> ();
			newPosition.y -= text.NbLines * text.lineSpace * 1.5f;
			
		}		
	}
	
	/// <summary>
	/// The id is ignored: this reads the conversation's current dialog after the choice's Activate,
	/// which runs just before this delegate.
	/// </summary>
	public virtual void OnChoiceDone(int id)
	{
		currentState= BattleConversationState.ChoiceDone;
		CurrentDialog = currentConversation.CurrentDialog;	
	}
	#endregion
	
	public void CheckInput()
	{		
		// Escape skips only under the same conditions the skip handler checks, and Return or Space
		// acts only while the continue button is active.
		if(Input.GetKeyUp (KeyCode.Escape) && currentConversation.IsSkipable && !isSkipped)
			OnSkipButtonClicked();
		
		if (Input.GetKeyUp (KeyCode.Return) || Input.GetKeyUp (KeyCode.Space))
			if (continueButton.gameObject.active)
				OnContinueButtonClicked ();
		for (int i = 0; i < choices.Count; i++)
			if (choices[i].gameObject.active)
				choices[i].CheckInput ();
	}
}
