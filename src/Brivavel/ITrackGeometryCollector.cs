using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{
	/// <summary>
	/// Parallel mesh arrays that builders append to; index i of vertices, normals, colors and uv
	/// describes one vertex, and triangles holds vertex indices three at a time.
	/// </summary>
	public interface ITrackGeometryCollector
	{
		List<Vector3> vertices { get; }
		List<Vector3> normals { get; }
		List<int> triangles { get; }
		List<Color> colors { get; }
		List<Vector2> uv { get; }
	}
}
