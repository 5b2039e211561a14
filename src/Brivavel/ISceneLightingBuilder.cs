using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{
	/// <summary>
	/// Receives the shadow casters placed while a track is built. group is the placement bucket,
	/// distances are along the track.
	/// </summary>
	public interface ISceneLightingBuilder
	{
		void AddCube(int group, float distance, Vector3 dimension, Vector3 position, Quaternion rotation, Color c);
		void AddWall(int group, float distanceStart, float distanceEnd, List<Vector3> points, float heightLow, float heightHigh);
	}
}
