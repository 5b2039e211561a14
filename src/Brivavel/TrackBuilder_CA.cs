/*
 * Registers the California track builder and assembles its meshes from a CaliforniaTrackTheme. The
 * constructor creates the theme over the builder's own TrackData, so the theme's road ranges come
 * from the same data the mesh builders read. GenerateRoadMesh spawns track nodes and then builds
 * road, drift line, lane line and guard meshes on a shadowed or unshadowed branch chosen by
 * StaticShadows. It then adds the California wall type and finally builds the nodes.
 * GenerateShadowMesh adds that same wall type on top of the base shadow mesh.
 */
namespace Brivavel
{
	[TrackBuilder( "California" )]
	public class TrackBuilder_CA : TrackBuilderBase
	{
		/// <summary>
		/// lighting is passed on as the theme's lgtIndex. variationid must be 1, 2 or 3 for the
		/// theme to get a variation.
		/// </summary>
		public TrackBuilder_CA( int lighting, int variationid )
		{
			trackTheme = new CaliforniaTrackTheme( TrackData, lighting, variationid );
		}

		public override void GenerateShadowMesh( ISceneLightingBuilder SLBuilder )
		{
			// The base shadow geometry comes first, then the TypeCA highway walls, which match the
			// wall type built in GenerateRoadMesh.
			base.GenerateShadowMesh( SLBuilder );

			TrackHWWallMeshBuilder wallBuilder = new TrackHWWallMeshBuilder( trackTheme );
			wallBuilder.SetWallType( new[] { TrackHWWallType.TypeCA } );
			wallBuilder.GenerateShadowMesh( TrackData, SLBuilder );
		}

		public override void GenerateRoadMesh( ISceneLightingInfo sceneLightingInfo )
		{
			TrackNodeManager nodeManager = Track.nodeManager;

			// generate nodes
			nodeManager.SpawnNodes( TrackMeshGroup );
			// Nodes are spawned before any builder runs because every builder below reads them
			// through this nodeAccess. BuildNodes is called only after all meshes are generated.
			TrackNodeAccess nodeAccess = new TrackNodeAccess( nodeManager, TrackMeshGroup );
			
			// Generate track & track line & track guard
			TrackCurveGeomery roadSplitInfos = new TrackCurveGeomery( TrackData, trackTheme.GetRoadRanges() );
			// Lane lines leave out the drift ranges, where the drift line mesh is drawn instead.
			// Road and guard keep the full road ranges.
			TrackCurveGeomery lineSplitInfos = new TrackCurveGeomery( TrackData, trackTheme.GetRoadRanges() - TrackData.GetDriftRanges() );

			// CaliforniaTrackTheme returns true here, so with the theme set in this builder's
			// constructor the shadowed branch runs.
			if ( trackTheme.StaticShadows )
			{
				// road mesh
				TrackShadowedRoadMeshBuilder roadBuilder = new TrackShadowedRoadMeshBuilder( trackTheme, roadSplitInfos.splitInfos, nodeAccess, sceneLightingInfo );
				roadBuilder.GenerateMesh( TrackData, TrackMeshGroup );

				// driftline mesh
				TrackDriftLineShadowedMeshBuilder driftlineBuilder = new TrackDriftLineShadowedMeshBuilder( trackTheme, nodeAccess, sceneLightingInfo );
				driftlineBuilder.GenerateMesh( TrackData, TrackMeshGroup );

				// roadline mesh
				TrackLineShadowedMeshBuilder lineBuilder = new TrackLineShadowedMeshBuilder( trackTheme, lineSplitInfos.splitInfos, nodeAccess, sceneLightingInfo );
				lineBuilder.GenerateMesh( TrackData, TrackMeshGroup );

				// roadguard mesh
				TrackRoadGuardParameter rgParam = new TrackRoadGuardParameter
				{
					theme = trackTheme,	// light 정보가 필요하다.
					Height = trackTheme.RoadBlockHeight,
					Width = trackTheme.RoadBlockWidth,
				  	Material = trackTheme.Variation.RoadGuardMaterial,
					ExtendRoadUV = new UnityEngine.Vector2( 0.38090003f, 0.61910000f ),
					GuardHorizontalUV = new UnityEngine.Vector2( 0.38090003f, 0.61910000f ), GuardVerticalUV = new UnityEngine.Vector2( 0.271484020f, 0.000000000f ),
					UVScaling = 15,
				};
				// The shadowed guard uses horizontal UV 0.3809–0.6191 and UV scaling 15, while the
				// unshadowed branch uses 0.25–0.377 and 20.
				TrackRoadGuardShadowedBuilder roadguardBuilder = new TrackRoadGuardShadowedBuilder( rgParam, roadSplitInfos.SplitInfos, nodeAccess, sceneLightingInfo );
				roadguardBuilder.GenerateMesh( TrackData, TrackMeshGroup );
			}
			else
			{
				// road mesh
				TrackRoadMeshBuilder roadBuilder = new TrackRoadMeshBuilder( trackTheme, roadSplitInfos.splitInfos, nodeAccess, sceneLightingInfo );
				roadBuilder.GenerateMesh( TrackData, TrackMeshGroup );

				// driftline mesh
				TrackDriftLineMeshBuilder driftlineBuilder = new TrackDriftLineMeshBuilder( trackTheme, nodeAccess );
				driftlineBuilder.GenerateMesh( TrackData, TrackMeshGroup );

				// roadline mesh
				TrackLineMeshBuilder lineBuilder = new TrackLineMeshBuilder( trackTheme, lineSplitInfos.splitInfos, nodeAccess );
				lineBuilder.GenerateMesh( TrackData, TrackMeshGroup );

				// roadguard mesh
				TrackRoadGuardParameter rgParam = new TrackRoadGuardParameter
				{
					theme = trackTheme,	// light 정보가 필요하다.
					Height = trackTheme.RoadBlockHeight,
					Width = trackTheme.RoadBlockWidth,
				  	Material = trackTheme.Variation.RoadGuardMaterial,
					ExtendRoadUV = new UnityEngine.Vector2( 0.38090003f, 0.61910000f ),
					GuardHorizontalUV = new UnityEngine.Vector2( 0.25f, 0.376999974f ), GuardVerticalUV = new UnityEngine.Vector2( 0.271484020f, 0.000000000f ),
					UVScaling = 20,
				};
				TrackRoadGuardBuilder roadGuardBuilder = new TrackRoadGuardBuilder( rgParam, roadSplitInfos.SplitInfos, nodeAccess );
				roadGuardBuilder.GenerateMesh( TrackData, TrackMeshGroup );
			}

			// The wall is built on both branches, after the road pieces and before BuildNodes.
			TrackHWWallMeshBuilder wallBuilder = new TrackHWWallMeshBuilder( trackTheme );
			wallBuilder.SetNodeAccess( nodeAccess );
			wallBuilder.SetWallType( new[] { TrackHWWallType.TypeCA } );
			wallBuilder.GenerateMesh( TrackData, TrackMeshGroup );

			nodeManager.BuildNodes( TrackMeshGroup, true );
		}
	}
}
