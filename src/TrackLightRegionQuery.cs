using UnityEngine;

/// <summary>
/// Answers whether a position lies in a lit region, and learns the light sources a placed object
/// carries.
/// </summary>
public interface TrackLightRegionQuery
{
	bool IsLightRegion(Vector3 position);
	void RegisterLightRegion(GameObject GO);
}
