/*
 * Each frame while running in the editor, including edit mode, places its object from Position,
 * read as world, viewport or screen coordinates; built players never move it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UnityPosition : MonoBehaviour 
{
	public enum PositionType {World, ViewPort, Screen}
	
	public PositionType Type = PositionType.World;

	public Vector3 Position = Vector3.zero;
	
	void Update()
	{
		if(Application.isEditor)
		{
			switch (this.Type)
			{
			case PositionType.World:
				this.transform.position = Position;
				break;
			case PositionType.ViewPort:
				this.transform.position = Camera.mainCamera.ViewportToWorldPoint(Position);
				break;
			case PositionType.Screen:
                this.transform.position = Camera.mainCamera.ScreenToWorldPoint(Position);
				break;
			}
		}
	}
}
