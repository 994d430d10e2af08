using UnityEngine;
using System;

[Serializable]
public struct ANIM_FRAME
{
	public Texture2D 	texture;		//The texture I want use for this frame
	public Rect 		uvs;			//Texture coordinates for the frame
	public Vector2 		scaleFactor;	//Scale factor due to incongruences in width & height of texture and desired width & height of Sprite
	public Vector2		topLeftOffset;	//Top left corner of the Sprite offset - used to compensate for texture sizes not being pot
	public Vector2		bottomRightOffset;
}
