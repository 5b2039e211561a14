/*
 * Builds a circuit track scene from track data. The builder is registered under the name Circuit
 * and is driven by a CircuitTrackTheme created in the constructor. GenerateRoadMesh fills the
 * track mesh group with road, drift lines, lane lines, guards, shoulders, billboards, walls, a
 * ground quad, trees and hills, then scatters a tower group and background hills whose nodes are
 * built one at a time. BuildProps clears and refills the decoration and building groups, placing
 * buildings only near the two ends of the track. Node groups are spawned before their builders run
 * and are built with BuildNodes once every builder has added to them. Overrides of the start and
 * end location builders also register the two zones in the quadtree.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Brivavel
{
    [TrackBuilderAttribute("Circuit")]
    public class TrackBuilder_CI : TrackBuilderBase
    {
        /// <summary>
        /// Group names that TowerMeshGroup and BGHillMeshGroup pass to GetGroupObject.
        /// </summary>
        string TowerMeshGroupName = "TowerMesh";
        string BGHillMeshGroupName = "BGHillMesh";

        /// <summary>
        /// The theme receives this.TrackData as it stands once base() has finished, and keeps that
        /// reference for its GetRoadRanges calls. lighting becomes the theme's lgtIndex, so only 0
        /// and 1 give the theme a lighting preset.
        /// </summary>
        public TrackBuilder_CI(int lighting,int variation)
            :base()
        {
            trackTheme = new CircuitTrackTheme(this.TrackData, lighting);
        }

        public GameObject TowerMeshGroup
        {
            get { return GetGroupObject(TowerMeshGroupName); }
        }

        public GameObject BGHillMeshGroup
        {
            get { return GetGroupObject(BGHillMeshGroupName); }
        }

        /// <summary>
        /// Each of count entries is picked with Random.Range(0, 2), which yields 0 or 1 because the
        /// int overload excludes the upper bound. 0 maps to RepeatTowerIndex and 1 to
        /// RepeatTowerIndex2. A count of zero or less returns an empty list. The method is hooked
        /// to the wall builder as GetWallTypesDelegate.
        /// </summary>
        protected List<TrackHWWallType> GetWallTypes(int count, bool isMiddle, bool bNoSideWalls)
        {
            var list = new List<TrackHWWallType>();
            for (int i = 0; i < count; ++i)
            {
                int isTower = UnityEngine.Random.Range(0, 2);
                list.Add((isTower == 0) ? TrackHWWallType.RepeatTowerIndex : TrackHWWallType.RepeatTowerIndex2);
            }
            return list;
        }

        protected override void BuildProps(ISceneLightingBuilder SLBuilder)
        {
            var nodeMgr = this.Track.nodeManager;

            var propDstGroup = DecorationGroup;
            // Existing decoration children are destroyed before nodes are spawned, so that
            // rebuilding does not stack a second set of props on the first.
            Utility.DestroyChildren(propDstGroup);
            nodeMgr.SpawnNodes(propDstGroup);

			var builder = new TrackDecorationBuilder(this.Track.Data, trackTheme, new TrackNodeAccess(nodeMgr, propDstGroup), this.Track.quadTree, SLBuilder);
            // The decoration builder runs in two steps around the building pass. This
            // non-overlapping step comes before the buildings, and builder.Build runs only after
            // them. Both builders are given this.Track.quadTree.
            builder.BuildNonoverlapping(1);

            var buildingDstGroup = BuildingGroup;
            nodeMgr.SpawnNodes(buildingDstGroup);
            var nodeAccess = new TrackNodeAccess(nodeMgr, buildingDstGroup);
            TrackCurveGeomery buildingGeom = null;
            {
                var roadRanges = trackTheme.GetRoadRanges();

                // Buildings are kept near the two ends by subtracting the span from
                // StartZoneDistance + 500 to Length - 500. With a length of 3000, that span is 575
                // to 2500. Only 75 to 575, and 2500 up to where GetRoadRanges stops before the
                // goal, remain.
                const float kShoulderDistance = 500;

                var ignore = new TrackRange();
                var left = trackTheme.StartZoneDistance + kShoulderDistance;
                var right = this.TrackData.Length - kShoulderDistance;
                // For a length of 1075 or less, left is not below right (a length of 1000 gives
                // 575 against 500). Nothing is then subtracted, and buildings may use every road
                // range.
                if (left < right)
                {
                    ignore.Add(left, right);
                    buildingGeom = new TrackCurveGeomery(this.TrackData, roadRanges - ignore);
                }
                else
                {
                    buildingGeom = new TrackCurveGeomery(this.TrackData, roadRanges);
                }
            }

            var buildingBuilder = new TrackBuildingBuilder(trackTheme, this.Track.quadTree, nodeAccess, SLBuilder);
            buildingBuilder.SetData(this.TrackData);
            buildingBuilder.BuildDriftRegion = false;
            // The same split list is passed for both arguments.
            buildingBuilder.SetRange(buildingGeom.SplitInfos, buildingGeom.SplitInfos);
            // Random skips: probability 0.3, with a distance drawn between 80 and 250.
            buildingBuilder.RSD = new TrackBuildingBuilder.RandomSkipDesc() { Probability = 0.3f, DistanceLow = 80.0f, DistanceHigh = 250.0f };
            buildingBuilder.Build();

            // Building nodes are built before the remaining decorations are placed, and the
            // decoration group is built last.
            nodeMgr.BuildNodes(buildingDstGroup, true);

            builder.Build();

            nodeMgr.BuildNodes(propDstGroup, true);
        }

        public override void GenerateRoadMesh(ISceneLightingInfo sceneLightingInfo)
        {
            var nodeMgr = this.Track.nodeManager;
            nodeMgr.SpawnNodes(TrackMeshGroup);

            var nodeAccess = new TrackNodeAccess(nodeMgr, TrackMeshGroup);

            // Geometry comes from the theme's road ranges, so the mesh sections skip 0 to 75 and
            // everything from GoalDistance to Length.
            TrackCurveGeomery geom = new TrackCurveGeomery(this.TrackData, trackTheme.GetRoadRanges());

            // road side
            var guardParameter = new TrackRoadGuardParameter()
            {
                theme = trackTheme,
                Height = 1.2f,
                Width = 0.7f,
                Material = "Track/CI/CI_V1/RoadGuard_CI01",
                ExtendRoadUV = new Vector2(55.0f / 64.0f, 24.25f / 64.0f),
                GuardHorizontalUV = new Vector2(20.25f / 64.0f, 14.0f / 64.0f),
                GuardVerticalUV = new Vector2(23.875f / 64.0f, 9.875f / 64.0f),
                UVScaling = 16,
            };


            // CircuitTrackTheme.StaticShadows returns true, so with this builder's theme only the
            // shadowed branch runs, and those builders also take sceneLightingInfo. The guard
            // parameter above, shared by both branches, gives its UVs as texel positions divided
            // by 64; for example, 55/64 = 0.859375.
            if (trackTheme.StaticShadows)
            {
                var roadBuilder = new TrackShadowedRoadMeshBuilder(trackTheme, geom.splitInfos, nodeAccess, sceneLightingInfo);
                roadBuilder.GenerateMesh(this.TrackData, TrackMeshGroup);

                var driftLineMeshBulder = new TrackDriftLineShadowedMeshBuilder(trackTheme, nodeAccess, sceneLightingInfo);
                driftLineMeshBulder.GenerateMesh(this.TrackData, TrackMeshGroup);

                var buildr = new TrackLineShadowedMeshBuilder(trackTheme,geom.splitInfos,nodeAccess,sceneLightingInfo);

                buildr.GenerateMesh(this.TrackData, TrackMeshGroup);

                new TrackRoadGuardShadowedBuilder(guardParameter, geom.SplitInfos, nodeAccess, sceneLightingInfo)
                    .GenerateMesh(this.TrackData,TrackMeshGroup);

            }
            else
            {
                var roadBuilder = new TrackRoadMeshBuilder(trackTheme, geom.splitInfos, nodeAccess, sceneLightingInfo) { MirrorUV = false };
                roadBuilder.GenerateMesh(this.TrackData, TrackMeshGroup);

                var driftLineMeshBulder = new TrackDriftLineMeshBuilder(trackTheme, nodeAccess);
                driftLineMeshBulder.GenerateMesh(this.TrackData, TrackMeshGroup);

                var lineBuilder = new TrackLineMeshBuilder(trackTheme, geom.splitInfos, nodeAccess);
                lineBuilder.GenerateMesh(this.TrackData, TrackMeshGroup);

                new TrackRoadGuardBuilder(guardParameter, geom.SplitInfos, nodeAccess).GenerateMesh(this.TrackData, TrackMeshGroup);
            }
            var shoulderMeshBulder = new TrackShoulderMeshBuilder(nodeAccess);
            // The old shoulder mesh is cleared before the parameter is assigned and the new mesh
            // generated. The shoulder UVs are positions over 256, such as 20.5/256 ≈ 0.08.
            shoulderMeshBulder.ClearMesh(TrackMeshGroup);
            var shoulderParameter = new TrackShoulderParameter()
            {
                theme = trackTheme,
                Height = 0.1f,
                Width = 1.0f,
                UVScale = 16.0f,
                Material = "Track/CI/CI_V1/RoadShoulder_CI01",
                InnerHorizontalUV = new Vector2(20.5f / 256.0f, 3.0f / 256.0f),
                InnerVerticalUV = new Vector2(3.0f / 256.0f, 0.0f),
                Side = TrackShoulderParameter.SideType.BothSides,
                Layer = "OcclusionCullee",
            };
            shoulderMeshBulder.parameter = shoulderParameter; 
            shoulderMeshBulder.GenerateMesh(this.TrackData, TrackMeshGroup);



            var billboardMesh = new TrackBillboardMeshBuilder(trackTheme,geom.splitInfos,nodeAccess);
            billboardMesh.GenerateMesh(this.TrackData,TrackMeshGroup);


            // wall / pole
            var hwWallMeshBuilder = new TrackHWWallMeshBuilder(trackTheme);
            hwWallMeshBuilder.SetNodeAccess(nodeAccess);
            // Because GetWallTypes draws a random tower type for each wall, wall layouts differ
            // between runs unless Unity's random state is seeded first.
            hwWallMeshBuilder.GetWallTypesDelegate += GetWallTypes;
            hwWallMeshBuilder.GenerateMesh(this.TrackData, TrackMeshGroup);

            // Replaces any active object named Ground with a fresh quad.
            GenerateGroundPlane();

            TrackTreeScatter treeScatter = new TrackTreeScatter(this.TrackData, trackTheme, nodeAccess, this.Track.quadTree, this.Track.distanceMap);
            treeScatter.ScatterTrees();

            TrackHillScatter hillScatter = new TrackHillScatter(this.TrackData, trackTheme, nodeAccess, this.Track.quadTree, this.Track.distanceMap);
            hillScatter.Scatter();

            // for our circuit we have a tower
            Utility.DestroyChildren(TowerMeshGroup);
            // The tower scatter writes into its own single group rather than into the node
            // manager's spawned nodes for TrackMeshGroup.
            TrackNodeAccessSingle singleAccess = new TrackNodeAccessSingle(TowerMeshGroup);
            TrackElectronincTowerScatter towerScatter = new TrackElectronincTowerScatter(this.TrackData, trackTheme, singleAccess, this.Track.quadTree,this.Track.distanceMap);
            towerScatter.Scatter();
            var towerTrackNode = TowerMeshGroup.AddComponent<TrackNode>();
            // A temporary TrackNode is attached to the tower group so that BuildNodeOnly has a
            // node to process, and it is removed right after.
            this.Track.nodeManager.BuildNodeOnly(towerTrackNode, true);
            // destroy track node , so the whole nodes wont be just woked
            if (UnityEngine.Application.isEditor)
            {
                // Application.isEditor is also true in play mode inside the editor, so
                // DestroyImmediate runs there as well. Destroy cannot be called in edit mode and
                // only takes effect at the end of the frame, whereas DestroyImmediate removes the
                // component at once.
                UnityEngine.Object.DestroyImmediate(towerTrackNode);
            }
            else
            {
                UnityEngine.Object.Destroy(towerTrackNode);
            }

            {
                Utility.DestroyChildren(BGHillMeshGroup);
                TrackNodeAccessSingle bgHillAcesss = new TrackNodeAccessSingle(BGHillMeshGroup);
                TrackBackgroundHillScatter bgHillScatter = new TrackBackgroundHillScatter(this.TrackData, trackTheme, bgHillAcesss, this.Track.quadTree,this.Track.distanceMap);
                bgHillScatter.Scatter();

                // Each parent node returned by the hill scatter gets its own temporary TrackNode,
                // which is built and then removed the same way as the tower's.
                var bgNodes = bgHillScatter.GetParentNodes();
                foreach (var node in bgNodes)
                {
                    var bgNode = node.AddComponent<TrackNode>();
                    this.Track.nodeManager.BuildNodeOnly(bgNode, true);
                    if (UnityEngine.Application.isEditor)
                    {
                        UnityEngine.Object.DestroyImmediate(bgNode);
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(bgNode);
                    }
                    
                }
                
                
            }

            // Runs last so that every mesh the builders above placed under TrackMeshGroup is
            // included.
            nodeMgr.BuildNodes(TrackMeshGroup, true);
        }

        /// <summary>
        /// Destroys any active object named Ground, then places a 1500-unit quad at the XZ centre
        /// of the world-space bounds of the track points, 0.5 below y = 0. The quad's size does not
        /// depend on the bounds. Points spanning x -200 to 600 and z 100 to 500 give a centre of
        /// (200, -0.5, 300) and the same 1500 by 1500 quad. With no points, the bounds stay at
        /// float.MaxValue and float.MinValue, which sum to zero, so the quad is centred on the
        /// origin.
        /// </summary>
        private void GenerateGroundPlane()
        {
            var groundName = "Ground";
            var groundObj = GameObject.Find(groundName);
            if (groundObj != null)
            {
                GameObject.DestroyImmediate(groundObj);
            }
            const float groundYOffset = -0.5f;
            const float groundScale = 1500f;

            var planePoints = this.TrackData.Points;
            Vector3 maxPoint = new Vector3(float.MinValue, 0, float.MinValue);
            Vector3 minPoint = new Vector3(float.MaxValue, 0, float.MaxValue);
            for (int i = 0, c = planePoints.Count; i < c; ++i)
            {
                var posOnGround = TrackData.CanvasToWorld(planePoints[i].Position);
                if (posOnGround.x > maxPoint.x)
                {
                    maxPoint.x = posOnGround.x;
                }
                if (posOnGround.z > maxPoint.z)
                {
                    maxPoint.z = posOnGround.z;
                }
                if (posOnGround.x < minPoint.x)
                {
                    minPoint.x = posOnGround.x;
                }
                if (posOnGround.z < minPoint.z)
                {
                    minPoint.z = posOnGround.z;
                }
            }
            var groundCenter = (minPoint + maxPoint) * 0.5f;
            var groundScene = GameObject.CreatePrimitive(PrimitiveType.Quad);
            groundScene.name = groundName;
            var tf = groundScene.transform;
            tf.position = groundCenter + Vector3.up * groundYOffset;
            // A 90-degree turn about X points the quad's front face upward, so it lies flat.
            tf.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
            tf.localScale = new Vector3(groundScale, groundScale, groundScale);
            var mr = groundScene.GetComponent<MeshRenderer>();
            // The as cast means that if the load returns anything other than a Material, the
            // renderer's material is set to null.
            mr.material = ResourceManager.Instance.Load("Track/CI/CI_V1/Ground_CI01", null) as Material;
        }

        /// <summary>
        /// Inserts a rectangle, defined in the object's local space, into the track quadtree.
        /// center goes through TransformPoint, so the object's position, rotation and scale apply.
        /// The halved extent goes through TransformDirection, which applies rotation only, so the
        /// rectangle keeps its given size whatever the object's scale. extent.y is ignored. Corners
        /// are passed in the order (-x,-z), (+x,-z), (-x,+z), (+x,+z).
        /// </summary>
        private void AddQuadTreeNode(UnityEngine.Transform transform, Vector3 center, Vector3 extent)
        {
            Vector3 globalCenter = transform.TransformPoint(center);
            Vector3 globalExtent = extent * 0.5f;
            var points = new Vector3[]{
                transform.TransformDirection(new  Vector3(-globalExtent.x, 0, -globalExtent.z)) + globalCenter,
                transform.TransformDirection(new  Vector3(globalExtent.x, 0, -globalExtent.z)) + globalCenter,
                transform.TransformDirection(new  Vector3(-globalExtent.x, 0, globalExtent.z)) + globalCenter,
                transform.TransformDirection(new  Vector3(globalExtent.x, 0, globalExtent.z)) + globalCenter,
            };
            this.Track.quadTree.Insert(new TrackQuadQTNode(points));
        }

        /// <summary>
        /// Runs the base step first and returns its flag unchanged. The start zone reserves a 260
        /// by 360 rectangle around local (30, 0, -100), so its corners lie 130 and 180 from that
        /// centre. If TrackRoot has no child named StartZoneName, FindChild returns null and
        /// AddQuadTreeNode throws.
        /// </summary>
        protected override bool BuildStartLocation()
        {
            bool r = base.BuildStartLocation();
            var startCenter = new Vector3(30f, 0, -100f);
            var startExtent = new Vector3(260, 1, 360);
            var root = this.TrackRoot;
            var startObj = root.transform.FindChild(StartZoneName);
            AddQuadTreeNode(startObj, startCenter, startExtent);
            return r;
        }

        /// <summary>
        /// Same steps as BuildStartLocation but for the end zone, with a 360 by 260 rectangle
        /// around local (90, 0, 100).
        /// </summary>
        protected override bool BuildEndLocation()
        {
            bool r = base.BuildEndLocation();
            var center = new Vector3(90f, 0, 100f);
            var extent = new Vector3(360f, 1, 260f);
            var root = this.TrackRoot;
            var endObj = root.transform.FindChild(EndZoneName);
            AddQuadTreeNode(endObj, center, extent);
            return r;
        }
    }
}
