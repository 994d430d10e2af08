/*
 * A font and colour pair, the style that an HtmlTextPart holds.
 */
using UnityEngine;

public class HtmlStyle
{
	public Font font;
	public Color color;

	public HtmlStyle(Font font, Color color)
	{
		this.font = font;
		this.color = color;
	}
}
