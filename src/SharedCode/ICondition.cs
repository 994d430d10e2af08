/*
 * Contract for any type that reports completion through a boolean isComplete check.
 */
using UnityEngine;

public interface ICondition
{
	bool isComplete();	
}
