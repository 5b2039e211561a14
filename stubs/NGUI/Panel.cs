// Stand-in for NGUI: panels and scrolling (UIPanel, UIRoot, UIAnchor, UIScrollView, UIDragScrollView, UIProgressBar, UISlider, SpringPanel, UICenterOnChild)
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Draws the widgets below it; may clip them to a region that scrolling moves.</summary>
public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	readonly List<UIWidget> mRemoved = new List<UIWidget>();

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }

	/// <summary>Centre (x, y) and size (z, w) of the clip region before scrolling, in the panel's space.</summary>
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

	/// <summary>How far scrolling has moved the clip region.</summary>
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

	/// <summary>The clip region with the scroll offset applied.</summary>
	public Vector4 clipRange
	{
		get { return finalClipRegion; }
		set { mClipRange = new Vector4(value.x - mClipOffset.x, value.y - mClipOffset.y, value.z, value.w); }
	}

	/// <summary>The region seen: the clip region moved by the offset, or the screen when nothing is clipped.</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping == UIDrawCall.Clipping.None) return new Vector4(mClipOffset.x, mClipOffset.y, Screen.width, Screen.height);
			return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
		}
	}

	public float width { get { return finalClipRegion.z; } }
	public float height { get { return finalClipRegion.w; } }

	/// <summary>Nothing is drawn here, so rebuilding only forgets widgets taken off the panel.</summary>
	public void Refresh() { mRemoved.Clear(); }
	public void SetDirty() { mRemoved.Clear(); }

	public void RemoveWidget(UIWidget w)
	{
		if (w != null && !mRemoved.Contains(w)) mRemoved.Add(w);
	}

	/// <summary>
	/// The move that brings the rectangle (in the panel's space) inside the region seen, less the soft edge;
	/// a rectangle larger than the region is kept covering it.
	/// </summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		float ox = cr.z * 0.5f, oy = cr.w * 0.5f;
		if (mClipping == UIDrawCall.Clipping.SoftClip) { ox -= mClipSoftness.x; oy -= mClipSoftness.y; }
		Vector2 areaMin = new Vector2(cr.x - ox, cr.y - oy);
		Vector2 areaMax = new Vector2(cr.x + ox, cr.y + oy);
		return new Vector3(Constrain(min.x, max.x, areaMin.x, areaMax.x), Constrain(min.y, max.y, areaMin.y, areaMax.y), 0f);
	}

	static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		float content = max - min, area = areaMax - areaMin;
		if (content > area)
		{
			float diff = content - area;
			areaMin -= diff;
			areaMax += diff;
		}
		if (min < areaMin) return areaMin - min;
		if (max > areaMax) return areaMax - max;
		return 0f;
	}

	/// <summary>Moves the panel's object and its clip region the other way, so the region stays put and the content scrolls.</summary>
	internal void Shift(Vector3 delta)
	{
		transform.localPosition = transform.localPosition + delta;
		mClipOffset = new Vector2(mClipOffset.x - delta.x, mClipOffset.y - delta.y);
	}
}

/// <summary>The top of a UI tree.</summary>
public class UIRoot : MonoBehaviour
{
}

/// <summary>Keeps an object placed against the side of a camera's view or a container; values only.</summary>
public class UIAnchor : MonoBehaviour
{
	[NonSerialized] public Camera uiCamera;
	[NonSerialized] public GameObject container;
}

/// <summary>A bar with a value from 0 to 1.</summary>
public class UIProgressBar : MonoBehaviour
{
	[SerializeField] protected float mValue = 1f;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public static UIProgressBar current;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			UIProgressBar prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	internal void SetSilently(float v) { mValue = Mathf.Clamp01(v); }
}

public class UISlider : UIProgressBar
{
}

/// <summary>Scrolls the panel on the same object by dragging its content.</summary>
public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
	public delegate void OnDragNotification();

	public Movement movement = Movement.Horizontal;
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public bool restrictWithinPanel = true;
	[NonSerialized] public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;
	[NonSerialized] public OnDragNotification onDragFinished;

	UIPanel mPanel;
	bool mPressed;
	bool mDragged;
	bool mUpdatingBars;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	/// <summary>The content's bounds in the panel's space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	protected virtual void Start()
	{
		if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, OnScrollBar);
		if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, OnScrollBar);
	}

	void OnScrollBar()
	{
		if (mUpdatingBars) return;
		SetDragAmount(horizontalScrollBar != null ? horizontalScrollBar.value : 0f, verticalScrollBar != null ? verticalScrollBar.value : 0f, false);
	}

	public void MoveRelative(Vector3 relative)
	{
		if (panel != null) panel.Shift(relative);
		else transform.localPosition = transform.localPosition + relative;
		UpdateScrollbars();
	}

	/// <summary>Puts the content back at its start, the side given by contentPivot.</summary>
	public void ResetPosition()
	{
		Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y, true);
	}

	/// <summary>
	/// Scrolls to a fraction of the range: x from content left (0) to right (1), y from content top (0) to bottom (1).
	/// </summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (panel == null) return;
		Bounds b = bounds;
		Vector4 cr = panel.finalClipRegion;
		float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
		float cx = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
		float cy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
		float dx = movement == Movement.Vertical ? 0f : cx - cr.x;
		float dy = movement == Movement.Horizontal ? 0f : cy - cr.y;
		if (dx != 0f || dy != 0f) panel.Shift(new Vector3(-dx, -dy, 0f));
		if (updateScrollbars) UpdateScrollbars();
	}

	/// <summary>Sets the bars to where the content now is, without scrolling again.</summary>
	public void UpdateScrollbars()
	{
		if (panel == null || (horizontalScrollBar == null && verticalScrollBar == null)) return;
		Bounds b = bounds;
		Vector4 cr = panel.finalClipRegion;
		float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
		mUpdatingBars = true;
		try
		{
			if (horizontalScrollBar != null) horizontalScrollBar.value = Fraction(cr.x, b.min.x + hx, b.max.x - hx);
			if (verticalScrollBar != null) verticalScrollBar.value = Fraction(cr.y, b.max.y - hy, b.min.y + hy);
		}
		finally { mUpdatingBars = false; }
	}

	static float Fraction(float v, float from, float to) { return Mathf.Approximately(from, to) ? 0f : Mathf.Clamp01((v - from) / (to - from)); }

	/// <summary>Moves the content back inside the panel when it was dragged past its ends.</summary>
	public bool RestrictWithinBounds(bool instant)
	{
		if (panel == null) return false;
		Bounds b = bounds;
		Vector3 constraint = panel.CalculateConstrainOffset(b.min, b.max);
		if (movement == Movement.Horizontal) constraint.y = 0f;
		else if (movement == Movement.Vertical) constraint.x = 0f;
		if (constraint.sqrMagnitude <= 0.1f) return false;
		if (instant) MoveRelative(constraint);
		else SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f);
		return true;
	}

	/// <summary>Touch on the content pressed or released (sent on by UIDragScrollView); a release after a drag runs onDragFinished.</summary>
	public void Press(bool pressed)
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		mPressed = pressed;
		if (pressed)
		{
			mDragged = false;
			SpringPanel sp = GetComponent<SpringPanel>();
			if (sp != null) sp.enabled = false;
		}
		else if (mDragged)
		{
			// A release after a drag; a plain tap scrolls nothing.
			mDragged = false;
			if (restrictWithinPanel) RestrictWithinBounds(false);
			if (onDragFinished != null) onDragFinished();
		}
	}

	/// <summary>The pressed content dragged by delta (sent on by UIDragScrollView).</summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled || !mPressed) return;
		Vector3 d = new Vector3(movement == Movement.Vertical ? 0f : delta.x, movement == Movement.Horizontal ? 0f : delta.y, 0f);
		MoveRelative(d);
		mDragged = true;
	}
}

/// <summary>Passes the touches on its object to a scroll view, so its content can be dragged by any cell.</summary>
public class UIDragScrollView : MonoBehaviour
{
	// Found among the parents when not set; not serialized, or the loader would give it a child of its own.
	[NonSerialized] public UIScrollView scrollView;

	void Start()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void OnPress(bool pressed)
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (enabled && scrollView != null) scrollView.Press(pressed);
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && scrollView != null) scrollView.Drag(delta);
	}
}

/// <summary>Springs a panel's object to a target position over the frames, scrolling its clip region with it.</summary>
public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	[NonSerialized] public OnFinished onFinished;

	UIPanel mPanel;

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}

	void Update()
	{
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
		Vector3 before = transform.localPosition;
		// Closes the same share of the gap each second whatever the frame rate.
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
		bool done = (after - target).sqrMagnitude < 0.01f;
		if (done) after = target;
		Vector3 delta = after - before;
		UIScrollView sv = GetComponent<UIScrollView>();
		if (sv != null) sv.MoveRelative(delta);
		else if (mPanel != null) mPanel.Shift(delta);
		else transform.localPosition = after;
		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}
}

/// <summary>Scrolls its panel so that one of this object's children sits in the middle of the region seen.</summary>
public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	public float springStrength = 8f;
	[NonSerialized] public OnCenterCallback onCenter;
	[NonSerialized] public SpringPanel.OnFinished onFinished;

	GameObject mCenteredObject;
	UIScrollView mScrollView;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable()
	{
		if (mScrollView == null) mScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (mScrollView != null)
		{
			mScrollView.onDragFinished -= OnDragFinished;
			mScrollView.onDragFinished += OnDragFinished;
		}
	}

	void OnDisable()
	{
		if (mScrollView != null) mScrollView.onDragFinished -= OnDragFinished;
	}

	void Start() { Recenter(); }

	void OnDragFinished() { if (enabled) Recenter(); }

	/// <summary>Centres on the active child nearest to the middle of the panel.</summary>
	public void Recenter()
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel == null) return;
		Vector4 cr = panel.finalClipRegion;
		Transform pt = panel.transform;
		Transform closest = null;
		float best = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeInHierarchy) continue;
			Vector3 p = pt.InverseTransformPoint(t.position);
			float d = new Vector2(p.x - cr.x, p.y - cr.y).sqrMagnitude;
			if (d < best) { best = d; closest = t; }
		}
		if (closest != null) CenterOn(closest, true);
	}

	public void CenterOn(Transform target) { CenterOn(target, true); }

	/// <summary>Moves the panel so the target is in the middle: springing there when smooth, at once otherwise.</summary>
	public void CenterOn(Transform target, bool smooth)
	{
		UIPanel panel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (panel == null || target == null) return;
		if (mScrollView == null) mScrollView = panel.GetComponent<UIScrollView>();
		Vector4 cr = panel.finalClipRegion;
		Transform pt = panel.transform;
		Vector3 p = pt.InverseTransformPoint(target.position);
		Vector3 offset = new Vector3(p.x - cr.x, p.y - cr.y, 0f);
		if (mScrollView != null)
		{
			if (mScrollView.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
			else if (mScrollView.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
		}
		mCenteredObject = target.gameObject;
		if (smooth)
		{
			SpringPanel.Begin(panel.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
		}
		else
		{
			SpringPanel sp = panel.GetComponent<SpringPanel>();
			if (sp != null) sp.enabled = false;
			if (mScrollView != null) mScrollView.MoveRelative(-offset);
			else panel.Shift(-offset);
			if (onFinished != null) onFinished();
		}
		if (onCenter != null) onCenter(mCenteredObject);
	}
}
