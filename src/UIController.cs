using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds the named parts of a view once and hands them out by name: LoadUI collects transforms by
/// child name (or every component of a type), GetUI returns the part or one of its components.
/// </summary>
public class UIController
{
	private bool includeInactive;
	private Dictionary<string, List<Transform>> uiTable = new Dictionary<string, List<Transform>>();

	public UIController(bool _includeInactive)
	{
		includeInactive = _includeInactive;
	}

	/// <summary>
	/// Registers the first child (at any depth, the root included) carrying each name.
	/// </summary>
	public void LoadUI(GameObject root, params string[] names)
	{
		if (root == null || names == null)
			return;

		Transform[] all = root.GetComponentsInChildren<Transform>(includeInactive);
		foreach (string name in names)
		{
			if (string.IsNullOrEmpty(name))
				continue;

			foreach (Transform t in all)
			{
				if (t.name == name)
				{
					Add(name, t);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Registers every component of type T under the root by its object's name.
	/// </summary>
	public void LoadUI<T>(GameObject root) where T : Component
	{
		if (root == null)
			return;

		foreach (T component in root.GetComponentsInChildren<T>(includeInactive))
			Add(component.name, component.transform);
	}

	private void Add(string name, Transform t)
	{
		List<Transform> list;
		if (!uiTable.TryGetValue(name, out list))
		{
			list = new List<Transform>();
			uiTable[name] = list;
		}
		if (!list.Contains(t))
			list.Add(t);
	}

	/// <summary>
	/// The first part registered under the name, or null.
	/// </summary>
	public Transform GetUI(string name)
	{
		List<Transform> list;
		return uiTable.TryGetValue(name, out list) && list.Count > 0 ? list[0] : null;
	}

	/// <summary>
	/// The first T found on the parts registered under the name, or null.
	/// </summary>
	public T GetUI<T>(string name) where T : Component
	{
		List<Transform> list;
		if (!uiTable.TryGetValue(name, out list))
			return null;

		foreach (Transform t in list)
		{
			T component = t.GetComponent<T>();
			if (component != null)
				return component;
		}
		return null;
	}

	public void Destroy()
	{
		uiTable.Clear();
	}
}
