using System.IO;
using UnityEngine;

/// <summary>Where the static data files live, and how scripts are compared when looked up.</summary>
public static class XMLDataLoader
{
	public enum SCRIPT_COMPARE_TYPE
	{
		ID_NAME,
		ID_NAME_FAMILIARITY,
	}

	/// <summary>The path of a data file in the app's persistent data folder.</summary>
	public static string GetFileName(string name)
	{
		return Path.Combine(Application.persistentDataPath, name);
	}
}
