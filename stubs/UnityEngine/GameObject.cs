// Stand-in for the Unity engine (UnityEngine): GameObject
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_dontDestroyOnLoad;
		// Part of a loaded view (prefab) rather than of the scene: no life cycle, not found by Find
		internal bool m_asset;
		readonly Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			m_asset = Resources.s_buildingAsset;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!m_asset) Engine.Register(this);
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag, and CompareTag only compares the text; Unity throws
		/// when the tag is not defined in the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored here, while Unity rejects a layer outside 0..31 with an error.
		/// </summary>
		public int layer { get; set; }
		public bool isStatic { get; set; }

		// The old shortcuts to a component
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent) if (!t.m_gameObject.m_activeSelf) return false;
				return true;
			}
		}

		// Activating calls Awake/OnEnable down the hierarchy, deactivating OnDisable (and stops coroutines)
		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now && !m_destroyed) Engine.HierarchyActiveChanged(this, now);
		}

		public bool CompareTag(string t) { return tag == t; }

		public Component AddComponent(Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + type);
				return null;
			}
			if (type == typeof(Transform)) return m_transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.requiredComponent) == null) AddComponent(r.requiredComponent);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>()
		{
			foreach (Component c in m_components) if (!c.m_destroyed && c is T t) return t;
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			var l = new List<T>();
			foreach (Component c in m_components) if (!c.m_destroyed && c is T t) l.Add(t);
			return l.ToArray();
		}

		// Self first, then children depth first; inactive objects only when asked
		void Collect<T>(List<T> into, bool includeInactive, bool firstOnly)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T t)
				{
					into.Add(t);
					if (firstOnly) return;
				}
			}
			foreach (Transform child in m_transform.m_children)
			{
				child.m_gameObject.Collect(into, includeInactive, firstOnly);
				if (firstOnly && into.Count > 0) return;
			}
		}

		public T GetComponentInChildren<T>()
		{
			var l = new List<T>();
			Collect(l, false, true);
			return l.Count > 0 ? l[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var l = new List<T>();
			Collect(l, includeInactive, false);
			return l.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = m_transform; t != null; t = t.m_parent)
			{
				if (!t.m_gameObject.activeInHierarchy) continue;
				T c = t.m_gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// Calls the method on every MonoBehaviour of an active object (with the value when it takes one)
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Send(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		bool Send(string methodName, object value)
		{
			if (m_destroyed || !activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in m_components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if ((object)mb != null && !mb.m_destroyed) any |= Engine.Message(mb, methodName, value, value != null);
			}
			return any;
		}

		bool Broadcast(string methodName, object value)
		{
			bool any = Send(methodName, value);
			foreach (Transform child in m_transform.m_children.ToArray()) any |= child.m_gameObject.Broadcast(methodName, value);
			return any;
		}

		// The active object with this name, or at this path ("a/b/c"; "/a/b" from a root)
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.s_objects.ToArray())
			{
				if (go.m_destroyed || go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.m_transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.m_parent;
					ok = t != null && t.m_gameObject.name == parts[i];
				}
				if (ok && fromRoot && t.m_parent != null) ok = false;
				if (ok) return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var l = new List<GameObject>();
			foreach (GameObject go in Engine.s_objects.ToArray()) if (!go.m_destroyed && go.tag == tag && go.activeInHierarchy) l.Add(go);
			return l.ToArray();
		}

		// An object named after the shape with a mesh filter and a renderer
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			// Only the components are added, so the mesh filter has no mesh; Unity assigns the
			// built-in mesh for the shape and a default material.
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<MeshCollider>();
			return go;
		}
	}

	/// <summary>
	/// Only Quad is defined, with Unity's value of 5; Unity also defines Sphere, Capsule, Cylinder,
	/// Cube and Plane.
	/// </summary>
	public enum PrimitiveType { Quad = 5 }
}
