using UnityEngine;

/// <summary>
/// Occlusion culling on a camera: while enabled, every IOClod whose renderers all lie outside
/// the camera's view is marked Hidden, and shown again once one of them comes into view.
/// Disabling shows them all.
/// </summary>
public class IOCcam : MonoBehaviour
{
	void LateUpdate()
	{
		Camera cam = GetComponent<Camera>();
		if (cam == null)
			return;
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);
		foreach (Object o in FindObjectsOfType(typeof(IOClod)))
		{
			IOClod lod = (IOClod)o;
			Renderer[] renderers = lod.GetComponentsInChildren<Renderer>();
			bool visible = renderers.Length == 0;
			foreach (Renderer r in renderers)
			{
				if (GeometryUtility.TestPlanesAABB(planes, r.bounds))
				{
					visible = true;
					break;
				}
			}
			lod.Hidden = !visible;
		}
	}

	void OnDisable()
	{
		foreach (Object o in FindObjectsOfType(typeof(IOClod)))
			((IOClod)o).Hidden = false;
	}
}
