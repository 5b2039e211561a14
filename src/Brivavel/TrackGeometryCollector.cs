/*
 * Holds per-vertex positions, normals, colors and UVs plus triangle indices that mesh builders
 * append to in step and later copy into a Unity Mesh; the getters hand out the live lists, so
 * callers append to them directly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{
	public class TrackGeometryCollector : ITrackGeometryCollector
	{
		private List<Vector3> _vertices = new List<Vector3>();
		
		private List<Vector3> _normals = new List<Vector3>();
		
		private List<int> _triangles = new List<int>();
		
		private List<Color> _colors = new List<Color>();
		
		private List<Vector2> _uv = new List<Vector2>();
		
		public List<Vector3> vertices
		{
			get
			{
				return _vertices;
			}
		}

		public List<Vector3> normals
		{
			get
			{
				return _normals;
			}
		}

		public List<int> triangles
		{
			get
			{
				return _triangles;
			}
		}

		public List<Color> colors
		{
			get
			{
				return _colors;
			}
		}

		public List<Vector2> uv
		{
			get
			{
				return _uv;
			}
		}
	}
}
