/*
 * Places randomly chosen building prefabs beside track geometry ranges and, optionally, on the
 * outside of drift regions. The constructor loads and measures every prefab the theme lists,
 * keeping them sorted by Width. SetRange and SetData must be called before Build, which runs
 * BuildRange over each range. BuildRange moves a distance cursor along the range and shrinks each
 * random pick until it fits before the range end and clears earlier buildings. The spacing check
 * uses the previous building and the shared quadtree. Build(BuildingLocation) then instantiates
 * the pick under the track node for that distance, registers lighting and inserts its footprint,
 * so later placements avoid it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Brivavel
{
	public class TrackBuildingBuilder
	{
		private TrackThemeBase trackTheme;
		private TrackQuadTree quadtree;

		private List<BuildingInfo> buildingInfos;

		protected ISceneLightingBuilder SLBuilder;
		protected ITrackNodeAccess nodeAccess;
		protected ITrackGeometryInfo[] leftGeometryInfos;
		protected ITrackGeometryInfo[] rightGeometryInfos;
		protected TrackData trackData;
		/// <summary>
		/// Previous building placed in the current BuildRange call; reset to null at the start of
		/// each range, so the first building skips the spacing check.
		/// </summary>
		private BuildingLocation lastBL;
		private int buildingCount;

		public TrackBuildingBuilder(
			TrackThemeBase theme,
			TrackQuadTree quadtree,
			ITrackNodeAccess na,
			ISceneLightingBuilder SLBuilder)
		{
			BuildDriftRegion = true;
			this.trackTheme = theme;
			this.SLBuilder = SLBuilder;
			nodeAccess = na;
			this.quadtree = quadtree;

			leftGeometryInfos = null;
			rightGeometryInfos = null;

			buildingInfos = GenerateBuildingInfos();

			// A missing variation or empty path leaves buildingMaterial null, which makes
			// ApplyVariation return without changes.
			string bm = theme.Variation != null ? theme.Variation.BuildingMaterial : string.Empty;
			if (bm != string.Empty) {

				buildingMaterial = ResourceManager.Instance.Load(bm, null) as Material;
			}
		}

		/// <summary>
		/// Set to true by the constructor; while true, Build also lines each drift region.
		/// </summary>
		public bool BuildDriftRegion
		{
			get; set;
		}

		/// <summary>
		/// Used by BuildRange after each building: while a random draw in [0,1] exceeds
		/// Probability, a gap in [DistanceLow, DistanceHigh] is added, so Probability 1 never skips
		/// and lower values skip more, possibly several times.
		/// </summary>
		public class RandomSkipDesc
		{
			public float Probability { get; set; }
			public float DistanceLow { get; set; }
			public float DistanceHigh { get; set; }

			public RandomSkipDesc() {}
		}

		public RandomSkipDesc RSD
		{
			get; set;
		}

		Material buildingMaterial;
		/// <summary>
		/// Replaces only materials using the two reflective-building shaders with the variation
		/// material; the edited array is assigned back only when at least one slot changed.
		/// </summary>
		private void ApplyVariation(GameObject GO)
		{
			if (buildingMaterial == null || GO == null || GO.renderer == null) {
				return;
			}

			Material[] materials = GO.renderer.sharedMaterials;
			if (materials == null) {
				return;
			}

			// just replace building.
			bool applied = false;
			for (int i=0, i2=materials.Length; i<i2; ++i) {
				Material m = materials[i];
				if (m.shader.name == "DEngine Car2/ReflectiveBuilding" ||
					m.shader.name == "DEngine Car2/ReflectiveBuilding HW") {

					materials[i] = buildingMaterial;
					applied = true;
				}
			}

			if (applied) {
				GO.renderer.sharedMaterials = materials;
			}
		}

		public void SetRange(ITrackGeometryInfo[] left, ITrackGeometryInfo[] right)
		{
			leftGeometryInfos = left;
			rightGeometryInfos = right;
		}

		public void SetData(TrackData data)
		{
			trackData = data;
		}

		public void Build()
		{
			// With no buildings listed nothing is placed; otherwise SetRange must have supplied
			// both arrays.
			if (trackTheme.BuildingList == null || trackTheme.BuildingList.Count() == 0) {
				return;
			}

			float offset = trackTheme.BuildingOffset;
			float interval = trackTheme.BuildingInterval;

			for (int k=0; k<leftGeometryInfos.Length; ++k) {
				// Ranges in the left array use RoadRight plus the offset, ranges in the right
				// array RoadLeft minus it, as the lateral offset passed to GetPoint.
				float offset1 = trackTheme.RoadRight + offset;
				ITrackGeometryInfo geom = leftGeometryInfos[k];
				BuildRange(geom, offset1, interval);
			}

			for (int i=0; i<rightGeometryInfos.Length; ++i) {
				float offset1 = trackTheme.RoadLeft - offset;
				ITrackGeometryInfo geom = rightGeometryInfos[i];
				BuildRange(geom, offset1, interval);
			}

			if (BuildDriftRegion) {
				for (int di = 0, di2 = trackData.DriftRegions.Count; di < di2; ++di) {
					DriftArea da = trackData.DriftRegions[di];
					TrackCurveGeomery drifting = new TrackCurveGeomery(trackData, new TrackRange(da.Start, da.End));

					// Crossing the direction at the region start with the direction 10 units on
					// (clamped to End for shorter regions) gives the turn sense; negative y
					// selects the positive side.
					Vector3 dd0 = trackData.CanvasToWorld(trackData.DirectionAtDistanceFromStart(da.Start));
					Vector3 dd1 = trackData.CanvasToWorld(trackData.DirectionAtDistanceFromStart(da.Start + 10f > da.End ? da.End : da.Start + 10f));
					Vector3 tan = Vector3.Cross(dd0, dd1);

					bool outSide = (tan.y < 0);

					// Drift buildings sit 40 units beyond the normal offset, signed by the turn,
					// and use 40% of the interval; offset 20 gives +60 or -60.
					float offset1 = offset + 40f;
					offset1 = outSide ? (offset1 * 1f) : (offset1 * -1f);

					BuildRange(drifting.SplitInfos[0], offset1, interval * 0.4f);
				}
			}
		}

		public class BuildingLocation
		{
			public BuildingInfo buildingInfo;
			public float distance;
			public Vector3 position;
			public Quaternion rotation;
		}

		/// <summary>
		/// The instance is parented to the node covering BL.distance, so position and rotation are
		/// set as local values; the prefab's own rotation is kept by applying it after BL.rotation.
		/// </summary>
		private void Build(BuildingLocation BL)
		{
			GameObject BLGO = GameObjectBrivavel.InstantiateShared(BL.buildingInfo.prefab) as GameObject;
			BLGO.name = "Building " + buildingCount++;
			BLGO.transform.parent = nodeAccess.GetNode(BL.distance).transform;

			// elevation
			Vector3 pos = BL.position + Vector3.up * (BaseElevation + UnityEngine.Random.Range(0f, RandomElevationRange));
			BLGO.transform.localPosition = pos;
			BLGO.transform.localRotation = BL.rotation * BLGO.transform.localRotation;
			BLGO.isStatic = true;
			BLGO.layer = LayerMask.NameToLayer("OcclusionCullee");

			ApplyVariation(BLGO);
			// building lighting
			if (SLBuilder != null) {
				// One lightmap index per 400 units: distance 950 gives 950 × 0.0025 = 2.375,
				// floored to 2.
				int lightmapIndex = Mathf.FloorToInt(BL.distance * 0.0025f);
				SLBuilder.AddCube(lightmapIndex, BL.distance, BL.buildingInfo.dimension, pos, BL.rotation, Color.red);
			}

			InsertQuadtree(BL);
		}

		public float BaseElevation;
		public float RandomElevationRange;

		/// <summary>
		/// Stores the footprint as four rotated ground corners using half the dimension plus 0.2
		/// per side; CheckQuadtree tests with 3 per side, so a 10-wide building is stored 10.4 wide
		/// but tested 16 wide, keeping clearance.
		/// </summary>
		void InsertQuadtree(BuildingLocation BL)
		{
			float ttt = 0.4f;
			Vector3 dim = BL.buildingInfo.dimension + Vector3.one * ttt;
			dim *= 0.5f;
			Vector3 B00 = BL.position + BL.rotation * new Vector3(-dim.x, 0, -dim.z);
			Vector3 B01 = BL.position + BL.rotation * new Vector3(dim.x, 0, -dim.z);
			Vector3 B10 = BL.position + BL.rotation * new Vector3(-dim.x, 0, dim.z);
			Vector3 B11 = BL.position + BL.rotation * new Vector3(dim.x, 0, dim.z);

			TrackQuadQTNode Node = new TrackQuadQTNode(new[] { B00, B01, B10, B11 });
			quadtree.Insert(Node);
		}

		/// <summary>
		/// Centre distance minus each building's smaller footprint side; a negative result counts
		/// as overlap, e.g. centres 8 apart with sides 5 and 4 give -1.
		/// </summary>
		float GetDistance(BuildingLocation BLA, BuildingLocation BLB)
		{
			float lenA = Mathf.Min(Mathf.Abs(BLA.buildingInfo.dimension.x), Mathf.Abs(BLA.buildingInfo.dimension.z));
			float lenB = Mathf.Min(Mathf.Abs(BLB.buildingInfo.dimension.x), Mathf.Abs(BLB.buildingInfo.dimension.z));
			return Vector3.Magnitude(BLA.position - BLB.position) - (lenA + lenB);
		}

		bool CheckQuadtree(BuildingLocation BL)
		{
			float ttt = 6.0f;
			Vector3 dim = BL.buildingInfo.dimension + Vector3.one * ttt;
			dim *= 0.5f;
			Vector3 B00 = BL.position + BL.rotation * new Vector3(-dim.x, 0, -dim.z);
			Vector3 B01 = BL.position + BL.rotation * new Vector3(dim.x, 0, -dim.z);
			Vector3 B10 = BL.position + BL.rotation * new Vector3(-dim.x, 0, dim.z);
			Vector3 B11 = BL.position + BL.rotation * new Vector3(dim.x, 0, dim.z);

			if (quadtree != null && quadtree.IntersectionTest(new[] { B00, B01, B11, B10 })) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// For two-sided buildings, half the picks turn 180 degrees about up; otherwise the
		/// track-facing rotation is used as is.
		/// </summary>
		public Quaternion GetBuidlignFacing()
		{
			if (!trackTheme.TwoSidedBuilding) {
				return Quaternion.identity;
			}

			// random facing 50:50

			float x = RandomInt(0, 100) < 50 ? 0 : 180;
			return Quaternion.AngleAxis(x, Vector3.up);
		}

		public void BuildRange(ITrackGeometryInfo geom, float offset, float interval)
		{
			lastBL = null;
			float startDist = geom.Start;
			float endDist = geom.End;
			float distance = startDist;

			for (; distance<endDist;) {
				BuildingLocation BL = new BuildingLocation();
				BL.buildingInfo = GetRandomBuildingInfo();
				
				// Swaps for a random earlier entry in the width-sorted list until the building
				// fits before the range end; once the narrowest is passed the pick becomes null
				// and placement on this range stops.
				while (BL.buildingInfo != null && (distance + BL.buildingInfo.Width + interval > endDist)) {
					BL.buildingInfo = GetRandomBuildingInfo_Narrower(BL.buildingInfo);
				}

				// can't place anymore building
				if (BL.buildingInfo == null) {
					break;
				}

				// After the first building, a candidate overlapping the previous one moves the
				// cursor 2 units and retries with a fresh random pick.
				if (lastBL != null) {
					BL.distance = distance + interval + BL.buildingInfo.Width * 0.5f;
					// f maps distance into 0..1 across the range; range 100..500 with distance 300
					// gives 0.5.
					float f = (BL.distance - geom.Start) / (geom.End - geom.Start);
					BL.position = geom.GetPoint(f, offset);

					// The rotation looks from the offset point back toward the centre line, and
					// the building moves half its depth backward, so its front lies on the offset
					// line and its body away from the track.
					Vector3 x = geom.GetPoint(f, 0) - BL.position;
					Quaternion relative = Quaternion.LookRotation(x);
					BL.rotation = relative * GetBuidlignFacing();

					BL.position += relative * (-BL.buildingInfo.dimension.z * 0.5f * Vector3.forward) ;

					// check legitimacy
					float D = GetDistance(BL, lastBL);
					if (D < 0) {
						distance += 2;
						continue;
					}
				}

				// quadtree processing
				while (true) {
					BL.distance = distance + interval + BL.buildingInfo.Width * 0.5f;
					float f = (BL.distance - geom.Start) / (geom.End - geom.Start);
					BL.position = geom.GetPoint(f, offset);

					Vector3 x = geom.GetPoint(f, 0) - BL.position;
					Quaternion relative = Quaternion.LookRotation(x);
					BL.rotation = relative * GetBuidlignFacing();

					BL.position += relative * (-BL.buildingInfo.dimension.z * 0.5f * Vector3.forward) ;

					// check the building against the quad tree
					if (CheckQuadtree(BL) == false) {
						break;
					} else {
						BL.buildingInfo = GetRandomBuildingInfo_Thinner(BL.buildingInfo);
						if (BL.buildingInfo == null) {
							break;
						}
					}
				}

				if (BL.buildingInfo == null) {
					distance += 5;
					continue;
				}

				Build(BL);

				// skip a random distance
				if (RSD == null) {
					// The next slot starts one interval plus this building's width further on.
					distance = distance + interval + BL.buildingInfo.Width;
				} else {
					while (UnityEngine.Random.Range(0, 1.0f) > RSD.Probability) {
						distance += UnityEngine.Random.Range(RSD.DistanceLow, RSD.DistanceHigh);
					}

					distance = distance + interval + BL.buildingInfo.Width;
				}

				lastBL = BL;
			}
		}

		/// <summary>
		/// Measures every listed prefab and sorts ascending by Width; the Thinner and Narrower
		/// helpers rely on lower indices being narrower.
		/// </summary>
		private List<BuildingInfo> GenerateBuildingInfos()
		{
			List<BuildingInfo> infos = new List<BuildingInfo>();
			foreach (string path in trackTheme.BuildingList) {
				BuildingInfo bfo = new BuildingInfo();
				bfo.path = path;
				infos.Add(bfo);
			}

			foreach (var item in infos) {
				InitBuildingInfo(item);
			}
			return infos.OrderBy(o => o.Width).ToList();
		}

		private BuildingInfo GetRandomBuildingInfo()
		{
			// Unity's int Random.Range excludes max, so passing Count lets every building, the
			// widest included, be picked here.
			return buildingInfos[RandomInt(0, buildingInfos.Count)];
		}

		/// <summary>
		/// Picks uniformly among entries before bi in the sorted list; returns null when bi is
		/// first or not in the list.
		/// </summary>
		private BuildingInfo GetRandomBuildingInfo_Thinner(BuildingInfo bi)
		{
			int rindex = 0;
			for (int i=0, i2=buildingInfos.Count; i<i2; ++i) {
				if (bi == buildingInfos[i]) {
					rindex = i;
					break;
				}
			}

			if (rindex == 0) {
				return null;
			}

			return buildingInfos[RandomInt(0, rindex)];
		}

		/// <summary>
		/// Same selection as GetRandomBuildingInfo_Thinner.
		/// </summary>
		private BuildingInfo GetRandomBuildingInfo_Narrower(BuildingInfo bi)
		{
			int rindex = 0;
			for (int i=0, i2=buildingInfos.Count; i<i2; ++i) {
				if (bi == buildingInfos[i]) {
					rindex = i;
					break;
				}
			}

			if (rindex == 0) {
				return null;
			}

			return buildingInfos[RandomInt(0, rindex)];
		}

		private int RandomInt(int min, int max)
		{
			return UnityEngine.Random.Range(min, max);
		}

		/// <summary>
		/// A temporary instance gives world-space vertex bounds over every child mesh; the size is
		/// stored shrunk to 90% (10 wide becomes 9) with the bounds centre, and the instance is
		/// destroyed.
		/// </summary>
		private void InitBuildingInfo(BuildingInfo bf)
		{
			string path = bf.path;
			bf.prefab = ResourceManager.Instance.Load(path, null);

			Vector3 minPos = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 maxPos = new Vector3(float.MinValue, float.MinValue, float.MinValue);

			GameObject instance = GameObjectBrivavel.Instantiate(bf.prefab) as GameObject;
			Transform transform = instance.transform;

			MeshFilter[] meshFilters = instance.GetComponentsInChildren<MeshFilter>();
			foreach (var mf in meshFilters) {
				Mesh mesh = mf.sharedMesh;
				Vector3[] verts = mesh.vertices;
				for (int j=0; j<verts.Length; ++j) {
					Vector3 vw = mf.transform.TransformPoint(verts[j]);
					minPos = Vector3.Min(minPos, vw);
					maxPos = Vector3.Max(maxPos, vw);
				}
			}

			bf.dimension = maxPos - minPos;

			bf.dimension *= 0.9f;

			bf.center = (maxPos + minPos) * 0.5f;

			GameObject.DestroyImmediate(instance);
		}
	}
}
