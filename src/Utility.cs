using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Helpers shared by the screens and the track builders: finding and clearing child objects by name,
/// putting loaded materials back on the running shaders, sizes and the device language.
/// </summary>
public static class Utility
{
	public enum FIND_CHILD_OBJECT_OPTION
	{
		EQUAL,
		CONTAIN,
		PREFIX,
		POSTFIX,
	}

	static bool NameMatches(string name, string key, FIND_CHILD_OBJECT_OPTION option)
	{
		if (name == null || key == null)
			return false;
		switch (option)
		{
			case FIND_CHILD_OBJECT_OPTION.CONTAIN: return name.Contains(key);
			case FIND_CHILD_OBJECT_OPTION.PREFIX: return name.StartsWith(key, StringComparison.Ordinal);
			case FIND_CHILD_OBJECT_OPTION.POSTFIX: return name.EndsWith(key, StringComparison.Ordinal);
			default: return name == key;
		}
	}

	static void CollectChildren(Transform parent, string key, FIND_CHILD_OBJECT_OPTION option, List<GameObject> found, bool firstOnly)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (NameMatches(child.name, key, option))
			{
				found.Add(child.gameObject);
				if (firstOnly)
					return;
			}
			CollectChildren(child, key, option, found, firstOnly);
			if (firstOnly && found.Count > 0)
				return;
		}
	}

	/// <summary>The first object under root (depth first, root itself not included) whose name matches, or null.</summary>
	public static GameObject FindChildObjectByName(GameObject root, string name, FIND_CHILD_OBJECT_OPTION option = FIND_CHILD_OBJECT_OPTION.EQUAL)
	{
		if (root == null)
			return null;
		List<GameObject> found = new List<GameObject>();
		CollectChildren(root.transform, name, option, found, true);
		return found.Count > 0 ? found[0] : null;
	}

	/// <summary>Every object under root whose name matches, depth first.</summary>
	public static GameObject[] FindChildObjectsByName(GameObject root, string name, FIND_CHILD_OBJECT_OPTION option = FIND_CHILD_OBJECT_OPTION.EQUAL)
	{
		List<GameObject> found = new List<GameObject>();
		if (root != null)
			CollectChildren(root.transform, name, option, found, false);
		return found.ToArray();
	}

	/// <summary>
	/// Destroys at once the direct children of parent, only those whose name starts with prefix when
	/// one is given, so a builder can put new ones of the same names in their place right away.
	/// </summary>
	public static void DestroyChildren(GameObject parent, string prefix = null)
	{
		if (parent == null)
			return;
		Transform t = parent.transform;
		for (int i = t.childCount - 1; i >= 0; i--)
		{
			GameObject child = t.GetChild(i).gameObject;
			if (string.IsNullOrEmpty(prefix) || child.name.StartsWith(prefix, StringComparison.Ordinal))
				UnityEngine.Object.DestroyImmediate(child);
		}
	}

	public static T GetComponentInChildrenIncludeInactive<T>(GameObject go)
	{
		if (go == null)
			return default(T);
		T[] all = go.GetComponentsInChildren<T>(true);
		return all.Length > 0 ? all[0] : default(T);
	}

	/// <summary>
	/// Materials loaded from a bundle carry a copy of their shader; this points them at the running
	/// shader of the same name.
	/// </summary>
	public static void ReassignShader(Material material)
	{
		if (material == null || material.shader == null)
			return;
		Shader shader = Shader.Find(material.shader.name);
		if (shader != null)
			material.shader = shader;
	}

	public static void ReassignShader(GameObject go)
	{
		if (go == null)
			return;
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material m in r.materials)
				ReassignShader(m);
		}
	}

	/// <summary>The same for a prefab: its shared materials, so that no instance copies are made.</summary>
	public static void ReassignShaderUseSharedMaterial(GameObject go)
	{
		if (go == null)
			return;
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material m in r.sharedMaterials)
				ReassignShader(m);
		}
	}

	/// <summary>A byte count as a short text: "512 B", "1.5 KB", "12.3 MB", "1.02 GB".</summary>
	public static string GetFileSize(double bytes)
	{
		string[] units = { "B", "KB", "MB", "GB", "TB" };
		int unit = 0;
		while (bytes >= 1024.0 && unit < units.Length - 1)
		{
			bytes /= 1024.0;
			unit++;
		}
		if (unit == 0)
			return ((long)bytes).ToString(CultureInfo.InvariantCulture) + " " + units[unit];
		string format = bytes >= 100.0 ? "0" : (bytes >= 10.0 ? "0.0" : "0.00");
		return bytes.ToString(format, CultureInfo.InvariantCulture) + " " + units[unit];
	}

	/// <summary>The language of the device, from the user interface culture of the process.</summary>
	public static SystemLanguage GetApplicationSystemLanguage()
	{
		switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
		{
			case "ko": return SystemLanguage.Korean;
			case "ja": return SystemLanguage.Japanese;
			case "zh": return SystemLanguage.Chinese;
			case "en": return SystemLanguage.English;
			default: return SystemLanguage.Unknown;
		}
	}

	static float Cross(Vector2 a, Vector2 b)
	{
		return a.x * b.y - a.y * b.x;
	}

	/// <summary>
	/// Where p lies inside the ground quad p0 p1 p2 p3 (corners in turn, on the x-z plane), by inverse
	/// bilinear interpolation: x runs 0..1 from the edge p0-p1 to the edge p3-p2, y from the edge
	/// p0-p3 to the edge p1-p2.
	/// </summary>
	public static Vector2 InterpolateQuadrilateralUV(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p)
	{
		Vector2 a = new Vector2(p0.x, p0.z);
		Vector2 e = new Vector2(p1.x, p1.z) - a;
		Vector2 f = new Vector2(p3.x, p3.z) - a;
		Vector2 g = a - new Vector2(p1.x, p1.z) + new Vector2(p2.x, p2.z) - new Vector2(p3.x, p3.z);
		Vector2 h = new Vector2(p.x, p.z) - a;

		// p = a + e*u + f*v + g*u*v, solved for v first.
		float k2 = Cross(g, f);
		float k1 = Cross(e, f) + Cross(h, g);
		float k0 = Cross(h, e);

		float v;
		if (Mathf.Abs(k2) < 1e-6f)
		{
			v = Mathf.Abs(k1) < 1e-12f ? 0f : -k0 / k1;
		}
		else
		{
			float w = k1 * k1 - 4f * k0 * k2;
			w = w < 0f ? 0f : Mathf.Sqrt(w);
			float v1 = (-k1 - w) / (2f * k2);
			float v2 = (-k1 + w) / (2f * k2);
			v = (v1 >= -0.001f && v1 <= 1.001f) ? v1 : v2;
		}

		// u from the component where the edge runs furthest, to keep the division sound.
		Vector2 d = e + g * v;
		Vector2 r = h - f * v;
		float u;
		if (Mathf.Abs(d.x) >= Mathf.Abs(d.y))
			u = Mathf.Abs(d.x) < 1e-12f ? 0f : r.x / d.x;
		else
			u = r.y / d.y;

		return new Vector2(v, u);
	}
}
