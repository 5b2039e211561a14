/*
 * Builds a Vegas-themed track on top of TrackBuilderBase. The constructor builds a VegasTrackTheme
 * from the variation id and hooks a billboard builder onto start-zone, end-zone and decoration
 * builds. Lighting is switched to a night setup, and props set up directional light sources for
 * the track root and cars. GenerateRoadMesh lays down road, offroad, drift lines, lane lines and
 * side walls, then scatters background buildings. BuildingInfo records one building prefab's path
 * and bounding box.
 */
using System;
using UnityEngine;

namespace Brivavel
{
	[TrackBuilderAttribute("Vegas")]
    public class TrackBuilder_VG : TrackBuilderBase{

        private TrackLightBillboardManager billboardBuilder;
        public TrackBuilder_VG(int lighting, int variationid) 
		{	
			trackTheme = new VegasTrackTheme(this.TrackData, lighting, variationid);

            billboardBuilder = new TrackLightBillboardManager();
            // The same handler is added to all three delegates, so every start zone, end zone and
            // decoration object passed to them goes through the billboard manager.
            OnStartZoneBuildDelegate += BuildBillboard;
            OnEndZoneBuildDelegate += BuildBillboard;
            OnDecorationBuildDelegate += BuildBillboard;

        }

        protected void BuildBillboard(GameObject GO)
        {
            billboardBuilder.Build(GO);
        }

        protected override bool BuildLighting()
        {
            // The base setup runs first; then the scene's directional light is flagged as a night
            // scene and a light buffer renderer is created, and the method returns true
            // unconditionally.
            base.BuildLighting();
            TrackDirectionalLight dirLight = GetSceneDirectionalLight();
            dirLight.isNightScene = true;
            CreateLightBufferRenderer();
            return true;
        }

        protected override void BuildProps(ISceneLightingBuilder SLBuilder)
        {
            base.BuildProps(SLBuilder);

            TrackDirectionalLightSourceManager.Instance.Initialize(this.TrackRoot);
            // This is a static flag reached through the type, so it changes directional lighting
            // for every car, not only those on this track.
            CarColor.GlobalUseCustomDirectionalLighting = true;
        }

        public override void GenerateRoadMesh(ISceneLightingInfo sceneLightingInfo)
        {
            TrackNodeManager nodeManager = Track.nodeManager;
            nodeManager.SpawnNodes(TrackMeshGroup);
            TrackNodeAccess nodeAccess = new TrackNodeAccess(nodeManager, TrackMeshGroup);
            TrackCurveGeomery trackCurveGeomery = new TrackCurveGeomery(this.TrackData, trackTheme.GetRoadRanges());
            // The second geometry covers the theme's road ranges with the drift ranges subtracted;
            // only the lane-line builder below uses it, while road, offroad and drift-line meshes
            // use the full ranges.
            TrackCurveGeomery trackCurveGeomery2 = new TrackCurveGeomery(this.TrackData, trackTheme.GetRoadRanges() - this.TrackData.GetDriftRanges());
            TrackRoadMeshBuilder trackRoadMeshBuilder = new TrackRoadMeshBuilder(base.trackTheme, trackCurveGeomery.splitInfos, nodeAccess, sceneLightingInfo);
            trackRoadMeshBuilder.GenerateMesh(this.TrackData, TrackMeshGroup);
            TrackOffroadMeshBuilder trackOffroadMeshBuilder = new TrackOffroadMeshBuilder(base.trackTheme, trackCurveGeomery.splitInfos, trackCurveGeomery.splitInfos, nodeAccess);
            trackOffroadMeshBuilder.GenerateMesh(this.TrackData, TrackMeshGroup);
            TrackDriftLineMeshBuilder trackDriftLineMeshBuilder = new TrackDriftLineMeshBuilder(base.trackTheme, nodeAccess);
            trackDriftLineMeshBuilder.GenerateMesh(this.TrackData, TrackMeshGroup);
            TrackLineMeshBuilder trackLineMeshBuilder = new TrackLineMeshBuilder(base.trackTheme, trackCurveGeomery2.splitInfos, nodeAccess);
            trackLineMeshBuilder.GenerateMesh(this.TrackData, TrackMeshGroup);
            TrackSimpleWallMeshBuilder trackSimpleWallMeshBuilder = new TrackSimpleWallMeshBuilder(base.trackTheme, nodeAccess);
            trackSimpleWallMeshBuilder.Height = 3f;
            // The wall is 3 units tall at offset 37, and its material path comes from the theme's
            // selected variation.
            trackSimpleWallMeshBuilder.Offset = 37f;
            trackSimpleWallMeshBuilder.Material = base.trackTheme.Variation.WallMaterial;
            trackSimpleWallMeshBuilder.GenerateMesh(this.TrackData, TrackMeshGroup);
            // The building group is emptied before scattering, so a rebuild does not stack a
            // second set; the scatter uses these four paths, not the theme's BuildingList.
            Utility.DestroyChildren(this.BGBuildingGroup, null);
            TrackNodeAccessSingle nodeAccess2 = new TrackNodeAccessSingle(this.BGBuildingGroup);
            TrackBuildingScatter buildingScatter = new TrackBuildingScatter(this.TrackData, base.trackTheme, nodeAccess2, this.Track.quadTree, this.Track.distanceMap);
            string[] buildingPaths = new string[]
            {
                "Track/VG/VG_Common/Buildings/VG_ext_001",
                "Track/VG/VG_Common/Buildings/VG_ext_002",
                "Track/VG/VG_Common/Buildings/VG_ext_004",
                "Track/VG/VG_Common/Buildings/VG_ext_005"
            };
            buildingScatter.BuildingPaths = buildingPaths;
            buildingScatter.Scatter();
            // A temporary TrackNode lets the node manager build the building group as one node,
            // and then the component is removed; the editor needs DestroyImmediate because
            // deferred Destroy is not allowed there outside play mode.
            TrackNode trackNode = this.BGBuildingGroup.AddComponent<TrackNode>();
            this.Track.nodeManager.BuildNodeOnly(trackNode, true);
            if (UnityEngine.Application.isEditor)
            {
                UnityEngine.Object.DestroyImmediate(trackNode);
            }
            else
            {
                UnityEngine.Object.Destroy(trackNode);
            }
            
            // Node building for the mesh group runs last, after every mesh builder above has
            // written into TrackMeshGroup.
            nodeManager.BuildNodes(TrackMeshGroup, true);
        }
    }

    /// <summary>
    /// Width reads the x component of the bounding-box dimension.
    /// </summary>
    public class BuildingInfo
    {
        /// <summary>
        /// Resource Path.
        /// </summary>
        public string path;

        /// <summary>
        /// Loaded Prefab.
        /// </summary>
        public UnityEngine.Object prefab;

        /// <summary>
        /// Dimension of bouding box.
        /// </summary>
        public Vector3 dimension;

        /// <summary>
        /// Center of bounding box.
        /// </summary>
        public Vector3 center;

        /// <summary>
        /// Width
        /// </summary>
        public float Width
        {
            get
            {
                return dimension.x;
            }
        }
    }
}
