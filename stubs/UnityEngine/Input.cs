// Stand-in for the Unity engine (UnityEngine), written for this project: Input and Screen, whose state the host sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> sKeys = new HashSet<KeyCode>(), sLastKeys = new HashSet<KeyCode>();
		static readonly bool[] sButtons = new bool[3], sLastButtons = new bool[3];
		static Vector3 sMousePosition;
		static string sInputString = "";

		// Host side: the state of the keys, buttons and mouse for the next frames. A change shows as GetKeyDown/Up
		// (GetMouseButtonDown/Up) during the next frame only.
		public static void SetKey(KeyCode key, bool down) { if (down) sKeys.Add(key); else sKeys.Remove(key); }
		public static void SetMouseButton(int button, bool down) { sButtons[button] = down; }
		public static void SetMousePosition(Vector3 position) { sMousePosition = position; }
		/// <summary>Text typed during the next frame (goes to the focused GUI.TextField; '\b' deletes).</summary>
		public static void TypeText(string text) { sInputString += text; }

		public static Vector3 mousePosition { get { return sMousePosition; } }
		public static bool anyKey { get { return sKeys.Count > 0 || sButtons[0] || sButtons[1] || sButtons[2]; } }
		public static bool anyKeyDown
		{
			get
			{
				foreach (KeyCode k in sKeys) if (!sLastKeys.Contains(k)) return true;
				for (int i = 0; i < 3; i++) if (sButtons[i] && !sLastButtons[i]) return true;
				return false;
			}
		}
		public static bool GetKey(KeyCode key) { return sKeys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return sKeys.Contains(key) && !sLastKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !sKeys.Contains(key) && sLastKeys.Contains(key); }
		public static bool GetMouseButton(int button) { return sButtons[button]; }
		public static bool GetMouseButtonDown(int button) { return sButtons[button] && !sLastButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return !sButtons[button] && sLastButtons[button]; }
		internal static string inputString { get { return sInputString; } }

		internal static void EndFrame()
		{
			sLastKeys.Clear(); sLastKeys.UnionWith(sKeys);
			Array.Copy(sButtons, sLastButtons, 3);
			sInputString = "";
		}
		internal static void Reset()
		{
			sKeys.Clear(); sLastKeys.Clear(); Array.Clear(sButtons, 0, 3); Array.Clear(sLastButtons, 0, 3);
			sMousePosition = Vector3.zero; sInputString = "";
		}
	}

	public static class Screen
	{
		static int sWidth, sHeight;
		static bool sFullScreen;
		static Screen() { Reset(); }
		public static int width { get { return sWidth; } }
		public static int height { get { return sHeight; } }
		public static bool fullScreen { get { return sFullScreen; } set { sFullScreen = value; } }
		public static bool showCursor { get; set; }
		/// <summary>
		/// Here this is the window size set by SetResolution, at a fixed 60 Hz; Unity reports the
		/// desktop's resolution when windowed.
		/// </summary>
		public static Resolution currentResolution { get { Resolution r = new Resolution(); r.width = sWidth; r.height = sHeight; r.refreshRate = 60; return r; } }
		// The display's modes offered by the stand-in.
		public static Resolution[] resolutions
		{
			get
			{
				int[] sizes = { 800, 600, 1024, 768, 1280, 720, 1280, 800, 1366, 768, 1600, 900, 1920, 1080 };
				Resolution[] list = new Resolution[sizes.Length / 2];
				for (int i = 0; i < list.Length; i++) { list[i].width = sizes[i * 2]; list[i].height = sizes[i * 2 + 1]; list[i].refreshRate = 60; }
				return list;
			}
		}
		/// <summary>
		/// Takes effect at once here; in Unity the switch happens when the current frame finishes.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { sWidth = width; sHeight = height; sFullScreen = fullscreen; }
		internal static void Reset() { sWidth = 1280; sHeight = 720; sFullScreen = false; showCursor = true; }
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, Space = 32,
		Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, H = 104, I = 105, J = 106, K = 107, L = 108, Q = 113, R = 114, T = 116,
		KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293
	}
}
