// Stand-in for the Unity engine (UnityEngine): system language, 3D text and the Android Java bridge (no Java here: calls do nothing)
using System;

namespace UnityEngine
{
	public enum SystemLanguage { Chinese = 6, English = 10, Japanese = 22, Korean = 23, Unknown = 42 }

	/// Text drawn in the world: keeps its settings.
	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
		public float characterSize { get; set; } = 1f;
	}

	/// A Java object of the Android runtime (the device): there is none on this machine, so every
	/// call does nothing and answers an empty object, an empty string or the default value.
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		static T Empty<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(null);
			if (typeof(T) == typeof(string)) return (T)(object)"";
			return default(T);
		}
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Empty<T>(); }
		public T Get<T>(string fieldName) { return Empty<T>(); }
		public T GetStatic<T>(string fieldName) { return Empty<T>(); }
		public T CallStatic<T>(string methodName, params object[] args) { return Empty<T>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
