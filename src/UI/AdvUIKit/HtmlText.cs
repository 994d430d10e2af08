using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// A text with the tags <BR/>, <B>...</B> and <I>...</I> cut into HtmlTextParts.
/// </summary>
public class HtmlText
{
	public List<HtmlTextPart> text = new List<HtmlTextPart>();
	public int length;

	public static HtmlText Create(string source, Font normal, Font bold, Font italic, Color color)
	{
		HtmlText html = new HtmlText();
		HtmlTextPart part = new HtmlTextPart(new HtmlStyle(normal, color), 0);
		html.text.Add(part);
		StringBuilder sb = new StringBuilder();
		bool isBold = false, isItalic = false;
		int i = 0;
		while (source != null && i < source.Length)
		{
			// Any other tag, or a '<' with no later '>', falls to the else branch and stays in the
			// text one character per pass.
			int end = source[i] == '<' ? source.IndexOf('>', i) : -1;
			string tag = end == -1 ? null : source.Substring(i + 1, end - i - 1).Replace(" ", "").ToUpperInvariant();
			int newLine = 0;
			if (tag == "BR/" || tag == "BR")
				newLine = 1;
			else if (tag == "B" || tag == "/B")
				isBold = tag == "B";
			else if (tag == "I" || tag == "/I")
				isItalic = tag == "I";
			else
			{
				sb.Append(source[i++]);
				continue;
			}
			i = end + 1;
			part.text = sb.ToString();
			sb.Length = 0;
			Font font = isBold ? bold : isItalic ? italic : normal;
			HtmlStyle style = new HtmlStyle(font != null ? font : normal, color);
			// Tags in a row leave an empty part, which is restyled rather than kept, so "<BR><BR>"
			// gives one part with newLine 2.
			if (part.text.Length == 0)
			{
				part.style = style;
				part.newLine += newLine;
			}
			else
			{
				html.length += part.text.Length;
				part = new HtmlTextPart(style, newLine);
				html.text.Add(part);
			}
		}
		part.text = sb.ToString();
		html.length += part.text.Length;
		return html;
	}

	public char GetChar(int index, out HtmlTextPart part)
	{
		foreach (HtmlTextPart p in text)
		{
			if (index < p.text.Length)
			{
				part = p;
				return p.text[index];
			}
			index -= p.text.Length;
		}
		throw new System.IndexOutOfRangeException();
	}
}
