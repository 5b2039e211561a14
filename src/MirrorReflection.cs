using UnityEngine;

/// <summary>
/// A mirror surface of the showroom; cam is the camera whose view it reflects.
/// </summary>
public class MirrorReflection : MonoBehaviour
{
	public Camera cam;
}
