// Stand-in for NGUI: tweens (UITweener, TweenAlpha, TweenPosition, TweenScale, TweenColor) that advance each frame, and UISpriteAnimation
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Moves a value from 'from' to 'to' over 'duration' seconds, one step each frame, then runs onFinished.</summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	/// <summary>Once: to the end and stop. Loop: again from the start. PingPong: back and forth. PingPongOnce: there and back, then stop.</summary>
	public enum Style { Once, Loop, PingPong, PingPongOnce }

	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve;
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	float mDirection = 1f;
	float mDelayLeft = -1f;
	bool mTurned;

	protected virtual void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		if (mDelayLeft < 0f) mDelayLeft = delay;
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}

		float step = duration > 0f ? delta / duration : 1000f;
		mFactor += step * mDirection;
		bool finished = false;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor += Mathf.Ceil(-mFactor);
		}
		else if (style == Style.PingPong || style == Style.PingPongOnce)
		{
			if (mFactor > 1f || mFactor < 0f)
			{
				mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
				mFactor = Mathf.Clamp01(mFactor);
				mDirection = -mDirection;
				if (style == Style.PingPongOnce)
				{
					// The second turn is the return to where it began.
					if (mTurned) { mFactor = mDirection > 0f ? 0f : 1f; finished = true; }
					mTurned = !mTurned;
				}
			}
		}
		else if (mFactor >= 1f || mFactor <= 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			finished = true;
		}

		Sample(mFactor, finished);

		if (finished)
		{
			enabled = false;
			UITweener before = current;
			current = this;
			try { EventDelegate.Execute(onFinished); }
			finally { current = before; }
		}
	}

	/// <summary>Applies the value at the factor, shaped by the method and the curve.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val)); break;
			case Method.EaseOut: val = Mathf.Sin(0.5f * Mathf.PI * val); break;
			case Method.EaseInOut: val = 0.5f - 0.5f * Mathf.Cos(Mathf.PI * val); break;
		}
		if (animationCurve != null && animationCurve.length > 1) val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Plays on from where it is, forward (to 'to') or back (to 'from').</summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		mTurned = false;
		enabled = true;
	}

	public void Play() { Play(true); }
	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>Plays from its start in that direction: from 'from' when forward, from 'to' when not.</summary>
	public void PlayCustom(bool playForward)
	{
		mDirection = playForward ? 1f : -1f;
		ResetToBeginning();
		enabled = true;
	}

	/// <summary>Back to the start of the current direction, waiting the delay again.</summary>
	public void ResetToBeginning()
	{
		mDelayLeft = -1f;
		mTurned = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Adds (or reuses) the tween on the object and starts it from the beginning, forward, once.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mDelayLeft = -1f;
		comp.mTurned = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.style = Style.Once;
		comp.animationCurve = null;
		comp.enabled = true;
		return comp;
	}

	/// <summary>A zero duration applies the end value at once, as the tween would on its last frame.</summary>
	protected void FinishIfInstant()
	{
		if (duration > 0f) return;
		mFactor = 1f;
		Sample(1f, true);
		enabled = false;
	}
}

/// <summary>Tweens the alpha of the widget or panel on its object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;

	public float value
	{
		get { if (mRect == null) mRect = GetComponent<UIRect>(); return mRect != null ? mRect.alpha : 1f; }
		set { if (mRect == null) mRect = GetComponent<UIRect>(); if (mRect != null) mRect.alpha = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		comp.FinishIfInstant();
		return comp;
	}
}

/// <summary>Tweens the local position of its object.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		comp.FinishIfInstant();
		return comp;
	}
}

/// <summary>Tweens the local scale of its object.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		comp.FinishIfInstant();
		return comp;
	}
}

/// <summary>Tweens the colour of the widget on its object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;

	public Color value
	{
		get { if (mWidget == null) mWidget = GetComponent<UIWidget>(); return mWidget != null ? mWidget.color : Color.white; }
		set { if (mWidget == null) mWidget = GetComponent<UIWidget>(); if (mWidget != null) mWidget.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		comp.FinishIfInstant();
		return comp;
	}
}

/// <summary>Shows the atlas sprites whose names start with namePrefix one after the other on the sprite of its object.</summary>
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] protected int mFPS = 30;
	[SerializeField] protected string mPrefix = "";
	[SerializeField] protected bool mLoop = true;

	UISprite mSprite;
	readonly List<string> mFrames = new List<string>();
	float mDelta;
	int mIndex;
	bool mActive = true;

	void Start() { RebuildSpriteList(); }

	void Update()
	{
		if (!mActive || mFrames.Count < 2 || mFPS <= 0) return;
		mDelta += Time.deltaTime;
		float rate = 1f / mFPS;
		while (mDelta >= rate && mActive)
		{
			mDelta -= rate;
			if (++mIndex >= mFrames.Count)
			{
				mIndex = 0;
				mActive = mLoop;
			}
			if (mActive) mSprite.spriteName = mFrames[mIndex];
		}
	}

	public void RebuildSpriteList()
	{
		if (mSprite == null) mSprite = GetComponent<UISprite>();
		mFrames.Clear();
		if (mSprite != null && mSprite.atlas != null)
			foreach (string name in mSprite.atlas.GetListOfSprites(null))
				if (string.IsNullOrEmpty(mPrefix) || name.StartsWith(mPrefix, StringComparison.Ordinal)) mFrames.Add(name);
	}

	/// <summary>Plays again from the first frame.</summary>
	public void Reset()
	{
		mActive = true;
		mIndex = 0;
		mDelta = 0f;
		if (mSprite == null || mFrames.Count == 0) RebuildSpriteList();
		if (mSprite != null && mFrames.Count > 0) mSprite.spriteName = mFrames[0];
	}
}
