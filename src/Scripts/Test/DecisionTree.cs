/*
 * Builds a tree of WorldNode game states. InitDecisionTree creates the root from both controllers
 * and half boards and sets the shared static move generator, so it must run before any expansion.
 * ConstruireArbreDeDecision then grows the tree recursively, one child per possible move, and
 * gathers the leaves into a caller-supplied list.
 */
using UnityEngine;

using System.Collections.Generic;

public class DecisionTree
{
    public NTree<WorldNode> mDecisionTree;
    /// <summary>
    /// Static, so every DecisionTree shares the generator most recently created by
    /// InitDecisionTree.
    /// </summary>
    static PokerBlitzPossibleMovement mPosibleMove;

    public DecisionTree()
    {
    }

    public void InitDecisionTree(Controller player, Halfboard playerHalfBoard, Controller ai, Halfboard systemAIHalfBoard)
    {
        WorldNode world = new WorldNode();
        world.InitWorld(player, playerHalfBoard, ai, systemAIHalfBoard);
        mDecisionTree =  new NTree<WorldNode>(world);
        // The root is emptied so that it passes the no-children check and can be expanded.
        mDecisionTree.Root.RemoveAllChildren();
        mPosibleMove = new PokerBlitzPossibleMovement();
    }

    public static void ConstruireArbreDeDecision(NTreeNode<WorldNode> noeud, List<NTreeNode<WorldNode>> lastNode)
    {
        // A node whose AI AP is above zero but that already has children is neither expanded nor
        // collected as a leaf.
        if (noeud.m_Value.mAicurrentAp > 0
            && noeud.m_Children.Count == 0)
        {
            List<PokerBlitzPossibleMovement> possMove = mPosibleMove.GetAllPossibleMoove(noeud.m_Value);
            if (possMove.Count == 0)
            {
                lastNode.Add(noeud);
            }
            else
            {
                // Because expansion only happens on a childless node, j equals i and indexes the
                // child just added.
                int j = 0;
                for (int i = 0; i < possMove.Count; i++)
                {
                    WorldNode world = new WorldNode(noeud.m_Value,possMove[i]);
                    noeud.AddChildren(world);
                    ConstruireArbreDeDecision(noeud.m_Children[j], lastNode);
                    j++;
                }
                possMove.Clear();
                possMove = null;
            }
        }
        // This cannot overlap with the first branch, since that branch requires AP above zero.
        if (noeud.m_Value.mAicurrentAp == 0)
        {
            lastNode.Add(noeud);
        }

    }
    public void displaytree()
    {

    }
}
