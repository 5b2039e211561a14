// Stand-in for the Unity engine (UnityEngine): materials, shaders, renderers, lights and render settings (values kept, nothing drawn)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_byName = new Dictionary<string, Shader>();
		static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();

		/// The shader of that name; the same object each time, as the engine gives.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			// Here any name gets a shader, even one that no shader has. Unity's Shader.Find gives
			// null when it finds no shader of that name.
			if (!s_byName.TryGetValue(name, out s)) { s = new Shader(); s.name = name; s_byName[name] = s; }
			return s;
		}
		public static void SetGlobalFloat(string propertyName, float value) { s_globals[propertyName] = value; }
		public static void SetGlobalVector(string propertyName, Vector4 value) { s_globals[propertyName] = value; }
		public static void SetGlobalTexture(string propertyName, Texture value) { s_globals[propertyName] = value; }
	}

	/// A material keeps the values set on it by name; getting a value never set gives the type's default.
	public class Material : Object
	{
		readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
		Dictionary<string, bool> m_keywords = new Dictionary<string, bool>();
		int m_renderQueue = -1;

		/// A material of no given shader (as a blank placeholder is) draws with the plain one.
		public Material(Shader shader) { this.shader = shader ?? Shader.Find("Diffuse"); name = this.shader.name; }
		public Material(Material source)
		{
			name = source.name; shader = source.shader; m_renderQueue = source.m_renderQueue;
			foreach (var kv in source.m_values) m_values[kv.Key] = kv.Value;
			m_keywords = new Dictionary<string, bool>(source.m_keywords);
		}

		public Shader shader { get; set; }
		/// <summary>
		/// When unset (-1), this stub gives 2000 whatever the shader is. In Unity the material then
		/// uses its shader's own render queue.
		/// </summary>
		public int renderQueue { get { return m_renderQueue >= 0 ? m_renderQueue : 2000; } set { m_renderQueue = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public string[] shaderKeywords
		{
			get { return new List<string>(m_keywords.Keys).ToArray(); }
			set { m_keywords.Clear(); if (value != null) foreach (string k in value) m_keywords[k] = true; }
		}

		T Get<T>(string key, T fallback) { object v; return m_values.TryGetValue(key, out v) && v is T t ? t : fallback; }
		/// <summary>
		/// This stub answers from the values set on this material, plus _Color and _MainTex always,
		/// and never looks at the shader. Unity answers by the properties the shader declares.
		/// </summary>
		public bool HasProperty(string propertyName) { return m_values.ContainsKey(propertyName) || propertyName == "_Color" || propertyName == "_MainTex"; }
		public void SetFloat(string propertyName, float value) { m_values[propertyName] = value; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetInt(string propertyName, int value) { m_values[propertyName] = (float)value; }
		public void SetColor(string propertyName, Color value) { m_values[propertyName] = value; }
		public Color GetColor(string propertyName) { return Get(propertyName, propertyName == "_Color" ? Color.white : Color.clear); }
		public void SetVector(string propertyName, Vector4 value) { m_values[propertyName] = value; }
		public void SetTexture(string propertyName, Texture value) { m_values[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_values[propertyName + "#offset"] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_values[propertyName + "#scale"] = scale; }
		public void EnableKeyword(string keyword) { m_keywords[keyword] = true; }
		public void DisableKeyword(string keyword) { m_keywords.Remove(keyword); }
		/// <summary>
		/// In this stub it activates nothing and always reports success. In Unity it sets up that
		/// shader pass for drawing and can return false.
		/// </summary>
		public bool SetPass(int pass) { return true; }
	}

	public class MeshFilter : Component
	{
		Mesh m_mesh, m_shared;
		public Mesh sharedMesh { get { return m_shared; } set { m_shared = value; m_mesh = null; } }
		/// The filter's own copy of the shared mesh, made on first use, as the engine does.
		public Mesh mesh
		{
			get
			{
				if (m_mesh == null) { m_mesh = m_shared == null ? new Mesh() : (Mesh)Instantiate(m_shared); m_shared = m_mesh; }
				return m_mesh;
			}
			set { m_mesh = value; m_shared = value; }
		}
	}

	public class Renderer : Component
	{
		Material[] m_shared = new Material[0];
		bool m_instanced;

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_shared.Length == 0 ? null : m_shared[0]; }
			set { if (m_shared.Length == 0) m_shared = new Material[1]; m_shared[0] = value; m_instanced = false; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_shared.Clone(); } set { m_shared = value == null ? new Material[0] : (Material[])value.Clone(); m_instanced = false; } }
		/// This renderer's own copies of its materials, made on first use, as the engine does.
		public Material material { get { var m = materials; return m.Length == 0 ? null : m[0]; } set { sharedMaterial = value; m_instanced = true; } }
		public Material[] materials
		{
			get
			{
				if (!m_instanced)
				{
					for (int i = 0; i < m_shared.Length; i++)
						if (m_shared[i] != null) m_shared[i] = new Material(m_shared[i]) { name = m_shared[i].name + " (Instance)" };
					m_instanced = true;
				}
				return (Material[])m_shared.Clone();
			}
			set { sharedMaterials = value; m_instanced = true; }
		}

		/// The world box around the mesh of this object's MeshFilter.
		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				Mesh mesh = f == null ? null : f.sharedMesh;
				if (mesh == null) return new Bounds(transform.position, Vector3.zero);
				Vector3 c = mesh.bounds.center, e = mesh.bounds.extents;
				var wb = new Bounds(transform.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					wb.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return wb;
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public sealed class LensFlare : Behaviour { }

	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Material skybox { get; set; }
	}

	public static class QualitySettings
	{
		public static int antiAliasing { get; set; }
		public static float shadowDistance { get; set; } = 150f;
	}

	/// Drawing calls: the machine has no display, so they change only which render texture is active.
	public static class Graphics
	{
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
		public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
		public static void Blit(Texture source, RenderTexture dest) { RenderTexture.active = dest; }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { Blit(source, dest, mat, -1); }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { RenderTexture.active = dest; }
		public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
	}

	public static class GL
	{
		/// Clearing the colour fills the active render texture with it.
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
			if (clearColor && RenderTexture.active != null) RenderTexture.active.Fill(backgroundColor);
		}
		/// <summary>
		/// These matrix and state calls do nothing here. In Unity they change the matrices,
		/// viewport and face culling used for GL drawing.
		/// </summary>
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
		public static void Viewport(Rect pixelRect) { }
		public static void SetRevertBackfacing(bool revertBackFaces) { }
	}

	/// Editor drawing aids: nothing to see here.
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static class StaticBatchingUtility
	{
		/// <summary>
		/// This stub has an empty body. Unity combines the meshes under the given root into static
		/// batches.
		/// </summary>
		public static void Combine(GameObject staticBatchRoot) { }
	}
}
