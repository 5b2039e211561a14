/*
 * Supplies the night-highway look to the track builder as a TrackThemeBase override. It provides
 * fixed asset paths for buildings, props, road and zone prefabs, fixed road dimensions, and a
 * pairing of a lighting preset with a material set for each variation. The decoration rules,
 * lighting presets and variations are static, so every instance reads the same objects. The
 * constructor that takes a variation ID copies one lighting preset and one variation into instance
 * fields, and the Lighting and Variation properties return those fields. GetRoadRanges uses the
 * stored TrackData and the start and end zone distances to cut both ends off the road.
 */
using System;
using UnityEngine;

namespace Brivavel
{
	public class HighwayTrackNightTheme: TrackThemeBase
	{
		/// <summary>
		/// Set by both constructors. GetRoadRanges reads its road ranges, GoalDistance and Length,
		/// so it must be non-null by the time GetRoadRanges is called.
		/// </summary>
		protected TrackData data;

		/// <summary>
		/// Returned unchanged by BuildingList. TrackBuilder_HWN hands this list to its background
		/// building scatter as the set of building paths.
		/// </summary>
		private static string[] buildingList = 
			{
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_001",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_002",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_003",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_004",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_005",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_006",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_007",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_008",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_009",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_010",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_011",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_012",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_013",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_014",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_015",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_016",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_017",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_018",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_019",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_020",
			"Track/HWN/HWN_Common/Buildings/HWN_bldg_021",
			};
		
		#region Decoration Rules
		
		/// <summary>
		/// Returned by Rules and fed to the decoration builder. Three entries share the StreetLight
		/// prefix, and the RoadProp and RoadSign entries each use their own prefix. Any AreaType,
		/// OffsetType or RotationType that an entry leaves out keeps the field's default value.
		/// </summary>
		public static TrackDecorationDescription[] propRules = new TrackDecorationDescription[]
			{
			new TrackDecorationDescription()
			{
				// Only this entry sets Layer. Only the second entry pairs PrefabPath with
				// PrefabPath_Unlit. The last three entries give PrefabPathArray lists instead of a
				// single path, and only the third sets IntervalPossibility.
				prefix = "StreetLight",
				PrefabPath = "Track/HWN/HWN_Common/Props/RoadLightHWN",
				
				IntervalLow = 30.0f,
				IntervalHigh = 30.0f,
				OffsetLow = 1.3f,
				OffsetHigh = 1.3f,
				StartDistance = 15.0f,
				EndDistance = 5.0f,
				Layer = -1,
			},
			new TrackDecorationDescription()
			{
				prefix = "StreetLight",
				PrefabPath = "Track/HWN/HWN_Common/Props/HWN_Obj_014",
				PrefabPath_Unlit = "Track/HWN/HWN_Common/Props/HWN_Obj_015",
				IntervalLow = 3.0f,
				IntervalHigh = 3.0f,
				OffsetLow = -4.5f,
				OffsetHigh = -4.5f,
				StartDistance = 2.0f,
				EndDistance = 3.0f,
				AreaType = TrackDecoAreaType.NoDriftOnly,
				OffsetType = TrackDecoOffsetType.BothSides,
				RotationType = TrackDecoRotationType.FacePlayer,
			},
			new TrackDecorationDescription()
			{
				prefix = "StreetLight",
				PrefabPathArray = new string[] {
					"Track/HWN/HWN_Common/Props/HWN_Obj_001",
					"Track/HWN/HWN_Common/Props/HWN_Obj_002",
					"Track/HWN/HWN_Common/Props/HWN_Obj_003",
					"Track/HWN/HWN_Common/Props/HWN_Obj_004",
					"Track/HWN/HWN_Common/Props/HWN_Obj_005",
					"Track/HWN/HWN_Common/Props/HWN_Obj_006",
					"Track/HWN/HWN_Common/Props/HWN_Obj_007",
					"Track/HWN/HWN_Common/Props/HWN_Obj_008",
				},
				IntervalLow = 100.0f,
				IntervalHigh = 200.0f,
				IntervalPossibility = 0.3f,
				OffsetLow = 1.3f,
				OffsetHigh = 1.3f,
				StartDistance = 15.0f,
				EndDistance = 5.0f,
				AreaType = TrackDecoAreaType.NoDriftOnly,
			},
			new TrackDecorationDescription()
			{
				prefix = "RoadProp",
				PrefabPathArray = new string[] {
					"Track/HWN/HWN_Common/Props/HWN_Obj_009",
					"Track/HWN/HWN_Common/Props/HWN_Obj_010",
					"Track/HWN/HWN_Common/Props/HWN_Obj_011",
					"Track/HWN/HWN_Common/Props/HWN_Obj_012",
					"Track/HWN/HWN_Common/Props/HWN_RoadSignL_003",
				},
				IntervalLow = 150.0f,
				IntervalHigh = 250.0f,
				OffsetLow = -2.5f,
				OffsetHigh = -2.5f,
				StartDistance = 55.0f,
				EndDistance = 5.0f,
				AreaType = TrackDecoAreaType.NoDriftOnly,
				OffsetType = TrackDecoOffsetType.BothSides,
				RotationType = TrackDecoRotationType.FacePlayer,
			},
			new TrackDecorationDescription()
			{
				prefix = "RoadSign",
				PrefabPathArray = new string[] {
					"Track/HWN/HWN_Common/Props/HWN_RoadSign_01",
					"Track/HWN/HWN_Common/Props/HWN_RoadSign_02",
					"Track/HWN/HWN_Common/Props/HWN_RoadSign_03",
					"Track/HWN/HWN_Common/Props/HWN_RoadSign_04",
					"Track/HWN/HWN_Common/Props/HWN_RoadSign_05",
					"Track/HWN/HWN_Common/Props/HWN_RoadSign_06",
					"Track/HWN/HWN_Common/Props/HWN_RoadSpeed",	
				},
				IntervalLow = 120.0f,
				IntervalHigh = 170.0f,
				OffsetLow = -3.0f,
				OffsetHigh = -3.0f,
				StartDistance = 25.0f,
				EndDistance = 5.0f,
				AreaType = TrackDecoAreaType.NoDriftOnly,
				OffsetType = TrackDecoOffsetType.BothSides,
				RotationType = TrackDecoRotationType.FacePlayer,
			},
		};
		#endregion
		
		#region Lighting

		// new lighting
		protected static TrackLighting sNormalLighting_V1 = new TrackLighting
		{
			AmbientColor = new Color(189.0f / 255, 199.0f / 255, 255.0f / 255),
			DirectionalColor = new Color(237.0f / 255, 243.0f / 255, 248.0f / 255),
			DirectionalIntensity = 1.0f,
			DirectionalPitch = 51.38f,
			CarDirectionalColor = new Color(237.0f / 255, 243.0f / 255, 248.0f / 255),
			CarDirectionalIntensity = 1.0f,

			// reflect probe
			CarReflectionMultiplier = 5.0f,
			SkyReflectionMultiplier = 0.7f,


			// fog
			FogColor = new Color(143.0f / 255, 156.0f / 255, 178.0f / 255),
			OverwriteFogDetails = true,
			FogDensity = 0.005f,
			FogStart = 600.0f,
			FogEnd = 1000.0f,

			// skybox
			SkyboxColor = new Color(80.0f / 255, 125.0f / 255, 173.0f / 255),
		};

		/// <summary>
		/// Colours are written as 0 to 255 channel values divided by 255, because Unity's Color
		/// takes floats in the 0 to 1 range.
		/// </summary>
		protected static TrackLighting sNormalLighting_V2 = new TrackLighting
		{
			AmbientColor = new Color(246.0f / 255, 253.0f / 255, 255.0f / 255),
			DirectionalColor = new Color(213.0f / 255, 218.0f / 255, 218.0f / 255),
			DirectionalIntensity = 1.0f,
			DirectionalPitch = 42.68f,
			CarDirectionalColor = new Color(235.0f / 255, 242.0f / 255, 253.0f / 255),
			CarDirectionalIntensity = 1.0f,

			// reflect probe
			CarSpecularColor = Color.white,
			SkyReflectionMultiplier = 1.0f,


			// fog
			FogColor = new Color(174.0f / 255, 251.0f / 255, 251.0f / 255),
			OverwriteFogDetails = true,
			FogDensity = 0.005f,
			FogStart = 600.0f,
			FogEnd = 1000.0f,

			// skybox
			SkyboxColor = new Color(120.0f / 255, 189.0f / 255, 240.0f / 255),
		};

		/// <summary>
		/// Selected for variation ID 3. It is the only preset that sets Fog to true and sets
		/// FogMode, here to ExponentialSquared. The others set fog colour, density and start/end
		/// with OverwriteFogDetails but leave Fog and FogMode at their defaults.
		/// </summary>
		protected static TrackLighting sNormalLighting_V3 = new TrackLighting
		{
			AmbientColor = new Color(228.0f / 255, 248.0f / 255, 189.0f / 255),
			DirectionalColor = new Color(242.0f / 255, 227.0f / 255, 183.0f / 255),
			DirectionalIntensity = 0.85f,
			DirectionalPitch = 53.82f,
			CarDirectionalColor = new Color(194.0f / 255, 207.0f / 255, 208.0f / 255),
			CarDirectionalIntensity = 1.0f,

			// reflect probe
			CarSpecularColor = new Color(242.0f / 255, 1.0f, 221.0f / 255),
			CarReflectionMultiplier = 2.0f,
			SkyReflectionMultiplier = 0.9f,


			// fog
			Fog = true,
			FogColor = new Color(117.0f / 255, 131.0f / 255, 90.0f / 255),
			OverwriteFogDetails = true,
			FogMode = FogMode.ExponentialSquared,
			FogDensity = 0.005f,
			FogStart = 600.0f,
			FogEnd = 1000.0f,

			// skybox
			SkyboxColor = new Color(137.0f / 255, 169.0f / 255, 153.0f / 255),
		};

		/// <summary>
		/// Selected for variation ID 2, where it is paired with sVariation_02.
		/// </summary>
		protected static TrackLighting sNormalLighting_V4 = new TrackLighting
		{
			// scene
			AmbientColor = new Color(178.0f / 255, 209.0f / 255, 255.0f / 255),
			
			// directional light
			DirectionalColor = new Color(229.0f / 255, 210.0f / 255, 177.0f / 255),
			DirectionalIntensity = 1.1f,
			DirectionalPitch = 40.0f,
			CarDirectionalColor = new Color(229.0f / 255, 210.0f / 255, 177.0f / 255),
			CarDirectionalIntensity = 0.85f,
			
			// reflect probe
			CarSpecularColor = Color.white,
			SkyReflectionMultiplier = 1.0f,
			
			// fog
			FogColor = new Color(174.0f / 255, 251.0f / 255, 251.0f / 255),
			OverwriteFogDetails = true,
			FogDensity = 0.005f,
			FogStart = 600.0f,
			FogEnd = 1000.0f,
			
			// skybox
			SkyboxColor = new Color(120.0f / 255, 189.0f / 255, 240.0f / 255),
		};

		#endregion

		#region Variation

		/// <summary>
		/// Selected for variation ID 1 together with sNormalLighting_V1. Each variation bundles
		/// road, wall, guard, drift-line, skybox and building materials plus start and end zone
		/// prefab arrays. The builder reads RoadGuardMaterial from here for its road guards.
		/// </summary>
		public static TrackVariation sVariation_01 = new TrackVariation
		{	
			RoadMaterial = "Track/HWN/HWN_V1/RoadGT_HWN01",
			WallMaterial = "Track/HWN/HWN_V1/TX_Wall01_HW_Night",
			RoadGuardMaterial = "Track/HWN/HWN_V1/TX_Wall01_HW_Night",
			DriftLineMaterial = "Track/HWN/HWN_V1/DriftLine_HWN01",
			SkyboxMaterial = "Track/HWN/HWN_V1/Sky_HWN_V1",
			SkyboxReflectionMaterial = "Track/HWN/HWN_V1/SkyCar_HWN_V1",
			SkyboxColor = new Color(124f/255, 182f/255, 234f/255),
			BuildingMaterial = "Track/HWN/HWN_V1/HWN_Building_Mat_01",
			StartingZonePrefab = new string[] { "Track/HWN/HWN_V1/StartZone_HWN_V01" },
			EndingZonePrefab = new string[] { "Track/HWN/HWN_V1/EndingZone_HWN" },
		};

		/// <summary>
		/// Selected for variation ID 2. Its paths point into the HW and CA asset folders rather
		/// than HWN ones.
		/// </summary>
		public static TrackVariation sVariation_02 = new TrackVariation
		{	
			RoadMaterial = "Track/HW/HW_V2/RoadGT_HW02",
			WallMaterial = "Track/HW/HW_V2/TX_Wall02_HW",
			RoadGuardMaterial = "Track/HW/HW_V2/TX_Wall02_HW",		
			DriftLineMaterial = "Track/HW/HW_V2/DriftLine_HW02",
			SkyboxMaterial = "Track/CA/CA_V2/Sky_Ver4",
			SkyboxReflectionMaterial = "Track/HW/HW_V1/SkyCar_HW_V1",
			SkyboxColor = new Color(111f / 255, 177 / 255f, 225f / 255),
			BuildingMaterial = "Track/HW/HW_V2/HW_Building_Mat_02",
			StartingZonePrefab = new string[] { "Track/HW/HW_V2/StartZone_HW_A" },
			EndingZonePrefab = new string[] { "Track/HW/HW_V2/EndingZone_HW_A" },
		};

		/// <summary>
		/// Selected for variation ID 3, paired with sNormalLighting_V3. Like variation 2, it takes
		/// its assets from other themes' folders.
		/// </summary>
		public static TrackVariation sVariation_03 = new TrackVariation
		{	
			RoadMaterial = "Track/HW/HW_V3/RoadGT_HW03",
			WallMaterial = "Track/CA/CA_V1/RoadWallCA",
			RoadGuardMaterial = "Track/HW/HW_V3/TX_Wall02_HW",
			DriftLineMaterial = "Track/HW/HW_V3/DriftLine_HW03",			
			SkyboxMaterial = "Track/HW/HW_V3/Sky_ver5_1",
			SkyboxReflectionMaterial = "Track/UT/UT_V2/SkyCar_Ver5",
			SkyboxColor = new Color(149f / 255, 183f / 255, 171f / 255),
			BuildingMaterial = "Track/HW/HW_V3/HW_Building_Mat_03",
			StartingZonePrefab = new string[] { "Track/HW/HW_V3/StartZone_HW_B" },
			EndingZonePrefab = new string[] { "Track/HW/HW_V3/EndingZone_HW_B" },
		};

		#endregion
		
		public override float DistanceMapCellSize
		{
			get { return 20.0f; }
		}

		public override TrackRoadMeshType RoadType { get { return TrackRoadMeshType.SingleLane; } }
		public override float RoadWidth { get { return 6.0f; } }
		public override float ExtendRoadWidth { get { return 5.0f; } }
		// driftine region
		public override float RoadLeft { get {
				// RoadType is fixed to SingleLane, so only the second branch runs here. With
				// RoadWidth 6 it returns -6. For comparison, the DoubleLane branch would give -6*3
				// - 5*3 - 1 = -34.
				return RoadType == TrackRoadMeshType.DoubleLane ? -RoadWidth * 3 - ExtendRoadWidth * 3 - RoadBlockWidth// from local space point of view
					: -RoadWidth;
			}
		}
		/// <summary>
		/// Mirrors RoadLeft for a single lane, so the region runs from -6 to 6, a total width of
		/// 12.
		/// </summary>
		public override float RoadRight { get { return RoadWidth; } }
		
		public override float RoadBlockWidth { get { return 1.0f; } }
		public override float RoadBlockHeight { get { return 1.0f; } }
		
		
		
		/// <summary>
		/// False here, so GenerateRoadMesh in TrackBuilder_HWN takes its non-shadowed branch.
		/// </summary>
		public override bool StaticShadows
		{
			get
			{
				return false;
			}
			
		}
		
		public override bool UseLensFlare
		{
			get
			{
				return false;
			}
		}
		
		public override string DashedTrackLineMaterial
		{
			get { return "Track/Common/Materials/TrafficLineMiddle"; }
		}
		
		public override string[] BridgePrefabs
		{
			get 
			{
				return new string[] {
					"Track/HWN/HWN_Common/Props/HWN_Bldg_T01"
				};			
			}
		}
		
		public override string StartZonePrefab
		{
			get { return "Track/HW/HW_V1/StartZone_HW"; }
		}
		
		/// <summary>
		/// Used by GetRoadRanges, which trims the road from 0 up to this distance.
		/// </summary>
		public override float StartZoneDistance
		{
			get { return 99.96558f; }
		}
		
		public override string EndZonePrefab
		{
			get {
				return "Track/HW/HW_V1/EndingZone_HW";
			}
		}
		
		/// <summary>
		/// Added to data.GoalDistance in GetRoadRanges. With 0, the trimmed tail starts exactly at
		/// the goal.
		/// </summary>
		public override float EndZoneDistance
		{
			get { return 0.0f; }
		}
		
		public override string RoadMaterial
		{
			get { return "Track/HW_Common/Materials/HWRoad"; }
		}
		
		public override string OffroadMaterial
		{
			get { return "Track/Common/Materials/OffRoad"; }
		}
		
		/// <summary>
		/// The builder's road guard takes its material from Variation.RoadGuardMaterial instead of
		/// from this property.
		/// </summary>
		public override string RoadGuardMaterial
		{
			get { return "Track/Common/Materials/RoadGuard"; }
		}
		
		public override string[] BuildingList
		{
			get { return buildingList; }
		}
		
		/// <summary>
		/// Returns null rather than an empty array, so any reader of SafeBuildingList needs a null
		/// check.
		/// </summary>
		public override string[] SafeBuildingList
		{
			get { return null; }
		}
		
		public override float BuildingOffset
		{
			get { return 20.0f; }
		}
		
		public override float BuildingInterval
		{
			get { return 5.0f; }
		}
		
		public override TrackDecorationDescription[] Rules
		{
			get { return propRules; }
		}

		/// <summary>
		/// Assigned only by the variation constructor. The TrackData-only constructor never sets
		/// it, so Lighting returns the field's default value for instances made that way.
		/// </summary>
		private TrackLighting lighting;

		
		public override TrackLighting Lighting
		{
			get { return lighting; }
		}

		private TrackVariation variation;
		
		public override TrackVariation Variation
		{
			get { return variation; }
		}
		
		/// <summary>
		/// Starts from the track data's road ranges and subtracts two spans: [0, StartZoneDistance]
		/// and [GoalDistance + EndZoneDistance, Length]. For example, with GoalDistance 1900 and
		/// Length 2000 it removes 0 to 99.96558 and 1900 to 2000. TrackBuilder_HWN passes the
		/// result to TrackCurveGeomery for roads, guards and buildings.
		/// </summary>
		public override TrackRange GetRoadRanges()
		{
			TrackRange finalRanges = data.GetRoadRanges();
			TrackRange removalRanges = new TrackRange();
			
			removalRanges.Add(0.0f, StartZoneDistance);
			removalRanges.Add(data.GoalDistance + EndZoneDistance, data.Length);
			
			return finalRanges - removalRanges;
		}
		
		/// <summary>
		/// The lighting preset follows variationID alone. IDs 1, 2 and 3 select V1, V4 and V3
		/// lighting, each paired with the variation of the same number.
		/// </summary>
		public HighwayTrackNightTheme(TrackData trackData, int lgtIndex, int variationID)
		{
			data = trackData;

			if(variationID == 1) {
				lighting = sNormalLighting_V1;
				variation = sVariation_01;
			} else if(variationID == 2) {
				lighting = sNormalLighting_V4;
				variation = sVariation_02;
			} else if(variationID == 3) {
				lighting = sNormalLighting_V3;
				variation = sVariation_03;
			}

			// Both writes run after the branches for any ID and dereference the selected objects.
			// The constructor therefore relies on variationID being 1, 2 or 3. Index records the
			// chosen ID on the variation.
			lighting.CarSpecular = false;
			variation.Index = variationID;
		}
		
		/// <summary>
		/// Stores only the track data; lighting and variation stay unassigned.
		/// </summary>
		public HighwayTrackNightTheme(TrackData trackData)
		{
			data = trackData;
		}
	}
}
