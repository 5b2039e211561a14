// Stand-in for NGUI: events (EventDelegate, UICamera, RealTime, UIEventTrigger, UIButton, UIButtonMessage, UIButtonScale)
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>A call kept for later: a delegate, or a component's method found by name.</summary>
public class EventDelegate
{
	public delegate void Callback();

	MonoBehaviour mTarget;
	string mMethodName;
	Callback mCallback;
	public bool oneShot;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target { get { return mTarget; } set { mTarget = value; mCallback = null; } }
	public string methodName { get { return mMethodName; } set { mMethodName = value; mCallback = null; } }

	public bool isValid { get { return mCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); } }

	public void Set(Callback call)
	{
		mCallback = call;
		mTarget = call == null ? null : call.Target as MonoBehaviour;
		mMethodName = call == null ? null : call.Method.Name;
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		mCallback = null;
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>Calls the delegate, or the target's method of that name whose parameters all have defaults (with those values); false when there is nothing to call.</summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			// A callback on a destroyed component is skipped, as its object is gone.
			if (mCallback.Target is UnityEngine.Object o && o == null) return false;
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		MethodInfo mi = null;
		for (Type t = mTarget.GetType(); t != null && mi == null; t = t.BaseType)
			mi = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
				m => m.Name == mMethodName && Array.TrueForAll(m.GetParameters(), p => p.HasDefaultValue));
		if (mi == null)
		{
			Debug.LogError("EventDelegate: " + mTarget.GetType() + " has no method " + mMethodName + "()");
			return false;
		}
		mi.Invoke(mTarget, Array.ConvertAll(mi.GetParameters(), p => p.DefaultValue));
		return true;
	}

	public override bool Equals(object obj)
	{
		if (obj is Callback cb) return mCallback != null ? mCallback.Equals(cb) : (mTarget == cb.Target as MonoBehaviour && mMethodName == cb.Method.Name);
		if (obj is EventDelegate d) return mCallback != null && d.mCallback != null ? mCallback.Equals(d.mCallback) : (ReferenceEquals(mTarget, d.mTarget) && mMethodName == d.mMethodName);
		return false;
	}

	public override int GetHashCode() { return mMethodName == null ? 0 : mMethodName.GetHashCode(); }

	public override string ToString() { return mTarget == null ? (mMethodName ?? "[delegate]") : mTarget.GetType() + "/" + mMethodName; }

	/// <summary>
	/// Runs the delegates of the list in order; one-shot ones are removed after they ran. A delegate added by a callback
	/// waits for the next time, and one removed by a callback (a Clear) is not run.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null || IndexOf(list, del) < 0) continue;
			del.Execute();
			if (del.oneShot)
			{
				int i = IndexOf(list, del);
				if (i >= 0) list.RemoveAt(i);
			}
		}
	}

	static int IndexOf(List<EventDelegate> list, EventDelegate del)
	{
		for (int i = 0; i < list.Count; ++i) if (ReferenceEquals(list[i], del)) return i;
		return -1;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d.Equals(callback)) return d;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate d in list) if (d != null && d.Equals(ev)) return;
		ev.oneShot = oneShot;
		list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
			if (list[i] != null && list[i].Equals(callback)) { list.RemoveAt(i); return true; }
		return false;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
			if (list[i] != null && list[i].Equals(ev)) { list.RemoveAt(i); return true; }
		return false;
	}
}

/// <summary>The camera that turns touches into messages (OnPress, OnClick, OnDrag...) sent to the touched object.</summary>
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public GameObject current;
		public GameObject pressed;
		public int clickCount;
	}

	/// <summary>What the last touch hit; the player sets these when it stands in for a tap.</summary>
	public static Camera currentCamera;
	public static Ray currentRay;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static GameObject hoveredObject;
	public static Vector3 lastWorldPosition;
	public static int touchCount;

	/// <summary>True while a text input is selected, so typed keys go to it.</summary>
	public static bool inputHasFocus { get { return UIInput.selection != null; } }

	public static bool IsHighlighted(GameObject go) { return go != null && hoveredObject == go; }

	/// <summary>Sends the message to the object, as the camera does for each touch event.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Time that goes on when the game's time scale is 0.</summary>
public static class RealTime
{
	public static float time { get { return Time.realtimeSinceStartup; } }
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

/// <summary>Runs its delegate lists on the touch messages of its object.</summary>
public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnPress(bool pressed)
	{
		if (!enabled) return;
		EventDelegate.Execute(pressed ? onPress : onRelease);
	}

	void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}

/// <summary>A button: on click runs onClick.</summary>
public class UIButton : MonoBehaviour
{
	public static UIButton current;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	protected virtual void OnClick()
	{
		if (!enabled || current != null) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

/// <summary>On click sends functionName to the target object (its own object when none), with the clicked object as argument.</summary>
public class UIButtonMessage : MonoBehaviour
{
	[NonSerialized] public GameObject target;
	public string functionName;
	public bool includeChildren;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		GameObject t = target != null ? target : gameObject;
		if (includeChildren)
		{
			foreach (Transform child in t.GetComponentsInChildren<Transform>())
				child.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else t.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>Scales the button while it is pressed; nothing here draws, so it only keeps enabled.</summary>
public class UIButtonScale : MonoBehaviour
{
}
