// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (coroutines, invokes) and the yield instructions
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Life-cycle methods (Awake, OnEnable, Start, Update, ...) are found by name and called by Engine
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_onEnabled, m_startQueued;

		// Runs the routine at once up to its first yield, then each frame as its yields ask
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutine(routine, null);
		}

		Coroutine StartCoroutine(IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_destroyed) return null;
			if (m_gameObject == null || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = null;
			foreach (MethodInfo c in Engine.Methods(GetType(), methodName))
			{
				if (typeof(IEnumerator).IsAssignableFrom(c.ReturnType) && c.GetParameters().Length == (value == null ? 0 : 1)) { m = c; break; }
			}
			if (m == null)
			{
				foreach (MethodInfo c in Engine.Methods(GetType(), methodName))
				{
					if (typeof(IEnumerator).IsAssignableFrom(c.ReturnType)) { m = c; break; }
				}
			}
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			var routine = (IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
			return StartCoroutine(routine, methodName);
		}

		// Stops the coroutines started by this method name
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, co => co.m_methodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { if (routine != null) Engine.StopCoroutines(this, co => co.m_root == routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutines(this, co => co == routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			// Unlike Unity, which throws for a negative rate or one above zero up to 0.00001 and
			// runs a rate of exactly zero once like Invoke, this stub throws for zero and any
			// negative rate and accepts every positive rate, however small.
			if (repeatRate <= 0f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F)");
			Engine.AddInvoke(this, methodName, time, repeatRate);
		}
		public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		internal readonly string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal object m_wait;
		internal Engine.Phase m_waitKind;
		internal int m_yieldFrame;
		internal Engine.Phase m_yieldPhase;
		internal float m_resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_owner = owner;
			m_root = routine;
			m_methodName = methodName;
			m_stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}
}
