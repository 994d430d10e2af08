using UnityEngine;

/// <summary>
/// A run of text in one style, after newLine line breaks.
/// </summary>
public class HtmlTextPart
{
	public HtmlStyle style;
	public int newLine;
	public string text = string.Empty;

	public HtmlTextPart(HtmlStyle style, int newLine)
	{
		this.style = style;
		this.newLine = newLine;
	}
}
