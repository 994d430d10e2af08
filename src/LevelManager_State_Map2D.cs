/*
 * Runs the 2D map as a LevelManager state. enter sets up the map and the player's icon and loads
 * an empty scene, execute updates the map and moves the icon, checkInput sends the icon toward a
 * clicked node, and render2D draws both. Each execute call copies the icon's node into the
 * player's CurrentNode, so the last node reached stays stored on the player.
 */
using UnityEngine;
using System.Collections;

public class LevelManager_State_Map2D : IState<LevelManager>
{
    private Map mCurrentMap;
    private Vector2 mOffset;

    public void render2D(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
        mCurrentMap.Render();
        LevelManager.Instance.Player.OldIcon.Render2D();
    }

    /// The IMGUI map over the empty scene; the player's icon (kept between states) starts at the player's node, else at the map's default one.
    public void enter(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance, object message)
    {
        PlayerController player = LevelManager.Instance.Player;
        mCurrentMap = Manager<MapData, MapManager>.Instance.Current;
        player.CurrentMap = mCurrentMap.Id;
        if (player.OldIcon == null)
        {
            Node node = string.IsNullOrEmpty(player.CurrentNode) ? mCurrentMap.DefaultNode : mCurrentMap.GetNode(player.CurrentNode);
            player.OldIcon = new MapMovingObject(node, GameManager.Instance.map2DIconSpeed);
        }

        // A DefaultTransition instance carries out the load of the "empty" scene; the map itself
        // is drawn by render2D.
        Transition trans = (Object.Instantiate(Resources.Load("DefaultTransition")) as GameObject).GetComponent<DefaultTransition>();
        TransitionManager.Instance.LoadLevel(trans, "empty");
    }

    public void execute(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
        mCurrentMap.Update(mOffset);
        LevelManager.Instance.Player.OldIcon.Update();
        LevelManager.Instance.Player.CurrentNode = LevelManager.Instance.Player.OldIcon.CurrentNode.Id;
    }

    public void checkInput(IStateMachine<LevelManager> statemachine, LevelManager ObjectInstance)
    {
        Node node = mCurrentMap.CheckClick();
        if (node != null)
        {
            // A click only sets the destination; the icon moves toward it during execute.
            LevelManager.Instance.Player.OldIcon.Destination = node;
        }
    }

    public void exit(IStateMachine<LevelManager> stateMachine, LevelManager objectInstance)
    {
    }

    public bool isFinished()
    {
        return m_isFinished;
    }

    public void endState()
    {
        // From now on isFinished returns true; nothing in this state resets it.
        m_isFinished = true;
    }

    private bool m_isFinished;
}
