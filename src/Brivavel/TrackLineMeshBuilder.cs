/*
 * Builds the dashed line meshes drawn along the track, with one mesh object for each geometry
 * piece passed in. GetMeshCount builds the range data lazily through CalculateData, which cuts
 * each piece into dashes. For each piece it fills a TrackLineMeshRange with flat point and UV
 * lists plus the offset where each dash starts. Generate later turns one such range into quads.
 * Each mesh object is parented under the track node at the middle distance of its piece, and the
 * base class GenerateMesh sets the call order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Brivavel
{

public class TrackLineMeshBuilder : TrackMeshBuilderBase
{
	public Color MidLineColor = Color.yellow;
	public const float TrackLineWidth = 0.3f;
	/// <summary>
	/// AddRange gets +0.15 on the left and -0.15 on the right, so each dash spans TrackLineWidth
	/// across.
	/// </summary>
	public const float HalfTrackLineWidth = 0.15f;

	protected TrackThemeBase trackTheme;
	protected ITrackNodeAccess nodeAccess;
	protected ITrackGeometryInfo[] geometryInfos;
	/// <summary>
	/// Holds one entry per geometry info, in the same order, and the mesh index is the index into
	/// it. Once it is filled, later GetMeshCount calls reuse it.
	/// </summary>
	protected List<TrackLineMeshRange> rangeData;

	public TrackLineMeshBuilder(TrackThemeBase theme, ITrackGeometryInfo[] geomInfos, ITrackNodeAccess na)
	{
		trackTheme = theme;
		nodeAccess = na;
		geometryInfos = geomInfos;
	}

	protected override string GetMeshName (int index)
	{
		return "TrackLineMesh " + index;
	}

	protected override GameObject CreateMesh(GameObject parent, int index)
	{
		GameObject GO = new GameObject(GetMeshName(index));
		TrackLineMeshRange range = rangeData [index];
		// The node is looked up at the piece's middle distance, so a piece from 400 to 800 goes
		// under the node at 600; the parent argument plays no part in placement.
		float midpoint = (range.End + range.Start) * 0.5f;

		GameObject track = nodeAccess.GetNode(midpoint);

		GO.transform.parent = track.transform;
		OnMeshCreated(GO, index);
		return GO;
	}

	protected override void ClearMeshes(GameObject parent)
	{
		// Children are collected first and destroyed after the scan, because destroying inside the
		// index loop would shift the child indices. Only names starting with the mesh name prefix
		// are removed.
		List<GameObject> deleteList = new List<GameObject>();
		Transform parentTx = parent.transform;
		for (int i = 0, iend = parentTx.childCount; i < iend; i++)
		{
			Transform child = parentTx.GetChild(i);
			if (child.gameObject.name.StartsWith("TrackLineMesh"))
				deleteList.Add(child.gameObject);
		}

		foreach (GameObject child in deleteList)
		{
			GameObject.DestroyImmediate(child);
		}
	}

	protected override int GetMeshCount()
	{
		// Fewer than two track points cannot form a segment, so no meshes are made.
		if (data.Points.Count < 2)
			return 0;

		// Range data is built on first use and then reused for as long as it holds entries.
		if (rangeData == null || rangeData.Count == 0)
			CalculateData ();

		return rangeData.Count;
	}

	protected void CalculateData()
	{
		rangeData = new List<TrackLineMeshRange>();

		foreach(var geomInfo in geometryInfos)
		{
			TrackLineMeshRange ranges = new TrackLineMeshRange();
			ranges.Start = geomInfo.Start;
			ranges.End = geomInfo.End;

			// Dashes are 3 units long with 4.5-unit gaps, so a piece from 0 to 20 gives [0,3],
			// [7.5,10.5] and [15,18].
			TrackRange dashedRanges = GetDashedRanges(geomInfo.Start, geomInfo.End, 3f, 4.5f);

			for(int i = 0, iend = dashedRanges.Ranges.Count; i < iend; i++)
			{
				float low = dashedRanges.Ranges[i].Start;
				float high = dashedRanges.Ranges[i].End;

				// A dash that starts within 2 units of the theme's start zone distance is left
				// out, so no dash is drawn there.
				if (Mathf.Abs(low - trackTheme.StartZoneDistance) < 2f)
					continue;

				AddRange (ranges, low, high, HalfTrackLineWidth, -0.15f, Color.white, 3f);
			}

			// The piece is added even when every dash was skipped, which keeps indices aligned
			// with geometryInfos; Generate then returns early because StartIndices is null.
			rangeData.Add(ranges);
		}
	}

	void ApplyWeldingPoint()
	{
		bool hasStartZoneWeldingPoint = trackTheme.StartZoneWeldingPoint != null;
		bool hasEndZoneWeldingPoint = trackTheme.EndZoneWeldingPoint != null;

		if (!hasEndZoneWeldingPoint && !hasStartZoneWeldingPoint)
			return;

		for (int i = 0, iend = rangeData.Count; i < iend; i++)
		{
			TrackLineMeshRange input = rangeData [i];

			if (Mathf.Abs (input.Start - trackTheme.StartZoneWeldingPoint.Distance) < 0.5f)
			{
				input.MidPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(input.MidPoints[0], 0f);
				input.LeftPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(input.LeftPoints[0], HalfTrackLineWidth);
				input.RightPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(input.RightPoints[0], -HalfTrackLineWidth);
			}

			if (Mathf.Abs (input.End - trackTheme.EndZoneWeldingPoint.Distance) < 0.5f)
			{
				input.MidPoints[input.MidPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(input.MidPoints[input.MidPoints.Count - 1], 0f);
				input.LeftPoints[input.LeftPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(input.LeftPoints[input.LeftPoints.Count - 1], trackTheme.RoadWidth);
				input.RightPoints[input.RightPoints.Count - 1] = trackTheme.EndZoneWeldingPoint.Weld(input.RightPoints[input.RightPoints.Count - 1], -trackTheme.RoadWidth);
			}

		}
	}

	/// <summary>
	/// Appends one dash to a piece. It samples track midpoints between low and high, offsets side
	/// lines by left and right, lowers all three, and builds two U values per segment. A dash with
	/// fewer than two midpoints adds nothing, not even a StartIndices entry.
	/// </summary>
	public void AddRange(TrackLineMeshRange rd, float low, float high, float left, float right, Color color, float uvScale)
	{
		List<Vector3> mid;
		data.GenerateRangedMidPoints(out mid, low, high);

		if(mid.Count < 2)
		{
			// Sanity check, lets not trust all external input
			return;
		}

		List<Vector3> left_pts = data.GenerateSidePoints(mid, left, true);
		List<Vector3> right_pts = data.GenerateSidePoints(mid, right, true);

		// YBias subtracts, so every point moves down by RoadBias minus 0.05.
		YBias(mid, trackTheme.RoadBias - 0.05f);
		YBias(left_pts, trackTheme.RoadBias - 0.05f);
		YBias(right_pts, trackTheme.RoadBias - 0.05f);

		List<float> uvs = new List<float>();
		float prev = 0;
		float inverseScale = 1f / uvScale;

		for(int i = 0, iend = mid.Count - 1; i < iend; i++)
		{
			Vector3 A = mid[i];
			Vector3 B = mid[i + 1];
			float distance = (A - B).magnitude;

			// U grows by segment length divided by uvScale, and only the fractional part carries
			// over to the next segment. With uvScale 3 and two segments of 2, the pairs are (0,
			// 0.667) and (0.667, 1.333), and the next segment starts at 0.333.
			float current = prev + distance * inverseScale;

			uvs.Add(prev);
			uvs.Add(current);

			prev = current - Mathf.Floor(current);
		}

		if(rd.Ranges == null)
			rd.Ranges = new TrackRange();

		rd.Ranges.Add(low, high);

		if(rd.StartIndices == null)
			rd.StartIndices = new List<KeyValuePair<int, int>>();

		// Records where this dash begins in MidPoints and in UV before those lists grow. The first
		// dash starts at (0, 0). Generate walks each dash by these offsets, so no quad bridges the
		// gap between dashes.
		rd.StartIndices.Add(rd.MidPoints == null ? new KeyValuePair<int, int>(0, 0) :
			new KeyValuePair<int, int>(rd.MidPoints.Count, rd.UV.Count));

		if(rd.MidPoints == null)
			rd.MidPoints = new List<Vector3>();
		// Generate reads MidPoints, LeftPoints and RightPoints at the same index, so all three are
		// appended together.
		rd.MidPoints.AddRange(mid);

		if(rd.LeftPoints == null)
			rd.LeftPoints = new List<Vector3>();
		rd.LeftPoints.AddRange(left_pts);

		if(rd.RightPoints == null)
			rd.RightPoints = new List<Vector3>();
		rd.RightPoints.AddRange(right_pts);

		if(rd.UV == null)
			rd.UV = new List<float>();
		rd.UV.AddRange(uvs);
	}

	/// <summary>
	/// Loads the dashed line material named by the theme, reassigns its shader and turns off shadow
	/// casting. It attaches an empty shared mesh that Generate fills later, puts the object on the
	/// Ground layer and marks it static.
	/// </summary>
	protected override void OnMeshCreated (GameObject meshGO, int index)
	{
		MeshRenderer renderer = meshGO.AddComponent<MeshRenderer>();
		
		string shadername = trackTheme.DashedTrackLineMaterial;
		Material mat = ResourceManager.Instance.Load(shadername) as Material;
		Utility.ReassignShader(mat);
		renderer.material = mat;
		renderer.castShadows = false;
		
		Mesh mesh = new Mesh();
		meshGO.AddComponent(typeof(MeshFilter));
		meshGO.GetComponent<MeshFilter>().sharedMesh = mesh;
		
		meshGO.layer = LayerMask.NameToLayer("Ground");
		meshGO.isStatic = true;
	}

	/// <summary>
	/// Cuts start..end into dashes of dashedLength separated by spaceLength and clips the last dash
	/// at end. When the span is shorter than either length it becomes a single dash, so 0 to 4 with
	/// lengths 3 and 4.5 gives [0,4].
	/// </summary>
	protected TrackRange GetDashedRanges(float start, float end, float dashedLength, float spaceLength)
	{
		TrackRange tr = new TrackRange();
		
		if(dashedLength > (end - start) || spaceLength > (end - start))
		{
			tr.Add(start, end);
			return tr;
		}
		
		float low = start;
		while(low < end)
		{
			float high = Mathf.Min(low + dashedLength, end);

			tr.Add(low, high);
			
			low = high + spaceLength;
		}
		
		return tr;
	}
	
	/// <summary>
	/// Builds the geometry for one piece dash by dash. Each dash spans from its own StartIndices
	/// key to the next key, and the last dash runs to the end of MidPoints.
	/// </summary>
	protected override void Generate(GameObject GO, int index)
	{
		List<Vector3> mesh_pts = new List<Vector3>();
		List<Vector2> mesh_uv = new List<Vector2>();
		List<int> mesh_tris = new List<int>();
		List<Color> mesh_color = new List<Color>();
		List<Vector3> mesh_norm = new List<Vector3>();

		Color color = Color.white;
		
		TrackLineMeshRange range = rangeData[index];

		if (range.StartIndices == null)
			return;

		for (int j = 0, jend = range.StartIndices.Count; j < jend; j++)
		{
			int start = range.StartIndices[j].Key;
			int end = j == range.StartIndices.Count - 1 ? range.MidPoints.Count : range.StartIndices[j + 1].Key;

			int uv_start = range.StartIndices[j].Value;
			
			// Each segment becomes six vertices, left, mid and right on this row and the next,
			// plus four triangles, two on each side of the midline. No vertices are shared between
			// segments.
			for (int i = start; i < end - 1; i++)
			{
				/*
				 *   _____ _____
				 *  |     |     |
				 *  |     |     |
				 *   -----------
				 * */
				Vector3 ul = range.LeftPoints[i];
				Vector3 um = range.MidPoints[i];
				Vector3 ur = range.RightPoints[i];
				
				Vector3 ll = range.LeftPoints[i + 1];
				Vector3 lm = range.MidPoints[i + 1];
				Vector3 lr = range.RightPoints[i + 1];
				
				int offset = mesh_pts.Count;
				
				mesh_pts.Add(ul);
				mesh_pts.Add(um);
				mesh_pts.Add(ur);
				mesh_pts.Add(ll);
				mesh_pts.Add(lm);
				mesh_pts.Add(lr);
				
				// Each dash stores two U entries per segment, so segment i reads uv_start + 2*(i -
				// start) and the entry after it. V runs 0, 0.5, 1 across the width.
				float u0 = range.UV[uv_start + (i - start) * 2];
				float u1 = range.UV[uv_start + (i - start) * 2 + 1];
				float v0 = 0f;
				float v1 = 0.5f;
				float v2 = 1f;
				
				mesh_uv.Add(new Vector2(u0, v0));
				mesh_uv.Add(new Vector2(u0, v1));
				mesh_uv.Add(new Vector2(u0, v2));
				mesh_uv.Add(new Vector2(u1, v0));
				mesh_uv.Add(new Vector2(u1, v1));
				mesh_uv.Add(new Vector2(u1, v2));
				
				mesh_tris.Add(offset + 0);
				mesh_tris.Add(offset + 1);
				mesh_tris.Add(offset + 3);
				
				mesh_tris.Add(offset + 1);
				mesh_tris.Add(offset + 4);
				mesh_tris.Add(offset + 3);
				
				mesh_tris.Add(offset + 1);
				mesh_tris.Add(offset + 2);
				mesh_tris.Add(offset + 4);
				
				mesh_tris.Add(offset + 2);
				mesh_tris.Add(offset + 5);
				mesh_tris.Add(offset + 4);
				
				for(int q = 0; q < 6; q++)
				{
					mesh_color.Add(color);
				}
				
				for(int q = 0; q < 6; q++)
				{
					mesh_norm.Add(Vector3.up);
				}
			}
		}

		//centralize the points, distribute the vertex
		Transform T = GO.transform;
		// The object's local position takes the bounds centre and each vertex moves by the
		// opposite amount, so the drawn shape keeps its place while the mesh is centred on its
		// origin.
		Bounds bounds = CalclulateBounds(mesh_pts);
		Vector3 center = bounds.center;
		T.localPosition = bounds.center;
		
		for (int j = 0; j < mesh_pts.Count; j++)
		{
			mesh_pts[j] -= center;
		}
		        
		Mesh m = GO.GetComponent<MeshFilter>().sharedMesh;
		m.Clear(false);
		m.vertices = mesh_pts.ToArray();
		m.normals = mesh_norm.ToArray();
		m.triangles = mesh_tris.ToArray();
		m.colors = mesh_color.ToArray();
		m.uv = mesh_uv.ToArray();
		
		m.bounds = new Bounds{ center = Vector3.zero, size = bounds.size };
		m.RecalculateBounds();
	}
}

}
