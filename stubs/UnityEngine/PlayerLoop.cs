// Stand-in for the Unity engine (UnityEngine), written for this project: the player loop that the host (example/, tests) drives, Time and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Host side: PlayerLoop.Frame() runs one frame, Run(n) runs n frames (stopping on Application.Quit), Reset() empties the scene.
	public static class PlayerLoop
	{
		internal static readonly List<GameObject> sObjects = new List<GameObject>();
		static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> sMethods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static string sPendingLevel;
		internal static bool sPendingAdditive;
		internal static AsyncOperation sPendingOperation;
		static bool sInEndOfFrame;

		/// <summary>Seconds that one frame lasts (Time.deltaTime at timeScale 1).</summary>
		public static float FrameStep = 1f / 60f;
		/// <summary>The levels of the build, in order (index = level number). LoadLevel of an unlisted name adds it.</summary>
		public static readonly List<string> Levels = new List<string>();
		/// <summary>Called by LoadLevel after the old scene is cleared, with the level's name: the host builds the level's objects there. Reset() clears it.</summary>
		public static event Action<string> LevelLoading;
		/// <summary>The platform that Application.platform reports.</summary>
		public static RuntimePlatform Platform = RuntimePlatform.WindowsPlayer;
		/// <summary>Exceptions thrown by scripts during the loop (they are also logged, and the loop goes on, as in Unity).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>True once Application.Quit() was called.</summary>
		public static bool HasQuit { get; internal set; }

		/// <summary>Makes a prefab: an object outside the scene (no Awake, no Update) that Resources.Load(path) returns, for Instantiate.</summary>
		public static GameObject CreatePrefab(string path)
		{
			GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false);
			Resources.sAssets[path] = go;
			return go;
		}
		/// <summary>Makes Resources.Load(path) return the given asset.</summary>
		public static void SetResource(string path, Object asset) { Resources.sAssets[path] = asset; }

		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !HasQuit; i++) Frame();
		}

		public static void Frame()
		{
			if (HasQuit) return;
			Time.Advance();
			List<MonoBehaviour> scripts = LiveScripts();
			foreach (MonoBehaviour mb in scripts)
				if (Live(mb) && !mb.m_Started) { mb.m_Started = true; Send(mb, "Start"); }
			foreach (MonoBehaviour mb in scripts) if (Live(mb) && mb.m_Started) Send(mb, "Update");
			foreach (Coroutine c in sCoroutines.ToArray())
				if (!c.m_Done && c.Ready()) c.Step();
			Animation.StepAll();
			foreach (MonoBehaviour mb in scripts) if (Live(mb) && mb.m_Started) Send(mb, "LateUpdate");
			RunDestroys();
			GUI.BeginFrame();
			foreach (MonoBehaviour mb in LiveScripts())
				if (mb.m_Started && Live(mb)) { GUI.BeginScript(); Send(mb, "OnGUI"); }
			sInEndOfFrame = true;
			foreach (Coroutine c in sCoroutines.ToArray())
				if (!c.m_Done && c.m_EndOfFrame && c.m_WakeFrame <= Time.frameCount && c.OwnerAlive()) c.Step();
			sInEndOfFrame = false;
			sCoroutines.RemoveAll(c => c.m_Done);
			RunDestroys();
			if (sPendingLevel != null) LoadPendingLevel();
			Input.EndFrame();
		}

		public static void Reset()
		{
			foreach (GameObject go in sObjects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			sObjects.Clear(); sCoroutines.Clear(); sDestroys.Clear();
			sPendingLevel = null; sPendingOperation = null; HasQuit = false; LevelLoading = null;
			Exceptions.Clear(); Levels.Clear(); Resources.sAssets.Clear();
			Application.sLoadedLevel = 0; Application.sLoadedLevelName = "";
			Time.Reset(); Input.Reset(); Screen.Reset(); GUI.Reset();
		}

		static bool Live(MonoBehaviour mb) { return !mb.m_Destroyed && mb.enabled && mb.m_GameObject.m_Active && !mb.m_GameObject.m_Destroyed; }
		static List<MonoBehaviour> LiveScripts()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in sObjects.ToArray())
				if (go.m_Active && !go.m_Destroyed)
					foreach (Component c in go.m_Components)
						if (c is MonoBehaviour && ((MonoBehaviour)c).m_Awoken && ((MonoBehaviour)c).enabled) list.Add((MonoBehaviour)c);
			return list;
		}

		// Awake (once) and OnEnable of a component whose object is (becoming) active in the scene.
		internal static void Activate(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.m_Destroyed) return;
			if (!mb.m_Awoken) { mb.m_Awoken = true; Send(mb, "Awake"); }
			if (mb.enabled && !mb.m_Destroyed && mb.m_GameObject.m_Active) Send(mb, "OnEnable");
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t;
				try { t = a.GetType(name) ?? a.GetType("UnityEngine." + name); } catch { t = null; }
				if (t != null) return t;
			}
			throw new ArgumentException("AddComponent: class '" + name + "' not found");
		}

		// A method of the type or its bases, private ones too, taking argc parameters (cached).
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			(Type, string, int) key = (type, name, argc);
			MethodInfo found;
			if (sMethods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition) { found = m; break; }
			sMethods[key] = found;
			return found;
		}

		// Calls a script's method by name (as Unity's messages do): with the value if the method takes one, else without. False if there is no such method.
		internal static bool Send(Component target, string name) { return Call(target, FindMethod(target.GetType(), name, 0), null, name); }
		internal static bool Send(Component target, string name, object value)
		{
			MethodInfo m = FindMethod(target.GetType(), name, 1);
			if (m == null || (value == null && FindMethod(target.GetType(), name, 0) != null)) return Send(target, name);
			return Call(target, m, new object[] { value }, name);
		}
		static bool Call(Component target, MethodInfo m, object[] args, string name)
		{
			if (m == null) return false;
			try
			{
				object result = m.Invoke(target, args);
				if (result is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)result, name);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
			catch (ArgumentException e) { Report(e); }
			return true;
		}
		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Console.Error.WriteLine(e.ToString());
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine();
			c.m_Owner = owner; c.m_Routine = routine; c.m_Name = name;
			sCoroutines.Add(c);
			c.Step();
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in sCoroutines) if (c.m_Owner == (object)owner && (name == null || c.m_Name == name)) c.m_Done = true;
		}
		internal static bool InEndOfFrame { get { return sInEndOfFrame; } }
		// A coroutine that yielded another goes on as soon as that one ends.
		internal static void ResumeWaiters(Coroutine done)
		{
			foreach (Coroutine c in sCoroutines.ToArray()) if (!c.m_Done && c.m_Wait == (object)done && c.OwnerAlive()) c.Step();
		}

		// Objects destroyed during the frame go after LateUpdate (before the GUI) and at the frame's end.
		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> d in sDestroys.ToArray())
				if (d.Value <= Time.time) { sDestroys.Remove(d); DestroyNow(d.Key); }
		}
		internal static void ScheduleDestroy(Object obj, float time) { sDestroys.Add(new KeyValuePair<Object, float>(obj, time)); }
		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				go.transform.m_Destroyed = true;
				go.m_Destroyed = true;
				sObjects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp is Transform) { DestroyNow(comp.gameObject); return; }
			if (comp != null)
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null && mb.m_Awoken)
				{
					if (mb.enabled && mb.m_GameObject.m_Active) Send(mb, "OnDisable");
					Send(mb, "OnDestroy");
					StopCoroutines(mb, null);
				}
				comp.m_GameObject.m_Components.Remove(comp);
			}
			obj.m_Destroyed = true;
		}

		internal static Object[] FindObjects(Type type, bool all)
		{
			List<Object> found = new List<Object>();
			IEnumerable<GameObject> objects = sObjects;
			if (all)
			{
				List<GameObject> more = new List<GameObject>(sObjects);
				foreach (Object asset in Resources.sAssets.Values) if (asset is GameObject) more.Add((GameObject)asset);
				objects = more;
			}
			foreach (GameObject go in objects)
			{
				if (go.m_Destroyed || (!all && !go.m_Active)) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				found.AddRange(go.m_InScene ? go.GetComponents(type) : go.GetComponentsInChildren(type, true));
			}
			if (all) foreach (Object asset in Resources.sAssets.Values) if (!(asset is GameObject) && type.IsInstanceOfType(asset)) found.Add(asset);
			return found.ToArray();
		}

		static void LoadPendingLevel()
		{
			string level = sPendingLevel;
			bool additive = sPendingAdditive;
			sPendingLevel = null;
			if (!additive)
				foreach (GameObject go in sObjects.ToArray())
					if (go.transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
			if (!Levels.Contains(level)) Levels.Add(level);
			// loadedLevel and loadedLevelName name the last level loaded by LoadLevel, an additive load keeps them
			if (!additive) { Application.sLoadedLevel = Levels.IndexOf(level); Application.sLoadedLevelName = level; }
			if (LevelLoading != null) LevelLoading(level);
			if (sPendingOperation != null) { sPendingOperation.m_Done = true; sPendingOperation = null; }
			foreach (MonoBehaviour mb in LiveScripts()) Send(mb, "OnLevelWasLoaded", Levels.IndexOf(level));
		}

		// Copies the fields that Unity serialises (public or [SerializeField], of a type it serialises; all of the engine's own) from an object
		// to its copy, pointing references inside the copied tree at the copies; the other fields keep their initial values.
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
		{
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(object) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (t.Namespace != "UnityEngine" && (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || !Serialised(f.FieldType))) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
				}
		}
		static bool Serialised(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && t.Namespace == "UnityEngine")) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialised(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serialised(t.GetGenericArguments()[0]);
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			Object o = v as Object;
			if ((object)o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			Array a = v as Array;
			if (a != null)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return copy;
			}
			if (v is IList)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) copy.Add(CopyValue(e, map, depth));
				return copy;
			}
			if ((v.GetType().Namespace == "UnityEngine" && v.GetType().IsValueType) || depth >= 7) return v;
			object deep = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
			try { deep = Activator.CreateInstance(v.GetType(), true); } catch (MissingMethodException) { }
			CopyFields(v, deep, map, depth + 1);
			return deep;
		}
	}

	public static class Time
	{
		static float sTime, sRealtime;
		static int sFrameCount;
		internal static float timeScale = 1f;
		public static float deltaTime { get { return PlayerLoop.FrameStep * timeScale; } }
		public static float time { get { return sTime; } }
		public static float realtimeSinceStartup { get { return sRealtime; } }
		internal static int frameCount { get { return sFrameCount; } }
		internal static void Advance() { sFrameCount++; sTime += deltaTime; sRealtime += PlayerLoop.FrameStep; }
		internal static void Reset() { sTime = 0f; sRealtime = 0f; sFrameCount = 0; timeScale = 1f; }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Name;
		internal bool m_Done, m_EndOfFrame;
		internal object m_Wait;
		internal float m_WakeTime;
		internal int m_WakeFrame;

		internal bool Ready()
		{
			if (!OwnerAlive() || m_EndOfFrame) return false;
			if (m_Wait is Coroutine) return ((Coroutine)m_Wait).m_Done;
			if (m_Wait is AsyncOperation) return ((AsyncOperation)m_Wait).isDone;
			return Time.frameCount >= m_WakeFrame && Time.time >= m_WakeTime;
		}

		// Coroutines end with their script or when its object is deactivated.
		internal bool OwnerAlive()
		{
			if (m_Owner.m_Destroyed || !m_Owner.m_GameObject.m_Active) m_Done = true;
			return !m_Done;
		}

		// Runs the routine to its next yield and notes what it waits for.
		internal void Step()
		{
			m_Wait = null; m_EndOfFrame = false; m_WakeTime = 0f;
			bool more;
			try { more = m_Routine.MoveNext(); }
			catch (Exception e) { PlayerLoop.Report(e); more = false; }
			if (!more) { m_Done = true; PlayerLoop.ResumeWaiters(this); return; }
			object y = m_Routine.Current;
			m_WakeFrame = Time.frameCount + 1;
			if (y is WaitForSeconds) m_WakeTime = Time.time + ((WaitForSeconds)y).m_Seconds;
			else if (y is WaitForEndOfFrame) { m_EndOfFrame = true; m_WakeFrame = PlayerLoop.InEndOfFrame ? Time.frameCount + 1 : Time.frameCount; }
			else if (y is Coroutine || y is AsyncOperation) m_Wait = y;
			else if (y is IEnumerator) m_Wait = PlayerLoop.StartCoroutine(m_Owner, (IEnumerator)y, null);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	// There is no physics step: waits for the next frame.
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		public bool isDone { get { return m_Done; } }
	}

	public static class Profiler
	{
		public static void BeginSample(string name) { }
		public static void EndSample() { }
	}
}
