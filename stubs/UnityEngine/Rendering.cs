// Stand-in for the Unity engine (UnityEngine), written for this project: renderers, materials, textures, cameras and lights keep what they are given and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = { new Material((Shader)null) };
		[NonSerialized] bool m_Instanced;
		public bool enabled = true;
		// As in Unity, the renderer's own copy of its shared material, made on first use.
		public Material material
		{
			get
			{
				if (!m_Instanced && m_Materials.Length > 0 && m_Materials[0] != null) { m_Materials[0] = new Material(m_Materials[0]); m_Instanced = true; }
				return m_Materials.Length > 0 ? m_Materials[0] : null;
			}
			set { sharedMaterial = value; m_Instanced = true; }
		}
		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; m_Instanced = false; }
		}
		public Material[] sharedMaterials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
		/// <summary>
		/// Both getters hand out the renderer's own array itself, and the materials in it are not
		/// copied. In Unity, materials returns a new array of this renderer's own material
		/// instances.
		/// </summary>
		public Material[] materials { get { return m_Materials; } set { m_Materials = value ?? new Material[0]; } }
		// There is no mesh: the bounds are a point at the object's position.
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];
		internal float m_StartWidth = 1f, m_EndWidth = 1f;
		public bool useWorldSpace = true;
		public void SetVertexCount(int count) { Array.Resize(ref m_Positions, count); }
		public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
		public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public int renderQueue = 2000;
		public Material(Shader shader) { this.shader = shader; m_Name = shader != null ? shader.name : "Default-Diffuse"; }
		public Material(Material source)
		{
			shader = source.shader; color = source.color; mainTexture = source.mainTexture; m_Name = source.m_Name;
			mainTextureOffset = source.mainTextureOffset; renderQueue = source.renderQueue;
			foreach (KeyValuePair<string, float> p in source.m_Floats) m_Floats[p.Key] = p.Value;
		}
		public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
		// The shaders are not here: a material has the properties that were set on it, and its colour.
		public bool HasProperty(string propertyName) { return propertyName == "_Color" || m_Floats.ContainsKey(propertyName); }
		internal override Object CopyAsset() { return new Material(this); }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
		// The shaders are not here: a placeholder named after the asked shader.
		public static Shader Find(string name)
		{
			Shader s;
			if (!sShaders.TryGetValue(name, out s)) { s = new Shader(); s.m_Name = name; sShaders[name] = s; }
			return s;
		}
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; m_Pixels = new Color[width * height]; }
		public void SetPixel(int x, int y, Color color) { m_Pixels[y * m_Width + x] = color; }
		/// <summary>
		/// Apply does nothing here, and the pixels are only kept in the array. In Unity, Apply
		/// uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	// There is no movie: Play starts nothing, so the movie is never playing.
	public sealed class MovieTexture : Texture
	{
		public bool loop;
		public void Play() { }
		public void Pause() { }
		public void Stop() { }
		public bool isPlaying { get { return false; } }
	}

	public sealed class Font : Object { }

	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		public string text = "";
		public Font font;
	}

	public sealed class Camera : Behaviour
	{
		public float depth, fieldOfView = 60f, orthographicSize = 5f;
		public bool orthographic; // set by the host, as the scene would
		internal Rect rect = new Rect(0f, 0f, 1f, 1f);

		public static Camera main { get { foreach (Camera c in allCameras) if (c.gameObject.tag == "MainCamera") return c; return null; } }
		public static Camera mainCamera { get { return main; } }
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera))) if (((Camera)o).enabled) list.Add((Camera)o);
				return list.ToArray();
			}
		}

		float Aspect { get { return rect.width * Screen.width / (rect.height * Screen.height); } }
		float HalfHeight(float distance) { return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }

		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			return new Vector3((p.x - rect.x * Screen.width) / (rect.width * Screen.width), (p.y - rect.y * Screen.height) / (rect.height * Screen.height), p.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float h = HalfHeight(v.z);
			return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * h * Aspect, (v.y * 2f - 1f) * h, v.z);
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight(l.z);
			return new Vector3((h == 0f ? 0f : l.x / (h * Aspect)) * 0.5f + 0.5f, (h == 0f ? 0f : l.y / h) * 0.5f + 0.5f, l.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
		}
	}

	public sealed class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f, range = 10f, spotAngle = 30f;
		public int cullingMask = -1;
	}

	public sealed class Gizmos
	{
		/// <summary>
		/// Both methods draw nothing. In Unity, they draw in the Scene view when called from the
		/// gizmo callbacks.
		/// </summary>
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public sealed class QualitySettings : Object
	{
		public static QualityLevel currentLevel = QualityLevel.Good;
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public sealed class RenderSettings : Object
	{
		public static bool fog;
	}
}
