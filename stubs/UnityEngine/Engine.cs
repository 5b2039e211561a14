// Stand-in for the Unity engine (UnityEngine): the player loop that the start drives
//
// The start (player/) runs the game with:
//   Application.RegisterScene("Entry", () => { ...build root objects... });   // one per scene, index = order
//   Engine.LoadScene("Entry");      // load the first scene now (later loads go through Application.LoadLevel)
//   Engine.Frame();                 // one frame
//   Engine.hasQuit                  // true once Application.Quit was handled (OnApplicationQuit sent)
// A frame advances Time by Engine.frameTime (scaled by Time.timeScale), then runs, as Unity does:
// pending Start calls, FixedUpdate (per fixed step), Update, Invoke and
// coroutines (null, WaitForSeconds, AsyncOperation, WWW, Coroutine), LateUpdate, OnGUI (one pass), WaitForEndOfFrame,
// deferred Destroy, a pending scene load, then clears one-frame input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// Seconds of game time per frame before Time.timeScale
		public static float frameTime = 0.02f;
		public static bool hasQuit { get; private set; }

		internal static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_startQueue = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		static int s_suspend;
		static readonly List<GameObject> s_suspended = new List<GameObject>();
		static bool s_quitRequested;
		static Phase s_phase = Phase.Idle;

		internal enum Phase { Idle, Start, Fixed, Update, Late, EndOfFrame }

		public static void Frame()
		{
			if (hasQuit) return;
			// Game time advances by the fixed frameTime on every frame, whatever real time has
			// passed, and unscaledDeltaTime is that same fixed value; Unity measures both from the
			// real time between frames.
			float dt = frameTime * Time.timeScale;
			Time.frameCount++;
			Time.deltaTime = dt;
			Time.time += dt;
			Time.unscaledDeltaTime = frameTime;

			s_phase = Phase.Start;
			RunStarts();

			s_phase = Phase.Fixed;
			// Every fixed step that is owed runs in this frame, with no cap like Unity's
			// Time.maximumDeltaTime. With frameTime 0.02, timeScale 100 and fixedDeltaTime 0.02,
			// dt is 2 and FixedUpdate runs 100 times in one frame.
			while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				CallAll("FixedUpdate");
			}
			Time.deltaTime = dt;

			s_phase = Phase.Update;
			CallAll("Update");
			RunInvokes();
			ResumeCoroutines(Phase.Update);

			s_phase = Phase.Late;
			RunStarts();
			CallAll("LateUpdate");
			GUI.BeginPass();
			// OnGUI runs once per frame here, while Unity calls it once for each GUI event, such
			// as a layout pass and a repaint pass.
			CallAll("OnGUI");
			GUI.EndPass();

			s_phase = Phase.EndOfFrame;
			ResumeCoroutines(Phase.EndOfFrame);

			s_phase = Phase.Idle;
			RunDestroys();
			Application.RunPendingLoad();
			Input.EndFrame();
			if (s_quitRequested) Shutdown();
		}

		// Loads a registered scene at once: destroys the roots not kept by DontDestroyOnLoad, then builds it
		public static void LoadScene(string name) { Application.LoadNow(name); }

		// The application goes to the background (true) or comes back (false)
		public static void Pause(bool paused)
		{
			BroadcastAll("OnApplicationFocus", !paused);
			BroadcastAll("OnApplicationPause", paused);
		}

		internal static void RequestQuit() { s_quitRequested = true; }

		// Sends OnApplicationQuit to every behaviour, saves the preferences; the player then stops
		public static void Shutdown()
		{
			if (hasQuit) return;
			BroadcastAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
			hasQuit = true;
		}

		// ---- registry and activation ----

		internal static void Register(GameObject go)
		{
			s_objects.Add(go);
			if (s_suspend > 0) s_suspended.Add(go);
		}

		// Awake and OnEnable wait while a scene, a clone or a view is being put together
		internal static void Suspend() { s_suspend++; }
		internal static void Resume()
		{
			if (--s_suspend > 0) return;
			var list = new List<GameObject>(s_suspended);
			s_suspended.Clear();
			foreach (GameObject go in list)
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_components.ToArray()) Activate(c as MonoBehaviour);
			}
		}
		internal static bool suspended { get { return s_suspend > 0; } }

		// A component was added to a live object
		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.m_gameObject;
			if (go.m_asset || s_suspend > 0 || !go.activeInHierarchy) return;
			Activate(c as MonoBehaviour);
		}

		// Awake (once), then OnEnable when enabled, on an object active in the hierarchy
		internal static void Activate(MonoBehaviour mb)
		{
			if ((object)mb == null || mb.m_destroyed) return;
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Call(mb, "Awake");
				if (mb.m_destroyed || !mb.m_gameObject.activeInHierarchy) return;
			}
			if (mb.enabled && !mb.m_onEnabled)
			{
				mb.m_onEnabled = true;
				Call(mb, "OnEnable");
				if (!mb.m_started && !mb.m_startQueued)
				{
					mb.m_startQueued = true;
					s_startQueue.Add(mb);
				}
			}
		}

		internal static void Deactivate(MonoBehaviour mb)
		{
			if ((object)mb == null || !mb.m_onEnabled) return;
			mb.m_onEnabled = false;
			Call(mb, "OnDisable");
		}

		// The object's activeInHierarchy changed from !nowActive to nowActive
		internal static void HierarchyActiveChanged(GameObject go, bool nowActive)
		{
			if (go.m_asset) return;
			if (nowActive && s_suspend > 0) { if (!s_suspended.Contains(go)) s_suspended.Add(go); }
			else
			{
				foreach (Component c in go.m_components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if ((object)mb == null) continue;
					if (nowActive) Activate(mb);
					else { Deactivate(mb); StopCoroutines(mb, null); }
				}
			}
			foreach (Transform child in go.transform.m_children.ToArray())
			{
				if (child.m_gameObject.m_activeSelf) HierarchyActiveChanged(child.m_gameObject, nowActive);
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			var mb = b as MonoBehaviour;
			if ((object)mb == null || mb.m_gameObject == null || mb.m_gameObject.m_asset || !mb.m_gameObject.activeInHierarchy) return;
			if (b.enabled) { if (mb.m_awoken) Activate(mb); }
			else Deactivate(mb);
		}

		static void RunStarts()
		{
			while (s_startQueue.Count > 0)
			{
				MonoBehaviour[] batch = s_startQueue.ToArray();
				s_startQueue.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb.m_startQueued = false;
					if (mb.m_destroyed || mb.m_started || !mb.enabled || !mb.m_gameObject.activeInHierarchy) continue;
					mb.m_started = true;
					object r = Call(mb, "Start");
					if (r is IEnumerator e && !mb.m_destroyed) mb.StartCoroutine(e);
				}
			}
		}

		static void CallAll(string method)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if ((object)mb == null || mb.m_destroyed || !mb.m_started || !mb.enabled || !go.activeInHierarchy) continue;
					if (Find(mb.GetType(), method, 0) != null) Call(mb, method);
				}
			}
		}

		static void BroadcastAll(string method, object arg)
		{
			foreach (GameObject go in s_objects.ToArray())
			{
				if (go.m_destroyed) continue;
				foreach (Component c in go.m_components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.m_destroyed) Message(mb, method, arg, arg != null);
				}
			}
		}

		// ---- reflection ----

		static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();

		// The methods named so on the type and its bases (any access), most derived first
		internal static MethodInfo[] Methods(Type type, string name)
		{
			var key = (type, name);
			MethodInfo[] found;
			if (s_methods.TryGetValue(key, out found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
				}
			}
			found = list.ToArray();
			s_methods[key] = found;
			return found;
		}

		internal static MethodInfo Find(Type type, string name, int paramCount)
		{
			foreach (MethodInfo m in Methods(type, name)) if (m.GetParameters().Length == paramCount) return m;
			return null;
		}

		// Calls a parameterless life-cycle method if the behaviour has one; errors are logged as Unity does
		internal static object Call(MonoBehaviour mb, string method)
		{
			MethodInfo m = Find(mb.GetType(), method, 0);
			if (m == null) return null;
			return Invoke(mb, m, null);
		}

		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}

		// Calls the method named so with the value (or with nothing when it takes none); true when found
		internal static bool Message(MonoBehaviour mb, string method, object value, bool hasValue)
		{
			MethodInfo best = null;
			foreach (MethodInfo m in Methods(mb.GetType(), method))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType || Nullable.GetUnderlyingType(ps[0].ParameterType) != null : ps[0].ParameterType.IsInstanceOfType(value)))
				{
					best = m;
					break;
				}
				if (ps.Length == 0 && best == null) best = m;
			}
			if (best == null)
			{
				foreach (MethodInfo m in Methods(mb.GetType(), method))
				{
					if (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsValueType && value == null)
					{
						best = m;
						break;
					}
				}
				if (best == null) return false;
			}
			object[] args = null;
			if (best.GetParameters().Length == 1)
			{
				Type pt = best.GetParameters()[0].ParameterType;
				args = new object[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			object r = Invoke(mb, best, args);
			if (r is IEnumerator e && !mb.m_destroyed) mb.StartCoroutine(e);
			return true;
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			var due = new List<Object>();
			for (int i = 0; i < s_destroyQueue.Count; i++)
			{
				if (s_destroyQueue[i].Value <= Time.time + 1e-6f)
				{
					due.Add(s_destroyQueue[i].Key);
					s_destroyQueue.RemoveAt(i--);
				}
			}
			foreach (Object o in due) DestroyNow(o);
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.m_destroyed) return;
			var go = obj as GameObject;
			if ((object)go != null) { DestroyObject(go); return; }
			var c = obj as Component;
			if ((object)c != null)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				var mb = c as MonoBehaviour;
				if ((object)mb != null)
				{
					if (c.m_gameObject != null && c.m_gameObject.activeInHierarchy) Deactivate(mb);
					if (mb.m_awoken) Call(mb, "OnDestroy");
					StopCoroutines(mb, null);
					CancelInvokes(mb, null);
				}
				c.m_destroyed = true;
				if (c.m_gameObject != null) c.m_gameObject.m_components.Remove(c);
				return;
			}
			var so = obj as ScriptableObject;
			if ((object)so != null) so.Destroyed();
			obj.m_destroyed = true;
		}

		static void DestroyObject(GameObject go)
		{
			if (go.activeInHierarchy) HierarchyActiveChanged(go, false);
			DestroyTree(go);
			go.transform.SetParentRaw(null);
			s_objects.RemoveAll(o => o.m_destroyed);
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.m_children.ToArray()) DestroyTree(child.m_gameObject);
			foreach (Component c in go.m_components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if ((object)mb != null)
				{
					if (mb.m_awoken && !mb.m_destroyed) Call(mb, "OnDestroy");
					StopCoroutines(mb, null);
					CancelInvokes(mb, null);
				}
				c.m_destroyed = true;
			}
			go.m_destroyed = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine(owner, routine, methodName);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				// Stopped, not finished: as in Unity, a coroutine waiting on it is never resumed
				if (co.m_owner == owner && !co.m_done && (which == null || which(co))) { co.m_done = true; s_coroutines.Remove(co); }
			}
		}

		static void Finish(Coroutine co)
		{
			co.m_done = true;
			s_coroutines.Remove(co);
			foreach (Coroutine w in s_coroutines.ToArray())
			{
				if (!w.m_done && ReferenceEquals(w.m_wait, co)) Step(w);
			}
		}

		// Runs the coroutine to its next yield and records what it waits for
		static void Step(Coroutine co)
		{
			if (co.m_done) return;
			if (co.m_owner.m_destroyed) { Finish(co); return; }
			co.m_wait = null;
			co.m_waitKind = Phase.Idle;
			while (true)
			{
				if (co.m_stack.Count == 0) { Finish(co); return; }
				IEnumerator top = co.m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.m_done) return;
				if (!more) { co.m_stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.m_stack.Push(nested); continue; }
				if (y is Coroutine other && other.m_done) continue;
				co.m_wait = y;
				co.m_yieldFrame = Time.frameCount;
				co.m_yieldPhase = s_phase;
				if (y is WaitForSeconds ws) { co.m_resumeAt = Time.time + ws.m_seconds; co.m_waitKind = Phase.Update; }
				else if (y is WaitForEndOfFrame) co.m_waitKind = Phase.EndOfFrame;
				else if (y is Coroutine) co.m_waitKind = Phase.Idle;
				else co.m_waitKind = Phase.Update;
				return;
			}
		}

		static void ResumeCoroutines(Phase phase)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_waitKind != phase) continue;
				if (co.m_owner.m_destroyed) { Finish(co); continue; }
				if (phase == Phase.Update)
				{
					if (co.m_yieldFrame == Time.frameCount && co.m_yieldPhase >= Phase.Update) continue;
					if (co.m_wait is WaitForSeconds && Time.time + 1e-6f < co.m_resumeAt) continue;
					if (co.m_wait != null && !(co.m_wait is WaitForSeconds) && !Ready(co.m_wait)) continue;
				}
				else if (co.m_yieldFrame == Time.frameCount && co.m_yieldPhase == Phase.EndOfFrame) continue;
				Step(co);
			}
		}

		static readonly Dictionary<Type, PropertyInfo> s_isDone = new Dictionary<Type, PropertyInfo>();

		// Whether an awaited object (AsyncOperation, WWW, ...) is ready: its isDone, if it has one
		static bool Ready(object wait)
		{
			Type t = wait.GetType();
			PropertyInfo p;
			if (!s_isDone.TryGetValue(t, out p))
			{
				p = t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
				if (p != null && p.PropertyType != typeof(bool)) p = null;
				s_isDone[t] = p;
			}
			return p == null || (bool)p.GetValue(wait);
		}

		// ---- invokes ----

		internal sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeat;
			public bool cancelled;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			s_invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + Math.Max(0f, delay), repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_invokes)
			{
				if (e.owner == owner && (method == null || e.method == method)) e.cancelled = true;
			}
			s_invokes.RemoveAll(e => e.cancelled);
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (e.cancelled) continue;
				if (e.owner.m_destroyed) { e.cancelled = true; continue; }
				if (Time.time + 1e-6f < e.time) continue;
				if (e.repeat > 0f) e.time += e.repeat;
				else e.cancelled = true;
				MethodInfo m = Find(e.owner.GetType(), e.method, 0);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
					e.cancelled = true;
					continue;
				}
				Invoke(e.owner, m, null);
			}
			s_invokes.RemoveAll(e => e.cancelled);
		}
	}
}
