/*
 * Represents one state in the AI's move search. InitWorld stores the live controllers and half
 * boards in static fields and allocates one MiniBoard per depth level. The child constructor
 * copies the parent level's boards into the next level, applies its move there, then has
 * PokerBlitzCardCombinationValue score the node. Siblings at one depth take their boards from the
 * same m_FullBoard entry, and each new sibling resets that entry from its parent's level.
 * PerformNodePossibleRealAction later replays the chosen move on the live boards.
 */
using UnityEngine;
using System.Collections.Generic;
public class WorldNode
{

	public byte mAicurrentAp;
	public PokerBlitzPossibleMovement mmoove;
	 
	public short mNodeValue;
	public MiniHalfBoard mAiMiniHalBoard;
	public MiniHalfBoard mPlayerMiniHalBoard;

	private sbyte mProfondeur;
	public short mNodeAttackedValue;
	static Controller mPlayer;
	static Controller mAI;
	static Halfboard mPlayerHalfBoard;
	static Halfboard mAIHalfBoard;
	
	/// <summary>
	/// Indexed by depth. Shared by every node, so InitWorld must run before any child node is
	/// built.
	/// </summary>
	static List<MiniBoard> m_FullBoard= new List<MiniBoard>();
	public  WorldNode()
	{
		mNodeValue = 0;
		mAicurrentAp = 0;
		mNodeValue = 0;
		mNodeAttackedValue = 0;
		mProfondeur = 0;
	}
	
	
	public  WorldNode(WorldNode node , PokerBlitzPossibleMovement move)
	{
		mAicurrentAp = node.mAicurrentAp;
		// The child's depth selects its m_FullBoard entry, so it must stay below the list's count
		// of mNodeValue-independent AP + 1 entries.
		mProfondeur = (sbyte)( node.mProfondeur+1);
		
		// Resets this depth from the parent's depth before the move is applied, which discards
		// whatever an earlier sibling left there.
		m_FullBoard[mProfondeur].GetAIHalfBoard().SetMiniHalfBoard(m_FullBoard[mProfondeur-1].GetAIHalfBoard());
		m_FullBoard[mProfondeur].GetPlayerHalfBoard().SetMiniHalfBoard(m_FullBoard[mProfondeur-1].GetPlayerHalfBoard());
		
		

		mAiMiniHalBoard = m_FullBoard[mProfondeur].GetAIHalfBoard();
		mPlayerMiniHalBoard = m_FullBoard[mProfondeur].GetPlayerHalfBoard();	
		mmoove = move;	
		mNodeAttackedValue = node.mNodeAttackedValue;
		PerformNodePossibleVirutelAction();                                                                  
		
		PokerBlitzCardCombinationValue.EvaluateWorldNode(this);

	}
	

	public void InitWorld(Controller player , Halfboard playerHalfBoard , Controller ai , Halfboard systemAIHalfBoard)
	{ 
		mAicurrentAp = (byte)AIPriority.mNumberApTo;
		mPlayer = player;
		mAI = ai;
		mPlayerHalfBoard = playerHalfBoard;
		mAIHalfBoard = systemAIHalfBoard;
		
	
		 m_FullBoard.Clear();
		// With AP 3 this builds four boards, indices 0 to 3, so depth 0 is the root.
		for(int i =0; i < mAicurrentAp+1;++i)
		{

			m_FullBoard.Add(new MiniBoard( mAIHalfBoard, mPlayerHalfBoard));

		}
		mProfondeur=0;
		mAiMiniHalBoard =m_FullBoard[mProfondeur].GetAIHalfBoard();
		mPlayerMiniHalBoard = m_FullBoard[mProfondeur].GetPlayerHalfBoard();
		mNodeValue = 0;
		mNodeAttackedValue = 0;
	}
	
	
	public void PerformNodePossibleVirutelAction()
	{		
		
		// A move with an attack target is never applied as a merge, even when it has a
		// destination.
		if(mAicurrentAp > 0 && mmoove.mStackNumberDestination != -1 && mmoove.mStackTobeAttacked== -1)
		{
			// Sources index AI stacks first, then player stacks: with 5 AI stacks, source 7 means
			// player stack 2.
			if(mmoove.mStackNumberSource < mAiMiniHalBoard.GetLength() )
			{   
				MiniStack tmpDestinationStack =  mAiMiniHalBoard.GetStack(mmoove.mStackNumberDestination);
				MiniStack tmpSourceStack = mAiMiniHalBoard.GetStack(mmoove.mStackNumberSource);

				tmpDestinationStack.AddCards( tmpSourceStack.GetCards());
				mAiMiniHalBoard.GetStack(mmoove.mStackNumberSource).GetAndRemoveCards();
				
			}
			else
			{
				MiniStack tmpDestinationStack =  mAiMiniHalBoard.GetStack(mmoove.mStackNumberDestination);
				MiniStack tmpSourceStack = mPlayerMiniHalBoard.GetStack(mmoove.mStackNumberSource-mAiMiniHalBoard.GetLength());

				tmpDestinationStack.AddCards( tmpSourceStack.GetCards());
				mPlayerMiniHalBoard.GetStack(mmoove.mStackNumberSource-mAiMiniHalBoard.GetLength()).GetAndRemoveCards();
			}

			mAicurrentAp--;
		}

		if(mAicurrentAp >0 && mmoove.mStackTobeAttacked !=-1)
		{
			// Each virtual attack adds a flat 10000 plus the stack's point potential, then empties
			// that stack.
			mNodeAttackedValue += (short) (10000 + PokerBlitzCardCombinationValue.GetPointPotential( mAiMiniHalBoard.GetStack(mmoove.mStackTobeAttacked)));
			
			mAiMiniHalBoard.GetStack(mmoove.mStackTobeAttacked).GetAndRemoveCards();
			mAicurrentAp --;

		}

	}
	

	public void PerformNodePossibleRealAction()
	{
		if(mAI.mCurrentAP > 0 && mmoove.mStackTobeAttacked != -1)
		{
				// The attack only fires when the stack's hand holds exactly five cards.
				if(mAIHalfBoard.GetCardStack()[mmoove.mStackTobeAttacked].GetAttackHand().GetCards().Count ==5)
				{
					mAIHalfBoard.GetCardStack()[mmoove.mStackTobeAttacked].GetAttackHand().Attack();
					
					mAI.OnCardAction() ;

				}
		}

		if(mAI.mCurrentAP > 0 && mmoove.mStackNumberSource !=-1 && mmoove.mStackNumberDestination !=-1)
		{
			// Uses the same index split as the virtual action: past the AI stacks, the index is
			// offset into the player's stacks.
			if(mmoove.mStackNumberSource<mAIHalfBoard.GetCardStack().Length)
			{  
				mAIHalfBoard.GetCardStack()[mmoove.mStackNumberDestination].GetAttackHand().ReceiveCards( mAIHalfBoard.GetCardStack()[mmoove.mStackNumberSource].GetAttackHand() );
				mAIHalfBoard.GetCardStack()[mmoove.mStackNumberSource].PerformFlip();
				
			}
			else
			{
				
				mAIHalfBoard.GetCardStack()[mmoove.mStackNumberDestination].GetAttackHand().ReceiveCards( mPlayerHalfBoard.GetCardStack()[mmoove.mStackNumberSource-mAIHalfBoard.GetCardStack().Length].GetAttackHand() );
				

			}
		}
	}


	/// <summary>
	/// Compares only by mNodeValue, so nodes with equal values are neither less nor greater.
	/// </summary>
	public static bool operator <( WorldNode p1, WorldNode p2 )
	{
		return p1.mNodeValue < p2.mNodeValue;
	}
	
	
	public static bool operator >( WorldNode p1, WorldNode p2 )
	{
		return p1.mNodeValue > p2.mNodeValue;
	}
}
