/*
 * Builds a night highway track by extending TrackBuilderBase with a HighwayTrackNightTheme. The
 * constructor chooses the theme for a variation, creates a wall mesh builder with a fixed
 * wall-type sequence, and hooks BuildBillboard onto the start zone, end zone and decoration
 * delegates. BuildLighting marks the scene directional light as night. BuildProps places optional
 * bridges, then decorations and buildings, and registers their nodes. GenerateRoadMesh builds the
 * road, drift line, guards, shoulders, walls, background buildings and a depth-only wall on the
 * LightBuffer layer. bridgeRanges is written by BuildProps only when bridges are built, yet the
 * decoration builder and the battle camera always read it.
 */
using System;

using UnityEngine;
namespace Brivavel
{
	[TrackBuilderAttribute("HighwayNight")]
	public class TrackBuilder_HWN : TrackBuilderBase
	{
		
		private int variationId;
		/// <summary>
		/// These flags are fixed in the constructor: drift guard rails and wall on, bridge and
		/// track line off. BuildProps, GenerateShadowMesh and GenerateRoadMesh branch on them.
		/// </summary>
		private bool bBuildDriftGuardRails;
		private bool bBuildWall;
		private bool bBuildBridge;
		private bool bBuildTrackLine;
		/// <summary>
		/// Created only when bBuildWall is set. Every use sits under the same flag.
		/// </summary>
		private TrackHWWallMeshBuilder wallBuilder;
		
		/// <summary>
		/// Keeps its default value unless BuildProps builds bridges, and it is passed on to
		/// decorations and the battle camera either way.
		/// </summary>
		private TrackRange bridgeRanges;
		
		/// <summary>
		/// One manager serves all three hooked delegates. Each call passes in the GameObject that
		/// was just built.
		/// </summary>
		private TrackLightBillboardManager billboardBuilder;
		
		/// <summary>
		/// The theme is created first because the wall builder's constructor takes it.
		/// </summary>
		public TrackBuilder_HWN(int lightingIndex, int variationid)
		{
			this.bBuildDriftGuardRails = true;
			this.bBuildWall = true;
			this.bBuildTrackLine = false;
			
			
			this.bBuildBridge = false;
			this.variationId = variationid;

			trackTheme = new HighwayTrackNightTheme(TrackData, lightingIndex, variationid);
			billboardBuilder = new TrackLightBillboardManager();
			
			OnStartZoneBuildDelegate += BuildBillboard;
			OnEndZoneBuildDelegate += BuildBillboard;
			OnDecorationBuildDelegate += BuildBillboard;
			
			if (this.bBuildWall)
			{
				this.wallBuilder = new TrackHWWallMeshBuilder(trackTheme);
				// Ten wall types in order: one Type0_N, seven Type1_N, one Type2_N and one
				// Type3_N.
				this.wallBuilder.SetWallType(new TrackHWWallType[]{
					TrackHWWallType.Type0_N, 
					TrackHWWallType.Type1_N, TrackHWWallType.Type1_N, 
					TrackHWWallType.Type1_N, TrackHWWallType.Type1_N, 
					TrackHWWallType.Type1_N, TrackHWWallType.Type1_N, 
					TrackHWWallType.Type1_N, TrackHWWallType.Type2_N, 
					TrackHWWallType.Type3_N});
			}
		}
		
		/// <summary>
		/// Runs the base lighting setup before flagging the directional light as a night scene and
		/// creating the light buffer renderer. Always returns true.
		/// </summary>
		protected override bool BuildLighting()
		{
			base.BuildLighting();
			
			TrackDirectionalLight directionalLight = GetSceneDirectionalLight();
			directionalLight.isNightScene = true;
			
			CreateLightBufferRenderer();
			
			return true;
		}
		
		public override void GenerateShadowMesh(ISceneLightingBuilder SLBuilder)
		{
			base.GenerateShadowMesh(SLBuilder);
			
			// Same flag as in the constructor, so wallBuilder is non-null whenever this branch
			// runs.
			if (bBuildWall)
			{
				wallBuilder.GenerateShadowMesh(TrackData, SLBuilder);
			}
		}
		
		protected void BuildBillboard(GameObject GO)
		{
			billboardBuilder.Build(GO);
		}
		
		protected void BuildLocalDirectionalLighting(GameObject GO)
		{
		}
		
		protected override void BuildProps(ISceneLightingBuilder SLBuilder)
		{
			TrackNodeManager nodeManager = Track.nodeManager;
			
			// bridge builder may reset the province of begin/end zone minimap
			// build bridge before begin/end zone
			if (bBuildBridge)
			{
				GameObject group = BridgeGroup;
				
				Utility.DestroyChildren(group);
				
				TrackNodeAccessSingle access = new TrackNodeAccessSingle(BridgeGroup);
				
				TrackHWBridgeBuilder bridgeBuilder = new TrackHWBridgeBuilder(TrackData, trackTheme, access, Track.quadTree, Track.distanceMap);
				
				// Random.Range with int arguments excludes the upper bound, so it yields 0 or 1,
				// giving each segment prefab an even chance.
				bridgeBuilder.BridgePrefab = UnityEngine.Random.Range(0, 2) == 0 ? "Track/HW/HW_Common/Props/HW_BridgeSegment01" : "Track/HW/HW_Common/Props/HW_BridgeSegment02";
				bridgeBuilder.PillarPrefab = "Track/HW/HW_Common/Props/HW_BridgePillar01";
				
				bridgeBuilder.Build(SLBuilder, group);
				
				// fake a node that contains whole world:
				// icons shall be displayed
				// or else distance from edge SHOULD be considered
				bool bCreateGiantNode = true;
				// Adds a temporary TrackNode to the group, registers it with BuildNodeOnly, then
				// removes the component. The editor path uses DestroyImmediate because Destroy is
				// deferred and Unity rejects it in edit mode.
				if (bCreateGiantNode) {
					TrackNode giantNode = group.AddComponent<TrackNode>();
					Track.nodeManager.BuildNodeOnly(giantNode, true);
					if (Application.isEditor) {
						GameObject.DestroyImmediate(giantNode);
					} else {
						GameObject.Destroy(giantNode);
					}
				}

				bridgeRanges = bridgeBuilder.BridgeRanges;
			}
			
			GameObject GO = DecorationGroup;
			Utility.DestroyChildren(GO);
			nodeManager.SpawnNodes(GO);
			
			// ExceptionalRanges receives bridgeRanges so decorations can account for bridge spans.
			// Placement through BuildNonoverlapping happens here, but decoBuilder.Build runs only
			// after the buildings are finished.
			TrackDecorationBuilder decoBuilder = new TrackDecorationBuilder(Track.Data, trackTheme, new TrackNodeAccess(nodeManager, GO), Track.quadTree, SLBuilder);
			decoBuilder.LightRegionQuery = TrackDirectionalLightSourceManager.Instance;
			decoBuilder.ExceptionalRanges = bridgeRanges;
			decoBuilder.BuildNonoverlapping(1);
			
			// Build Buildings
			GameObject GO2 = BuildingGroup;
			nodeManager.SpawnNodes(GO2);
			
			TrackNodeAccess access2 = new TrackNodeAccess(nodeManager, GO2);
			
			// The theme's ranges already exclude the start and end zones (see GetRoadRanges).
			// TrackCurveGeomery splits them into the pieces given to SetRange.
			TrackRange ranges = trackTheme.GetRoadRanges();
			
			TrackCurveGeomery curveGeomeryTheme = new TrackCurveGeomery(TrackData, ranges);

			TrackBuildingBuilder buildingBuilder = new TrackBuildingBuilder(trackTheme, Track.quadTree, access2, SLBuilder);
			buildingBuilder.SetData(TrackData);
			buildingBuilder.BuildDriftRegion = false;
			buildingBuilder.BaseElevation = -16;
			buildingBuilder.RandomElevationRange = 14;
			buildingBuilder.SetRange(curveGeomeryTheme.SplitInfos, curveGeomeryTheme.SplitInfos);
			
			buildingBuilder.RSD = new TrackBuildingBuilder.RandomSkipDesc(){
				Probability = 0.3f,
				DistanceLow = 50,
				DistanceHigh = 20,
			};
			
			buildingBuilder.Build();
			
			// The building nodes are built before the decorations. The decoration group's nodes
			// are built only after OnDecorationBuildDelegate, so billboards added by
			// BuildBillboard are in place first.
			nodeManager.BuildNodes(GO2, true);
			
			decoBuilder.Build();

			if (OnDecorationBuildDelegate != null)
			{
				OnDecorationBuildDelegate.Invoke(GO);
			}
			
			nodeManager.BuildNodes(GO, true);

			// The battle camera gets bridgeRanges only when a BattleManager instance exists.
			if (BattleManager.Instance != null)
			{
				BattleManager.Instance.SetCameraDramaticExceptionRange(bridgeRanges);
			}
			
			// set scene lights position
			TrackDirectionalLightSourceManager.Instance.Initialize(TrackRoot);
			// Set after the light sources are initialised with TrackRoot.
			CarColor.GlobalUseCustomDirectionalLighting = true;
		}
		
		
		
		
		public override void GenerateRoadMesh(ISceneLightingInfo sceneLightingInfo)
		{
			TrackNodeManager nodeManager = Track.nodeManager;
			nodeManager.SpawnNodes(TrackMeshGroup);
			
			TrackNodeAccess access = new TrackNodeAccess(nodeManager, TrackMeshGroup);
			
			// This geometry covers the theme ranges and is used for the road and guards.
			TrackCurveGeomery curveGeomeryTheme = new TrackCurveGeomery(TrackData, trackTheme.GetRoadRanges());
			// The same ranges minus the drift ranges, used only for the track line when
			// bBuildTrackLine is on.
			TrackCurveGeomery curveGeomeryDrift = new TrackCurveGeomery(TrackData, trackTheme.GetRoadRanges() - TrackData.GetDriftRanges());
			
			
			// UV values are fractions written as n/1024 or n/256. The guard material comes from
			// the variation rather than from the theme's RoadGuardMaterial.
			TrackRoadGuardParameter guardParam = new TrackRoadGuardParameter()
			{
				theme = trackTheme,
				Height = 1.2f,
				Width = 1.0f,
				Material = trackTheme.Variation.RoadGuardMaterial,
				
				ExtendRoadUV = new Vector2(420.0f / 1024, 0),
				GuardHorizontalUV = new Vector2(604.0f / 1024, 138.0f / 256),
				GuardVerticalUV = new Vector2(552.0f / 1024, 422.0f / 1024),
				
				UVScaling = 16,
			};
			
			// This theme returns false, so the non-shadowed builders in the else branch run. The
			// shadowed branch differs by passing sceneLightingInfo to every builder.
			if (trackTheme.StaticShadows)
			{
				TrackShadowedRoadMeshBuilder roadMeshBuilder = new TrackShadowedRoadMeshBuilder(trackTheme, curveGeomeryTheme.splitInfos, access, sceneLightingInfo);
				roadMeshBuilder.GenerateMesh(TrackData, TrackMeshGroup);
				
				TrackDriftLineShadowedMeshBuilder driftLineBuilder = new TrackDriftLineShadowedMeshBuilder(trackTheme, access, sceneLightingInfo);
				driftLineBuilder.GenerateMesh(TrackData, TrackMeshGroup);
				
				if (bBuildTrackLine)
				{
					TrackLineShadowedMeshBuilder lineBuilder = new TrackLineShadowedMeshBuilder(trackTheme, curveGeomeryDrift.splitInfos, access, sceneLightingInfo);
					lineBuilder.GenerateMesh(TrackData, TrackMeshGroup);
				}
				
				TrackRoadGuardShadowedBuilder guardBuilder = new TrackRoadGuardShadowedBuilder(
					guardParam, 
					curveGeomeryTheme.SplitInfos, 
					access, 
					sceneLightingInfo);
				
				guardBuilder.GenerateMesh(TrackData, TrackMeshGroup);
			}
			else
			{
				TrackRoadMeshBuilder roadMeshBuilder = new TrackRoadMeshBuilder(trackTheme, curveGeomeryTheme.splitInfos, access, sceneLightingInfo);
				roadMeshBuilder.GenerateMesh(TrackData, TrackMeshGroup);
				
				TrackDriftLineMeshBuilder driftLineBuilder = new TrackDriftLineMeshBuilder(trackTheme, access);
				driftLineBuilder.GenerateMesh(TrackData, TrackMeshGroup);
				
				if (bBuildTrackLine)
				{
					TrackLineMeshBuilder lineBuilder = new TrackLineMeshBuilder(trackTheme, curveGeomeryDrift.splitInfos, access);
					lineBuilder.GenerateMesh(TrackData, TrackMeshGroup);
				}
				
				TrackRoadGuardBuilder guardBuilder = new TrackRoadGuardBuilder(
					guardParam,
					curveGeomeryTheme.SplitInfos,
					access);
				
				guardBuilder.GenerateMesh(TrackData, TrackMeshGroup);
			}
			
			// Build DriftGuard Rails (J Line)(两根大柱子)
			if (bBuildDriftGuardRails)
			{
				TrackShoulderMeshBuilder shoulderMeshBuilder = new TrackShoulderMeshBuilder(access);
				// ClearMesh is called only before the first of the two shoulder passes. Both
				// passes share access and TrackMeshGroup.
				shoulderMeshBuilder.ClearMesh(TrackMeshGroup);
				
				TrackShoulderParameter shoulderParam = new TrackShoulderParameter()
				{
					theme = trackTheme,
					Height = 1.1f,
					Width = 0.3f,
					Offset = 2.0f,
					UVScale = 16.0f,
					Material = "Track/HWN/HWN_Common/Materials/TX_RoadGuard01_HWN",
					InnerHorizontalUV = new Vector2(952.0f / 1024, 912.0f / 1024),
					InnerVerticalUV = new Vector2(952.0f / 1024, 912.0f / 1024)
				};
				shoulderMeshBuilder.parameter = shoulderParam;
				shoulderMeshBuilder.GenerateMesh(TrackData, TrackMeshGroup);
				
				shoulderMeshBuilder = new TrackShoulderMeshBuilder(access);
				// The second pass sits further out and is taller (offset 4, height 2). It is set
				// to the Outside side and uses an animated road sign material.
				shoulderParam = new TrackShoulderParameter()
				{
					theme = trackTheme,
					Height = 2.0f,
					Width = 0.3f,
					Offset = 4.0f,
					UVScale = 8.0f,
					Material = "Track/HWN/HWN_Common/Materials/HWN_AnimatedRoadSign_01",
					InnerHorizontalUV = new Vector2(1.0f, 0.0f),
					InnerVerticalUV = new Vector2(1.0f, 0.0f),
					
					Side = TrackShoulderParameter.SideType.Outside
				};
				shoulderMeshBuilder.parameter = shoulderParam;
				shoulderMeshBuilder.GenerateMesh(TrackData, TrackMeshGroup);
			}
			
			if (bBuildWall)
			{
				// The wall builder gets its node access here because its constructor runs before
				// any access exists.
				wallBuilder.SetNodeAccess(access);
				wallBuilder.GenerateMesh(TrackData, TrackMeshGroup);
			}
			
			Utility.DestroyChildren(BGBuildingGroup);
			
			TrackNodeAccessSingle acces2 = new TrackNodeAccessSingle(BGBuildingGroup);
			
			TrackBuildingScatter buildingScatter = new TrackBuildingScatter(TrackData, trackTheme, acces2, Track.quadTree, Track.distanceMap);
			
			buildingScatter.BuildingPaths = trackTheme.BuildingList;
			buildingScatter.BaseElevation = -25;
			buildingScatter.RandomElevationRange = 25;
				
			buildingScatter.Scatter();
			
			// Uses the same temporary giant-node pattern as the bridge group in BuildProps, this
			// time for the scattered background buildings.
			TrackNode giantNode = BGBuildingGroup.AddComponent<TrackNode>();
			Track.nodeManager.BuildNodeOnly(giantNode, true);
			if (Application.isEditor) {
				GameObject.DestroyImmediate(giantNode);
			} else {
				GameObject.Destroy(giantNode);
			}

			// add SimpleWall
			TrackSimpleWallMeshBuilder simpleWallBuilder = new TrackSimpleWallMeshBuilder(trackTheme, access);
			simpleWallBuilder.Offset = 1.0f;
			simpleWallBuilder.Height = 5.0f;
			// LayerMask.NameToLayer returns -1 when no layer has that name.
			simpleWallBuilder.Layer = LayerMask.NameToLayer("LightBuffer");
			
			simpleWallBuilder.Material = "Materials/depthonly";
			// Overwrites the assignment just above, so this path is the one kept. MaterialInstance
			// is then set to a copy of the loaded depth-only material.
			simpleWallBuilder.Material = "Track/HW/HW_V2/TX_Wall02_HW";
			
			UnityEngine.Object mat = Resources.Load("Shaders/Custom/Effect/DepthonlyMaterial");
			simpleWallBuilder.MaterialInstance = UnityEngine.Object.Instantiate(mat) as Material;
			
			simpleWallBuilder.GenerateMesh(TrackData, TrackMeshGroup);
			
			// Runs last so that the nodes are built after every mesh under TrackMeshGroup exists.
			nodeManager.BuildNodes(TrackMeshGroup, true);
		}
		
	}
}
