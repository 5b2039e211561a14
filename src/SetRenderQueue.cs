using UnityEngine;

/// <summary>
/// Draws this object's renderers in the given render queue (e.g. 4000, over the transparent UI).
/// </summary>
public class SetRenderQueue : MonoBehaviour
{
	public int renderQueue = 3000;

	void Start()
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material m in r.materials)
			{
				if (m != null)
					m.renderQueue = renderQueue;
			}
		}
	}
}
