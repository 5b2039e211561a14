using UnityEngine;

/// <summary>
/// Occlusion state of an object: Hidden while the occlusion system finds it out of view, so its
/// extra drawing (such as its shadow volume) is skipped.
/// </summary>
public class IOClod : MonoBehaviour
{
	public bool Hidden { get; set; }
}
