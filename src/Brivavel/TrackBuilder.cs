namespace Brivavel
{
	/// <summary>
	/// The European street track: shadowed road, drift and lane lines and road guards of the
	/// European theme, with its buildings, bridge and street props placed by the base builder.
	/// </summary>
	[TrackBuilder("Euro")]
	public class TrackBuilder : TrackBuilderBase
	{
		public TrackBuilder(int lighting, int variationid)
		{
			// The European theme knows normal (0) and boss (1) lighting only.
			trackTheme = new EuroTrackTheme(TrackData, lighting == 1 ? 1 : 0);
		}

		public override void GenerateRoadMesh(ISceneLightingInfo sceneLightingInfo)
		{
			TrackNodeManager nodeManager = Track.nodeManager;
			nodeManager.SpawnNodes(TrackMeshGroup);
			TrackNodeAccess nodeAccess = new TrackNodeAccess(nodeManager, TrackMeshGroup);

			TrackCurveGeomery road = new TrackCurveGeomery(TrackData, trackTheme.GetRoadRanges());
			// Lane lines leave out the drift regions, where the drift line is drawn instead.
			TrackCurveGeomery lines = new TrackCurveGeomery(TrackData, trackTheme.GetRoadRanges() - TrackData.GetDriftRanges());

			TrackRoadGuardParameter guard = new TrackRoadGuardParameter
			{
				theme = trackTheme,
				Height = trackTheme.RoadBlockHeight,
				Width = trackTheme.RoadBlockWidth,
				Material = trackTheme.RoadGuardMaterial,
				ExtendRoadUV = new UnityEngine.Vector2(0.38090003f, 0.61910000f),
				GuardHorizontalUV = new UnityEngine.Vector2(0.25f, 0.376999974f),
				GuardVerticalUV = new UnityEngine.Vector2(0.271484020f, 0.000000000f),
				UVScaling = 20,
			};

			if (trackTheme.StaticShadows)
			{
				new TrackShadowedRoadMeshBuilder(trackTheme, road.splitInfos, nodeAccess, sceneLightingInfo).GenerateMesh(TrackData, TrackMeshGroup);
				new TrackDriftLineShadowedMeshBuilder(trackTheme, nodeAccess, sceneLightingInfo).GenerateMesh(TrackData, TrackMeshGroup);
				new TrackLineShadowedMeshBuilder(trackTheme, lines.splitInfos, nodeAccess, sceneLightingInfo).GenerateMesh(TrackData, TrackMeshGroup);
				new TrackRoadGuardShadowedBuilder(guard, road.SplitInfos, nodeAccess, sceneLightingInfo).GenerateMesh(TrackData, TrackMeshGroup);
			}
			else
			{
				new TrackRoadMeshBuilder(trackTheme, road.splitInfos, nodeAccess, sceneLightingInfo).GenerateMesh(TrackData, TrackMeshGroup);
				new TrackDriftLineMeshBuilder(trackTheme, nodeAccess).GenerateMesh(TrackData, TrackMeshGroup);
				new TrackLineMeshBuilder(trackTheme, lines.splitInfos, nodeAccess).GenerateMesh(TrackData, TrackMeshGroup);
				new TrackRoadGuardBuilder(guard, road.SplitInfos, nodeAccess).GenerateMesh(TrackData, TrackMeshGroup);
			}

			nodeManager.BuildNodes(TrackMeshGroup, true);
		}
	}
}
