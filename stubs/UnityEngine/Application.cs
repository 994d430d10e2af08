// Stand-in for the Unity engine (UnityEngine), written for this project: Application (levels, quit), Debug (the console) and Resources (placeholders for the art).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Application
	{
		internal static int sLoadedLevel;
		internal static string sLoadedLevelName = "";

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		// The game's own folder: the program's base directory, where its Data folder is copied.
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string persistentDataPath { get { return Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Environment.CurrentDirectory + "/PersistentData"; } }
		public static RuntimePlatform platform { get { return PlayerLoop.Platform; } }
		public static int levelCount { get { return PlayerLoop.Levels.Count; } }
		public static string loadedLevelName { get { return sLoadedLevelName; } }
		public static bool isLoadingLevel { get { return PlayerLoop.sPendingLevel != null; } }

		// As in Unity, the level changes at the end of the current frame.
		public static void LoadLevel(string name) { PlayerLoop.sPendingLevel = name; PlayerLoop.sPendingAdditive = false; }
		public static void LoadLevelAdditive(string name) { PlayerLoop.sPendingLevel = name; PlayerLoop.sPendingAdditive = true; }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			LoadLevel(name);
			PlayerLoop.sPendingOperation = new AsyncOperation();
			return PlayerLoop.sPendingOperation;
		}
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit()
		{
			if (PlayerLoop.HasQuit) return;
			foreach (Object o in Object.FindObjectsOfType(typeof(MonoBehaviour))) PlayerLoop.Send((Component)o, "OnApplicationQuit");
			PlayerLoop.HasQuit = true;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
		public static void Break() { }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> sAssets = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		// The art and prefabs are not in the repository: the asset the host gave for the path (PlayerLoop.CreatePrefab / SetResource),
		// else a blank placeholder of the asked type named after the path, the same one at each call. A GameObject is a prefab outside the scene.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (sAssets.TryGetValue(path, out asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
			Type type = systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance;
			string key = path + "|" + type.FullName;
			if (sAssets.TryGetValue(key, out asset)) return asset;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(GameObject)) asset = new GameObject(name, false);
			else if (type == typeof(Material)) asset = new Material((Shader)null);
			else if (type == typeof(Texture) || type == typeof(Texture2D)) asset = new Texture2D(0, 0);
			else asset = (Object)Activator.CreateInstance(type, true);
			asset.m_Name = name;
			sAssets[key] = asset;
			return asset;
		}
	}
}
