/*
 * Builds roadside wall meshes along a track. For up to three lateral offsets (the right row, a
 * left row on double-lane roads, and a middle row), it cuts the track into randomly typed segments
 * and stores point strips and texture coordinates for each one. Each stored segment later becomes
 * one mesh. GetMeshCount lazily runs CalculateData to fill rangeData; CreateMesh and OnMeshCreated
 * make a GameObject with a renderer and an empty mesh for one entry, and Generate dispatches on
 * that entry's wall type to a routine that fills a TrackWallGeometryCollector before writing the
 * mesh. GenerateShadowMesh runs a separate segmentation and reports wall strips and heights to a
 * lighting builder. SetNodeAccess and SetWallType must be called before meshes are counted or
 * created, because the default type picker reads the type pool and CreateMesh asks nodeAccess for
 * a parent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Brivavel
{
	/// <summary>
	/// Track HW贴图的墙边。
	/// </summary>
    public class TrackHWWallMeshBuilder : TrackMeshBuilderBase
    {
		/// <summary>
		/// Returns one wall type per randomly split segment. Callers index the result by segment
		/// index, so it must hold at least count entries. isMiddle is true for the middle row; both
		/// flags are passed through as given, and the default picker ignores them.
		/// </summary>
		public delegate List<TrackHWWallType> GetWallTypes(int count, bool isMiddle, bool bNoSideWalls);
		/// <summary>
		/// Source of road widths, road type, road ranges, welding points and the variation material
		/// that TypeCA walls use.
		/// </summary>
		protected TrackThemeBase	trackTheme;
		/// <summary>
		/// Looked up by distance in CreateMesh to find the node each wall mesh is parented under;
		/// it stays null until SetNodeAccess is called.
		/// </summary>
		protected ITrackNodeAccess	nodeAccess;

		/// <summary>
		/// Computed wall segments; the list index equals the mesh index in GetMeshName, CreateMesh,
		/// OnMeshCreated and Generate. CalculateData builds it, and it is rebuilt only while it is
		/// null or empty.
		/// </summary>
		protected List<TrackHWWallMeshRange> rangeData;
		/// <summary>
		/// Pool the default picker draws from. CalculateWall declares a local of the same name
		/// holding the per-segment picks, which hides this field inside that method.
		/// </summary>
		protected IList<TrackHWWallType> wallTypes;
		/// <summary>
		/// Optional override for type picking. While it is null, CalculateWall and
		/// GenerateShadowMesh attach GetWallTypesDefault; if several methods end up attached, C#
		/// returns the list from the last one invoked.
		/// </summary>
		public GetWallTypes GetWallTypesDelegate = null;

		public TrackHWWallMeshBuilder(TrackThemeBase theme)
		{
			trackTheme = theme;
		}

		/// <summary>
		/// Material resource paths indexed by (int)WallType - 1 in GetMaterial. TypeCA never reads
		/// this table because it takes the theme variation's wall material instead.
		/// </summary>
		private static string[] wallMaterials = new string[] {
			"Track/HW/HW_V1/TX_Wall_HW_01",		// Type 0
			"Track/HW/HW_V1/TX_Wall_HW_01",		// Type 1
			"Track/HW/HW_V1/TX_Wall_HW_01",		// Type 2
			"Track/HW/HW_V1/TX_Wall_HW_01",		// Type 3
			"Track/HW/HW_V1/TX_Wall_HW_01",		// Type 4
			"Track/HW/HW_V1/TX_Wall_HW_01",		// Type 5
			"Track/HW/HW_V1/TX_Wall_HW_01",		// Type 6
			"Track/CA/CA_V1/Materials/RoadWallCA",
			"Track/CI/CI_V1/RoadWall_CI01",
			"Track/HWN/HWN_V1/TX_Wall01_HW_Night",
			"Track/HWN/HWN_V1/TX_Wall01_HW_Night",
			"Track/HWN/HWN_V1/TX_Wall01_HW_Night",
			"Track/HWN/HWN_V1/TX_Wall01_HW_Night",
		};

		/// <summary>
		/// Height multipliers indexed by (int)WallType - 1 in every generator and in the shadow
		/// path. Each value scales the vector from a base point to its upper point in ScalePoint,
		/// so 2.0 places the wall top twice that vector above the base.
		/// </summary>
		private static float[] wallHeights = new float[] {
		 	2.0f,			// Type 0
			3.0f,			// Type 1
			1.0f,			// Type 2
			4.0f,			// Type 3
			5.0f,			// Type 4
			5.0f,			// Type 5
			5.0f,			// Type 6
			1.6f,			// Type CA
			1.9f,			// Type CI
			2.0f,			// Type 0 N
			2.0f,			// Type 1 N
			3.0f,			// Type 2 N
			4.0f,			// Type 3 N
			4.0f,
		};

		/// <summary>
		/// Must be called before CreateMesh, which dereferences nodeAccess.
		/// </summary>
		public void SetNodeAccess(ITrackNodeAccess na)
		{
			nodeAccess = na;
		}

		/// <summary>
		/// Stores the given list itself, so later changes by the caller show up in later picks.
		/// GetWallTypesDefault needs it non-null, and non-empty whenever any segment is requested.
		/// </summary>
		public void SetWallType(IList<TrackHWWallType> wallTypes)
		{
			this.wallTypes = wallTypes;
		}

		/// <summary>
		/// ClearMeshes finds meshes by the "Wall" prefix, so a rename must keep that prefix or old
		/// meshes will no longer be removed.
		/// </summary>
		protected override string GetMeshName(int index)
		{
			return "Wall " + index;
		}

		/// <summary>
		/// With fewer than two track points, no mesh is reported and no ranges are computed.
		/// Otherwise the first call builds rangeData, and the count is the number of typed segments
		/// that were kept.
		/// </summary>
		protected override int GetMeshCount()
		{
			if(data.Points.Count < 2)
			{
				return 0;
			}
			// An empty result is never treated as final: when no segment gets a wall, every call
			// recomputes with fresh random picks.
			if(rangeData == null || rangeData.Count == 0)
			{
				// 计算护栏参数
				CalculateData();
			}
			return rangeData.Count;
		}

		/// <summary>
		/// The parent node is chosen at the segment's middle distance; for example, a segment from
		/// 100 to 300 hangs under the node returned for 200. The object gets its name and
		/// components here; Generate adds the geometry later.
		/// </summary>
		protected override GameObject CreateMesh(GameObject parent, int index)
		{
			GameObject go = new GameObject(GetMeshName(index));
			TrackHWWallMeshRange range = rangeData[index];
			GameObject nodeGO = nodeAccess.GetNode((range.End + range.Start) * 0.5f);
			go.transform.parent = nodeGO.transform;
			OnMeshCreated(go, index);
			return go;
		}

		/// <summary>
		/// TypeCA uses the theme variation's material. Every other type maps into wallMaterials by
		/// enum value minus one, the same offset the height table uses.
		/// </summary>
		protected string GetMaterial(TrackHWWallMeshRange range)
		{
			if(range.WallType == TrackHWWallType.TypeCA)
			{
				return trackTheme.Variation.WallMaterial;
			}
			else
			{
				return wallMaterials[(int)range.WallType - 1];
			}
		}

		/// <summary>
		/// Prepares an empty mesh holder for the segment at index. The renderer receives shadows
		/// but does not cast them, and the MeshFilter gets a new empty Mesh that Generate later
		/// fills through sharedMesh.
		/// </summary>
		protected override void OnMeshCreated(GameObject meshGO, int index)
		{
			// 创建和设置Mesh组件
			TrackHWWallMeshRange range = rangeData[index];
			MeshRenderer renderer = meshGO.AddComponent<MeshRenderer>();
			// The loaded asset is cast with as, so a path that does not load a Material yields
			// null here, before ReassignShader and the renderer assignment run.
			Material mat = ResourceManager.Instance.Load(GetMaterial(range), null) as Material;
			Utility.ReassignShader(mat);
			renderer.material = mat;
			renderer.castShadows = false;
			renderer.receiveShadows = true;

			// 创建和设置Mesh
			Mesh mesh = new UnityEngine.Mesh();
			MeshFilter filter = meshGO.AddComponent<MeshFilter>();
			filter.sharedMesh = mesh;

			// Placed on the layer named "OcclusionCullee" and marked static; NameToLayer returns
			// -1 if no layer has that name.
			meshGO.layer = LayerMask.NameToLayer("OcclusionCullee");
			meshGO.isStatic = true;
		}

		protected override void ClearMeshes(GameObject parent)
		{
			// Children are gathered first and destroyed afterwards, because calling
			// DestroyImmediate inside the index loop would shift child indices and skip entries.
			List<GameObject> tobeDeleted = new List<GameObject>();
			Transform trans = parent.transform;
			int numChild = trans.childCount;
			for(int i = 0; i < numChild; ++i)
			{
				Transform child = trans.GetChild(i);
				// Every direct child whose name starts with "Wall" is removed, including objects
				// from elsewhere that happen to share the prefix.
				if(child.gameObject.name.StartsWith("Wall"))
				{
					tobeDeleted.Add(child.gameObject);
				}
			}
			foreach(var go in tobeDeleted)
			{
				GameObject.DestroyImmediate(go);
			}
		}
		
		/// <summary>
		/// Registers wall strips with the lighting builder, using the same three offsets as
		/// CalculateData. Its random split and type picks are drawn separately, so shadow walls
		/// need not match the mesh walls' types or segment boundaries.
		/// </summary>
		public void GenerateShadowMesh(TrackData Data, ISceneLightingBuilder SLBuilder)
		{
			if (this.GetWallTypesDelegate == null)
			{
				this.GetWallTypesDelegate += GetWallTypesDefault;
			}

			// CalculateWallShadowMesh reads side points from data, so the track data must be
			// stored before any offset is processed.
			this.data = Data;
			// 轨道宽
			float roadWidth = trackTheme.RoadWidth;
			// 扩展宽
			float extendRoadWidth = trackTheme.ExtendRoadWidth;
			// 硬路肩宽
			float roadBlockWidth = trackTheme.RoadBlockWidth;
			// 硬路肩高
			float baseHeight = trackTheme.RoadBlockHeight - trackTheme.RoadBias;
			// 是否有墙
			bool bNoSideWalls = true;

			//Walls
			float rightOffset = roadWidth + extendRoadWidth + roadBlockWidth * 0.5f;
			// Right-row offset example: road width 4, extend width 1 and block width 2 give 4 + 1
			// + 1 = 6.
			CalculateWallShadowMesh(SLBuilder, rightOffset, baseHeight, false, bNoSideWalls);

			// DoubleLane
			if(trackTheme.RoadType == TrackRoadMeshType.DoubleLane)
			{
				// With the same widths, the far-left row of a double-lane road sits at -12 - 3 - 2
				// - 1 = -18.
				float leftOffset = -roadWidth * 3.0f - extendRoadWidth * 3.0f - roadBlockWidth - roadBlockWidth * 0.5f;
				CalculateWallShadowMesh(SLBuilder, leftOffset, baseHeight, false, bNoSideWalls);
			}

			// Middle
			float middleOffset = -roadWidth - extendRoadWidth - roadBlockWidth * 0.5f;
			// With the same widths, the middle row sits at -4 - 1 - 1 = -6, the same distance as
			// the right row but on the negative side.
			CalculateWallShadowMesh(SLBuilder, middleOffset, baseHeight, true, bNoSideWalls);
		}
		

		/// <summary>
		/// For one lateral offset, splits the road ranges randomly, picks a type for each random
		/// piece, then walks the SplitRanges output. For each typed sub-range it hands SLBuilder
		/// the side points, base height and table height, along with a distance bucket.
		/// </summary>
		private void CalculateWallShadowMesh(ISceneLightingBuilder SLBuilder, float offset, float baseHeight, bool isMiddle, bool bNoSideWalls)
		{
			float blockWidth = 0.6f;
			
			// 左边一排（右边一排）
			float leftOffset = offset + blockWidth * 0.5f;
			
			// 获取赛道段落信息
			TrackRange rrs = trackTheme.GetRoadRanges();

			// 根据护栏含量拆分赛道段落
			TrackRange allRange = SplitRandomRanges(rrs, 100, 100.05f);
			
			// 为每个赛道段落随机分配护栏墙壁类型
			List<TrackHWWallType> wallTypes = GetWallTypesDelegate(allRange.Ranges.Count, isMiddle, bNoSideWalls);

			// 把轨道段落和护栏段落的交叉点当作单独的赛道段落
			TrackRange ranges = SplitRanges(allRange);
			
			for(int i = 0; i < rrs.Ranges.Count; ++i)
			{
				// 遍历每一段赛道片断
				for(int j = 0; j < ranges.Ranges.Count; ++j)
				{
					// Shadow walls are emitted per split sub-range; start and end are that
					// sub-range's own bounds.
					TrackRange.Range range = ranges.Ranges[j];
					float start = range.Start;
					float end = range.End;

                    if (!(range.Start > start && range.End < end) &&
                        !(range.End > start && range.Start < end))
                    {
                        continue;
                    }

					// The type comes from the last random piece whose open interval strictly
					// contains the midpoint. A midpoint that falls exactly on a piece boundary
					// matches nothing: with pieces 0–300 and 300–700, a sub-range 250–350 has its
					// middle at 300 and stays NoWall.
					TrackHWWallType wallType = TrackHWWallType.NoWall;
					float mid = (start + end) * 0.5f;
					for(int k = 0; k < allRange.Ranges.Count; ++k)
					{
						if(allRange.Ranges[k].Start < mid && allRange.Ranges[k].End > mid)
						{
							wallType = wallTypes[k];
						}
					}

					// NoWall pieces add nothing to the lighting builder.
					if(wallType == TrackHWWallType.NoWall)
					{
						continue;
					}

					// Side points are generated at the row offset itself, between this sub-range's
					// start and end. Fewer than two points cannot form a wall strip, so such
					// sub-ranges are skipped.
					List<Vector3> SidePointLeft = data.GenerateSidePointsRanged(offset, start, end);
	
					if(SidePointLeft == null || SidePointLeft.Count < 2)
					{
						continue;
					}
					// Buckets walls by 400 units of track distance; a sub-range centred at 1000
					// gives floor(2.5) = 2.
					int placeID = Mathf.FloorToInt((start + end) * 0.5f * 0.0025f);
					// The height is looked up with the enum value minus one, the same table entry
					// that mesh generation uses for this wall type.
					SLBuilder.AddWall(placeID, start, end, SidePointLeft, baseHeight, wallHeights[(int)wallType - 1]);

				}
            }
		}
     /// <summary>
     /// Rebuilds rangeData from scratch for the right row, then the left row on double-lane roads,
     /// then the middle row, so mesh indices follow that order. Welding runs last because it edits
     /// the first and last points of ranges that are already stored.
     /// </summary>
     protected void CalculateData()
        {
			rangeData = new List<TrackHWWallMeshRange>();

			// 轨道宽
			float roadWidth = trackTheme.RoadWidth;
			// 扩展宽
			float extendRoadWidth = trackTheme.ExtendRoadWidth;
			// 硬路肩宽
			float roadBlockWidth = trackTheme.RoadBlockWidth;
			// 硬路肩高
			float baseHeight = trackTheme.RoadBlockHeight - trackTheme.RoadBias;
			// 是否有墙
			bool bNoSideWalls = true;

			//Walls
			float rightOffset = roadWidth + extendRoadWidth + roadBlockWidth * 0.5f;
			// RIGHT row at the positive offset. The orientation stored on each range later picks
			// the lean direction for Type3 extensions and circuit fences.
			CalculateWall(rightOffset, baseHeight, TrackHWWallOrientation.RIGHT, bNoSideWalls);

			// DoubleLane
			if(trackTheme.RoadType == TrackRoadMeshType.DoubleLane)
			{
				float leftOffset = -roadWidth * 3.0f - extendRoadWidth * 3.0f - roadBlockWidth - roadBlockWidth * 0.5f;
				// The LEFT row exists only when the theme's road type is DoubleLane.
				CalculateWall(leftOffset, baseHeight, TrackHWWallOrientation.LEFT, bNoSideWalls);
			}

			// Middle
			float middleOffset = -roadWidth - extendRoadWidth - roadBlockWidth * 0.5f;
			CalculateWall(middleOffset, baseHeight, TrackHWWallOrientation.MIDDLE, bNoSideWalls);

			// 约定点
			ApplyWeldingPoint();
        }

		/// <summary>
		/// Picks count types uniformly at random, with repetition, from the wallTypes pool. Unity's
		/// integer Random.Range excludes its upper bound, so indices run from 0 to n-1. With an
		/// empty pool and count above zero, index 0 is out of range and the list indexer throws.
		/// </summary>
		protected virtual List<TrackHWWallType> GetWallTypesDefault(int count, bool isMiddle, bool bNoSideWalls)
		{
			int n = wallTypes.Count;
			List<TrackHWWallType> outTypes = new List<TrackHWWallType>();
			for(int i = 0; i < count; ++i)
			{
				TrackHWWallType t = wallTypes[Random.Range(0, n)];
				outTypes.Add(t);
            }
			return outTypes;
		}

		/// <summary>
		/// Fills rangeData for one row. The road ranges are split by SplitRandomRanges with 300 and
		/// 500, and each piece gets a type. Then, for every road range, it builds the midpoint
		/// line, two base strips, their upper strips and U values, and slices them for each split
		/// range that overlaps that road range.
		/// </summary>
		private void CalculateWall(float offset, float baseHeight, TrackHWWallOrientation orient, bool bNoSideWalls)
		{
			// Attaches the default picker lazily, so a delegate assigned beforehand is kept.
			if (this.GetWallTypesDelegate == null)
			{
				this.GetWallTypesDelegate += GetWallTypesDefault;
			}

			// Wall thickness; with offset 6, the two faces sit at 6.28 and 5.72.
			float wallWidth = 0.56f;
			
			// 左边一排（右边一排）
			float left = offset + wallWidth * 0.5f;
			float right = offset - wallWidth * 0.5f;
			// One texture repeat along U per 4 units of midpoint length.
			float uvSpan = 4.0f;
			
			// 获取赛道段落信息
			TrackRange rrs = trackTheme.GetRoadRanges();
			// 底座误差值
			float baseBias = 1.025f;
			
        	// 根据护栏含量拆分赛道段落
			TrackRange allRange = SplitRandomRanges(rrs, 300.0f, 500.0f);
			
			// 为每个赛道段落随机分配护栏墙壁类型
			List<TrackHWWallType> wallTypes = GetWallTypesDelegate(allRange.Ranges.Count, orient == TrackHWWallOrientation.MIDDLE, bNoSideWalls);

			// 把轨道段落和护栏段落的交叉点当作单独的赛道段落
			TrackRange ranges = SplitRanges(allRange);
			
			// Each road range gets its own midpoint list and strips. A split range that overlaps
			// several road ranges is therefore stored once per overlapping road range, each time
			// with that road range's points.
			for(int i = 0; i < rrs.Ranges.Count; ++i)
			{

				float start = rrs.Ranges[i].Start;
				float end = rrs.Ranges[i].End;
				
				List<Vector3> midPoints;
				data.GenerateRangedMidPoints(out midPoints, start, end);

				// 降低定位误差到路肩高度
				YBias(midPoints, -baseHeight);

				// 分两层生成护栏点
				List<Vector3> lsPointsNormal = data.GenerateSidePoints(midPoints, left, true);
				// The upper strip is derived from the base strip with baseBias. The generators
				// then place wall tops along the base-to-upper vector through ScalePoint.
				List<Vector3> lsPointsUpper = YOffset(baseBias, lsPointsNormal);
				
				List<Vector3> rsPointsNormal = data.GenerateSidePoints(midPoints, right, true);
				List<Vector3> rsPointsUpper = YOffset(baseBias, rsPointsNormal);
				
				// 生成每点UV坐标
				List<float> uv = new List<float>();
				// Two U values per midpoint segment (its start and end), so uv holds 2 × (points −
				// 1) entries. For segments 3 and 6 long, this gives (0, 0.75) then (0.75, 2.25),
				// and the following segment starts at 0.25.
				float curr = 0.0f;
				float inv = 1.0f / uvSpan;
				// n is the point count minus one, so a list with fewer than two points adds no U
				// values.
				for(int k = 0, n = midPoints.Count - 1; k < n; ++k)
				{
					Vector3 pt0 = midPoints[k];
					Vector3 pt1 = midPoints[k + 1];
					float dist = (pt0-pt1).magnitude;
					float s1 = curr + dist * inv;
					uv.Add(curr);
					uv.Add(s1);
					
					// Keeping only the fractional part makes the next segment start where this one
					// ended, modulo one repeat, so values stay small while the pattern stays
					// continuous under texture wrapping.
					curr = s1 - Mathf.Floor(s1);
				}
				
				// 遍历每一段赛道片断
				for(int j = 0; j < ranges.Ranges.Count; ++j)
				{
					TrackRange.Range range = ranges.Ranges[j];
					float start0 = range.Start;
					float end0 = range.End;

                    // A split range is kept only when its open interval overlaps (start, end);
                    // sharing just an endpoint does not count. For example, road 0–500 and split
                    // 500–700 fail the test because 500 < 500 is false.
                    if (!(range.Start > start && range.End < end) && 
                        !(range.End > start && range.Start < end))
                    {
                        continue;
                    }

					int s, e;
					// s and e are the first and last midpoint indices of the overlap; all five
					// strips share their indexing with midPoints.
					data.CalculateRangeIndex(midPoints, start, end, start0, end0, out s, out e);
	
					TrackHWWallMeshRange range1 = new TrackHWWallMeshRange();
					range1.Orientation = orient;
					range1.Start = ranges.Ranges[j].Start;
					range1.End = ranges.Ranges[j].End;
					range1.Left = left;
					range1.Right = right;
                    // Inclusive point count. With s = 3 and e = 7, there are 5 points and 4
                    // segments, so the UV slice starts at 6 and takes 8 values.
                    int numpnt = e - s + 1;
					// GetRange copies the Vector3 values, so later welding edits affect only this
					// range's lists.
					range1.MidPoints = midPoints.GetRange(s, numpnt);
					range1.LeftPoints = lsPointsNormal.GetRange(s, numpnt);
					range1.LeftUpperPoints = lsPointsUpper.GetRange(s, numpnt);
					range1.RightPoints = rsPointsNormal.GetRange(s, numpnt);
					range1.RightUpperPoints = rsPointsUpper.GetRange(s, numpnt);
					range1.UV = uv.GetRange(s * 2, (numpnt - 1) * 2);

					// Uses the same midpoint rule as the shadow path. When no piece strictly
					// contains mid, WallType keeps whatever value TrackHWWallMeshRange starts
					// with.
					float mid = (range1.Start + range1.End) * 0.5f;
					for(int k = 0; k < allRange.Ranges.Count; ++k)
					{
						if(allRange.Ranges[k].Start < mid && allRange.Ranges[k].End > mid)
						{
							range1.WallType = wallTypes[k];
						}
					}
					// NoWall ranges are dropped, so rangeData holds only segments that get a mesh.
					if(range1.WallType != TrackHWWallType.NoWall)
					{
						rangeData.Add(range1);
					}
                }
            }
        }

		/// <summary>
		/// Snaps wall ends to the theme's welding points. If a range's Start lies within 0.5 of the
		/// start point's Distance, the first point of all five strips is replaced by Weld; End is
		/// handled the same way against the end point, on the last points. For example, a start
		/// weld at 1000 and a range Start of 999.7 differ by 0.3, so that range is welded. A range
		/// can be welded at both ends; U values are not changed.
		/// </summary>
		private void ApplyWeldingPoint()
		{
			// Either welding point may be null; when both are absent, rangeData is left untouched.
			bool bStartZone = (null != trackTheme.StartZoneWeldingPoint);
			bool bEndZone = (null != trackTheme.EndZoneWeldingPoint);
			if (!bEndZone && !bStartZone)
			{
				return;
			}
			for(int i = 0, n = rangeData.Count; i < n; ++i)
			{
				TrackHWWallMeshRange range = rangeData[i];
				if(bStartZone && Mathf.Abs(range.Start - trackTheme.StartZoneWeldingPoint.Distance) < 0.5f)
				{
					// The lateral offset passed to Weld is 0 for the midline, and the range's Left
					// or Right value for the side strips and their upper strips.
					range.MidPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.MidPoints[0], 0);
					range.LeftPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.LeftPoints[0], range.Left);
					range.LeftUpperPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.LeftUpperPoints[0], range.Left);
					range.RightPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.RightPoints[0], range.Right);
					range.RightUpperPoints[0] = trackTheme.StartZoneWeldingPoint.Weld(range.RightUpperPoints[0], range.Right);
				}
				// Mirrors the start test, using End and the last index of each strip.
				if(bEndZone && Mathf.Abs(range.End - trackTheme.EndZoneWeldingPoint.Distance) < 0.5f)
				{
					range.MidPoints[range.MidPoints.Count - 1] = 
						trackTheme.EndZoneWeldingPoint.Weld(range.MidPoints[range.MidPoints.Count - 1], 0);
					range.LeftPoints[range.LeftPoints.Count - 1] = 
						trackTheme.EndZoneWeldingPoint.Weld(range.LeftPoints[range.LeftPoints.Count - 1], range.Left);
					range.LeftUpperPoints[range.LeftUpperPoints.Count - 1] = 
						trackTheme.EndZoneWeldingPoint.Weld(range.LeftUpperPoints[range.LeftUpperPoints.Count - 1], range.Left);
					range.RightPoints[range.RightPoints.Count - 1] = 
						trackTheme.EndZoneWeldingPoint.Weld(range.RightPoints[range.RightPoints.Count - 1], range.Right);
					range.RightUpperPoints[range.RightUpperPoints.Count - 1] = 
						trackTheme.EndZoneWeldingPoint.Weld(range.RightUpperPoints[range.RightUpperPoints.Count - 1], range.Right);
				}

            }
        }
		
		/// <summary>
		/// Unclamped linear interpolation: len 0 returns p1, len 1 returns p2, and larger values
		/// extrapolate. For example, p1 (0,0,0), p2 (0,1,0) and len 2 give (0,2,0).
		/// </summary>
		public Vector3 ScalePoint(Vector3 p1, Vector3 p2, float len)
		{
			return p1 + (p2 - p1) * len;
		}

		/// <summary>
		/// Adds one end-cap quad across the wall, at the first point (opening cap) or the last
		/// point (closing cap). Its corners are left base, left top, right top and right base. The
		/// two triangle orders are reversed so that the caps at opposite ends face opposite ways.
		/// </summary>
		private void AddSection(TrackHWWallMeshRange rd, TrackWallGeometryCollector collector, float wallHeight, bool bClosing)
		{
			// All strips of a range have the same length, so the left strip's last index is valid
			// for the right and upper strips too.
			int pointIdx = bClosing ? rd.LeftPoints.Count - 1 : 0;
			// Triangle indices refer to the whole collector, so they are offset by the number of
			// vertices already collected.
			int startIdx = collector.vertices.Count;
			
			Vector3 p0 = rd.LeftPoints[pointIdx];
			Vector3 p1 = ScalePoint(rd.LeftPoints[pointIdx], rd.LeftUpperPoints[pointIdx], wallHeight);
			
			Vector3 p2 = rd.RightPoints[pointIdx];
			Vector3 p3 = ScalePoint(rd.RightPoints[pointIdx], rd.RightUpperPoints[pointIdx], wallHeight);
			
			collector.vertices.Add(p0);
			collector.vertices.Add(p1);
			collector.vertices.Add(p3);
			collector.vertices.Add(p2);
			
			// The flat cap normal is the cross product of the upward edge and the across edge,
			// shared by all four corners.
			Vector3 n = (p1 - p3).normalized;
			Vector3 n1 = (p1 - p0).normalized;
			Vector3 n2 = Vector3.Cross(n1, n).normalized;
			collector.normals.Add(n2);
			collector.normals.Add(n2);
			collector.normals.Add(n2);
			collector.normals.Add(n2);
			
			// U is 0 for every cap vertex, so the cap samples a single vertical line of the
			// texture.
			collector.uv.Add(new Vector2(0, 0.64843750f));
			collector.uv.Add(new Vector2(0, 0.82421875f));
			collector.uv.Add(new Vector2(0, 0.82421875f));
			collector.uv.Add(new Vector2(0, 0.64843750f));
			
			if(bClosing == false)
			{
				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 2);
			}
			else
			{
				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx + 3);
			}
		}

		
		/// <summary>
		/// Works like AddSection, but for the slanted extension of Type3 walls. The quad spans the
		/// two wall-top points and copies of them pushed skewedHeight along up and along Direction,
		/// at the first or last point.
		/// </summary>
		private void AddSkewedSection(TrackHWWallMeshRange rd, TrackWallGeometryCollector collector, float wallHeight, float skewedHeight, float angle, bool bClosing)
		{
			int pointIdx = bClosing ? rd.LeftPoints.Count - 1 : 0;
			int startIdx = collector.vertices.Count;

			float cosAngle = Mathf.Cos(Mathf.Deg2Rad * angle);
			float sinAngle = Mathf.Cos(Mathf.Deg2Rad * angle);

			// Direction runs from left to right for RIGHT walls and from right to left for every
			// other orientation.
			Vector3 Direction = (rd.Orientation == TrackHWWallOrientation.RIGHT) ? 
				(rd.RightPoints[pointIdx] - rd.LeftPoints[pointIdx]).normalized : (rd.LeftPoints[pointIdx] - rd.RightPoints[pointIdx]).normalized;
            
			// Wall-top corners are taken at wallHeight along each base-to-upper vector, the same
			// corners the main wall's top face uses.
			Vector3 FinalUpPoint = ScalePoint(rd.LeftPoints[pointIdx], rd.LeftUpperPoints[pointIdx], wallHeight);
			Vector3 FinalSkewedUp = FinalUpPoint + cosAngle * Vector3.up * skewedHeight + sinAngle * Direction * skewedHeight;
			
			Vector3 AdjacentFinalUpPoint = ScalePoint(rd.RightPoints[pointIdx], rd.RightUpperPoints[pointIdx], wallHeight);
			Vector3 FinalAdjSkewedUp = AdjacentFinalUpPoint + cosAngle * Vector3.up * skewedHeight + sinAngle * Direction * skewedHeight;
			
			collector.vertices.Add(FinalUpPoint);
			collector.vertices.Add(FinalSkewedUp);
			collector.vertices.Add(FinalAdjSkewedUp);
			collector.vertices.Add(AdjacentFinalUpPoint);
			
			Vector3 n = (FinalSkewedUp - FinalAdjSkewedUp).normalized;
			Vector3 n1 = (FinalSkewedUp - FinalUpPoint).normalized;
			Vector3 normal = Vector3.Cross(n1, n).normalized;
			
			collector.normals.Add(normal);
			collector.normals.Add(normal);
			collector.normals.Add(normal);
			collector.normals.Add(normal);
			
			collector.uv.Add(new Vector2(0, 0.64843750f));
			collector.uv.Add(new Vector2(0, 0.82421875f));
			collector.uv.Add(new Vector2(0, 0.82421875f));
			collector.uv.Add(new Vector2(0, 0.64843750f));
			
			if(bClosing == false)
			{
				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 2);
			}
			else
			{
				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx + 3);
			}
		}

		/// <summary>
		/// Builds a capped box-shaped wall: an opening cap, then three quads (left face, top, right
		/// face) for each pair of consecutive points, then a closing cap. Each quad has its own
		/// four vertices so that faces can carry separate U and V values.
		/// </summary>
		public void GenerateWallType0(TrackHWWallMeshRange rd, TrackWallGeometryCollector collector)
		{			
			// The height table is indexed with WallType minus one, the same offset used for
			// materials. Type0 therefore reads the first entry, 2.0. The shadow path uses the
			// same offset.
			float wallHeight = wallHeights[(int)rd.WallType - 1];
			
			AddSection(rd, collector, wallHeight, false);
			
			// 生成9个面
			for(int i = 0, n = rd.MidPoints.Count - 1; i < n; ++i)
			{
				Vector3 pt0 = rd.LeftPoints[i];
				Vector3 pt1 = rd.LeftPoints[i + 1];

				Vector3 pt2 = ScalePoint(rd.LeftPoints[i], rd.LeftUpperPoints[i], wallHeight);
				Vector3 pt3 = ScalePoint(rd.LeftPoints[i + 1], rd.LeftUpperPoints[i + 1], wallHeight);

				Vector3 pt4 = rd.RightPoints[i];
   				Vector3 pt5 = rd.RightPoints[i + 1];
            
				Vector3 pt6 = ScalePoint(rd.RightPoints[i], rd.RightUpperPoints[i], wallHeight);
				Vector3 pt7 = ScalePoint(rd.RightPoints[i + 1], rd.RightUpperPoints[i + 1], wallHeight);
            
				// Vertex layout per segment, as offsets from startIdx: 0–1 and 6–7 form the left
				// face (base and top at point i, then at i+1), 2–3 and 8–9 the top, and 4–5 and
				// 10–11 the right face. The triangle list below relies on this exact order.
				int startIdx = collector.vertices.Count;
				collector.vertices.Add(pt0);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt6);

				collector.vertices.Add(pt6);
				collector.vertices.Add(pt4);
				collector.vertices.Add(pt1);
				collector.vertices.Add(pt3);

				collector.vertices.Add(pt3);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt5);

				// n1 and n2 point from the right top to the left top at each end of the segment.
				// They serve as the left-face normal and, negated, as the right-face normal; the
				// top uses straight up.
				Vector3 n1 = (pt2 - pt6).normalized;
				Vector3 n2 = (pt3 - pt7).normalized;
				collector.normals.Add(n1);
				collector.normals.Add(n1);
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));

				collector.normals.Add(-n1);
				collector.normals.Add(-n1);
				collector.normals.Add(n2);
				collector.normals.Add(n2);

				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(-n2);
				collector.normals.Add(-n2);

				// uv y方向有两个循环
				float uva = rd.UV[i * 2 + 0];
				float uvb = rd.UV[i * 2 + 1];

				// U comes from the range's UV pair for this segment (uva at point i, uvb at i+1).
				// V is a fixed texture row that differs between the sides and the top.
				collector.uv.Add(new Vector2(uva, 0.64843750f));
				collector.uv.Add(new Vector2(uva, 0.82421875f));
				collector.uv.Add(new Vector2(uva, 0.82421875f));
				collector.uv.Add(new Vector2(uva, 0.765625f));

				collector.uv.Add(new Vector2(uva, 0.82421875f));
				collector.uv.Add(new Vector2(uva, 0.64843750f));
				collector.uv.Add(new Vector2(uvb, 0.64843750f));
				collector.uv.Add(new Vector2(uvb, 0.82421875f));
    
				collector.uv.Add(new Vector2(uvb, 0.82421875f));
				collector.uv.Add(new Vector2(uvb, 0.765625f));
				collector.uv.Add(new Vector2(uvb, 0.82421875f));
				collector.uv.Add(new Vector2(uvb, 0.64843750f));

				// Two triangles per quad, six per segment, each set pairing the point-i vertices
				// with the point-i+1 vertices.
				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 7);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 9);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 4);
				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 10);

				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 11);
				collector.triangles.Add(startIdx + 10);

				// One white color per vertex, 12 per segment, matching the vertices added above.
				for (int j = 0; j < 12; ++j)
				{
					collector.colors.Add(Color.white);
				}
			}
			
			// Closing cap at the last point, with the reverse winding of the opening cap.
			AddSection(rd, collector, wallHeight, true);
		}

		/// <summary>
		/// Same geometry as Type0; only the V value of the side faces' top edge differs, so the
		/// sides map a wider V range of the texture.
		/// </summary>
		public void GenerateWallType1(TrackHWWallMeshRange rd, TrackWallGeometryCollector collector)
		{			
			float wallHeight = wallHeights[(int)rd.WallType - 1];
			
			AddSection(rd, collector, wallHeight, false);
			
			// 生成9个面
			for(int i = 0, n = rd.MidPoints.Count - 1; i < n; ++i)
			{
				Vector3 pt0 = rd.LeftPoints[i];
				Vector3 pt1 = rd.LeftPoints[i + 1];

				Vector3 pt2 = ScalePoint(rd.LeftPoints[i], rd.LeftUpperPoints[i], wallHeight);
				Vector3 pt3 = ScalePoint(rd.LeftPoints[i + 1], rd.LeftUpperPoints[i + 1], wallHeight);

				Vector3 pt4 = rd.RightPoints[i];
				Vector3 pt5 = rd.RightPoints[i + 1];
            
				Vector3 pt6 = ScalePoint(rd.RightPoints[i], rd.RightUpperPoints[i], wallHeight);
				Vector3 pt7 = ScalePoint(rd.RightPoints[i + 1], rd.RightUpperPoints[i + 1], wallHeight);
            
				int startIdx = collector.vertices.Count;
				collector.vertices.Add(pt0);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt6);

				collector.vertices.Add(pt6);
				collector.vertices.Add(pt4);
				collector.vertices.Add(pt1);
				collector.vertices.Add(pt3);

				collector.vertices.Add(pt3);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt5);

				Vector3 n1 = (pt2 - pt6).normalized;
				Vector3 n2 = (pt3 - pt7).normalized;
				collector.normals.Add(n1);
				collector.normals.Add(n1);
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));

				collector.normals.Add(-n1);
				collector.normals.Add(-n1);
				collector.normals.Add(n2);
				collector.normals.Add(n2);

				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(-n2);
				collector.normals.Add(-n2);

				float uva = rd.UV[i * 2 + 0];
				float uvb = rd.UV[i * 2 + 1];

				collector.uv.Add(new Vector2(uva, 0.64843750f));
				collector.uv.Add(new Vector2(uva, 0.88281250f));
				collector.uv.Add(new Vector2(uva, 0.82421875f));
				collector.uv.Add(new Vector2(uva, 0.765625f));

				collector.uv.Add(new Vector2(uva, 0.88281250f));
				collector.uv.Add(new Vector2(uva, 0.64843750f));
				collector.uv.Add(new Vector2(uvb, 0.64843750f));
				collector.uv.Add(new Vector2(uvb, 0.88281250f));

				collector.uv.Add(new Vector2(uvb, 0.82421875f));
				collector.uv.Add(new Vector2(uvb, 0.765625f));
				collector.uv.Add(new Vector2(uvb, 0.88281250f));
				collector.uv.Add(new Vector2(uvb, 0.64843750f));
    
				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 7);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 9);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 4);
				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 10);

				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 11);
				collector.triangles.Add(startIdx + 10);

				for (int j = 0; j < 12; ++j)
				{
					collector.colors.Add(Color.white);
				}
			}
			
			AddSection(rd, collector, wallHeight, true);
		}


		/// <summary>
		/// Same geometry as Type0, but with a narrower V range on the side faces.
		/// </summary>
		public void GenerateWallType2(TrackHWWallMeshRange rd, TrackWallGeometryCollector collector)
		{			
			float wallHeight = wallHeights[(int)rd.WallType - 1];
			
			AddSection(rd, collector, wallHeight, false);
			
			// 生成9个面
			for(int i = 0, n = rd.MidPoints.Count - 1; i < n; ++i)
			{
				Vector3 pt0 = rd.LeftPoints[i];
				Vector3 pt1 = rd.LeftPoints[i + 1];
				
				Vector3 pt2 = ScalePoint(rd.LeftPoints[i], rd.LeftUpperPoints[i], wallHeight);
				Vector3 pt3 = ScalePoint(rd.LeftPoints[i + 1], rd.LeftUpperPoints[i + 1], wallHeight);
				
				Vector3 pt4 = rd.RightPoints[i];
				Vector3 pt5 = rd.RightPoints[i + 1];
				
				Vector3 pt6 = ScalePoint(rd.RightPoints[i], rd.RightUpperPoints[i], wallHeight);
				Vector3 pt7 = ScalePoint(rd.RightPoints[i + 1], rd.RightUpperPoints[i + 1], wallHeight);
            
				int startIdx = collector.vertices.Count;
				collector.vertices.Add(pt0);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt6);

				collector.vertices.Add(pt6);
				collector.vertices.Add(pt4);
				collector.vertices.Add(pt1);
				collector.vertices.Add(pt3);

				collector.vertices.Add(pt3);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt5);

				Vector3 n1 = (pt2 - pt6).normalized;
				Vector3 n2 = (pt3 - pt7).normalized;
				collector.normals.Add(n1);
				collector.normals.Add(n1);
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));

				collector.normals.Add(-n1);
				collector.normals.Add(-n1);
				collector.normals.Add(n2);
				collector.normals.Add(n2);

				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(-n2);
				collector.normals.Add(-n2);

				float uva = rd.UV[i * 2 + 0];
				float uvb = rd.UV[i * 2 + 1];

				collector.uv.Add(new Vector2(uva, 0.64843750f));
				collector.uv.Add(new Vector2(uva, 0.76562500f));
				collector.uv.Add(new Vector2(uva, 0.82421875f));
				collector.uv.Add(new Vector2(uva, 0.765625f));

				collector.uv.Add(new Vector2(uva, 0.76562500f));
				collector.uv.Add(new Vector2(uva, 0.64843750f));
				collector.uv.Add(new Vector2(uvb, 0.64843750f));
				collector.uv.Add(new Vector2(uvb, 0.76562500f));

				collector.uv.Add(new Vector2(uvb, 0.82421875f));
				collector.uv.Add(new Vector2(uvb, 0.765625f));
				collector.uv.Add(new Vector2(uvb, 0.76562500f));
				collector.uv.Add(new Vector2(uvb, 0.64843750f));
    
				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 7);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 9);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 4);
				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 10);

				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 11);
				collector.triangles.Add(startIdx + 10);

				for (int j = 0; j < 12; ++j)
				{
					collector.colors.Add(Color.white);
				}
            }
			
			AddSection(rd, collector, wallHeight, true);
		}

		/// <summary>
		/// A capped wall one unit lower than its table height, followed by a slanted extension
		/// strip built outward from the wall's top edge, with caps of its own.
		/// </summary>
		public void GenerateWallType3(TrackHWWallMeshRange rd, TrackWallGeometryCollector collector)
		{			
			// For example, a table value of 4.0 puts the wall top at 3 times the base-to-upper
			// vector.
			float wallHeight = wallHeights[(int)rd.WallType - 1] - 1.0f;
			
			AddSection(rd, collector, wallHeight, false);
			
			// 生成9个面
			for(int i = 0, n = rd.MidPoints.Count - 1; i < n; ++i)
			{
				Vector3 pt0 = rd.LeftPoints[i];
				Vector3 pt1 = rd.LeftPoints[i + 1];
				
				Vector3 pt2 = ScalePoint(rd.LeftPoints[i], rd.LeftUpperPoints[i], wallHeight);
				Vector3 pt3 = ScalePoint(rd.LeftPoints[i + 1], rd.LeftUpperPoints[i + 1], wallHeight);
				
				Vector3 pt4 = rd.RightPoints[i];
				Vector3 pt5 = rd.RightPoints[i + 1];
				
				Vector3 pt6 = ScalePoint(rd.RightPoints[i], rd.RightUpperPoints[i], wallHeight);
				Vector3 pt7 = ScalePoint(rd.RightPoints[i + 1], rd.RightUpperPoints[i + 1], wallHeight);
            
				int startIdx = collector.vertices.Count;
				collector.vertices.Add(pt0);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt6);

				collector.vertices.Add(pt6);
				collector.vertices.Add(pt4);
				collector.vertices.Add(pt1);
				collector.vertices.Add(pt3);

				collector.vertices.Add(pt3);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt5);

				Vector3 n1 = (pt2 - pt6).normalized;
				Vector3 n2 = (pt3 - pt7).normalized;
				collector.normals.Add(n1);
				collector.normals.Add(n1);
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));

				collector.normals.Add(-n1);
				collector.normals.Add(-n1);
				collector.normals.Add(n2);
				collector.normals.Add(n2);

				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(-n2);
				collector.normals.Add(-n2);

				float uva = rd.UV[i * 2 + 0];
				float uvb = rd.UV[i * 2 + 1];

				collector.uv.Add(new Vector2(uva, 0.64843750f));
				collector.uv.Add(new Vector2(uva, 0.88281250f));
				collector.uv.Add(new Vector2(uva, 0.82421875f));
				collector.uv.Add(new Vector2(uva, 0.765625f));

				collector.uv.Add(new Vector2(uva, 0.88281250f));
				collector.uv.Add(new Vector2(uva, 0.64843750f));
				collector.uv.Add(new Vector2(uvb, 0.64843750f));
				collector.uv.Add(new Vector2(uvb, 0.88281250f));

				collector.uv.Add(new Vector2(uvb, 0.82421875f));
				collector.uv.Add(new Vector2(uvb, 0.765625f));
				collector.uv.Add(new Vector2(uvb, 0.88281250f));
				collector.uv.Add(new Vector2(uvb, 0.64843750f));

				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 7);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 9);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 4);
				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 10);

				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 11);
				collector.triangles.Add(startIdx + 10);

				for (int j = 0; j < 12; ++j)
				{
					collector.colors.Add(Color.white);
				}
            }
			
			AddSection(rd, collector, wallHeight, true);

			// The extension uses skewedHeight 1.5 and a 45-degree angle; each top point moves by
			// these amounts along up and along its own direction.
			float angle = 45;
			float cosAngle = Mathf.Cos(Mathf.Deg2Rad * angle);
			float sinAngle = Mathf.Cos(Mathf.Deg2Rad * angle);
			float skewedHeight = 1.5f;
			AddSkewedSection(rd, collector, wallHeight, skewedHeight, angle, false);
			// Per segment, the extension reuses the main wall's three-quad layout: from the left
			// top up to its pushed copy, across between the pushed copies, and back down to the
			// right top.
			for(int i = 0, n = rd.MidPoints.Count - 1; i < n; ++i)
			{
				// direction is taken at point i and direction1 at point i+1, so the push follows
				// the track as it turns.
				Vector3 direction = (rd.Orientation == TrackHWWallOrientation.RIGHT) ?
					(rd.RightPoints[i] - rd.LeftPoints[i]).normalized : (rd.LeftPoints[i] - rd.RightPoints[i]).normalized;
				Vector3 direction1 = (rd.Orientation == TrackHWWallOrientation.RIGHT) ?
					(rd.RightPoints[i + 1] - rd.LeftPoints[i + 1]).normalized : (rd.LeftPoints[i + 1] - rd.RightPoints[i + 1]).normalized;
				
				Vector3 p2 = ScalePoint(rd.LeftPoints[i], rd.LeftUpperPoints[i], wallHeight);
				Vector3 p3 = ScalePoint(rd.LeftPoints[i + 1], rd.LeftUpperPoints[i + 1], wallHeight);
				
				Vector3 p4 = p2 +  cosAngle * Vector3.up * skewedHeight + sinAngle * direction * skewedHeight;
				Vector3 p5 = p3 + cosAngle * Vector3.up * skewedHeight + sinAngle * direction1 * skewedHeight;

				Vector3 dir2 = rd.LeftPoints[i] - rd.RightPoints[i];
				dir2.Normalize();
				Vector3 dir3 = rd.LeftPoints[i + 1] - rd.RightPoints[i + 1];

				dir3.Normalize();

				Vector3 pt6 = ScalePoint(rd.RightPoints[i], rd.RightUpperPoints[i], wallHeight);
				Vector3 pt7 = ScalePoint(rd.RightPoints[i + 1], rd.RightUpperPoints[i + 1], wallHeight);
            
				Vector3 pt8 = pt6 + cosAngle * Vector3.up * skewedHeight + sinAngle * direction * skewedHeight;
				Vector3 pt9 = pt7 + cosAngle * Vector3.up * skewedHeight + sinAngle * direction1 * skewedHeight;

				int startIdx = collector.vertices.Count;
				collector.vertices.Add(p2);
				collector.vertices.Add(p4);
				collector.vertices.Add(p4);
				collector.vertices.Add(pt8);

				collector.vertices.Add(pt8);
				collector.vertices.Add(pt6);
				collector.vertices.Add(p3);
				collector.vertices.Add(p5);

				collector.vertices.Add(p5);
				collector.vertices.Add(pt9);
				collector.vertices.Add(pt9);
				collector.vertices.Add(pt7);

				Vector3 n1 = (p4 - pt8).normalized;
				Vector3 n2 = (p5 - pt9).normalized;
				collector.normals.Add(n1);
				collector.normals.Add(n1);
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));

				collector.normals.Add(-n1);
				collector.normals.Add(-n1);
				collector.normals.Add(n2);
				collector.normals.Add(n2);

				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(-n2);
				collector.normals.Add(-n2);

				float uva = rd.UV[i * 2 + 0];
				float uvb = rd.UV[i * 2 + 1];

				collector.uv.Add(new Vector2(uva, 0.64843750f));
				collector.uv.Add(new Vector2(uva, 0.76562500f));
				collector.uv.Add(new Vector2(uva, 0.82421875f));
				collector.uv.Add(new Vector2(uva, 0.765625f));

				collector.uv.Add(new Vector2(uva, 0.76562500f));
				collector.uv.Add(new Vector2(uva, 0.64843750f));
				collector.uv.Add(new Vector2(uvb, 0.64843750f));
				collector.uv.Add(new Vector2(uvb, 0.76562500f));

				collector.uv.Add(new Vector2(uvb, 0.82421875f ));
				collector.uv.Add(new Vector2(uvb, 0.765625f));
				collector.uv.Add(new Vector2(uvb, 0.76562500f));
				collector.uv.Add(new Vector2(uvb, 0.64843750f));

				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 7);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 9);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 4);
				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 10);

				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 11);
				collector.triangles.Add(startIdx + 10);

				for (int j = 0; j < 12; ++j)
				{
					collector.colors.Add(Color.white);
				}
            }
			// Closes the extension at the last point, matching the opening skewed cap added before
			// the loop.
			AddSkewedSection(rd, collector, wallHeight, skewedHeight, angle, true);
		}

		/// <summary>
		/// The same three-quad box as Type0, but with no end caps and with its own V rows for the
		/// sides and top.
		/// </summary>
		public void GenerateWallType4(TrackHWWallMeshRange rd, TrackWallGeometryCollector collector)
		{			
			float wallHeight = wallHeights[(int)rd.WallType - 1];
			
			// 生成9个面
			for(int i = 0, n = rd.MidPoints.Count - 1; i < n; ++i)
			{
				Vector3 pt0 = rd.LeftPoints[i];
				Vector3 pt1 = rd.LeftPoints[i + 1];
				
				Vector3 pt2 = ScalePoint(rd.LeftPoints[i], rd.LeftUpperPoints[i], wallHeight);
				Vector3 pt3 = ScalePoint(rd.LeftPoints[i + 1], rd.LeftUpperPoints[i + 1], wallHeight);
				
				Vector3 pt4 = rd.RightPoints[i];
				Vector3 pt5 = rd.RightPoints[i + 1];
				
				Vector3 pt6 = ScalePoint(rd.RightPoints[i], rd.RightUpperPoints[i], wallHeight);
				Vector3 pt7 = ScalePoint(rd.RightPoints[i + 1], rd.RightUpperPoints[i + 1], wallHeight);
				
				int startIdx = collector.vertices.Count;
				collector.vertices.Add(pt0);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt6);

				collector.vertices.Add(pt6);
				collector.vertices.Add(pt4);
				collector.vertices.Add(pt1);
				collector.vertices.Add(pt3);

				collector.vertices.Add(pt3);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt5);

				Vector3 n1 = (pt2 - pt6).normalized;
				Vector3 n2 = (pt3 - pt7).normalized;
				collector.normals.Add(n1);
				collector.normals.Add(n1);
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));

				collector.normals.Add(-n1);
				collector.normals.Add(-n1);
				collector.normals.Add(n2);
				collector.normals.Add(n2);

				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(-n2);
				collector.normals.Add(-n2);

				float uva = rd.UV[i * 2 + 0];
				float uvb = rd.UV[i * 2 + 1];

				// This V set is shared with Type5 and differs from the Type0 family's rows.
				collector.uv.Add(new Vector2(uva, 0.38090003f));
				collector.uv.Add(new Vector2(uva, 0.6191f));
				collector.uv.Add(new Vector2(uva, 0.25f));
				collector.uv.Add(new Vector2(uva, 0.37699997f));

				collector.uv.Add(new Vector2(uva, 0.6191f));
				collector.uv.Add(new Vector2(uva, 0.38090003f));
				collector.uv.Add(new Vector2(uvb, 0.38090003f));
				collector.uv.Add(new Vector2(uvb, 0.6191f));

				collector.uv.Add(new Vector2(uvb, 0.25f));
				collector.uv.Add(new Vector2(uvb, 0.37699997f));
				collector.uv.Add(new Vector2(uvb, 0.6191f));
				collector.uv.Add(new Vector2(uvb, 0.38090003f));

				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 7);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 9);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 4);
				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 10);

				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 11);
				collector.triangles.Add(startIdx + 10);

				for (int j = 0; j < 12; ++j)
				{
					collector.colors.Add(Color.white);
				}
            }
		}			
		
		/// <summary>
		/// Same body as GenerateWallType4; the result differs only because rd.WallType selects a
		/// different height entry and material.
		/// </summary>
		public void GenerateWallType5(TrackHWWallMeshRange rd, TrackWallGeometryCollector collector)
		{			
			float wallHeight = wallHeights[(int)rd.WallType - 1];
			

			// 生成9个面
			for(int i = 0, n = rd.MidPoints.Count - 1; i < n; ++i)
			{
				Vector3 pt0 = rd.LeftPoints[i];
				Vector3 pt1 = rd.LeftPoints[i + 1];
				
				Vector3 pt2 = ScalePoint(rd.LeftPoints[i], rd.LeftUpperPoints[i], wallHeight);
				Vector3 pt3 = ScalePoint(rd.LeftPoints[i + 1], rd.LeftUpperPoints[i + 1], wallHeight);
				
				Vector3 pt4 = rd.RightPoints[i];
				Vector3 pt5 = rd.RightPoints[i + 1];
				
				Vector3 pt6 = ScalePoint(rd.RightPoints[i], rd.RightUpperPoints[i], wallHeight);
				Vector3 pt7 = ScalePoint(rd.RightPoints[i + 1], rd.RightUpperPoints[i + 1], wallHeight);

				int startIdx = collector.vertices.Count;
				collector.vertices.Add(pt0);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt6);

				collector.vertices.Add(pt6);
				collector.vertices.Add(pt4);
				collector.vertices.Add(pt1);
				collector.vertices.Add(pt3);

				collector.vertices.Add(pt3);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt5);

				Vector3 n1 = (pt2 - pt6).normalized;
				Vector3 n2 = (pt3 - pt7).normalized;
				collector.normals.Add(n1);
				collector.normals.Add(n1);
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));

				collector.normals.Add(-n1);
				collector.normals.Add(-n1);
				collector.normals.Add(n2);
				collector.normals.Add(n2);

				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(-n2);
				collector.normals.Add(-n2);

				float uva = rd.UV[i * 2 + 0];
				float uvb = rd.UV[i * 2 + 1];

				collector.uv.Add(new Vector2(uva, 0.38090003f));
				collector.uv.Add(new Vector2(uva, 0.6191f));
				collector.uv.Add(new Vector2(uva, 0.25f));
				collector.uv.Add(new Vector2(uva, 0.37699997f));

				collector.uv.Add(new Vector2(uva, 0.6191f));
				collector.uv.Add(new Vector2(uva, 0.38090003f));
				collector.uv.Add(new Vector2(uvb, 0.38090003f));
				collector.uv.Add(new Vector2(uvb, 0.6191f));

				collector.uv.Add(new Vector2(uvb, 0.25f));
				collector.uv.Add(new Vector2(uvb, 0.37699997f));
				collector.uv.Add(new Vector2(uvb, 0.6191f));
				collector.uv.Add(new Vector2(uvb, 0.38090003f));

				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 7);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 9);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 4);
				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 10);

				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 11);
				collector.triangles.Add(startIdx + 10);

				for (int j = 0; j < 12; ++j)
				{
					collector.colors.Add(Color.white);
				}
            }			
		}	


		/// <summary>
		/// The same uncapped box as Type4, with different V rows on the faces.
		/// </summary>
		public void GenerateWallType6(TrackHWWallMeshRange rd, TrackWallGeometryCollector collector)
		{			
			float wallHeight = wallHeights[(int)rd.WallType - 1];
			

			// 生成9个面
			for(int i = 0, n = rd.MidPoints.Count - 1; i < n; ++i)
			{
				Vector3 pt0 = rd.LeftPoints[i];
				Vector3 pt1 = rd.LeftPoints[i + 1];
				
				Vector3 pt2 = ScalePoint(rd.LeftPoints[i], rd.LeftUpperPoints[i], wallHeight);
				Vector3 pt3 = ScalePoint(rd.LeftPoints[i + 1], rd.LeftUpperPoints[i + 1], wallHeight);
				
				Vector3 pt4 = rd.RightPoints[i];
				Vector3 pt5 = rd.RightPoints[i + 1];
				
				Vector3 pt6 = ScalePoint(rd.RightPoints[i], rd.RightUpperPoints[i], wallHeight);
				Vector3 pt7 = ScalePoint(rd.RightPoints[i + 1], rd.RightUpperPoints[i + 1], wallHeight);
            
				int startIdx = collector.vertices.Count;
				collector.vertices.Add(pt0);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt6);

				collector.vertices.Add(pt6);
				collector.vertices.Add(pt4);
				collector.vertices.Add(pt1);
				collector.vertices.Add(pt3);

				collector.vertices.Add(pt3);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt5);

				Vector3 n1 = (pt2 - pt6).normalized;
				Vector3 n2 = (pt3 - pt7).normalized;
				collector.normals.Add(n1);
				collector.normals.Add(n1);
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));

				collector.normals.Add(-n1);
				collector.normals.Add(-n1);
				collector.normals.Add(n2);
				collector.normals.Add(n2);

				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(-n2);
				collector.normals.Add(-n2);

				float uva = rd.UV[i * 2 + 0];
				float uvb = rd.UV[i * 2 + 1];

				collector.uv.Add(new Vector2(uva, 0.3887f));
				collector.uv.Add(new Vector2(uva, 0.7694f));
				collector.uv.Add(new Vector2(uva, 0.25f));
				collector.uv.Add(new Vector2(uva, 0.37699997f));

				collector.uv.Add(new Vector2(uva, 0.7694f));
				collector.uv.Add(new Vector2(uva, 0.3887f));
				collector.uv.Add(new Vector2(uvb, 0.3887f));
				collector.uv.Add(new Vector2(uvb, 0.7694f));

				collector.uv.Add(new Vector2(uvb, 0.25f));
				collector.uv.Add(new Vector2(uvb, 0.37699997f));
				collector.uv.Add(new Vector2(uvb, 0.7694f));
				collector.uv.Add(new Vector2(uvb, 0.3887f));

				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 7);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 9);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 4);
				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 10);

				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 11);
				collector.triangles.Add(startIdx + 10);

				for (int j = 0; j < 12; ++j)
				{
					collector.colors.Add(Color.white);
				}
            }			
		}		

		/// <summary>
		/// Uncapped box for TypeCA walls, with V rows near the top of the texture; its material
		/// comes from the theme variation rather than the table.
		/// </summary>
		public void GenerateWallTypeCA(TrackHWWallMeshRange rd, TrackWallGeometryCollector collector)
		{
			float wallHeight = wallHeights[(int)rd.WallType - 1];

			// 生成9个面
			for(int i = 0, n = rd.MidPoints.Count - 1; i < n; ++i)
			{
				Vector3 pt0 = rd.LeftPoints[i];
				Vector3 pt1 = rd.LeftPoints[i + 1];
				
				Vector3 pt2 = ScalePoint(rd.LeftPoints[i], rd.LeftUpperPoints[i], wallHeight);
				Vector3 pt3 = ScalePoint(rd.LeftPoints[i + 1], rd.LeftUpperPoints[i + 1], wallHeight);
				
				Vector3 pt4 = rd.RightPoints[i];
				Vector3 pt5 = rd.RightPoints[i + 1];				
				Vector3 pt6 = ScalePoint(rd.RightPoints[i], rd.RightUpperPoints[i], wallHeight);
				Vector3 pt7 = ScalePoint(rd.RightPoints[i + 1], rd.RightUpperPoints[i + 1], wallHeight);
				
				int startIdx = collector.vertices.Count;
				collector.vertices.Add(pt0);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt2);
				collector.vertices.Add(pt6);

				collector.vertices.Add(pt6);
				collector.vertices.Add(pt4);
				collector.vertices.Add(pt1);
				collector.vertices.Add(pt3);

				collector.vertices.Add(pt3);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt7);
				collector.vertices.Add(pt5);

				Vector3 n1 = (pt2 - pt6).normalized;
				Vector3 n2 = (pt3 - pt7).normalized;
				collector.normals.Add(n1);
				collector.normals.Add(n1);
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));

				collector.normals.Add(-n1);
				collector.normals.Add(-n1);
				collector.normals.Add(n2);
				collector.normals.Add(n2);

				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(new Vector3(0, 1, 0));
				collector.normals.Add(-n2);
				collector.normals.Add(-n2);
							
				float uva = rd.UV[i * 2 + 0];
				float uvb = rd.UV[i * 2 + 1];


				collector.uv.Add(new Vector2(uva, 0.6230f));
				collector.uv.Add(new Vector2(uva, 0.99f));
				collector.uv.Add(new Vector2(uva, 0.99f));
				collector.uv.Add(new Vector2(uva, 1f));

				collector.uv.Add(new Vector2(uva, 0.99f));
				collector.uv.Add(new Vector2(uva, 0.6230f));
				collector.uv.Add(new Vector2(uvb, 0.6230f));
				collector.uv.Add(new Vector2(uvb, 0.99f));
    
				collector.uv.Add(new Vector2(uvb, 0.99f));
				collector.uv.Add(new Vector2(uvb, 1f));
				collector.uv.Add(new Vector2(uvb, 0.99f));
				collector.uv.Add(new Vector2(uvb, 0.6230f));

				collector.triangles.Add(startIdx);
				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 1);
				collector.triangles.Add(startIdx + 7);
				collector.triangles.Add(startIdx + 6);

				collector.triangles.Add(startIdx + 2);
				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 3);
				collector.triangles.Add(startIdx + 9);
				collector.triangles.Add(startIdx + 8);

				collector.triangles.Add(startIdx + 4);
				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 10);

				collector.triangles.Add(startIdx + 5);
				collector.triangles.Add(startIdx + 11);
				collector.triangles.Add(startIdx + 10);

				for (int j = 0; j < 12; ++j)
				{
					collector.colors.Add(Color.white);
				}
            }

		}

		/// <summary>
		/// Builds a fence from cubes instead of strips: poles every 6 units along the centre line,
		/// a tilted cap on each pole, and between neighbouring poles four horizontal bars plus a
		/// tilted top bar. Ranges with fewer than two points produce nothing.
		/// </summary>
		public void GenerateWallTypeCircuit(TrackHWWallMeshRange rd, TrackWallGeometryCollector collector)
		{			
			float poleSpan = 6.0f;
			float wallHeight = wallHeights[(int)rd.WallType - 1];
			if(rd.LeftPoints.Count <= 1)
			{
				return;
			}

			// 每点的中心和朝向
			List<Vector3> centers = new List<Vector3>();
			List<Quaternion> rotations = new List<Quaternion>();
			// Each point's rotation looks from the left point to the right point, so local z runs
			// across the wall; the ±z offsets below shift parts to one side depending on the
			// orientation.
			for(int i = 0, n = rd.LeftPoints.Count; i < n; ++i)
			{
				centers.Add((rd.LeftPoints[i] + rd.RightPoints[i]) * 0.5f);
				Vector3 dir = rd.RightPoints[i] - rd.LeftPoints[i];
				rotations.Add(Quaternion.LookRotation(dir));
			}

			// 累计长度
			float[] distances = new float[centers.Count - 1];
			// distances[i] is the cumulative centre-line length up to point i + 1. For example,
			// centres 4 apart and then 6 apart give [4, 10].
			for(int i = 0, n = centers.Count - 1; i < n; ++i)
			{
				float prev = i == 0 ? 0.0f : distances[i - 1];
				distances[i] = prev + Vector3.Magnitude(centers[i + 1] - centers[i]);
			}
			// The total length is the last cumulative value; two or more points guarantee at least
			// one entry.
			float totalLength = distances[distances.Length - 1];

			// 按固定间距放置立柱
			List<Vector3> polePositions = new List<Vector3>();
			List<Quaternion> poleRotations = new List<Quaternion>();
			float dist = 0.0f;
			// For each target distance, the first segment whose cumulative end exceeds it is
			// interpolated. The previous cumulative value never exceeds the target, so the divisor
			// stays positive even when two centres coincide. With [4, 10], target 0 gives t = 0 on
			// the first segment and target 6 gives t = (6 − 4) / 6 on the second; 12 exceeds 10
			// and ends the loop.
			while(true)
			{
				for(int i = 0; i < distances.Length; ++i)
				{
					if(distances[i] > dist)
					{
						float prev = i == 0 ? 0.0f : distances[i - 1];
						float t = (dist - prev) / (distances[i] - prev);
						Vector3 pos = (centers[i + 1] - centers[i]) * t + centers[i];
						polePositions.Add(pos);
						Quaternion rot = Quaternion.Slerp(rotations[i], rotations[i + 1], t);
						poleRotations.Add(rot);
						break;
					}
				}
				// A target exactly equal to totalLength finds no segment and adds no pole. The
				// first target is 0, so a pole sits at the start whenever the centre line has any
				// length.
				dist += poleSpan;
				if(dist > totalLength)
				{
					break;
				}
			}

			// 立柱
			for(int i = 0; i < polePositions.Count; ++i)
			{
				// Pole cube 0.3 × 2.7 × 0.08, with its centre raised about 1.55 above the centre
				// line.
				collector.AddCube(new Vector3(0.3f, 2.7f, 0.08f), polePositions[i] + Vector3.up * 1.5500001f, poleRotations[i], Color.white);
			}

			// 立柱顶端的斜杆
			Quaternion tilt = (rd.Orientation == TrackHWWallOrientation.RIGHT) ? Quaternion.Euler(45f, 0f, 0f) : Quaternion.Euler(135f, 0f, 0f);
			// Each pole cap is tilted 45 degrees about local x for RIGHT walls and 135 degrees
			// otherwise, raised above the pole, and shifted 0.25 along positive or negative local
			// z.
			for(int i = 0; i < polePositions.Count; ++i)
			{
				Vector3 pos = polePositions[i] + Vector3.up * 2.8999999f + new Vector3(0f, 0.27f, 0f);
				pos += (rd.Orientation == TrackHWWallOrientation.RIGHT) ?
					poleRotations[i] * new Vector3(0f, 0f, 0.25f) : poleRotations[i] * new Vector3(0f, 0f, -0.25f);
				collector.AddCube(new Vector3(0.3f, 0.8f, 0.08f), pos, poleRotations[i] * tilt, Color.white);
			}

			// 横杆
			for(int i = 0; i < polePositions.Count - 1; ++i)
			{
				// Bars span each pair of neighbouring poles, with length equal to their distance
				// and rotation halfway between them; n poles give n − 1 bays.
				Vector3 p0 = polePositions[i];
				Vector3 p1 = polePositions[i + 1];
				Vector3 size = new Vector3(Vector3.Magnitude(p0 - p1), 0.13f, 0.04f);
				Vector3 mid = (p0 + p1) * 0.5f;
				Quaternion rot = Quaternion.Slerp(poleRotations[i], poleRotations[i + 1], 0.5f);
				// Four bars sit at 2.9, 2.2, 1.5 and 0.8 above the midpoint between the two poles.
				collector.AddCube(size, mid + Vector3.up * 2.9f, rot, Color.white);
				collector.AddCube(size, mid + Vector3.up * 2.2f, rot, Color.white);
				collector.AddCube(size, mid + Vector3.up * 1.5000001f, rot, Color.white);
				collector.AddCube(size, mid + Vector3.up * 0.8000002f, rot, Color.white);

				Vector3 topPos = mid + Vector3.up * 3.45f;
				// The top bar reuses the cap tilt and is shifted 0.55 along positive or negative
				// local z, using the first pole's rotation.
				rot *= (rd.Orientation == TrackHWWallOrientation.RIGHT) ? Quaternion.Euler(45f, 0f, 0f) : Quaternion.Euler(135f, 0f, 0f);
				topPos += (rd.Orientation == TrackHWWallOrientation.RIGHT) ?
					poleRotations[i] * new Vector3(0f, 0f, 0.55f) : poleRotations[i] * new Vector3(0f, 0f, -0.55f);
				collector.AddCube(size, topPos, rot, Color.white);
			}
		}
		
		/// <summary>
		/// Generate the specified GO and index.
		/// </summary>
		/// <param name='GO'>
		/// Game object
		/// </param>
		/// <param name='index'>
		/// Index
		/// </param>
		protected override void Generate(GameObject GO, int index)
		{
			// A fresh collector per call, so each mesh holds only its own segment's geometry.
			TrackWallGeometryCollector collector = new TrackWallGeometryCollector();
			TrackHWWallMeshRange rd = rangeData[index];
			// The _N variants reuse the matching day generators, so only their table height and
			// material differ. Types without a case, such as NoWall, leave the collector empty.
			switch(rd.WallType)
			{
			case TrackHWWallType.Type0:
				GenerateWallType0(rd, collector);
				break;
			case TrackHWWallType.Type1:
				GenerateWallType1(rd, collector);
				break;
			case TrackHWWallType.Type2:
				GenerateWallType2(rd, collector);
				break;
			case TrackHWWallType.Type3:
				GenerateWallType3(rd, collector);
				break;
			case TrackHWWallType.Type4:
				GenerateWallType4(rd, collector);
				break;
			case TrackHWWallType.Type5:
				GenerateWallType5(rd, collector);
				break;
			case TrackHWWallType.Type6:
				GenerateWallType6(rd, collector);
				break;
			case TrackHWWallType.TypeCA:
				GenerateWallTypeCA(rd, collector);
				break;
			case TrackHWWallType.TypeCircuit:
				GenerateWallTypeCircuit(rd, collector);
				break;			
			case TrackHWWallType.Type0_N:
				GenerateWallType0(rd, collector);
				break;			
			case TrackHWWallType.Type1_N:
				GenerateWallType1(rd, collector);
				break;
			case TrackHWWallType.Type2_N:
				GenerateWallType2(rd, collector);
				break;
			case TrackHWWallType.Type3_N:
				GenerateWallType3(rd, collector);
				break;
			}

			Transform trans = GO.transform;
			// The GameObject moves to the centre of the collected vertices' bounds, and the
			// vertices are shifted by the same amount. For example, vertices spanning x 100 to 110
			// put the object at 105 and the vertices at −5 to 5.
			Bounds bounds = CalclulateBounds(collector.vertices);
			Vector3 center = bounds.center;
			trans.localPosition = bounds.center;
			for(int i = 0; i < collector.vertices.Count; ++i)
			{
				collector.vertices[i] = collector.vertices[i] - center;
			}
			
			// Writes into the mesh created in OnMeshCreated. Clear drops the previous build, and
			// vertices are set before triangles because Unity checks triangle indices against the
			// current vertex count.
			Mesh m = GO.GetComponent<MeshFilter>().sharedMesh;
			m.Clear(false);
			m.vertices = collector.vertices.ToArray();
			m.triangles = collector.triangles.ToArray();
			m.uv = collector.uv.ToArray();
			// Only vertices, triangles and uv are copied. Normals are recomputed from the
			// triangles here, so the normals and colors gathered by the generators never reach the
			// mesh.
			m.RecalculateNormals();
            m.RecalculateBounds();
		}
    }
}
