/*
 * Builds a track scene under a named root object: start and end zones, player and enemy start
 * points, goal and drift triggers, directional lighting, render and skybox settings, decorations
 * and buildings, with empty virtual hooks for shadow and road meshes. The root, its Track
 * component and each group object are looked up by name and created on demand through properties.
 * BuildTrack runs every stage in one call, while BuildStep runs one stage per call from a cached
 * array; both skip everything when TrackData has no segments. The props stage stores the lighting
 * manager that the road-mesh stage later uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{
	public abstract class TrackBuilderBase
	{
		/// <summary>
		/// Optional callbacks for subclasses: the start zone, the end zone and the decoration group
		/// are each passed in after being placed, and a null delegate is skipped.
		/// </summary>
		protected OnStartZoneBuild OnStartZoneBuildDelegate;
		protected OnEndZoneBuild OnEndZoneBuildDelegate;
		protected OnDecorationBuild OnDecorationBuildDelegate;

		protected delegate void OnStartZoneBuild(GameObject GO);
		protected delegate void OnEndZoneBuild(GameObject GO);
		protected delegate void OnDecorationBuild(GameObject GO);

		/// <summary>
		/// Index of the next stage BuildStep will run; it is set to zero only when buildFunctions
		/// is first created.
		/// </summary>
		int currentBuildAction;
		/// <summary>
		/// Stage list for BuildStep, created once and then kept, so its order fixes the step
		/// sequence.
		/// </summary>
		Func<bool>[] buildFunctions;

		protected string PlayerStartPointName = "PlayerStart";
		protected string EnemyStartPointName = "EnemyStart";
		protected string GoalTriggerName = "Goal";
		protected string StartZoneName = "StartZone";
		protected string EndZoneName = "EndZone";

		/// <summary>
		/// Name used with GameObject.Find to locate or create the root; every group below is a
		/// child of that root, looked up by its name.
		/// </summary>
		protected string TrackRootName = "BT_Track_01_01";
		string TrackMeshGroupName = "TrackMesh";
		string OffRoadMeshGroupName = "OffRoad";
		string TrafficLineGroupName = "TrafficLine";
		string TriggerGroupName = "TriggerGroup";
		string BuildingGroupName = "BuildingGroup";
		string DecorationGroupName = "Decorations";
		string ShadowProxyGroupName = "ShadowProxy";
		string ReflectionGroupName = "ReflectionProxy";
		string BGBuildingGroupName = "BGBuilding";
		string BridgeGroupName = "Bridge";

		protected GameObject trackRoot;
		protected TrackThemeBase trackTheme;
		/// <summary>
		/// Set in BuildPropsAndShadowMesh and read by BuildRoadMesh, so the road stage has to run
		/// after the props stage.
		/// </summary>
		private TrackLightingManager builderSLManager;

		/// <summary>
		/// Intersects two stacked 10-by-10 squares with one quadrilateral using Clipper, with
		/// positive fill on both subject and clip.
		/// </summary>
		void ClipperTest()
		{
			List<List<ClipperLib.IntPoint>> a = new List<List<ClipperLib.IntPoint>>{
				new List<ClipperLib.IntPoint>{new ClipperLib.IntPoint( 1, 1), new ClipperLib.IntPoint( 1, 11), new ClipperLib.IntPoint( 11, 11), new ClipperLib.IntPoint( 11,1)},
				new List<ClipperLib.IntPoint>{new ClipperLib.IntPoint( 1, 11), new ClipperLib.IntPoint( 1, 21), new ClipperLib.IntPoint( 11, 21), new ClipperLib.IntPoint( 11,11)}
			};
			List<List<ClipperLib.IntPoint>> b = new List<List<ClipperLib.IntPoint>>{
				new List<ClipperLib.IntPoint>{
					new ClipperLib.IntPoint( 7,6), new ClipperLib.IntPoint( 5,16), new ClipperLib.IntPoint( -30,16), new ClipperLib.IntPoint( -30,6)
				}
			};
			foreach (var path in a)
				if (!ClipperLib.Clipper.Orientation(path))// unify paths to the same orientation
					path.Reverse();
			foreach (var path in b)
				if (!ClipperLib.Clipper.Orientation(path))
					path.Reverse();
			ClipperLib.Clipper c = new ClipperLib.Clipper(24);
			c.AddPaths(a, ClipperLib.PolyType.ptSubject, true);
			c.AddPaths(b, ClipperLib.PolyType.ptClip, true);
			List<List<ClipperLib.IntPoint>> result = new List<List<ClipperLib.IntPoint>>();
			if (!c.Execute(ClipperLib.ClipType.ctIntersection, result, ClipperLib.PolyFillType.pftPositive, ClipperLib.PolyFillType.pftPositive))
			{
			}
		}
		protected TrackBuilderBase()
		{
		}
		/// <summary>
		/// Unlike MakeManagers, replaces the node manager, lighting manager and quad tree even when
		/// they exist, and does so even for an empty track; the distance map is left to
		/// MakeManagers inside BuildTrack.
		/// </summary>
		public virtual void Build()
		{
			Track.nodeManager = new TrackNodeManager(Track, TrackData);
			Track.lightingManager = new TrackLightingManager(Track, TrackData, trackTheme.LightingAngleShift);
			Track.quadTree = new TrackQuadTree(TrackData, trackTheme);

			BuildTrack();
		}
		/// <summary>
		/// Reading each group property creates the root or the group when missing, so Clear can add
		/// empty objects to the scene while removing children.
		/// </summary>
		public void Clear()
		{
			Utility.DestroyChildren(TrackMeshGroup);
			Utility.DestroyChildren(OffRoadMeshGroup);
			Utility.DestroyChildren(TrafficLineGroup);
			Utility.DestroyChildren(TriggerGroup);
			Utility.DestroyChildren(BuildingGroup);
			Utility.DestroyChildren(DecorationGroup);
			Utility.DestroyChildren(ShadowProxyGroup);
			Utility.DestroyChildren(ReflectionProxyGroup);
			Utility.DestroyChildren(BGBuildingGroup);
			Utility.DestroyChildren(BridgeGroup);
		}
		/// <summary>
		/// Stages run in the same order as the BuildStep array; an empty segment list returns
		/// before any manager is made.
		/// </summary>
		public virtual void BuildTrack()
		{
			if (TrackData.Segments.Count == 0)
				return;
			MakeManagers();
			BuildStartLocation();
			BuildEndLocation();
			BuildTriggers();
			BuildPropsAndShadowMesh();
			BuildRoadMesh();
		}
		bool BuildPropsAndShadowMesh()
		{
			// GenerateShadowMesh runs between StartBuild and EndBuild on the same manager that
			// BuildProps has just fed.
			builderSLManager = Track.lightingManager;
			builderSLManager.StartBuild();
			BuildProps(builderSLManager);
			GenerateShadowMesh(builderSLManager);
			builderSLManager.EndBuild(null, null, trackTheme.StaticShadows);
			return true;
		}
		bool BuildRoadMesh()
		{
			GenerateRoadMesh(builderSLManager);
			return true;
		}
		void PrepareStepBuild()
		{
			MakeManagers();
			if (buildFunctions == null)
			{
				buildFunctions = new Func<bool>[]{
					BuildStartLocation,
					BuildEndLocation,
					BuildTriggers,
					BuildPropsAndShadowMesh,
					BuildRoadMesh
				};
				currentBuildAction = 0;
			}
		}
		/// <summary>
		/// Runs one stage per call and returns true while stages remain; with no segments it
		/// returns false and leaves progress unchanged. Once all five stages have run the counter
		/// stays at five, so later calls return false without running anything.
		/// </summary>
		public virtual bool BuildStep(ref int progress)
		{
			if (TrackData.Segments.Count == 0)
				return false;
			PrepareStepBuild();
			if (currentBuildAction >= buildFunctions.Length)
				return false;
			// Progress is taken before the stage runs: before the third stage currentBuildAction
			// is 2, so 2/5*100 = 40, and the values over five calls are 0, 20, 40, 60 and 80.
			progress = (int)Mathf.Ceil((((float)currentBuildAction) / buildFunctions.Length) * 100f);
			buildFunctions[currentBuildAction++]();
			return currentBuildAction >= buildFunctions.Length ? false : true;
		}
		/// <summary>
		/// Each group property calls GetGroupObject on every read, so nothing is cached and a group
		/// removed from the scene is recreated on the next read.
		/// </summary>
		public GameObject TrackMeshGroup { get { return GetGroupObject(TrackMeshGroupName); } }
		public GameObject OffRoadMeshGroup { get { return GetGroupObject(OffRoadMeshGroupName); } }
		public GameObject TrafficLineGroup { get { return GetGroupObject(TrafficLineGroupName); } }
		public GameObject TriggerGroup { get { return GetGroupObject(TriggerGroupName); } }
		public GameObject BuildingGroup { get { return GetGroupObject(BuildingGroupName); } }
		public GameObject DecorationGroup { get { return GetGroupObject(DecorationGroupName); } }
		public GameObject ShadowProxyGroup { get { return GetGroupObject(ShadowProxyGroupName); } }
		public GameObject ReflectionProxyGroup { get { return GetGroupObject(ReflectionGroupName); } }
		public GameObject BGBuildingGroup { get { return GetGroupObject(BGBuildingGroupName); } }
		public GameObject BridgeGroup { get { return GetGroupObject(BridgeGroupName); } }
		/// <summary>
		/// Re-resolves whenever the cached reference compares equal to null, which in Unity also
		/// covers a destroyed object; creation goes through CreateTrackRoot followed by a second
		/// Find.
		/// </summary>
		public GameObject TrackRoot
		{
			get
			{
				if (trackRoot == null)
					trackRoot = GameObject.Find(TrackRootName);
				if (trackRoot == null)
				{
					CreateTrackRoot();
					trackRoot = GameObject.Find(TrackRootName);
				}
				return trackRoot;
			}
		}
		/// <summary>
		/// If a root with this name already exists without a Track component, this returns null,
		/// because CreateTrackRoot only runs when no root is found.
		/// </summary>
		public Track Track
		{
			get { return TrackRoot.GetComponent<Track>(); }
		}
		protected TrackData TrackData { get { return Track.Data; } }
		/// <summary>
		/// Gives a newly added Track empty trigger lists and a fresh TrackData instance named
		/// TrackData; an existing Track is left untouched.
		/// </summary>
		void CreateTrackRoot()
		{
			if (trackRoot == null)
				trackRoot = GameObject.Find(TrackRootName);
			if (trackRoot == null)
				trackRoot = new GameObject(TrackRootName);
			//create main track component
			if (trackRoot.GetComponent<Track>() == null)
			{
				var track = trackRoot.AddComponent<Track>();
				track.driftPrepareTriggersList = new List<DriftPrepareTrigger>();
				track.driftActionTriggersList = new List<BattleTrigger>();
				track.GearChangeTriggersList = new List<GearChangeTrigger>();
				track.checkPointTriggersList = new List<GameObject>();
				track.trackData = ScriptableObject.CreateInstance<TrackData>();
				track.trackData.name = "TrackData";
			}
		}
		/// <summary>
		/// Clearing the cache first forces the getter to search by name again and pick up whatever
		/// object now carries TrackRootName.
		/// </summary>
		public void ResetConnection()
		{
			trackRoot = null;
			trackRoot = TrackRoot;
		}
		/// <summary>
		/// Creates only the managers that are missing, so existing ones keep their state; this is
		/// the only place the distance map is created.
		/// </summary>
		protected void MakeManagers()
		{
			if (Track.nodeManager == null)
				Track.nodeManager = new TrackNodeManager(Track, TrackData);
			if (Track.lightingManager == null)
				Track.lightingManager = new TrackLightingManager(Track, TrackData, trackTheme.LightingAngleShift);
			if (Track.quadTree == null)
				Track.quadTree = new TrackQuadTree(TrackData, trackTheme);
			if (Track.distanceMap == null)
				Track.distanceMap = new TrackDistanceMap(TrackData, trackTheme.DistanceMapCellSize);
		}
		/// <summary>
		/// Returns the named child of the root, creating it with an identity local transform if
		/// absent. The root is fetched through TrackRoot.
		/// </summary>
		protected GameObject GetGroupObject(string name)
		{
			Transform child = TrackRoot.transform.FindChild(name);
			GameObject go = (child != null) ? child.gameObject : null;
			if (go == null)
			{
				go = new GameObject(name);
				go.transform.parent = TrackRoot.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;
			}
			return go;
		}
		/// <summary>
		/// Fog is switched per theme and forced to linear, then mode, density, start and end come
		/// from the theme only when OverwriteFogDetails is set; otherwise density and distances
		/// keep their previous RenderSettings values.
		/// </summary>
		protected virtual bool AppleRenderSettings()
		{
			RenderSettings.ambientLight = trackTheme.Lighting.AmbientColor;

			RenderSettings.fog = trackTheme.Lighting.Fog;
			RenderSettings.fogMode = FogMode.Linear;
			RenderSettings.fogColor = trackTheme.Lighting.FogColor;
			if (trackTheme.Lighting.OverwriteFogDetails)
			{
				RenderSettings.fogMode = trackTheme.Lighting.FogMode;
				RenderSettings.fogDensity = trackTheme.Lighting.FogDensity;
				RenderSettings.fogStartDistance = trackTheme.Lighting.FogStart;
				RenderSettings.fogEndDistance = trackTheme.Lighting.FogEnd;
			}

			Material skyboxMat = null;
			// A Variation with a non-empty SkyboxMaterial wins; otherwise the Lighting entry is
			// used, and when neither names one the skybox is set to null.
			if (trackTheme.Variation != null && trackTheme.Variation.SkyboxMaterial != string.Empty)
				skyboxMat = ResourceManager.Instance.Load(trackTheme.Variation.SkyboxMaterial) as Material;
			else
				if (trackTheme.Lighting.SkyboxMaterial != null && trackTheme.Lighting.SkyboxMaterial != string.Empty)
					skyboxMat = ResourceManager.Instance.Load(trackTheme.Lighting.SkyboxMaterial) as Material;

			Utility.ReassignShader(skyboxMat);
			RenderSettings.skybox = skyboxMat;
			
			// Only runs when an object named CubemapCamera with a camera exists; its background
			// takes the theme skybox color with alpha forced to 1.
			var reflectionCam = GameObject.Find("CubemapCamera");
			if (reflectionCam != null && reflectionCam.camera != null)
			{
				var camera = reflectionCam.camera;
				var skyboxColor = trackTheme.Lighting.SkyboxColor;
				skyboxColor.a = 1.0f;
				camera.backgroundColor = skyboxColor;
				
				CubemapRenderer rendererMono = reflectionCam.GetComponent<CubemapRenderer>();
				TrackDirectionalLight sceneLight = GetSceneDirectionalLight();
				// isNight is updated only when a scene light with TrackDirectionalLight is found;
				// otherwise the renderer keeps its current value.
				if (sceneLight != null)
					rendererMono.isNight = sceneLight.isNightScene;
				
				// Stays null unless the Variation names a reflection material, and that null is
				// still passed to the renderer.
				Material skyboxReflectionMat = null;
				if(trackTheme.Variation != null && trackTheme.Variation.SkyboxReflectionMaterial != string.Empty)
					skyboxReflectionMat = ResourceManager.Instance.Load(trackTheme.Variation.SkyboxReflectionMaterial) as Material;
				
				rendererMono.SetSkyboxReflectionMaterial(skyboxReflectionMat);
				
				if(trackTheme.Variation != null)
				{
					rendererMono.SkyboxColor = trackTheme.Variation.SkyboxColor;
				}
			}
			
			return true;
		}
		/// <summary>
		/// Always returns true, even when BuildLighting found no light; AppleRenderSettings runs
		/// last in this stage.
		/// </summary>
		protected bool BuildTriggers()
		{
			BuildDriftAreas();
			BuildGoalTrigger();
			BuildLighting();
			AppleRenderSettings();
			return true;
		}
		/// <summary>
		/// The Goal object is created once under TriggerGroup together with its collider; later
		/// calls only move and turn it to the point and direction at GoalDistance.
		/// </summary>
		protected bool BuildGoalTrigger()
		{
			TrackData TD = TrackData;
			float GoalDistance = TD.GoalDistance;
			Vector3 GoalPoint = TD.CanvasToWorld(TD.PointAtDistanceFromStart(GoalDistance));
			Vector3 GoalForward = TD.CanvasToWorld(TD.DirectionAtDistanceFromStart(GoalDistance));
			GameObject rootGo = TriggerGroup;
			Transform child = rootGo.transform.FindChild(GoalTriggerName);
			GameObject go = (child == null) ? null : child.gameObject;
			if (go == null)
			{
				go = new GameObject(GoalTriggerName);
				go.transform.parent = rootGo.transform;
				go.transform.localPosition = Vector3.zero;
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = Vector3.one;
				go.layer = LayerMask.NameToLayer("BattleTrigger");
				go.AddComponent<GoalTrigger>();
				// Collider settings are applied only on creation, so changing them does not affect
				// an existing Goal object.
				BoxCollider col = go.AddComponent<BoxCollider>();
				col.center = new Vector3(0, 0, 0.5f);
				col.size = new Vector3(14, 8, 2);
				col.isTrigger = true;
			}
			go.transform.localPosition = GoalPoint;
			go.transform.localRotation = Quaternion.LookRotation(GoalForward);

			// Takes whatever BattleTrigger component the Goal object carries.
			Track.goalTrigger = go.GetComponent<BattleTrigger>();
			return true;
		}
		/// <summary>
		/// Rebuilds every drift trigger: earlier ones are removed through the "Drift " name filter,
		/// both Track lists are cleared, and each region adds its start and then its end trigger to
		/// driftActionTriggersList, giving two entries per region; driftPrepareTriggersList is
		/// cleared here but not refilled.
		/// </summary>
		protected bool BuildDriftAreas()
		{
			List<DriftArea> regions = TrackData.DriftRegions;
			GameObject rootGo = TriggerGroup;
			Transform driftRoot = rootGo.transform;
			Utility.DestroyChildren(rootGo, "Drift ");
			TrackData TD = TrackData;

			Track.driftPrepareTriggersList.Clear();
			Track.driftActionTriggersList.Clear();
			for (int i = 0; i < regions.Count; i++)
			{
				/// start trigger
				GameObject startGo = new GameObject("Drift Start " + i);
				startGo.transform.parent = driftRoot;
				startGo.transform.localScale = Vector3.one;
				startGo.layer = LayerMask.NameToLayer("BattleTrigger");
				DriftStartTrigger startCon = startGo.AddComponent<DriftStartTrigger>();
				startCon.driftType = regions[i].Type;
				SphereCollider startCol = startGo.AddComponent<SphereCollider>();
				startCol.center = Vector3.zero;
				// The sphere radius equals the track's RoadWidth, for start and end triggers
				// alike.
				startCol.radius = TD.RoadWidth;
				startCol.isTrigger = true;

				startGo.transform.localPosition = TD.CanvasToWorld(TD.PointAtDistanceFromStart(regions[i].Start));
				// Faces opposite the track direction at the region start; the end trigger does the
				// same at the region end.
				startGo.transform.localRotation = Quaternion.LookRotation(-TD.DirectionAtDistanceFromStart(regions[i].Start));
				/// inherits from BattleTrigger, so it is added to the trigger list
				Track.driftActionTriggersList.Add((BattleTrigger)startGo.GetComponent<DriftStartTrigger>());

				/// end trigger
				GameObject endGo = new GameObject("Drift End " + i);
				endGo.transform.parent = driftRoot;
				endGo.transform.localScale = Vector3.one;
				endGo.layer = LayerMask.NameToLayer("BattleTrigger");
				endGo.AddComponent<DriftEndTrigger>();
				SphereCollider endCol = endGo.AddComponent<SphereCollider>();
				endCol.center = Vector3.zero;
				endCol.radius = TD.RoadWidth;
				endCol.isTrigger = true;

				endGo.transform.localPosition = TD.CanvasToWorld(TD.PointAtDistanceFromStart(regions[i].End));
				endGo.transform.localRotation = Quaternion.LookRotation(-TD.DirectionAtDistanceFromStart(regions[i].End));
				Track.driftActionTriggersList.Add((BattleTrigger)endGo.GetComponent<DriftEndTrigger>());
			}

			return true;
		}
		/// <summary>
		/// Always destroys any existing EndZone and recreates it, from the first Variation ending
		/// prefab or the theme EndZonePrefab when that path is non-empty, otherwise as an empty
		/// marker 0.1 below the goal point.
		/// </summary>
		protected virtual bool BuildEndLocation()
		{
			TrackData TD = TrackData;
			Vector3 spt = TD.CanvasToWorld(TD.PointAtDistanceFromStart(TD.GoalDistance));
			Vector3 sfw = TD.CanvasToWorld(TD.DirectionAtDistanceFromStart(TD.GoalDistance));

			GameObject rootGo = TrackRoot;
			Transform child = rootGo.transform.FindChild(EndZoneName);
			GameObject endGo = (child == null) ? null : child.gameObject;
			if (endGo != null)
				GameObject.DestroyImmediate(endGo);
			string prefabPath = trackTheme.Variation != null ? trackTheme.Variation.EndingZonePrefab[0] : trackTheme.EndZonePrefab;
			if (prefabPath != string.Empty)
			{
				endGo = ResourceManager.Instance.Load(prefabPath).InstantiateShared() as GameObject;
				endGo.name = EndZoneName;
				endGo.transform.parent = rootGo.transform;
				endGo.transform.localPosition = spt + new Vector3(0, trackTheme.EndZoneElevation, 0);
				endGo.transform.localRotation = Quaternion.LookRotation(sfw);
				endGo.transform.localScale = Vector3.one;
				if (OnEndZoneBuildDelegate != null)
					OnEndZoneBuildDelegate(endGo);

				// Worked example: GoalDistance 1250 gives a node spanning 1250 to 1350 with
				// distanceIndex floor(1250/400) = 3, and bounds centred at distance 1300, sized
				// 100 by 10 by 100.
				float startDistance = TD.GoalDistance;
				float endDistance = TD.GoalDistance + 100;
				TrackNode node = endGo.AddComponent<TrackNode>();
				node.distanceIndex = Mathf.FloorToInt(TD.GoalDistance / 400f);
				node.startDistance = startDistance;
				node.endDistance = endDistance;
				Vector3 pos = TD.CanvasToWorld(TD.PointAtDistanceFromStart((startDistance + endDistance) * 0.5f));
				node.bounds = new Bounds(pos, new Vector3(endDistance - startDistance, 10, endDistance - startDistance));
				Track.nodeManager.BuildNode(node, true);

				// The welding point's distance lies EndZoneDistance before the goal, but it stores
				// the goal's own position and facing.
				trackTheme.EndZoneWeldingPoint = new TrackWeldingPoint { Distance = TD.GoalDistance - trackTheme.EndZoneDistance, Poisiton = spt, Rotation = Quaternion.LookRotation(sfw) };
			}
			else
			{
				endGo = new GameObject();
				endGo.name = EndZoneName;
				endGo.transform.parent = rootGo.transform;
				endGo.transform.localPosition = spt + new Vector3(0, -0.1f, 0);
				endGo.transform.localRotation = Quaternion.LookRotation(sfw);
				endGo.transform.localScale = Vector3.one;
			}

			return true;
		}
		/// <summary>
		/// Places PlayerStart and EnemyStart under TriggerGroup, reusing them if present, links
		/// them into Track, then replaces any StartZone with a new prefab instance; without a
		/// prefab the old StartZone is removed and none is created.
		/// </summary>
		protected virtual bool BuildStartLocation()
		{
			TrackData TD = TrackData;
			string prefabPath = trackTheme.Variation != null ? trackTheme.Variation.StartingZonePrefab[0] : trackTheme.StartZonePrefab;
			bool hasPrefab = prefabPath != string.Empty;
			// With a prefab the start points sit at distance 0.1, otherwise at StartZoneDistance;
			// the facing is always sampled at StartZoneDistance.
			float startZoneDistance = hasPrefab ? 0.1f : trackTheme.StartZoneDistance;
			Vector3 spt = TD.CanvasToWorld(TD.PointAtDistanceFromStart(startZoneDistance));
			Vector3 sfw = TD.CanvasToWorld(TD.DirectionAtDistanceFromStart(trackTheme.StartZoneDistance));
			sfw.Normalize();
			Vector3 up = new Vector3(0, 1, 0);
			// Cross(up, forward) gives the sideways axis: for forward (0,0,1) it is (1,0,0), so
			// with spt at the origin the player starts at (2,0,0) and the enemy at (-2,0,0).
			Vector3 hor = Vector3.Cross(up, sfw);
			hor.Normalize();
			/// PlayerStart Point
			GameObject rootGo = TriggerGroup; 
			Transform child = rootGo.transform.FindChild(PlayerStartPointName);
			GameObject getGo = (child == null) ? null : child.gameObject;
			if (getGo == null)
			{
				getGo = new GameObject(PlayerStartPointName);
				getGo.transform.parent = rootGo.transform;
				getGo.transform.localPosition = Vector3.zero;
				getGo.transform.localRotation = Quaternion.identity;
				getGo.transform.localScale = Vector3.one;
			}
			getGo.transform.localPosition = spt + hor * 2;
			getGo.transform.localRotation = Quaternion.LookRotation(sfw);
			/// Enemy,CpuStart Point
			child = rootGo.transform.FindChild(EnemyStartPointName);
			GameObject enemyGo = (child == null) ? null : child.gameObject;
			if (enemyGo == null)
			{
				enemyGo = new GameObject(EnemyStartPointName);
				enemyGo.transform.parent = rootGo.transform;
				enemyGo.transform.localPosition = Vector3.zero;
				enemyGo.transform.localRotation = Quaternion.identity;
				enemyGo.transform.localScale = Vector3.one;
			}
			enemyGo.transform.localPosition = spt - hor * 2;
			enemyGo.transform.localRotation = Quaternion.LookRotation(sfw);

			GameObject go = TrackRoot;
			go.GetComponent<Track>().playerStartPos = getGo.transform;
			go.GetComponent<Track>().enemyStartPos = enemyGo.transform;
			go.GetComponent<Track>().goalCameraPosition = enemyGo;

			#region StartZone
			/// starting zone
			child = go.transform.FindChild(StartZoneName);
			GameObject startGo = (child == null) ? null : child.gameObject;
			if (startGo != null)
				GameObject.DestroyImmediate(startGo);

			if (hasPrefab)
			{
				startGo = ResourceManager.Instance.Load(prefabPath).InstantiateShared() as GameObject;
				startGo.name = StartZoneName;
				startGo.transform.parent = go.transform;
				startGo.transform.localPosition = spt + new Vector3(0, trackTheme.StartZoneElevation, 0);
				startGo.transform.localRotation = Quaternion.LookRotation(sfw);
				startGo.transform.localScale = Vector3.one;

				if (OnStartZoneBuildDelegate != null)
					OnStartZoneBuildDelegate(startGo);

				// The node covers distances 0 to 2 (400 minus 398) with index 0, while its bounds
				// are centred at distance 200 and sized 400 by 10 by 400.
				float startDistance = 0;
				float endDistance = 400;
				TrackNode node = startGo.AddComponent<TrackNode>();
				node.distanceIndex = 0;
				node.startDistance = startDistance + 0;
				node.endDistance = endDistance - 398;
				Vector3 pos = TD.CanvasToWorld(TD.PointAtDistanceFromStart((startDistance + endDistance) * 0.5f));
				node.bounds = new Bounds(pos, new Vector3(endDistance - startDistance, 10, endDistance - startDistance));
				Track.nodeManager.BuildNode(node, true);

				// The welding point is StartZoneDistance ahead of spt along the facing: with
				// StartZoneDistance 30, forward (0,0,1) and spt at the origin it lands at
				// (0,0,30).
				Quaternion rot = Quaternion.LookRotation(sfw);
				Vector3 offset = trackTheme.StartZoneDistance * new Vector3(0, 0, 1);
				offset = rot * offset + spt;
				trackTheme.StartZoneWeldingPoint = new TrackWeldingPoint { Distance = trackTheme.StartZoneDistance, Poisiton = offset, Rotation = rot };
			}
			#endregion
			return true;
		}
		/// <summary>
		/// Looks up the main camera by its full hierarchy path and does nothing if it is absent;
		/// the child it adds is flagged DontSave, so Unity does not write it into the scene.
		/// </summary>
		protected virtual void CreateLightBufferRenderer()
		{
			GameObject GO = GameObject.Find("BattlePack/Camera/CameraHolder/MainCamera");
			if (GO == null)
				return;
			GameObject LBRGO = new GameObject();
			LBRGO.name = "LightBufferRenderer";
			LBRGO.hideFlags = HideFlags.DontSave;
			Transform LBRTransform = LBRGO.transform;

			LBRTransform.parent = GO.transform;
			LBRTransform.localPosition = Vector3.zero;
			LBRTransform.localRotation = Quaternion.identity;
			LBRTransform.localScale = Vector3.one;
			LBRGO.AddComponent<LightBufferRenderer>();
		}
		/// <summary>
		/// Empty in the base; an override runs inside the lighting manager's StartBuild and
		/// EndBuild window.
		/// </summary>
		public virtual void GenerateShadowMesh(ISceneLightingBuilder SLBuilder)
		{
		}
		/// <summary>
		/// Empty in the base; called by the road stage with the manager captured in
		/// builderSLManager.
		/// </summary>
		public virtual void GenerateRoadMesh(ISceneLightingInfo sceneLightingInfo)
		{
		}
		protected virtual void BuildExclusionDecorations(ISceneLightingBuilder SLBuilder)
		{
		}
		/// <summary>
		/// Steps run in this order: decoration children are wiped and nodes spawned,
		/// non-overlapping decorations are placed, buildings are built and their nodes finalized,
		/// and only then come the remaining decorations, the callback and the decoration nodes.
		/// Both builders share Track.quadTree and SLBuilder, and the building group's children are
		/// not cleared here.
		/// </summary>
		protected virtual void BuildProps(ISceneLightingBuilder SLBuilder)
		{
			TrackNodeManager nodeManager = Track.nodeManager;

			GameObject decorationGO = DecorationGroup;
			Utility.DestroyChildren(decorationGO);
			nodeManager.SpawnNodes(decorationGO);

			TrackDecorationBuilder decorationBuilder = new TrackDecorationBuilder(
				Track.Data, trackTheme,
				new TrackNodeAccess(nodeManager, decorationGO),
				Track.quadTree, SLBuilder);
			decorationBuilder.BuildNonoverlapping(1);

			GameObject buildingGO = BuildingGroup;
			nodeManager.SpawnNodes(buildingGO);
			TrackNodeAccess buildingNodeAccess = new TrackNodeAccess(nodeManager, buildingGO);
			TrackCurveGeomery cg = new TrackCurveGeomery(TrackData, trackTheme.GetRoadRanges());
			TrackBuildingBuilder buildingBuilder = new TrackBuildingBuilder(trackTheme, Track.quadTree, buildingNodeAccess, SLBuilder);
			buildingBuilder.SetData(TrackData);
			buildingBuilder.SetRange(cg.SplitInfos, cg.SplitInfos);
			buildingBuilder.Build();

			nodeManager.BuildNodes(buildingGO, true);

			decorationBuilder.Build();

			if(OnDecorationBuildDelegate != null)
				OnDecorationBuildDelegate(decorationGO);
			
			nodeManager.BuildNodes(decorationGO, true);
		}
		/// <summary>
		/// Returns null when no object named "Directional light" exists or when it has no
		/// TrackDirectionalLight.
		/// </summary>
		protected TrackDirectionalLight GetSceneDirectionalLight()
		{
			GameObject directionalLightGO = GameObject.Find("Directional light");
			if (directionalLightGO == null)
				return null;

			TrackDirectionalLight directionalLight = directionalLightGO.GetComponent<TrackDirectionalLight>();
			return directionalLight;
		}
		/// <summary>
		/// Returns false with nothing changed when no scene light is found, which also leaves the
		/// CarColor globals untouched.
		/// </summary>
		protected virtual bool BuildLighting()
		{
			TrackDirectionalLight directionalLight = GetSceneDirectionalLight();
			if (directionalLight == null)
				return false;

			if (directionalLight.lensFlare != null)
				directionalLight.lensFlare.enabled = trackTheme.UseLensFlare;

			if (directionalLight.directionalLight != null)
			{
				// Only the x Euler angle is replaced, and y and z keep their current values;
				// SetPitch then receives the pitch and half of it, for example 40 and 20.
				Vector3 l = directionalLight.directionalLight.transform.localRotation.eulerAngles;
				l.x = trackTheme.Lighting.DirectionalPitch;
				directionalLight.directionalLight.transform.localRotation = Quaternion.Euler(l);

				directionalLight.directionalLight.color = trackTheme.Lighting.DirectionalColor;
				directionalLight.directionalLight.intensity = trackTheme.Lighting.DirectionalIntensity;
				directionalLight.SetPitch(trackTheme.Lighting.DirectionalPitch, trackTheme.Lighting.DirectionalPitch * 0.5f);
			}

			CarColor.GlobalSpecularColor = trackTheme.Lighting.CarSpecularColor;
			CarColor.GlobalSkyReflectionMultiplier = trackTheme.Lighting.SkyReflectionMultiplier;
			CarColor.GlobalEnableSpecularLighting = trackTheme.Lighting.CarSpecular;
			CarColor.GlobalReflectionMultiplier = trackTheme.Lighting.CarReflectionMultiplier;
			return true;
		}
		/// <summary>
		/// Unity's float Random.Range, inclusive of both bounds.
		/// </summary>
		protected float Rand(float low, float high)
		{
			return UnityEngine.Random.Range(low, high);
		}
		/// <summary>
		/// The size is (|w2|/800) cubed times dir, and it is negated when the cross product of the
		/// second derivative and the direction has positive y. Example: |w2| = 400 and dir 1 give
		/// 0.125, or -0.125 on the flipped side.
		/// </summary>
		public float CurvatureDistance(float dist, float dir)
		{
			TrackData TD = Track.Data;
			Vector3 w2 = TD.CanvasToWorld(TD.GetSecondDerivateAtDistanceFromStart(dist));
			Vector3 wd = TD.CanvasToWorld(TD.DirectionAtDistanceFromStart(dist));
			bool side = Vector3.Cross(w2.normalized, wd.normalized).y > 0;
			float curvatureDistance = w2.magnitude / 800.0f;
			return curvatureDistance * curvatureDistance * curvatureDistance * dir * ((side) ? -1.0f : 1.0f);
		}
	}
}
