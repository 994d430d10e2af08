/*
 * Displays one NPC slot of a nexus: name, portrait, quest marker and a row of action buttons.
 * UnityNexus.Nexus calls Set with the location data, and Update then rebuilds the slot every
 * frame. Update hides the slot when there is no data or the location is not visible, picks the
 * quest icon and assigns visible actions to buttons in order. It also registers quests started by
 * the location's conversations and switches the NPC to an alternate name and portrait when a
 * USEALTID action applies. The root object stays active while hidden, so Update keeps running.
 */
using UnityEngine;
using System.Collections;

public class UnityNexusLocation : MonoBehaviour {

    public NexusLocation location;
    public TextMesh npcName;

    public GUIGraphic portraitGlow;
    public GUIGraphic exclamationMark;
    public GUIGraphic npcFrame;
    public GUIGraphic npcPortrait;

    public UnityNexusAction[] npcActions;
    
    private bool useAltID = false;

	// Use this for initialization
	void Awake () 
    {
		SetActions();
        // Deactivating the hierarchy and then reactivating only the root hides the children while
        // keeping this component's Update running.
        gameObject.SetActiveRecursively(false);
        gameObject.active = true;
	}

    public void SetActions()
    {
        // Passing true includes inactive children. Each child is briefly activated so its
        // GUIButton and TextMesh can be fetched, then hidden again.
        npcActions = this.GetComponentsInChildren<UnityNexusAction>( true );
        foreach ( UnityNexusAction npcAction in npcActions )
        {
            npcAction.gameObject.SetActiveRecursively(true);
            npcAction.actionButton = npcAction.GetComponent<GUIButton>();
            npcAction.actionName = npcAction.GetComponentInChildren<TextMesh>();

            npcAction.gameObject.SetActiveRecursively(false);
        }

    }
    public void Set( NexusLocation loc )
	{
		if(npcActions == null || npcActions.Length == 0)
		{
			SetActions();
		}
        if (loc == null)
        {
            location = null;
            gameObject.SetActiveRecursively(false);
        }
        else
        {
			gameObject.SetActiveRecursively(UnityNexus.Instance.Visible);
            location = loc;
			useAltID = false;
			// Any completed USEALTID action in the list switches the slot to the NPC's alternate
			// name and Material2.
			foreach(NexusAction action in loc.Data.Actions)
			{
				if(action.Type == NexusAction.NexusAction_Type.USEALTID && action.isComplete())
				{
					useAltID = true;
				}
			}

			if(useAltID)
			{
				npcName.text = loc.NPC.AltName;
	            npcPortrait.renderer.material = loc.NPC.Material2;
			}
			else
			{
				npcName.text = loc.NPC.Name;
            	npcPortrait.renderer.material = loc.NPC.Material;
			}
            // All buttons are hidden here, and Update reassigns the visible ones.
            foreach ( UnityNexusAction npcAction in npcActions )
            {
                npcAction.gameObject.SetActiveRecursively(false);
            }
        }
	}
    void Start()
    {
        if (npcActions == null || npcActions.Length == 0)
        {
            SetActions();
        }
        // Runs one Update right away so the slot is correct before its first frame.
        Update();
    }
	// Update is called once per frame
	void Update ()
    {
        if ( location == null )
        {
            gameObject.SetActiveRecursively(false);
            gameObject.active = true;
            return;
        }

        if( !location.isVisible() )
        {
            gameObject.SetActiveRecursively(false);
            gameObject.active = true;
            return;
        }
		
		gameObject.SetActiveRecursively(true);
		
        portraitGlow.gameObject.active = false;

        // A quest to finish or advance gets the complete icon, which takes priority over a quest
        // to begin.
        if ( location.HasQuestFinish || location.HasQuestObjective)
        {
            SetQuestIcon( true, UnityHelper.GetTexture("QuestCompleteIcon") );
        }
        else if ( location.HasQuestBegin )
        {
            SetQuestIcon( true, UnityHelper.GetTexture("QuestStartIcon") );
        }
        else
        {
            SetQuestIcon( false, null );
        }

        int index = 0;
        for ( int i = 0; i < location.Actions.Count; i++ )
        {
            if ( !location.Actions[i].isVisible() )
            {
                // A hidden USEALTID action while the alternate identity is on re-runs Set, which
                // recomputes useAltID from completed actions and refreshes the name and portrait.
                if( location.Actions[i].Type == NexusAction.NexusAction_Type.USEALTID && useAltID)
                {
                    this.Set( location );
                }
				continue;
            }
            // Visible actions beyond the number of buttons are dropped, and USEALTID actions never
            // take a button.
            if ( index < npcActions.Length )
            {
                if ( location.Actions[i].Type != NexusAction.NexusAction_Type.USEALTID )
                {
                    npcActions[index].SetAction( location.Actions[i] );
					
					//Quest initialization
					if(location.Actions[i].Type == NexusAction.NexusAction_Type.CONVERSATION)
					{
						// The first parameter of a conversation action is its conversation id. A
						// quest accepted in that conversation is recorded once as begun here, with
						// this location as its start object.
						ConversationData conv = Manager<ConversationData, ConversationManager>.Instance.GetData(location.Actions[i].Params[0]);
						string questID;
						bool hasQuest = conv.HasActionType(DialogAction.DialogAction_Type.ACCEPTQUEST, out questID);
						if( hasQuest)
						{
							Quest quest = Manager<Quest, QuestManager>.Instance.Get(questID);
							if( !location.QuestBegin.Contains( quest ))
							{
								location.QuestBegin.Add (quest);
								quest.startObj = location;
							}
						}
					}
					
                    index++;
                }
                else if ( !useAltID )
                {
                    useAltID = true;
                    StartCoroutine(SetAlternateIdentity());

                }
            }
        }

        // Hides leftover buttons: with three buttons and two visible actions, index ends at 2 and
        // only the third button is hidden.
        for ( ; index < npcActions.Length; index++ )
        {
            npcActions[index].gameObject.SetActiveRecursively(false);
        }
	}

    private void SetQuestIcon ( bool visible, Texture2D texture )
    {
        if ( visible )
        {
            exclamationMark.gameObject.active = true;
            exclamationMark.Texture = texture;
        }
        else
        {
            exclamationMark.gameObject.active = false;
        }
    }

    private IEnumerator SetAlternateIdentity()
    {
        // Parents the flaming portrait under the current portrait at a local z offset of -2, then
        // swaps the name and material after one second.
        GameObject AltPortrait = Instantiate(UnityNexus.Instance.flamingPortrait) as GameObject;
        AltPortrait.transform.parent = npcPortrait.transform;
        AltPortrait.transform.localPosition = new Vector3( 0f, 0f, -2f);
        AltPortrait.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(1f);
        npcName.text = location.NPC.AltName;
        npcPortrait.renderer.material = location.NPC.Material2;    
    }
}
