/*
 * Picks and plays the AI's next move by searching a decision tree. RunAI rebuilds the tree from
 * the current player and AI boards and gathers its leaves into mFeuille. It keeps only the leaves
 * tied at the highest node value and ranks those ties with GetThebestLeaf. It then walks from the
 * winning leaf up to the root and performs the action of the root's child, the first move on that
 * path. A single shared instance holds the leaf list and two reusable path buffers, so each call
 * overwrites the previous results.
 */
using UnityEngine;
using System.Collections.Generic;


class AIParcours
{
    //atribut
    static AIParcours m_aiParcours;
    DecisionTree mDecisionTree;
    /// <summary>
    /// Leaves of the decision tree; after RunAI it holds only the top-valued leaves, ordered so the
    /// preferred one is last.
    /// </summary>
    public List<NTreeNode<WorldNode>> mFeuille = new List<NTreeNode<WorldNode>>();
    /// <summary>
    /// Path buffer filled leaf first and root last; RunAI reads the first move from it.
    /// </summary>
    public List<NTreeNode<WorldNode>> mChemin = new List<NTreeNode<WorldNode>>();
    /// <summary>
    /// Second path buffer, so GetThebestLeaf can hold two leaves' paths at once without one
    /// overwriting the other.
    /// </summary>
    public List<NTreeNode<WorldNode>> mChemin2 = new List<NTreeNode<WorldNode>>();



    private AIParcours()
    {
        mChemin = new List<NTreeNode<WorldNode>>();
        mDecisionTree = new DecisionTree();
    }

    public static AIParcours GetInstance()
    {
        if (m_aiParcours == null)
            m_aiParcours = new AIParcours();
        return m_aiParcours;
    }

    public List<NTreeNode<WorldNode>> ConstruireChemin(NTreeNode<WorldNode> feuille)
    {

        return ConstruireChemin(feuille, mChemin);
    }


    /// <summary>
    /// Clears and refills the given list with the leaf followed by each ancestor up to the root;
    /// e.g. a leaf two moves below the root gives [leaf, move, root], Count 3.
    /// </summary>
    public List<NTreeNode<WorldNode>> ConstruireChemin(NTreeNode<WorldNode> feuille, List<NTreeNode<WorldNode>> chemin)
    {
        chemin.Clear();
        chemin.Add(feuille);
        int i = 0;
        while (chemin[i].m_Parent != null)
        {
            chemin.Add((NTreeNode<WorldNode>)chemin[i].m_Parent);
            i++;
        }
        return chemin;
    }
    public List<NTreeNode<WorldNode>> ConstruireChemin(int index)
    {
        return ConstruireChemin(index, mChemin);
    }
    /// <summary>
    /// Same upward walk, starting from mFeuille[index]; index must be a valid position in that
    /// list.
    /// </summary>
    public List<NTreeNode<WorldNode>> ConstruireChemin(int index, List<NTreeNode<WorldNode>> chemin)
    {
        chemin.Clear();
        chemin.Add(mFeuille[index]);
        int i = 0;
        while (chemin[i].m_Parent != null)
        {
            chemin.Add((NTreeNode<WorldNode>)chemin[i].m_Parent);
            i++;
        }
        return chemin;
    }

    public void RunAI(Controller player, Halfboard playerHalfBoard, Controller ai, Halfboard systemAIHalfBoard)
    {
        // The list is reused across runs, so the previous run's leaves are dropped first.
        mFeuille.Clear();
        mDecisionTree.InitDecisionTree(player, playerHalfBoard, ai, systemAIHalfBoard);
        DecisionTree.ConstruireArbreDeDecision(mDecisionTree.mDecisionTree.Root, mFeuille);
        mFeuille.Sort(delegate(NTreeNode<WorldNode> p1, NTreeNode<WorldNode> p2)
        {
            if (p1.m_Value.mNodeValue < p2.m_Value.mNodeValue) return -1;
            else if (p1.m_Value.mNodeValue > p2.m_Value.mNodeValue) return 1;
            else return 0;
        });
        // Keeps only leaves equal to the last, largest value, advancing j only when nothing was
        // removed; e.g. values [3, 7, 7] become [7, 7].
        for (int j = 0; j < mFeuille.Count; )
        {
            if (mFeuille[j].m_Value.mNodeValue != mFeuille[mFeuille.Count - 1].m_Value.mNodeValue)
                mFeuille.RemoveAt(j);
            else
                j++;
        }
        // mChemin is rebuilt here because the sort in GetThebestLeaf left it holding whichever
        // path was compared last.
        ConstruireChemin(GetThebestLeaf());
        // Fewer than two nodes means the best leaf is the root itself, so there is no move to
        // play.
        if (mChemin.Count < 2)
            return;
        // Index Count-2 is the root's child, the first action along the chosen path.
        mChemin[mChemin.Count - 2].m_Value.PerformNodePossibleRealAction();
    }

    /// <summary>
    /// Sorts the leaves so the preferred one ends up last, then returns that index: a shorter path
    /// wins, then the path that attacks at the earliest step where the two differ, then the higher
    /// node value at the earliest differing step.
    /// </summary>
    public int GetThebestLeaf()
    {
        mFeuille.Sort(delegate(NTreeNode<WorldNode> p1, NTreeNode<WorldNode> p2)
        {
            List<NTreeNode<WorldNode>> indN1 = ConstruireChemin(p1);
            List<NTreeNode<WorldNode>> indN2 = ConstruireChemin(p2, mChemin2);
            // Returning 1 places p1 after p2, and the best leaf is taken from the end, so the
            // shorter path is preferred.
            if (indN1.Count < indN2.Count) return 1;
            else if (indN1.Count > indN2.Count) return -1;
            else
            {
                // Skips index 0, the leaf, and the root at Count-1, walking from the first move
                // toward the leaf.
                for (int i = indN1.Count - 2; i > 0; i--)
                {
                    if (indN1[i].m_Value.mmoove.mStackTobeAttacked != -1
                        && indN2[i].m_Value.mmoove.mStackTobeAttacked == -1)
                        return 1;
                    else if (indN1[i].m_Value.mmoove.mStackTobeAttacked == -1
                        && indN2[i].m_Value.mmoove.mStackTobeAttacked != -1)
                        return -1;

                }
                for (int i = indN1.Count - 2; i > 0; i--)
                {
                    if (indN1[i].m_Value.mNodeValue < indN2[i].m_Value.mNodeValue)
                        return -1;
                    else if (indN1[i].m_Value.mNodeValue > indN2[i].m_Value.mNodeValue)
                        return 1;
                }

                return 0;
            }
        });
        return mFeuille.Count - 1;
    }
}
