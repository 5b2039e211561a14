// Stand-in for NGUI: helpers (NGUITools, NGUIMath) and UIGrid, which lays out its children in cells
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>A new empty child of the parent, at its origin, on its layer.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	/// <summary>A copy of the prefab made a child of the parent, at its origin, on its layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>A new sprite of the atlas under the object, drawn above the widgets already there.</summary>
	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		GameObject child = AddChild(go);
		child.name = "Sprite";
		UISprite sprite = child.AddComponent<UISprite>();
		sprite.depth = CalculateNextDepth(go);
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	/// <summary>Adds to the depth of the panels under the object, or of its widgets when it has no panel; 1 for panels, 2 for widgets, 0 for none.</summary>
	public static int AdjustDepth(GameObject go, int adjustment)
	{
		if (go == null) return 0;
		UIPanel panel = go.GetComponent<UIPanel>();
		if (panel != null)
		{
			foreach (UIPanel p in go.GetComponentsInChildren<UIPanel>(true)) p.depth = p.depth + adjustment;
			return 1;
		}
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>(true);
		foreach (UIWidget w in widgets) w.depth = w.depth + adjustment;
		return widgets.Length > 0 ? 2 : 0;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	/// <summary>Takes the object out of its parent at once, then destroys it.</summary>
	public static void Destroy(UnityEngine.Object obj)
	{
		if (obj == null) return;
		if (obj is GameObject go) go.transform.parent = null;
		UnityEngine.Object.Destroy(obj);
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go == null ? null : FindInParents<T>(go.transform);
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		for (Transform t = trans; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>The object's UIRoot, or its topmost parent when there is none.</summary>
	public static GameObject GetRoot(GameObject go)
	{
		if (go == null) return null;
		UIRoot root = FindInParents<UIRoot>(go);
		if (root != null) return root.gameObject;
		Transform t = go.transform;
		while (t.parent != null) t = t.parent;
		return t.gameObject;
	}

	/// <summary>Tells the widgets and panels under the object that it moved, so each looks up its panel again.</summary>
	public static void MarkParentAsChanged(GameObject go)
	{
		if (go == null) return;
		foreach (UIRect r in go.GetComponentsInChildren<UIRect>(true)) r.ParentHasChanged();
	}

	/// <summary>A random integer from min to max, both included.</summary>
	public static int RandomRange(int min, int max)
	{
		if (min == max) return min;
		return UnityEngine.Random.Range(min, max + 1);
	}
}

public static class NGUIMath
{
	/// <summary>Where the pivot sits in a rectangle: x 0 left to 1 right, y 0 bottom to 1 top.</summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	/// <summary>The box around the enabled widgets of the content's active objects, in relativeTo's space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		if (content == null || relativeTo == null) return new Bounds(Vector3.zero, Vector3.zero);
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled || !w.gameObject.activeInHierarchy) continue;
			foreach (Vector3 wc in w.worldCorners)
			{
				Vector3 v = relativeTo.InverseTransformPoint(wc);
				if (!any) { min = v; max = v; any = true; }
				else { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			}
		}
		if (!any) return new Bounds(Vector3.zero, Vector3.zero);
		Bounds b = new Bounds(min, Vector3.zero);
		b.Encapsulate(max);
		return b;
	}
}

/// <summary>Places its (active) children in a grid of cells, in rows or columns.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow) Reposition();
	}

	List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}

	/// <summary>
	/// Lays the children out from the first cell: rows go right and down (columns down and right) with
	/// maxPerLine cells a line (0: one line); the whole block is then moved so that its pivot is at the grid's origin.
	/// </summary>
	public void Reposition()
	{
		repositionNow = false;
		List<Transform> list = GetChildList();
		int x = 0, y = 0, maxX = 0, maxY = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		if (pivot == UIWidget.Pivot.TopLeft || list.Count == 0) return;
		int cols = arrangement == Arrangement.Horizontal ? maxX : maxY;
		int rows = arrangement == Arrangement.Horizontal ? maxY : maxX;
		Vector2 po = NGUIMath.GetPivotOffset(pivot);
		// Cells are centred on their positions, so the block spans from the first to the last cell centre.
		float fx = Mathf.Lerp(0f, cols * cellWidth, po.x);
		float fy = Mathf.Lerp(-rows * cellHeight, 0f, po.y);
		foreach (Transform t in list)
		{
			Vector3 p = t.localPosition;
			t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z);
		}
	}
}
