// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		readonly int m_id = System.Threading.Interlocked.Increment(ref s_nextId);
		string m_name = "";
		internal bool m_destroyed;

		public virtual string name { get { return m_name; } set { m_name = value; } }
		public HideFlags hideFlags { get; set; }

		public override int GetHashCode() { return m_id; }
		public override bool Equals(object other)
		{
			if (other == null) return m_destroyed;
			return ReferenceEquals(this, other);
		}
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// A destroyed object compares equal to null, as in Unity
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// Destroyed at the end of the frame (or after t seconds)
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.QueueDestroy(obj, t);
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
		/// <summary>
		/// This stub ignores allowDestroyingAssets, so every object goes the same way. In Unity,
		/// destroying an asset gives an error unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

		// The object (its root for a child) stays through scene loads
		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component c) go = c.m_gameObject;
			if ((object)go != null) go.m_dontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Serializer.Instantiate(original, null);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Serializer.Instantiate(original, new KeyValuePair<Vector3, Quaternion>(position, rotation));
		}

		// The first active component (or object) of the type in the scene
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Find(type, true)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type) { return new List<Object>(Find(type, false)).ToArray(); }

		static IEnumerable<Object> Find(Type type, bool first)
		{
			foreach (GameObject go in Engine.s_objects.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { yield return go; continue; }
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c))
					{
						yield return c;
						if (first) break;
					}
				}
			}
		}
	}

	[Flags]
	public enum HideFlags { DontSave = 52, HideAndDontSave = 61 }
}
