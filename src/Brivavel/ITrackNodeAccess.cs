using UnityEngine;

namespace Brivavel
{
	/// <summary>
	/// Gives the scene object that track pieces at a distance along the track are parented to.
	/// </summary>
	public interface ITrackNodeAccess
	{
		GameObject GetNode(float distance);
	}
}
