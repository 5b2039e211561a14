// Stand-in for iTween: each tween is a component on the object it moves, advanced by that object's frames; it scales, moves, punches, shakes and colours the object and sends its "oncomplete" message at the end.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		spring,
		easeInSine,
		easeInOutQuad,
		easeInElastic,
		easeInOutBounce,
	}

	enum Kind { Scale, Move, MoveBy, Color, PunchRotation, ShakePosition }

	Kind kind;
	Hashtable args;
	float time = 1f;
	float delay;
	float elapsed;
	EaseType ease = EaseType.linear;
	string loop = "none";
	bool isLocal;
	bool ignoreTimeScale;
	bool paused;
	bool started;
	bool stopped;
	bool reverse;
	float lastRealtime = -1f;
	// Start and end of the tween: scale, position or Euler amount; a move follows the path through all points.
	Vector3 from;
	Vector3 to;
	Vector3[] points;
	Quaternion startRotation;
	string colorName = "_Color";
	Color fromColor;
	Color toColor;

	/// <summary>Key/value pairs as the tween calls take them.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	/// <summary>Scales the object (its local scale) to "scale" or to "x"/"y"/"z".</summary>
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args); }

	/// <summary>Moves the object to "position" or "x"/"y"/"z", or along "path"; world space unless "islocal".</summary>
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args); }

	/// <summary>Moves the object by "amount" (or "x"/"y"/"z").</summary>
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, Kind.MoveBy, args); }

	/// <summary>Changes the colour named "NamedColorValue" (default "_Color") of the object's material to "color".</summary>
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, Kind.Color, args); }

	/// <summary>Swings the rotation by the Euler "x"/"y"/"z" amounts in dying swings back to where it was.</summary>
	public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, Kind.PunchRotation, args); }

	/// <summary>Shakes the position by up to "x"/"y"/"z", less and less, back to where it was.</summary>
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Kind.ShakePosition, args); }

	/// <summary>Stops every tween of the object where it is.</summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.Finish(false);
	}

	public static void Pause(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.paused = true;
	}

	public static void Resume(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			tween.paused = false;
	}

	/// <summary>Moves current toward target (callers pass float or double targets), covering the part speed * deltaTime (at most all) of the way this frame.</summary>
	public static float FloatUpdate(float current, double target, float speed)
	{
		return current + ((float)target - current) * Mathf.Clamp01(speed * Time.deltaTime);
	}

	static void Launch(GameObject target, Kind kind, Hashtable args)
	{
		if (target == null)
			return;
		// A new tween of a kind replaces the running one of that kind.
		foreach (iTween running in target.GetComponents<iTween>())
		{
			if (running.kind == kind && !running.stopped)
				running.Finish(false);
		}
		Hashtable lower = new Hashtable();
		foreach (DictionaryEntry e in args)
			lower[e.Key.ToString().ToLowerInvariant()] = e.Value;
		iTween tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = lower;
		if (lower.ContainsKey("time")) tween.time = Convert.ToSingle(lower["time"]);
		if (lower.ContainsKey("delay")) tween.delay = Convert.ToSingle(lower["delay"]);
		if (lower.ContainsKey("easetype")) tween.ease = lower["easetype"] is EaseType ? (EaseType)lower["easetype"] : (EaseType)Enum.Parse(typeof(EaseType), lower["easetype"].ToString(), true);
		if (lower.ContainsKey("looptype")) tween.loop = lower["looptype"].ToString().ToLowerInvariant();
		if (lower.ContainsKey("islocal")) tween.isLocal = (bool)lower["islocal"];
		if (lower.ContainsKey("ignoretimescale")) tween.ignoreTimeScale = (bool)lower["ignoretimescale"];
		if (lower.ContainsKey("namedcolorvalue")) tween.colorName = lower["namedcolorvalue"].ToString();
		if (kind == Kind.Scale)
			tween.isLocal = true;
	}

	void Update()
	{
		if (stopped || paused)
			return;
		// Ignoring the time scale, the clock is the real time between frames.
		float now = Time.realtimeSinceStartup;
		elapsed += !ignoreTimeScale ? Time.deltaTime : lastRealtime < 0f ? 0f : now - lastRealtime;
		lastRealtime = now;
		if (elapsed < delay)
			return;
		if (!started)
			Begin();
		float t = time <= 0f ? 1f : Mathf.Clamp01((elapsed - delay) / time);
		Apply(Ease(reverse ? 1f - t : t));
		if (t < 1f)
			return;
		if (loop == "loop" || loop == "pingpong")
		{
			elapsed = delay;
			if (loop == "pingpong")
				reverse = !reverse;
			return;
		}
		Finish(true);
	}

	void Begin()
	{
		started = true;
		Transform tr = transform;
		switch (kind)
		{
			case Kind.Scale:
				from = tr.localScale;
				to = Axes(from, "scale");
				break;
			case Kind.Move:
				from = isLocal ? tr.localPosition : tr.position;
				to = Axes(from, "position");
				List<Vector3> path = new List<Vector3>();
				path.Add(from);
				if (args["path"] is Vector3[])
					path.AddRange((Vector3[])args["path"]);
				else
					path.Add(to);
				points = path.ToArray();
				break;
			case Kind.MoveBy:
				from = isLocal ? tr.localPosition : tr.position;
				to = from + (args.ContainsKey("amount") ? (Vector3)args["amount"] : Axes(Vector3.zero, null));
				points = new Vector3[] { from, to };
				break;
			case Kind.PunchRotation:
				startRotation = isLocal ? tr.localRotation : tr.rotation;
				to = args.ContainsKey("amount") ? (Vector3)args["amount"] : Axes(Vector3.zero, null);
				break;
			case Kind.ShakePosition:
				from = isLocal ? tr.localPosition : tr.position;
				to = args.ContainsKey("amount") ? (Vector3)args["amount"] : Axes(Vector3.zero, null);
				break;
			case Kind.Color:
				Material material = Material();
				fromColor = material != null ? material.GetColor(colorName) : Color.white;
				toColor = args.ContainsKey("color") ? (Color)args["color"] : fromColor;
				break;
		}
	}

	/// <summary>The vector under key, or start with its "x"/"y"/"z" replaced by those given.</summary>
	Vector3 Axes(Vector3 start, string key)
	{
		if (key != null && args[key] is Vector3)
			return (Vector3)args[key];
		Vector3 v = start;
		if (args.ContainsKey("x")) v.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) v.y = Convert.ToSingle(args["y"]);
		if (args.ContainsKey("z")) v.z = Convert.ToSingle(args["z"]);
		return v;
	}

	void Apply(float e)
	{
		Transform tr = transform;
		switch (kind)
		{
			case Kind.Scale:
				tr.localScale = from + (to - from) * e;
				break;
			case Kind.Move:
			case Kind.MoveBy:
				SetPosition(tr, OnPath(e));
				break;
			case Kind.PunchRotation:
				// Dying swings: two and a half periods, shrinking to nothing at the end.
				float swing = Mathf.Sin(e * Mathf.PI * 5f) * (1f - e);
				Quaternion r = startRotation * Quaternion.Euler(to * swing);
				if (isLocal) tr.localRotation = r; else tr.rotation = r;
				break;
			case Kind.ShakePosition:
				float left = 1f - e;
				Vector3 shake = e >= 1f ? Vector3.zero : new Vector3(to.x * UnityEngine.Random.Range(-1f, 1f), to.y * UnityEngine.Random.Range(-1f, 1f), to.z * UnityEngine.Random.Range(-1f, 1f)) * left;
				SetPosition(tr, from + shake);
				break;
			case Kind.Color:
				Material material = Material();
				if (material != null)
					material.SetColor(colorName, Color.Lerp(fromColor, toColor, e));
				break;
		}
	}

	void SetPosition(Transform tr, Vector3 p)
	{
		if (isLocal) tr.localPosition = p; else tr.position = p;
	}

	/// <summary>The point the part e of the way along the path, by length.</summary>
	Vector3 OnPath(float e)
	{
		if (points.Length == 2)
			return points[0] + (points[1] - points[0]) * e;
		if (e <= 0f)
			return points[0];
		float total = 0f;
		for (int i = 1; i < points.Length; i++)
			total += Vector3.Distance(points[i - 1], points[i]);
		float want = total * e;
		for (int i = 1; i < points.Length; i++)
		{
			float d = Vector3.Distance(points[i - 1], points[i]);
			if (want <= d && d > 0f)
				return Vector3.Lerp(points[i - 1], points[i], want / d);
			want -= d;
		}
		return points[points.Length - 1];
	}

	Material Material()
	{
		Renderer renderer = GetComponent<Renderer>();
		return renderer == null ? null : renderer.material;
	}

	float Ease(float t)
	{
		switch (ease)
		{
			case EaseType.spring:
				return 1f - Mathf.Cos(t * 4.5f * Mathf.PI) * (float)Math.Exp(-6f * t);
			case EaseType.easeInSine:
				return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case EaseType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInElastic:
				if (t <= 0f || t >= 1f)
					return t;
				return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
			case EaseType.easeInOutBounce:
				return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) * 0.5f : (1f + BounceOut(2f * t - 1f)) * 0.5f;
			default:
				return t;
		}
	}

	static float BounceOut(float t)
	{
		const float k = 7.5625f;
		if (t < 1f / 2.75f) return k * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return k * t * t + 0.984375f;
	}

	/// <summary>Ends the tween; a finished one sends "oncomplete" (with "oncompleteparams") to "oncompletetarget" or to its own object.</summary>
	void Finish(bool completed)
	{
		if (stopped)
			return;
		stopped = true;
		Destroy(this);
		if (!completed || !args.ContainsKey("oncomplete"))
			return;
		GameObject receiver = args["oncompletetarget"] as GameObject;
		if (receiver == null)
			receiver = gameObject;
		receiver.SendMessage(args["oncomplete"].ToString(), args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}
}
