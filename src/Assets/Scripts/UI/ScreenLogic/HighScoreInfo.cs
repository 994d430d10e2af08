/*
 * Holds the rank, name, battles won and score objects for one high score row.
 */
using UnityEngine;

public class HighScoreInfo: MonoBehaviour
{
	public GameObject rank;
	public GameObject name;
	public GameObject battlesWon;
	public GameObject score;
}
