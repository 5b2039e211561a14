/*
 * Supplies the California look for a generated race track: the prefab and material paths, prop
 * placement rules, lighting presets and road dimensions that a track builder reads through the
 * overridden TrackThemeBase members. The constructor keeps the TrackData it is given and uses
 * variationID to pick one of three shared lighting presets and one of three shared variation
 * records. Most properties return constants or static arrays, so every instance hands out the same
 * objects. Lighting, Variation and GetRoadRanges depend on the instance, and GetRoadRanges cuts
 * the start and end zones out of the stored TrackData's road ranges.
 */
namespace Brivavel
{
	public class CaliforniaTrackTheme : TrackThemeBase
	{
		/// <summary>
		/// Track layout supplied by the builder. GetRoadRanges reads its road ranges, GoalDistance
		/// and Length, so it must be set before that call.
		/// </summary>
		protected TrackData data;
		private TrackLighting lighting;
		private TrackVariation variation;

		/// <summary>
		/// variationID selects both the lighting and the variation, and only 1, 2 and 3 are
		/// matched. For any other value, variation stays null and the Index assignment below throws
		/// a NullReferenceException.
		/// </summary>
		public CaliforniaTrackTheme( TrackData trackData, int lgtIndex, int variationID )
		{
			data = trackData;
			if ( variationID == 1 )
			{
				lighting = sNormalLighting_V1;
			}
			else if ( variationID == 2 )
			{
				lighting = sNormalLighting_V2;
			}
			else if ( variationID == 3 )
			{
				lighting = sNormalLighting_V3;
			}


			if ( variationID == 1 )
				variation = sVariation_01;
			else if ( variationID == 2 )
				variation = sVariation_02;
			else if ( variationID == 3 )
				variation = sVariation_03;
			// The variation records are static and shared, so this writes Index into the one
			// record that every theme with the same variationID uses. For example, two themes
			// built with 2 both see sVariation_02.Index == 2.
			variation.Index = variationID;
		}
		
		#region Tracks

		/// <summary>
		/// Building prefab paths that BuildingList hands out directly. The array itself is
		/// returned, so a change to an element is seen by every instance.
		/// </summary>
		static string[] buildingList = new string[]
		{
			"Track/CA/CA_Common/Buildings/CA_house_001",
			"Track/CA/CA_Common/Buildings/CA_house_002",
			"Track/CA/CA_Common/Buildings/CA_house_003",
			"Track/CA/CA_Common/Buildings/CA_house_004",
			"Track/CA/CA_Common/Buildings/CA_house_005",
			"Track/CA/CA_Common/Buildings/CA_house_006",
			"Track/CA/CA_Common/Buildings/CA_house_007",
			"Track/CA/CA_Common/Buildings/CA_house_008",
			"Track/CA/CA_Common/Buildings/CA_house_009",
			"Track/CA/CA_Common/Buildings/CA_house_010",
			"Track/CA/CA_Common/Buildings/CA_house_011",
			"Track/CA/CA_Common/Buildings/CA_house_012",
			"Track/CA/CA_Common/Buildings/CA_house_013",
			"Track/CA/CA_Common/Buildings/CA_house_014",
			"Track/CA/CA_Common/Buildings/CA_house_015",
		};

		/// <summary>
		/// Prop placement rules returned by Rules to every instance. The Low/High pairs bound a
		/// range, and where both are equal the value is fixed: street lights sit every 30 units at
		/// offset 1.3, while street signs range from 800 to 3000 apart. Each Layer is resolved
		/// once, when the static field is initialized, through LayerMask.NameToLayer, which returns
		/// -1 if no layer has that name. Entries without a Layer keep the
		/// TrackDecorationDescription default.
		/// </summary>
		public static TrackDecorationDescription[] propRules = 
		{
			//New RoadLightCA
			new TrackDecorationDescription
			{
				// This entry gives a single PrefabPath, while the later entries give
				// PrefabPathArray lists of alternatives.
				prefix = "StreetLight",
				PrefabPath = "Track/CA/CA_Common/Props/RoadLightCA",
				IntervalLow = 30,
				IntervalHigh = 30,
				OffsetLow = 1.3f,
				OffsetHigh = 1.3f,

				StartDistance = 15,
				EndDistance = 5,

				Layer = UnityEngine.LayerMask.NameToLayer( "OcclusionCullee" ),
			},

			new TrackDecorationDescription
			{
				prefix = "StreetSign",
				PrefabPathArray = new string[]
				{
					"Track/CA/CA_Common/Props/CA_RoadSign_001",
					"Track/CA/CA_Common/Props/CA_RoadSign_002",
					"Track/CA/CA_Common/Props/CA_RoadSign_003",
				},

				IntervalLow = 800.0f,
				IntervalHigh = 3000.0f,
				OffsetLow = -0.5f,
				OffsetHigh = -0.5f,

				StartDistance = 800,
				EndDistance = 800,

				OffsetType = TrackDecoOffsetType.BothSides,

				Layer = UnityEngine.LayerMask.NameToLayer( "OcclusionCullee" ),
			},

			// ChevronAlign
			new TrackDecorationDescription
			{
				prefix = "ChevronAlign",
				PrefabPath = "Track/Common/Props/ChevronAlign1",
				Elevation = 1.8f,
				IntervalLow = 15,
				IntervalHigh = 15,
				OffsetLow = -0.4f,
				OffsetHigh = -0.4f,

				StartDistance = 10,
				EndDistance = 10,

				AreaType = TrackDecoAreaType.DriftOnly,
				OffsetType = TrackDecoOffsetType.OuterSideOnly
			},
			
			//---------------------------------
			new TrackDecorationDescription
			{
				prefix = "PalmTree",
				PrefabPathArray = new string[]
				{
					"Track/CA/CA_Common/Props/CA_Palm_001",
					"Track/CA/CA_Common/Props/CA_Palm_002",
					"Track/CA/CA_Common/Props/CA_Palm_003",
				},

				IntervalLow = 40.0f,
				IntervalHigh = 50.0f,
				OffsetLow = 3.0f,
				OffsetHigh = 3.0f,

				StartDistance = 5.0f,
				EndDistance = 5.0f,

				OffsetType = TrackDecoOffsetType.BothSides,
				RotationType = TrackDecoRotationType.FaceRandom,

				Layer = UnityEngine.LayerMask.NameToLayer( "OcclusionCullee" ),
			},
			
			new TrackDecorationDescription
			{
				prefix = "PalmTree",
				PrefabPathArray = new string[]
				{
					"Track/CA/CA_Common/Props/CA_Palm_001",
					"Track/CA/CA_Common/Props/CA_Palm_002",
					"Track/CA/CA_Common/Props/CA_Palm_003",
				},

				IntervalLow = 100.0f,
				IntervalHigh = 100.0f,
				OffsetLow = 33.0f,
				OffsetHigh = 33.0f,

				StartDistance = 55.0f,
				EndDistance = 5.0f,

				OffsetType = TrackDecoOffsetType.BothSides,
				RotationType = TrackDecoRotationType.FaceRandom,
			},
			
			//----------------------------
			
			new TrackDecorationDescription
			{
				prefix = "RoadProp",
				PrefabPathArray = new string[]
				{
					"Track/CA/CA_Common/Props/CA_RoadProp_001",
					"Track/CA/CA_Common/Props/CA_RoadProp_001A",
					"Track/CA/CA_Common/Props/CA_RoadProp_001B",
					"Track/CA/CA_Common/Props/CA_RoadProp_001C",
					"Track/CA/CA_Common/Props/CA_RoadProp_002",
					"Track/CA/CA_Common/Props/CA_RoadProp_002A",
					"Track/CA/CA_Common/Props/CA_RoadProp_002B",
					"Track/CA/CA_Common/Props/CA_RoadProp_003",
					"Track/CA/CA_Common/Props/CA_RoadProp_003A",
					"Track/CA/CA_Common/Props/CA_RoadProp_003B",
				},
				IntervalLow = 150,
				IntervalHigh = 250,
				OffsetLow = -2.5f,
				OffsetHigh = -2.5f,

				StartDistance = 55.0f,
				EndDistance = 5.0f,

				OffsetType = TrackDecoOffsetType.BothSides,
			},
		};

		#endregion

		#region Lighting
		
		
		/// <summary>
		/// Preset without OverwriteFogDetails or CarSpecularColor, so those keep the TrackLighting
		/// defaults. The constructor does not select it.
		/// </summary>
		protected static TrackLighting sNormalLighting = new TrackLighting
		{
		    AmbientColor = new UnityEngine.Color(0.470588237f, 0.470588237f, 0.470588237f),
		    DirectionalColor = new UnityEngine.Color(0.9843137f, 0.8588235f, 0.7529412f), //DirectionalColor = [0.9843137, 0.8588235, 0.7529412] = 'Light Color 251 219 192'
		    DirectionalIntensity = 0.8f,  // DirectionalIntensity = 0.8000
		    DirectionalPitch = 40.0f,  // DirectionalPitch = 40.0000
		    CarDirectionalColor = new UnityEngine.Color(0.9843137f, 0.8588235f, 0.7529412f),  // CarDirectionalColor = [0.9843137, 0.8588235, 0.7529412] = 'CarDirectionalColor 251 219 192'
		    CarDirectionalIntensity = 0.8f, // CarDirectionalIntensity = 0.8000
		    Fog = true,  // Fog = true
		    FogColor = new UnityEngine.Color(0.4078431f, 0.5647059f, 0.7568628f),  // FogColor = [0.4078431, 0.5647059, 0.7568628] = 'Haze 104 144 193'
		    SkyboxColor = new UnityEngine.Color(0.6666667f, 0.7647059f, 0.8980392f),  // SkyboxColor = [0.6666667, 0.7647059, 0.8980392] = ' 170 195 230'
		};
		
		/// <summary>
		/// Preset with a stronger directional light (1.1) and a white skybox tint. Like
		/// sNormalLighting, the constructor does not select it.
		/// </summary>
		protected static TrackLighting sBossLighting = new TrackLighting
		{
		    AmbientColor = new UnityEngine.Color(0.388235298f, 0.619607866f, 0.8901961f),  // AmbientColor = [0.388235298, 0.619607866, 0.8901961] = 'Ambient 99 158 227'
		    DirectionalColor = new UnityEngine.Color(0.780392158f, 0.8666667f, 0.9490196f),  // DirectionalColor = [0.780392158, 0.8666667, 0.9490196] = 'Directional Light 199 221 242'
		    DirectionalIntensity = 1.1f,  // DirectionalIntensity = 1.1
		    DirectionalPitch = 40.0f,  // DirectionalPitch = 40
		    CarDirectionalColor = new UnityEngine.Color(0.780392158f, 0.8666667f, 0.9490196f),  // CarDirectionalColor = [0.780392158, 0.8666667, 0.9490196] = 'Car Directional Light 199 221 242'
		    CarDirectionalIntensity = 1.1f,  // CarDirectionalIntensity = 1.1
		    Fog = true,  // Fog = true
		    FogColor = new UnityEngine.Color(0.07058824f, 0.22352941f, 0.40392157f),  // FogColor = [0.07058824, 0.22352941, 0.40392157] = 'Fog 18 57 103'
		    SkyboxColor = new UnityEngine.Color(1.0f, 1.0f, 1.0f),  // SkyboxColor = [1,1,1] = ' 255 255 255'
		};

		/// <summary>
		/// Lighting for variationID 1. It sets OverwriteFogDetails together with explicit
		/// FogDensity 0.005, FogStart 600 and FogEnd 1000, and V2 and V3 use the same three values.
		/// </summary>
		protected static TrackLighting sNormalLighting_V1 = new TrackLighting
		{
		    AmbientColor = new UnityEngine.Color(0.36862746f, 0.24705882f, 0.16862746f),
		    DirectionalColor = new UnityEngine.Color(0.9843137f, 0.90588236f, 0.83137256f),
		    DirectionalIntensity = 1.0f,
		    DirectionalPitch = 41.98f,
		    CarDirectionalColor = new UnityEngine.Color(0.9843137f, 0.90588236f, 0.83137256f),
		    CarDirectionalIntensity = 1.0f,
		    CarSpecularColor = new UnityEngine.Color(1.0f, 0.84313726f, 0.72156864f),
		    Fog = true,
		    FogColor = new UnityEngine.Color(0.40784314f, 0.5647059f, 0.75686276f),
		    OverwriteFogDetails = true,
		    FogDensity = 0.005f,
		    FogStart = 600.0f,
		    FogEnd = 1000.0f,
		    SkyboxColor = new UnityEngine.Color(0.37254903f, 0.4509804f, 0.6392157f),
		};

		/// <summary>
		/// Lighting for variationID 2. Unlike V1 and V3, its car directional color differs from the
		/// scene directional color, and its car specular is plain white.
		/// </summary>
		protected static TrackLighting sNormalLighting_V2 = new TrackLighting
		{
		    AmbientColor = new UnityEngine.Color(0.5647059f, 0.64705884f, 0.68235296f),
		    DirectionalColor = new UnityEngine.Color(0.6666667f, 0.6862745f, 0.7254902f),
		    DirectionalIntensity = 1.0f,
		    DirectionalPitch = 42.68f,
		    CarDirectionalColor = new UnityEngine.Color(0.92156863f, 0.9490196f, 0.99215686f),
		    CarDirectionalIntensity = 1.0f,
		    CarSpecularColor = UnityEngine.Color.white,
		    Fog = true,
		    FogColor = new UnityEngine.Color(0.73333335f, 0.8352941f, 0.85882354f),
		    OverwriteFogDetails = true,
		    FogDensity = 0.005f,
		    FogStart = 600.0f,
		    FogEnd = 1000.0f,
		    SkyboxColor = new UnityEngine.Color(0.47058824f, 0.7411765f, 0.9411765f),
		};

		/// <summary>
		/// Lighting for variationID 3, with a lower sun pitch (about 38.42) than V1 (41.98) and V2
		/// (42.68).
		/// </summary>
		protected static TrackLighting sNormalLighting_V3 = new TrackLighting
		{
		    AmbientColor = new UnityEngine.Color(0.7372549f, 0.6392157f, 0.42745098f),
		    DirectionalColor = new UnityEngine.Color(0.7921569f, 0.6784314f, 0.5882353f),
		    DirectionalIntensity = 1.0f,
		    DirectionalPitch = 38.42429f,
		    CarDirectionalColor = new UnityEngine.Color(0.7921569f, 0.6784314f, 0.5882353f),
		    CarDirectionalIntensity = 1.0f,
		    CarSpecularColor = new UnityEngine.Color(1.0f, 0.89411765f, 0.7372549f),
		    Fog = true,
		    FogColor = new UnityEngine.Color(0.5647059f, 0.41960785f, 0.2f),
		    OverwriteFogDetails = true,
		    FogDensity = 0.005f,
		    FogStart = 600.0f,
		    FogEnd = 1000.0f,
		    SkyboxColor = new UnityEngine.Color(0.32156864f, 0.5411765f, 0.5254902f),
		};
		
		#endregion

		#region Variation

		/// <summary>
		/// Asset paths for variationID 1. SkyboxColor is written as 0–255 channel values divided by
		/// 255 to fit UnityEngine.Color's 0–1 range; for example, 124/255 ≈ 0.486. All three
		/// variations share the same OffRoadMaterial.
		/// </summary>
		public static TrackVariation sVariation_01 = new TrackVariation
		{
			RoadMaterial = "Track/CA/CA_V1/RoadGT_CA01",
			OffRoadMaterial = "Track/CA/Common/Materials/OffRoad",
			WallMaterial = "Track/CA/CA_V1/RoadWallCA",
			RoadGuardMaterial = "Track/CA/CA_V1/RoadGuard_CA",
			DriftLineMaterial = "Track/CA/CA_V1/DriftLine_CA01",
			SkyboxMaterial = "Track/CA/CA_V1/Sky_Ver1",
			SkyboxReflectionMaterial = "Track/CA/CA_V1/SkyCar_Ver1",
			SkyboxColor = new UnityEngine.Color( 124.0f / 255.0f, 182.0f / 255.0f, 234.0f / 255.0f ),
			BuildingMaterial = "Track/CA/CA_V1/CA_Building_Mat_01",
			StartingZonePrefab = new string[] { "Track/CA/CA_V1/StartingZone_CA" },
			EndingZonePrefab = new string[] { "Track/CA/CA_V1/EndingZone_CA" },
		};
		/// <summary>
		/// Variation 2 has the same fields as variation 1, with paths under CA_V2 and each zone
		/// prefab wrapped in a one-element array.
		/// </summary>
		public static TrackVariation sVariation_02 = new TrackVariation
		{
			RoadMaterial = "Track/CA/CA_V2/RoadGT_CA02",
			OffRoadMaterial = "Track/CA/Common/Materials/OffRoad",
			RoadGuardMaterial = "Track/CA/CA_V2/RoadGuard_CA_2",
			WallMaterial = "Track/CA/CA_V2/RoadWallCA_2",
			DriftLineMaterial = "Track/CA/CA_V2/DriftLine_CA02",
			SkyboxMaterial = "Track/CA/CA_V2/Sky_Ver4",
			SkyboxReflectionMaterial = "Track/CA/CA_V2/SkyCar_Ver4",
			SkyboxColor = new UnityEngine.Color( 111.0f / 255.0f, 177.0f / 255.0f, 225.0f / 255.0f ),
			BuildingMaterial = "Track/CA/CA_V2/CA_Building_Mat_02",
			StartingZonePrefab = new string[] { "Track/CA/CA_V2/StartingZone_CA_02" },
			EndingZonePrefab = new string[] { "Track/CA/CA_V2/EndingZone_CA_02" },
		};
		/// <summary>
		/// Variation 3 uses paths under CA_V3, and the constructor sets its Index the same way as
		/// the others.
		/// </summary>
		public static TrackVariation sVariation_03 = new TrackVariation
		{
			RoadMaterial = "Track/CA/CA_V3/RoadGT_CA03",
			OffRoadMaterial = "Track/CA/Common/Materials/OffRoad",
			RoadGuardMaterial = "Track/CA/CA_V3/RoadGuard_CA_3",
			WallMaterial = "Track/CA/CA_V3/RoadWallCA_3",
			DriftLineMaterial = "Track/CA/CA_V3/DriftLine_CA03",
			SkyboxMaterial = "Track/CA/CA_V3/Sky_Ver7",
			SkyboxReflectionMaterial = "Track/CA/CA_V3/SkyCar_Ver7",
			SkyboxColor = new UnityEngine.Color( 86.0f / 255.0f, 138.0f / 255.0f, 163.0f / 255.0f ),
			BuildingMaterial = "Track/CA/CA_V3/CA_Building_Mat_03",
			StartingZonePrefab = new string[] { "Track/CA/CA_V3/StartingZone_CA_03" },
			EndingZonePrefab = new string[] { "Track/CA/CA_V3/EndingZone_CA_03" },
		};
		#endregion

		#region ITrackTheme

		public override bool UseLensFlare
		{
			get { return true; }
		}

		public override TrackRoadMeshType RoadType
		{
			get
			{
				return TrackRoadMeshType.SingleLane;
			}
		}

		/// <summary>
		/// RoadLeft and RoadRight are derived from this value, so 6.0 puts the road edges at -6 and
		/// +6.
		/// </summary>
		public override float RoadWidth
		{
			get { return 6.0f; }
		}

        public override float ExtendRoadWidth
        {
			get { return 5.0f; }
        }

		public override float RoadLeft
		{
			get { return -RoadWidth; }
		}

		public override float RoadRight
		{
			get { return RoadWidth; }
		}

		/// <summary>
		/// RoadBlockWidth and RoadBlockHeight size the road guard, and the California builder
		/// copies them into TrackRoadGuardParameter Width and Height.
		/// </summary>
		public override float RoadBlockWidth
		{
			get { return 1; }
		}

		public override float RoadBlockHeight
		{
			get { return 1.24f; }
		}

		/// <summary>
		/// Returning true makes the California builder take its shadowed mesh branch in
		/// GenerateRoadMesh.
		/// </summary>
		public override bool StaticShadows
		{
			get { return true; }
		}

		/// <summary>
		/// Fixed variation-1 path whatever the variationID. The per-variation paths are in
		/// Variation.StartingZonePrefab.
		/// </summary>
		public override string StartZonePrefab
		{
			get { return "Track/CA/CA_V1/StartingZone_CA"; }
		}

		/// <summary>
		/// GetRoadRanges removes the span 0 to this distance from the road, which here is 0 to 100.
		/// </summary>
		public override float StartZoneDistance
		{
			get { return 100.0f; }
		}

		public override string EndZonePrefab
		{
			get { return "Track/CA/CA_V1/Buildings/CA/EndingZone_CA"; }
		}

		/// <summary>
		/// Zero, so the end span removed by GetRoadRanges begins exactly at GoalDistance.
		/// </summary>
		public override float EndZoneDistance
		{
			get { return 0.0f; }
		}

		public override string RoadMaterial
		{
			get { return "Track/CA/CA_Common/Materials/RoadGT_CA"; }
		}

		public override string OffroadMaterial
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// The California builder takes the guard material from Variation.RoadGuardMaterial, not
		/// from this property.
		/// </summary>
		public override string RoadGuardMaterial
		{
			get { return "Track/CA/CA_V1/RoadGuard_CA"; }
		}

		public override string[] BuildingList
		{
			get { return buildingList; }
		}

		public override float BuildingOffset
		{
			get { return 10.0f; }
		}

		public override float BuildingInterval
		{
			get { return 15.0f; }
		}

		public override bool TwoSidedBuilding
		{
			get { return true; }
		}

		/// <summary>
		/// Builds a new one-element array on every read, unlike BuildingList and Rules, which
		/// return shared static arrays.
		/// </summary>
		public override string[] BridgePrefabs
		{
			get
			{
				return new string[]
				{
					"Track/CA/CA_Common/Buildings/CA_bridge_01",
				};
			}
		}

		public override TrackDecorationDescription[] Rules
		{
			get { return propRules; }
		}

		/// <summary>
		/// Null unless the constructor received variationID 1, 2 or 3.
		/// </summary>
		public override TrackLighting Lighting
		{
			get { return lighting; }
		}

		public override TrackVariation Variation
		{
			get { return variation; }
		}
		
		/// <summary>
		/// Example: with Length 2000 and GoalDistance 1900, the zone ranges are 0–100 and
		/// 1900–2000, so a data road range of 0–2000 leaves 100–1900. The builder uses this result
		/// for road and guard geometry, and for lane lines it also subtracts the drift ranges.
		/// </summary>
		public override TrackRange GetRoadRanges()
		{
			TrackRange roadRanges = data.GetRoadRanges();
			TrackRange zoneRanges = new TrackRange();
			zoneRanges.Add( 0, StartZoneDistance );
			zoneRanges.Add( data.GoalDistance + EndZoneDistance, data.Length );
			return roadRanges - zoneRanges;
		}

		#endregion
	}
}
