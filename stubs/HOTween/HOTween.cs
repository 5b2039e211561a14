// Stand-in for HOTween (Holoville.HOTween): tweens the named fields and properties of any object over time, advanced each frame by a runner object, and calls the OnUpdate/OnComplete callbacks.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		EaseInOutSine,
		EaseOutSine,
		EaseInBack,
		EaseOutBack,
	}

	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}

	/// <summary>What to tween: the properties with their end values, the easing, the delay and the callbacks.</summary>
	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal EaseType ease = EaseType.EaseOutSine;
		internal float delay;
		internal TweenDelegate.TweenCallback onUpdate;
		internal TweenDelegate.TweenCallback onComplete;

		/// <summary>A field or property of the target and its end value (a Vector3 of Euler angles for a rotation).</summary>
		public TweenParms Prop(string propertyName, object endValue)
		{
			props.Add(new KeyValuePair<string, object>(propertyName, endValue));
			return this;
		}

		public TweenParms Ease(EaseType easeType)
		{
			ease = easeType;
			return this;
		}

		public TweenParms Delay(float seconds)
		{
			delay = seconds;
			return this;
		}

		public TweenParms OnUpdate(TweenDelegate.TweenCallback callback)
		{
			onUpdate = callback;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback callback)
		{
			onComplete = callback;
			return this;
		}
	}

	public class Tweener
	{
		internal readonly object target;
		readonly float duration;
		readonly TweenParms parms;
		readonly List<PropTween> props = new List<PropTween>();
		float elapsed;
		bool started;
		internal bool finished;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = duration;
			this.parms = parms;
		}

		/// <summary>Moves the tween on by dt seconds; true while it still runs.</summary>
		internal bool Advance(float dt)
		{
			UnityEngine.Object unityTarget = target as UnityEngine.Object;
			if (finished || (!ReferenceEquals(unityTarget, null) && unityTarget == null))
				return false;
			elapsed += dt;
			if (elapsed < parms.delay)
				return true;
			if (!started)
			{
				// The start values are read when the delay is over, as later tweens on the same property follow earlier ones.
				started = true;
				foreach (KeyValuePair<string, object> prop in parms.props)
				{
					PropTween p = PropTween.Create(target, prop.Key, prop.Value);
					if (p != null)
						props.Add(p);
				}
			}
			float t = duration <= 0f ? 1f : Mathf.Clamp01((elapsed - parms.delay) / duration);
			float eased = Eased(parms.ease, t);
			foreach (PropTween p in props)
				p.Set(eased);
			if (parms.onUpdate != null)
				parms.onUpdate();
			if (t >= 1f)
			{
				finished = true;
				if (parms.onComplete != null)
					parms.onComplete();
				return false;
			}
			return true;
		}

		static float Eased(EaseType ease, float t)
		{
			const float back = 1.70158f;
			switch (ease)
			{
				case EaseType.EaseInOutSine: return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
				case EaseType.EaseInBack: return t * t * ((back + 1f) * t - back);
				case EaseType.EaseOutBack: t -= 1f; return t * t * ((back + 1f) * t + back) + 1f;
				default: return Mathf.Sin(t * Mathf.PI * 0.5f);
			}
		}
	}

	/// <summary>One field or property of the target going from its start value to its end value.</summary>
	class PropTween
	{
		object target;
		PropertyInfo property;
		FieldInfo field;
		object from;
		object to;

		internal static PropTween Create(object target, string name, object endValue)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			PropTween p = new PropTween();
			p.target = target;
			p.to = endValue;
			p.property = target.GetType().GetProperty(name, flags);
			if (p.property == null)
				p.field = target.GetType().GetField(name, flags);
			if (p.property == null && p.field == null)
				return null;
			p.from = p.property != null ? p.property.GetValue(target) : p.field.GetValue(target);
			return p;
		}

		internal void Set(float t)
		{
			object value = null;
			if (from is float)
				value = (float)from + (Convert.ToSingle(to) - (float)from) * t;
			else if (from is Vector3 && to is Vector3)
				value = (Vector3)from + ((Vector3)to - (Vector3)from) * t;
			else if (from is Quaternion)
			{
				// The end value is Euler angles; each angle turns the short way round.
				Vector3 a = ((Quaternion)from).eulerAngles;
				Vector3 b = to is Quaternion ? ((Quaternion)to).eulerAngles : (Vector3)to;
				value = Quaternion.Euler(a.x + DeltaAngle(a.x, b.x) * t, a.y + DeltaAngle(a.y, b.y) * t, a.z + DeltaAngle(a.z, b.z) * t);
			}
			if (value == null)
				return;
			if (property != null)
				property.SetValue(target, value);
			else
				field.SetValue(target, value);
		}

		/// <summary>The turn from angle a to angle b the short way, in -180..180 degrees.</summary>
		static float DeltaAngle(float a, float b)
		{
			float d = (b - a) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}
	}

	public class HOTween
	{
		static readonly List<Tweener> tweens = new List<Tweener>();
		static HOTweenRunner runner;
		static bool permanent;

		/// <summary>Makes the runner object now; a permanent one outlives scene loads.</summary>
		public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverloading)
		{
			permanent = permanentInstance;
			EnsureRunner();
		}

		/// <summary>Tweens the target's named fields and properties to the given values over duration seconds.</summary>
		public static Tweener To(object target, float duration, TweenParms parms)
		{
			Tweener tweener = new Tweener(target, duration, parms);
			tweens.Add(tweener);
			EnsureRunner();
			return tweener;
		}

		/// <summary>Stops every tween of the target where it is; returns how many were stopped.</summary>
		public static int Kill(object target)
		{
			int killed = 0;
			foreach (Tweener tweener in tweens)
			{
				if (!tweener.finished && Equals(tweener.target, target))
				{
					tweener.finished = true;
					killed++;
				}
			}
			tweens.RemoveAll(t => t.finished);
			return killed;
		}

		static void EnsureRunner()
		{
			if (runner != null)
				return;
			GameObject go = new GameObject("HOTween");
			runner = go.AddComponent<HOTweenRunner>();
			if (permanent)
				UnityEngine.Object.DontDestroyOnLoad(go);
		}

		internal static void Update(float dt)
		{
			foreach (Tweener tweener in tweens.ToArray())
			{
				if (!tweener.Advance(dt))
					tweener.finished = true;
			}
			tweens.RemoveAll(t => t.finished);
		}
	}

	/// <summary>The object whose frames move the tweens on.</summary>
	public class HOTweenRunner : MonoBehaviour
	{
		void Update()
		{
			HOTween.Update(Time.deltaTime);
		}
	}
}
