// Stand-in for the Unity engine (UnityEngine): ScriptableObject, a data object outside the scene
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		// Awake and OnEnable run on creation, as in Unity
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Serializer.New(type);
			so.Created();
			return so;
		}

		internal void Created()
		{
			Call("Awake");
			Call("OnEnable");
		}

		internal void Destroyed()
		{
			Call("OnDisable");
			Call("OnDestroy");
		}

		void Call(string method)
		{
			for (Type t = GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
			{
				var m = t.GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) { Engine.Invoke(this, m, null); return; }
			}
		}
	}
}
