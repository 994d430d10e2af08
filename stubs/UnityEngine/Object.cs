// Stand-in for the Unity engine (UnityEngine), written for this project: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal string m_Name = "";
		internal bool m_Destroyed;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value; }

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : (o == null && IsNull(this)); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Instantiate(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate(original, t => { t.position = position; t.rotation = rotation; });
		}
		static Object Instantiate(Object original, Action<Transform> place)
		{
			if (IsNull(original)) throw new ArgumentException("The thing you want to instantiate is null.");
			if (original is GameObject) return ((GameObject)original).Clone(place);
			if (original is Component) { Component c = (Component)original; return c.gameObject.Clone(place).m_Components[c.gameObject.m_Components.IndexOf(c)]; }
			Object copy = original.CopyAsset();
			copy.m_Name = original.name + "(Clone)";
			return copy;
		}
		internal virtual Object CopyAsset() { return (Object)MemberwiseClone(); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) PlayerLoop.ScheduleDestroy(obj, Time.time + t); }
		public static void DestroyImmediate(Object obj) { PlayerLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}
		public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
		internal static Object[] FindObjectsOfType(Type type) { return PlayerLoop.FindObjects(type, false); }
		public static Object[] FindObjectsOfTypeAll(Type type) { return PlayerLoop.FindObjects(type, true); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_Active = true, m_InScene, m_DontDestroyOnLoad;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			m_Name = name;
			m_InScene = inScene;
			Transform t = new Transform();
			t.m_GameObject = this;
			m_Components.Add(t);
			if (inScene) PlayerLoop.sObjects.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)m_Components[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		/// <summary>
		/// Any int is stored as the layer in this stub, while Unity only accepts layers 0 to 31 and
		/// reports an error for others.
		/// </summary>
		public int layer { get; set; }

		public bool active
		{
			get { return m_Active; }
			set
			{
				if (m_Active == value) return;
				m_Active = value;
				if (!m_InScene) return;
				if (value) { foreach (Component c in m_Components.ToArray()) PlayerLoop.Activate(c); }
				else
				{
					foreach (Component c in m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.m_Awoken && mb.enabled) PlayerLoop.Send(mb, "OnDisable");
						if (mb != null) PlayerLoop.StopCoroutines(mb, null);
					}
				}
			}
		}
		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform.m_Children.ToArray()) child.gameObject.SetActiveRecursively(state);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { return AddComponent(PlayerLoop.FindType(className)); }
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			if (m_InScene && m_Active) PlayerLoop.Activate(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components) if (!c.m_Destroyed && c.GetType().Name == type) return c;
			return null;
		}
		internal Component[] GetComponents(Type type) { return m_Components.FindAll(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type)
		{
			if (!m_Active) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in transform.m_Children) { c = child.gameObject.GetComponentInChildren(type); if (c != null) return c; }
			return null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !m_Active) return;
			found.AddRange(GetComponents(type));
			foreach (Transform child in transform.m_Children) child.gameObject.CollectInChildren(type, includeInactive, found);
		}

		internal void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!m_Active) return;
			bool received = false;
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour && !c.m_Destroyed && PlayerLoop.Send(c, methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in PlayerLoop.sObjects)
			{
				if (!go.m_Active || go.m_Destroyed) continue;
				if (name.IndexOf('/') < 0) { if (go.m_Name == name) return go; }
				else if (go.transform.parent == null)
				{
					string path = name.TrimStart('/');
					int i = path.IndexOf('/');
					if (i < 0) { if (go.m_Name == path) return go; continue; }
					Transform t = go.m_Name == path.Substring(0, i) ? go.transform.Find(path.Substring(i + 1)) : null;
					if (t != null && t.gameObject.m_Active) return t.gameObject;
				}
			}
			return null;
		}
		/// <summary>
		/// Tags are not checked against a list of defined tags here, so an unknown tag gives null
		/// (and an empty array from FindGameObjectsWithTag); Unity throws a UnityException saying
		/// the tag is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { GameObject[] all = FindGameObjectsWithTag(tag); return all.Length > 0 ? all[0] : null; }
		internal static GameObject[] FindGameObjectsWithTag(string tag) { return PlayerLoop.sObjects.FindAll(go => go.m_Active && !go.m_Destroyed && go.m_Tag == tag).ToArray(); }

		// A copy of this object with its components and children, every reference inside the copied tree pointed at the copy.
		internal GameObject Clone(Action<Transform> place)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(map, null);
			copy.m_Name = m_Name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) PlayerLoop.CopyFields((Component)pair.Key, (Component)pair.Value, map);
			if (transform.m_Parent != null) { copy.transform.position = transform.position; copy.transform.rotation = transform.rotation; copy.transform.m_LocalScale = transform.lossyScale; }
			if (place != null) place(copy.transform);
			copy.Wake();
			return copy;
		}
		GameObject CloneTree(Dictionary<Object, Object> map, Transform parent)
		{
			GameObject copy = new GameObject(m_Name, false);
			copy.m_Tag = m_Tag; copy.layer = layer; copy.m_Active = m_Active;
			map[this] = copy;
			Transform src = transform, dst = copy.transform;
			map[src] = dst;
			dst.m_LocalPosition = src.m_LocalPosition; dst.m_LocalRotation = src.m_LocalRotation; dst.m_LocalScale = src.m_LocalScale;
			if (parent != null) { dst.m_Parent = parent; parent.m_Children.Add(dst); }
			foreach (Component c in m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.m_GameObject = copy;
				copy.m_Components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in src.m_Children) child.gameObject.CloneTree(map, dst);
			return copy;
		}
		// Put under a prefab: the object becomes part of the prefab, outside the scene.
		internal void LeaveScene()
		{
			m_InScene = false;
			PlayerLoop.sObjects.Remove(this);
			foreach (Transform child in transform.m_Children) child.gameObject.LeaveScene();
		}
		void Wake()
		{
			m_InScene = true;
			PlayerLoop.sObjects.Add(this);
			if (m_Active) foreach (Component c in m_Components.ToArray()) PlayerLoop.Activate(c);
			foreach (Transform child in transform.m_Children.ToArray()) child.gameObject.Wake();
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		internal override string GetName() { return m_GameObject != null ? m_GameObject.name : m_Name; }
		internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else m_Name = value; }

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public Renderer renderer { get { return m_GameObject.renderer; } }
		public Animation animation { get { return m_GameObject.animation; } }
		public Collider collider { get { return m_GameObject.collider; } }
		public Camera camera { get { return m_GameObject.camera; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public bool active { get { return m_GameObject.active; } set { m_GameObject.active = value; } }

		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.m_Awoken && m_GameObject.m_Active && m_GameObject.m_InScene) PlayerLoop.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_Awoken, m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = PlayerLoop.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? PlayerLoop.FindMethod(GetType(), methodName, 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			return PlayerLoop.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutines(this, methodName); }
		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, null); }
	}

	public class ScriptableObject : Object { }

	public class UnassignedReferenceException : SystemException
	{
		public UnassignedReferenceException(string message) : base(message) { }
	}

	public enum Space { World, Self }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
