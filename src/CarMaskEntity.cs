using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts a car into the motion blur mask: a copy of each of its meshes on the "CarMask" layer,
/// which only the mask camera of MotionBlurRenderer draws, so the car stays sharp while the
/// scene blurs. The copies go away with the component.
/// </summary>
public class CarMaskEntity : MonoBehaviour
{
	List<GameObject> proxies = new List<GameObject>();

	void Start()
	{
		int layer = LayerMask.NameToLayer("CarMask");
		foreach (MeshFilter filter in GetComponentsInChildren<MeshFilter>())
		{
			if (filter.sharedMesh == null)
				continue;
			GameObject proxy = new GameObject("CarMask");
			proxy.layer = layer;
			proxy.transform.parent = filter.transform;
			proxy.transform.localPosition = Vector3.zero;
			proxy.transform.localRotation = Quaternion.identity;
			proxy.transform.localScale = Vector3.one;
			proxy.AddComponent<MeshFilter>().sharedMesh = filter.sharedMesh;
			proxy.AddComponent<MeshRenderer>();
			proxies.Add(proxy);
		}
	}

	void OnDestroy()
	{
		foreach (GameObject proxy in proxies)
		{
			if (proxy != null)
				Destroy(proxy);
		}
		proxies.Clear();
	}
}
