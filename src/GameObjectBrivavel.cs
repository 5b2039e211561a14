using UnityEngine;

/// <summary>
/// Makes copies of objects. A shared copy keeps the original's meshes and materials instead of
/// copies of them.
/// </summary>
public static class GameObjectBrivavel
{
	public static Object Instantiate(Object original)
	{
		return Object.Instantiate(original);
	}

	public static Object InstantiateShared(this Object original)
	{
		return Object.Instantiate(original);
	}
}
