using UnityEngine;

namespace Brivavel
{
	/// <summary>
	/// Collector for wall meshes; besides the raw arrays it can add whole boxes, as the circuit
	/// fence is built from poles and rails.
	/// </summary>
	public class TrackWallGeometryCollector : TrackGeometryCollector
	{
		// Each face: outward normal, then two edge directions whose cross product is that normal,
		// so the face's triangles wind clockwise seen from outside.
		private static readonly Vector3[] faceAxes = new Vector3[] {
			new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1),
			new Vector3(-1, 0, 0), new Vector3(0, 0, 1), new Vector3(0, 1, 0),
			new Vector3(0, 1, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 0),
			new Vector3(0, -1, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1),
			new Vector3(0, 0, 1), new Vector3(1, 0, 0), new Vector3(0, 1, 0),
			new Vector3(0, 0, -1), new Vector3(0, 1, 0), new Vector3(1, 0, 0),
		};

		private static readonly float[] cornerSigns = new float[] { -1, -1, 1, -1, 1, 1, -1, 1 };

		/// <summary>
		/// Adds a box of the given size centred at position and turned by rotation: four vertices
		/// and two triangles per face, with the face's own normal and a 0..1 UV square.
		/// </summary>
		public void AddCube(Vector3 size, Vector3 position, Quaternion rotation, Color color)
		{
			for (int f = 0; f < 6; ++f)
			{
				Vector3 n = faceAxes[f * 3];
				Vector3 u = faceAxes[f * 3 + 1];
				Vector3 v = faceAxes[f * 3 + 2];
				int startIdx = vertices.Count;
				Vector3 worldNormal = rotation * n;
				for (int c = 0; c < 4; ++c)
				{
					float su = cornerSigns[c * 2];
					float sv = cornerSigns[c * 2 + 1];
					Vector3 local = (n + u * su + v * sv) * 0.5f;
					local = new Vector3(local.x * size.x, local.y * size.y, local.z * size.z);
					vertices.Add(position + rotation * local);
					normals.Add(worldNormal);
					colors.Add(color);
					uv.Add(new Vector2((su + 1) * 0.5f, (sv + 1) * 0.5f));
				}
				triangles.Add(startIdx);
				triangles.Add(startIdx + 1);
				triangles.Add(startIdx + 2);
				triangles.Add(startIdx);
				triangles.Add(startIdx + 2);
				triangles.Add(startIdx + 3);
			}
		}
	}
}
