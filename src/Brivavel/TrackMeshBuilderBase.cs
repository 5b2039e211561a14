/*
 * Holds the shared machinery for building track meshes. TrackCurveGeomery cuts track distance
 * ranges at every multiple of 400 units and samples midpoints once per original range. It then
 * exposes each cut as an ITrackGeometryInfo that reads points and UVs from those samples by index.
 * TrackMeshBuilderBase runs a subclass through GenerateMesh: it stores the track data, reconciles
 * child mesh objects with the names the subclass expects, then calls Generate for each index. It
 * also provides range splitting, Y shifting and bounds helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{

	public class TrackCurveGeomery
	{
		public class SplitInfo
		{
			public int PrimaryRange;
			public int Start;
			public int End;
			public float StartDistance;
			public float EndDistance;
		}

		private class SplitDataCache
		{
			public int PrimaryRange;
			public float Offset;
			public List<Vector3> Points;
		}

		private TrackData trackData;
		private TrackRange ranges;
		/// <summary>
		/// The primary ranges cut at multiples of 400; each cut is matched back to the primary
		/// range that contains it.
		/// </summary>
		private TrackRange splitRanges;

		internal List<List<Vector3>> midPointList;
		/// <summary>
		/// Holds cumulative U per primary range at scale 1, with two entries per segment and no
		/// wrapping.
		/// </summary>
		internal List<List<float>> uvList;

		private List<SplitInfo> splits;
		private List<SplitDataCache> caches;

		/// <summary>
		/// Lets a split be used wherever an ITrackGeometryInfo is expected. Start and End are track
		/// distances, and every query goes back to the owning TrackCurveGeomery.
		/// </summary>
		private class CurveSplitInfo : ITrackGeometryInfo
		{
			private SplitInfo split;
			private TrackCurveGeomery parent;

			public CurveSplitInfo(TrackCurveGeomery parent, SplitInfo split)
			{
				this.parent = parent;
				this.split = split;
			}

			#region ITrackGeometryInfo implementation
			public float Start{get{return split.StartDistance;}}
			public float End{get{return split.EndDistance;}}
			public bool Closed {get{return false;}}

			public Vector3 GetPoint(float t, float offset)
			{
				return parent.GetPoint(split, t, offset);
			}
			
			public List<Vector3> GetPointList(float offset)
			{
				return parent.GetPoints(split, offset);
			}

			public List<float> GetUVList(float scale)
			{
				return parent.GetUVs(split, scale);
			}
			#endregion			
		}

		internal ITrackGeometryInfo[] splitInfos;
		public ITrackGeometryInfo[] SplitInfos{get{return splitInfos;}}

		public TrackCurveGeomery(TrackData data, TrackRange ranges)
		{
			this.trackData = data;
			this.ranges = ranges;

			Initialize();
		}

		void Initialize()
		{
			// The cuts are computed before the loop, which matches each cut against each primary
			// range.
			this.splitRanges = SplitRanges(ranges);

			midPointList = new List<List<Vector3>>();
			uvList = new List<List<float>>();

			splits = new List<SplitInfo>();
			caches = new List<SplitDataCache>();

			for(int i = 0, iend = ranges.Ranges.Count; i < iend; i++)
			{
				TrackRange.Range range = ranges.Ranges[i];

				float low = range.Start;
				float high = ranges.Ranges[i].End;

				List<Vector3> midPoints;
				trackData.GenerateRangedMidPoints(out midPoints, low, high);
				midPointList.Add(midPoints);

				float uvScale = 1f;
				List<float> uvs = new List<float>();

				float prev = 0;
				float inverseScale = 1f / uvScale;

				for(int q = 0, qend = midPoints.Count - 1; q < qend; q++)
				{
					Vector3 A = midPoints[q];
					Vector3 B = midPoints[q + 1];
					float distance = (A - B).magnitude;
					
					float current = prev + distance * inverseScale;
					
					uvs.Add(prev);
					uvs.Add(current);
					
					// Unlike the dash builders, prev is not wrapped here, so each entry is the
					// distance from the range start; GetUVs does the wrapping later.
					prev = current;
				}

				uvList.Add(uvs);

				for(int j = 0, jend = splitRanges.Ranges.Count; j < jend; j++)
				{
					TrackRange.Range sr = splitRanges.Ranges[j];

					// A split is kept when both ends lie inside this primary range. Because the
					// split boundaries come from these same ranges, each split falls inside the
					// range it came from.
					if(!(sr.Start >= low && sr.End <= high))
						continue;

					int start_index=0, end_index=0;
					// Converts the cut's distance bounds into indices into this range's midpoints;
					// GetPoints and GetUVs slice by these indices.
					trackData.CalculateRangeIndex(midPoints, low, high, sr.Start, sr.End, out start_index, out end_index);

					splits.Add(new SplitInfo{PrimaryRange = i, Start = start_index, End = end_index,
						StartDistance = sr.Start, EndDistance = sr.End});
				}
			}

			splitInfos = new CurveSplitInfo[splits.Count];
			for(int i = 0; i < splitInfos.Length; i++)
			{
				splitInfos[i] = new CurveSplitInfo(this, splits[i]);
			}
		}

		/// <summary>
		/// Takes the split's segment pairs from the primary range's cumulative list, starting at
		/// entry 2*Start, and divides them by scale. Each segment's start is wrapped to its
		/// fractional part while the segment keeps its length. With scale 3, the pair (7, 9)
		/// becomes (0.333, 1), since 7/3 is 2.333.
		/// </summary>
		List<float> GetUVs(SplitInfo split, float scale)
		{
			int start = split.Start;
			int count = split.End -  split.Start + 1;

			List<float> coords = uvList[split.PrimaryRange].GetRange(start * 2, (count - 1) * 2);

			float inverseScale = 1f / scale;
			for(int i = 0, iend = coords.Count/2; i < iend; i++)
			{
				float U0 = coords[i * 2] * inverseScale;
				U0 = U0 - Mathf.Floor(U0);	// fractional part in [0, 1]

				float U1 = U0 + (coords[i * 2 + 1] - coords[i * 2]) * inverseScale;

				coords[i * 2] = U0;
				coords[i * 2 + 1] = U1;
			}
			
			return coords;
		}

		/// <summary>
		/// Maps t linearly between the split's end distances, so split 400..800 at t 0.25 gives
		/// 500. Offsets smaller than 0.01 in size use the centre-line point and others the side
		/// point; both are converted to world space.
		/// </summary>
		public Vector3 GetPoint(SplitInfo split, float t, float offset)
		{
			float len_offset = (split.EndDistance - split.StartDistance);
			float distance = len_offset * t + split.StartDistance;

			Vector3 pt;
			if(Mathf.Abs(offset) < 0.01f)
			{
				pt = trackData.CanvasToWorld(trackData.PointAtDistanceFromStart(distance));
			}
			else
			{
				pt = trackData.CanvasToWorld(trackData.SidePointAtDistanceFromStart(distance, offset));
			}

			return pt;
		}

		/// <summary>
		/// Slices indices Start through End inclusive from the side points cached for the primary
		/// range.
		/// </summary>
		internal List<Vector3> GetPoints(SplitInfo split, float offset)
		{
			List<Vector3> points = GetPoints(split.PrimaryRange, offset);

			int start = split.Start;
			int count = split.End - split.Start + 1;

			return points.GetRange(start, count);
		}

		/// <summary>
		/// Side points are generated once per primary range and offset, and offsets within 0.01 of
		/// each other share an entry. The lookup is a linear scan of the cache.
		/// </summary>
		internal List<Vector3> GetPoints(int primaryRange, float offset)
		{
			for(int i = 0, iend = caches.Count; i < iend; i++)
			{
				SplitDataCache cache = caches[i];

				if(cache.PrimaryRange == primaryRange && Mathf.Abs(cache.Offset - offset) < 0.01f)
				{
					return cache.Points;
				}
			}

			SplitDataCache nc = new SplitDataCache()
			{
				PrimaryRange = primaryRange,
				Offset = offset,
				Points = trackData.GenerateSidePoints(midPointList[primaryRange], offset, true)
			};

			caches.Add(nc);

			return nc.Points;
		}

		/// <summary>
		/// Cuts each range at every multiple of 400 distance, so cut positions line up across
		/// ranges. For example, 350..900 gives [350,400], [400,800] and [800,900].
		/// </summary>
		TrackRange SplitRanges(TrackRange ranges)
		{
			float maxSplitLength = 400;

			TrackRange splits = new TrackRange();

			for(int i = 0, iend = ranges.Ranges.Count; i < iend; i++)
			{
				TrackRange.Range range = ranges.Ranges[i];
				
				float range_low = range.Start;
				float range_high = range.End;
				float range_length = range.End - range.Start;

				float current_low = range_low;
				int current_index = Mathf.FloorToInt(range_low / maxSplitLength);
				
				while(true)
				{
					float new_high = (current_index + 1) * maxSplitLength;

					//determine end
					if(new_high > range_high)
					{
						splits.Add(current_low, range_high);
						break;
					}
					
					splits.Add(current_low, new_high);

					current_index++;
					current_low = new_high;
				}
			}

			return splits;
		}
	}

	public abstract class TrackMeshBuilderBase
	{
		protected TrackData data;

		protected abstract string GetMeshName(int index);

		protected abstract void Generate(GameObject GO, int index);

		protected abstract int GetMeshCount();

		protected abstract void OnMeshCreated(GameObject meshGO, int index);

		/// <summary>
		/// Returns a raised copy and leaves the input unchanged, unlike YBias, which edits in place
		/// and lowers.
		/// </summary>
		protected List<Vector3> YOffset(float yoffset, List<Vector3> points)
		{
			List<Vector3> newList = new List<Vector3>();
			for (int i = 0; i < points.Count; i++)
			{
				Vector3 point = points[i];
				newList.Add(new Vector3(point.x, point.y + yoffset, point.z));
			}
			return newList;
		}

		/// <summary>
		/// Ranges shorter than maxLength stay whole. Longer ones are cut into pieces of random
		/// length between minLength and maxLength, with the last piece clipped to the range end.
		/// The loop stops once low approximately equals high.
		/// </summary>
		public TrackRange SplitRandomRanges(TrackRange ranges, float minLength, float maxLength)
		{
			TrackRange tr = new TrackRange();

			for(int i = 0, iend = ranges.Ranges.Count; i < iend; i++)
			{
				TrackRange.Range range = ranges.Ranges[i];
				float range_length = range.End - range.Start;
				if (range_length < maxLength)
				{
					tr.Add(range.Start, range.End);
				}
				else
				{
					float low = range.Start;
					float high = range.End;
					
					while(true)
					{
						float len = UnityEngine.Random.Range(minLength, maxLength);
						
						if(low + len > high)
							len = high - low;
							
						tr.Add(low, low + len);
						low += len;
						
						if(Mathf.Approximately(low, high))
							break;
					}
				}
			}

			return tr;
		}

		/// <summary>
		/// Ranges shorter than 1.5 times maxSplitLength stay whole. Longer ones get
		/// floor(length/max) pieces, with the last piece absorbing the remainder, so length 1000
		/// with max 400 gives [0,400] and [400,1000].
		/// </summary>
		public TrackRange SplitRanges(TrackRange ranges, float maxSplitLength)
		{
			TrackRange splits = new TrackRange();

			for(int i = 0, iend = ranges.Ranges.Count; i < iend; i++)
			{
				TrackRange.Range range = ranges.Ranges[i];
				
				float range_low = range.Start;
				float range_high = range.End;
				float range_length = range.End - range.Start;

				if (range_length < maxSplitLength * 1.5f)
				{
					splits.Add(range.Start, range.End);
					continue;
				}

				int split_count = Mathf.FloorToInt(range_length / maxSplitLength);
				for (int q = 0; q < split_count; q++)
				{
					if (q == split_count - 1)
					{
						splits.Add(range_low + q * maxSplitLength, range_high);
					}
					else
					{
						splits.Add(range_low + q * maxSplitLength, range_low + (q + 1) * maxSplitLength);
					}
				}
			}
			
			return splits;
		}

		/// <summary>
		/// Makes the same 400-unit grid cut as TrackCurveGeomery.SplitRanges; 0.0025 is 1/400.
		/// </summary>
		public TrackRange SplitRanges(TrackRange ranges)
		{
			float maxSplitLength = 400f;

			TrackRange splits = new TrackRange();

			for(int i = 0, iend = ranges.Ranges.Count; i < iend; i++)
			{
				TrackRange.Range range = ranges.Ranges[i];
				
				float range_low = range.Start;
				float range_high = range.End;
				float range_length = range.End - range.Start;
				
				float current_low = range_low;
				int current_index = Mathf.FloorToInt(range_low * 0.0025f);
				
				while(true)
				{
					float new_high = (current_index + 1) * maxSplitLength;
					//determine end
					if(new_high > range_high)
					{
						splits.Add(current_low, range_high);
						break;
					}
					
					splits.Add(current_low, new_high);
					
					current_index++;
					current_low = new_high;
				}
			}
			
			return splits;
		}

		protected void YBias(List<Vector3> points, float roadYBias)
		{
			for (int j = 0; j < points.Count; j++)
			{
				Vector3 point = points[j];
				points[j] = new Vector3(point.x, point.y - roadYBias, point.z);
			}
		}

		/// <summary>
		/// Builds an axis-aligned box from the per-axis minimum and maximum of the points.
		/// </summary>
		public static Bounds CalclulateBounds(List<Vector3> points)
		{
			Vector3 small = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 big = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			
			for (int j = 0; j < points.Count; j++)
			{
				Vector3 p = points[j];
				if (p.x > big.x)
					big.x = p.x;
				if (p.y > big.y)
					big.y = p.y;
				if (p.z > big.z)
					big.z = p.z;
				
				if (p.x < small.x)
					small.x = p.x;
				if (p.y < small.y)
					small.y = p.y;
				if (p.z < small.z)
					small.z = p.z;
			}
			
			Vector3 center = (small + big) * 0.5f;
			
			return new Bounds(center, big - small);
		}

		/// <summary>
		/// Matches existing children by name against the names for indices 0 to GetMeshCount - 1.
		/// Matched children are kept, missing names get a new object, and children that match no
		/// name are destroyed. existed and objects are kept in step so that one index removes from
		/// both.
		/// </summary>
		protected virtual void ClearMeshes(GameObject parent)
		{
			Transform parentTx = parent.transform;
			List<string> existed = new List<string>();
			List<GameObject> objects = new List<GameObject>();
			
			for (int i = 0, iend = parentTx.childCount; i < iend; i++)
			{
				GameObject child = parentTx.GetChild(i).gameObject;
				
				existed.Add(child.name);
				objects.Add(child);
			}
			
			for (int i = 0, iend = GetMeshCount(); i < iend; i++)
			{
				string name = GetMeshName(i);
				int index = existed.FindIndex(x => x == name);
				
				if (index != -1)
				{
					existed.RemoveAt(index);
					objects.RemoveAt(index);
				}
				else
				{
					CreateMesh(parent, i);
				}
			}
			
			foreach (GameObject child in objects)
			{
				GameObject.DestroyImmediate(child);
			}
		}

		protected virtual GameObject CreateMesh(GameObject parent, int index)
		{
			GameObject GO = new GameObject(GetMeshName(index));
			GO.transform.parent = parent.transform;
			
			OnMeshCreated(GO, index);
			
			return GO;
		}
		
		/// <summary>
		/// data must be set first, because GetMeshCount and Generate read it. Each index then
		/// reuses the child found by name, or creates one, and regenerates its geometry.
		/// </summary>
		public void GenerateMesh(TrackData Data, GameObject parent)
		{
			data = Data;

			ClearMeshes(parent);

			Transform parentTx = parent.transform;
			
			for (int i = 0, iend = GetMeshCount(); i < iend; i++)
			{
				Transform child = parentTx.FindChild(GetMeshName(i));
				
				GameObject GO = child == null ? CreateMesh(parent, i) : child.gameObject;
								
				Generate(GO, i);
			}
		}

	}
}
