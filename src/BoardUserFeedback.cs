/*
 * Shows the round number and a turn label for whichever half of the board is playing, and hides
 * the other half's texts. Update checks every frame during the battle's play state. It hides
 * everything when the battle has ended, a popup or conversation is open, or distribution has not
 * happened; otherwise it redraws the last turn passed to ChangeTurn. Start hides everything first,
 * so nothing shows before the first turn.
 */
using UnityEngine;

public class BoardUserFeedback : MonoBehaviour
{
	//////////////////////////////////////////////////////////////////
	/// Public Variables
	//////////////////////////////////////////////////////////////////

	public TextMesh RoundP1;
	public TextMesh RoundP2;
	public TextMesh TextP1;
	public TextMesh TextP2;

	//////////////////////////////////////////////////////////////////
	/// Private Variables
	//////////////////////////////////////////////////////////////////

	private bool isHidden;
	/// <summary>
	/// The last half-board id given to ChangeTurn, replayed by Update; -1 until the first call.
	/// </summary>
	private int currentTurn = -1;

	//////////////////////////////////////////////////////////////////
	/// Public Methods
	//////////////////////////////////////////////////////////////////

	public void ChangeTurn(int halfBoardID)
	{
		currentTurn = halfBoardID;

		if (halfBoardID == 0)
		{
			RoundP2.gameObject.active = false;
			TextP2.gameObject.active = false;

			TextP1.text = StringTable.Instance.GetString("13e8d0aec7c8ea08f395773e0ebc7140", "Changeling");
			RoundP1.text = StringTable.Instance.GetString("c4539c4ac49e06c992789d8d0746f93f", (Manager<BattleData, BattleManager>.Instance.Current.NbRounds + 1).ToString());
			RoundP1.gameObject.active = true;
			TextP1.gameObject.active = true;
		}
		else
		{
			RoundP1.gameObject.active = false;
			TextP1.gameObject.active = false;

			RoundP2.text = StringTable.Instance.GetString("c4539c4ac49e06c992789d8d0746f93f", (Manager<BattleData, BattleManager>.Instance.Current.NbRounds + 1).ToString());
			// Player 2's label uses the normalized, localized name of the battle's avatar, whereas
			// player 1's label passes a fixed name.
			TextP2.text = StringTable.Instance.GetString("13e8d0aec7c8ea08f395773e0ebc7140", Utils.NormName(StringTable.Instance.GetString(Manager<BattleData, BattleManager>.Instance.Current.Avatar.Name)));

			RoundP2.gameObject.active = true;
			TextP2.gameObject.active = true;
		}
	}

	//////////////////////////////////////////////////////////////////
	/// Private Methods
	//////////////////////////////////////////////////////////////////

	private void HideBoardFeedBack()
	{
		isHidden = true;
		RoundP1.gameObject.active = false;
		TextP1.gameObject.active = false;
		RoundP2.gameObject.active = false;
		TextP2.gameObject.active = false;
	}

	private void Start()
	{
		HideBoardFeedBack();
	}

	private void Update()
	{
		LevelManager_State_Battle currentBattle = LevelManager.Instance.CurrentState as LevelManager_State_Battle;
		// Outside an active play phase with a current battle, nothing here runs and the texts stay
		// as they are.
		if (Manager<BattleData, BattleManager>.Instance.Current != null &&
			currentBattle != null &&
			currentBattle.CurrentState as LevelManager_State_Battle.LevelManager_State_Battle_State_Play != null)
		{
			if (Manager<BattleData, BattleManager>.Instance.Current.BattleEnded)
			{
				HideBoardFeedBack();
			}
			else if (LevelManager.Instance.HasPopUp ||
				LevelManager.Instance.HasConversation || !LevelManager.Instance.HasDistributed)
			{
				HideBoardFeedBack();
			}
			else
			{
				// Redraws only after a hide, restoring the texts for currentTurn.
				if (isHidden)
				{
					ChangeTurn(currentTurn);
				}
			}
		}
	}
}
