// Stand-in for the Unity engine (UnityEngine), written for this project: the immediate-mode GUI draws nothing; its controls answer the host's input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUI
	{
		static string sNextControlName, sFocused;
		public static Color color = Color.white;
		public static bool enabled = true;
		public static int depth;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		internal static void BeginFrame() { Event.current.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }
		internal static void BeginScript() { color = Color.white; enabled = true; matrix = Matrix4x4.identity; }
		internal static void Reset() { sNextControlName = sFocused = null; depth = 0; BeginScript(); }

		// The mouse in the coordinates of the current GUI.matrix.
		internal static Vector2 Mouse()
		{
			Vector2 p = Event.current.mousePosition;
			float a = matrix[0, 0], b = matrix[0, 1], c = matrix[1, 0], d = matrix[1, 1], det = a * d - b * c;
			if (det == 0f) return p;
			float x = p.x - matrix[0, 3], y = p.y - matrix[1, 3];
			return new Vector2((d * x - b * y) / det, (a * y - c * x) / det);
		}
		internal static bool Clicked(Rect position) { return enabled && Input.GetMouseButtonUp(0) && position.Contains(Mouse()); }

		/// <summary>
		/// Here a left-button release over the rectangle counts as a click even if the press began
		/// elsewhere; Unity's button also needs the press to begin on it.
		/// </summary>
		public static bool Button(Rect position, string text) { return Clicked(position); }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
		public static void SetNextControlName(string name) { sNextControlName = name; }
		public static void FocusControl(string name) { sFocused = name; }

		// The text as the host typed it (Input.TypeText) while this field had the focus, else unchanged.
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			string name = sNextControlName;
			sNextControlName = null;
			if (enabled && Input.GetMouseButtonDown(0) && position.Contains(Mouse())) sFocused = name;
			// While no field holds the focus, every enabled field takes the typed text here; in
			// Unity only the field with keyboard focus receives it.
			if (!enabled || (sFocused != null && sFocused != name)) return text;
			foreach (char ch in Input.inputString)
			{
				if (ch == '\b') { if (text.Length > 0) text = text.Substring(0, text.Length - 1); }
				else if (ch != '\n' && ch != '\r' && (maxLength <= 0 || text.Length < maxLength)) text += ch;
			}
			return text;
		}
	}

	// Automatic layout is not computed: its controls take no room and its buttons are never clicked.
	public class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
	}

	public sealed class GUILayoutOption { }

	public class GUILayoutUtility
	{
		/// <summary>
		/// Always an empty rect at the origin here; Unity returns the rect of the last layout
		/// control.
		/// </summary>
		public static Rect GetLastRect() { return new Rect(); }
	}

	public class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector3 p = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset padding = new RectOffset();
		public TextAnchor alignment;
		public TextClipping clipping;
		public Font font;
		public bool stretchWidth, wordWrap;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			normal = new GUIStyleState(); normal.textColor = other.normal.textColor; normal.background = other.normal.background;
			padding = new RectOffset(); padding.left = other.padding.left; padding.right = other.padding.right; padding.top = other.padding.top; padding.bottom = other.padding.bottom;
			alignment = other.alignment; clipping = other.clipping; font = other.font; stretchWidth = other.stretchWidth; wordWrap = other.wordWrap;
		}
		// There are no glyphs here: the text is measured as a fixed-width font of 8 x 16 pixel cells, its longest line by its lines, plus the padding.
		public Vector2 CalcSize(GUIContent content)
		{
			string[] lines = content.text.Split('\n');
			int longest = 0;
			foreach (string line in lines) longest = Math.Max(longest, line.Length);
			return new Vector2(longest * 8 + padding.left + padding.right, lines.Length * 16 + padding.top + padding.bottom);
		}
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public sealed class GUISkin : ScriptableObject
	{
		public GUIStyle textField = new GUIStyle();
	}

	public class GUIContent
	{
		internal string text;
		public GUIContent(string text) { this.text = text; }
	}

	public sealed class Event
	{
		static readonly Event sCurrent = new Event();
		public static Event current { get { return sCurrent; } }
		public Vector2 mousePosition;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextClipping { Overflow, Clip }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class GUIElement : Behaviour { }

	public sealed class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	public sealed class GUIText : GUIElement
	{
		public string text = "";
		public Material material;
	}

	public sealed class GUILayer : Behaviour { }
}
