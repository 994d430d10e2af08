/*
 * Defeat popup that offers to flee toward the previous map node or retry the same battle. Awake
 * wires the two buttons, SetText fills the labels, and battleID must be set before Retry is
 * clicked.
 */
using UnityEngine;

public class LosePopUp : MonoBehaviour {

    public TextMesh Title;
    public TextFieldMesh MainText;
    public GUIButton FleeButton;
    public GUIButton RetryButton;

    public string battleID;

	void Awake () 
    {
        FleeButton.SetButtonClickedDelegate(OnFleeClick);
        RetryButton.SetButtonClickedDelegate(OnRetryClick);
    }

    public void OnFleeClick()
    {
        // The player is sent back to the last node only when the current node is not a nexus node.
        // The 2D map moves the old icon, while the other map sets NewDestination.
        if ( !Manager<NodeData, NodeManager>.Instance.GetData( LevelManager.Instance.Player.CurrentNode ).HasNodeType(NodeAction.NodeAction_Type.NEXUS))
        {
            if (GameManager.Instance.isMap2D)
            {
                LevelManager.Instance.Player.OldIcon.Destination = Manager<NodeData, NodeManager>.Instance.Get(LevelManager.Instance.Player.LastNode);
            }
            else
            {
                LevelManager.Instance.Player.NewDestination = Manager<NodeData, NodeManager>.Instance.Get(LevelManager.Instance.Player.LastNode);
            }
        }
        LevelManager.Instance.GoToLastScene();
    }

    public void OnRetryClick()
    {

		Manager<BattleData, BattleManager>.Instance.GoToScene(battleID);
        // Compares the Current battle, read after GoToScene, against one fixed id to choose boss
        // music over regular battle music.
        if(Manager<BattleData, BattleManager>.Instance.Current.Id =="5ef8aa715af224e212692d90fe30afa7")
        {
            SoundManager.Instance.PlayMusic(MusicTrack.BOSS, 2f);
        }
        else
        {
                        SoundManager.Instance.PlayMusic(MusicTrack.BATTLE, 2f);
        }
    }

    public void SetText(string title, string mainText)
    {
        Title.text = title;
        MainText.Text = mainText;   
    }
}
