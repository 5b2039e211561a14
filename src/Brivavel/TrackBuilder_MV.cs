/*
 * Defines a rural road theme and a track builder that turns a track's data into meshes with it.
 * RuralTrackTheme holds fixed values: road size, start and end zone prefabs, materials, a building
 * list, prop placement rules and lighting presets. Its constructor uses variationID to pick one
 * lighting preset and one material variation. TrackBuilder_LO creates that theme from its own
 * TrackData. Its GenerateRoadMesh then spawns nodes, builds road, offroad, drift-line, lane-line
 * and wall meshes, and builds the nodes last. The road, offroad and lane-line meshes take their
 * geometry from the theme's GetRoadRanges, which cuts the start and end zones out of the track's
 * road ranges.
 */
using UnityEngine;

namespace Brivavel
{
    /// <summary>
    /// Holds the settings that builders query through the TrackThemeBase overrides. Apart from the
    /// data, lighting and variation fields, every property returns a constant or a shared static
    /// array.
    /// </summary>
    public class RuralTrackTheme : TrackThemeBase
    {
        /// <summary>
        /// The track data given to the constructor. GetRoadRanges reads its road ranges and goal
        /// distance, so it must be set before that method is called.
        /// </summary>
        protected TrackData data;
        /// <summary>
        /// Resource paths for the roadside buildings, exposed through BuildingList. The property
        /// hands out this same static array and not a copy, so a caller that edits it changes the
        /// list for every theme instance.
        /// </summary>
        private static string[] buildingList =
        {
	        "Track/SV/SV_Common/Buildings/SV_Bldg_001",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_002",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_003",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_004",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_005",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_006",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_007",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_008",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_009",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_010",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_011",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_012",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_013",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_014",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_015",
	        "Track/SV/SV_Common/Buildings/SV_Bldg_016",	        
	        "Track/SV/SV_Common/Buildings/SV_Bldg_017",
	        "Track/SV/SV_Common/Buildings/SV_Public_Parking_01",
	        "Track/SV/SV_Common/Buildings/SV_Public_Parking_02",
	        "Track/SV/SV_Common/Buildings/SV_Public_Parking_03"
        };
        /// <summary>
        /// Placement rules for roadside props, returned by Rules and shared by every instance.
        /// Entries with the same prefix, such as the three Tree and three non-drift GuardRail
        /// rules, differ in VariationIndex and, for some, in prefab. The Layer values are resolved
        /// once, when the class is first initialised, through LayerMask.NameToLayer, which returns
        /// -1 for a layer name the project does not define. When IntervalLow equals IntervalHigh,
        /// props are spaced evenly: with 110 and 110, trees come every 110 units, and guard rails
        /// every 5 units, or every 4 on drift sections.
        /// </summary>
        public static TrackDecorationDescription[] propRules =
	    {
		    new TrackDecorationDescription() {
			    // Crossings are placed only outside drift areas and face the player. Their spacing
			    // lies between 200 and 300 units, and StartRandom is set.
			    prefix = "Crossing",
			    PrefabPath = "Track/Common/Props/CrossingSet1",
			    IntervalLow = 200f,
			    IntervalHigh = 300f,
			    StartDistance = 50.0f,
			    EndDistance = 50.0f,
			    AreaType = TrackDecoAreaType.NoDriftOnly,
			    RotationType = TrackDecoRotationType.FacePlayer,
			    StartRandom = true,
        },
		    new TrackDecorationDescription() {
			    prefix = "OverheadRoadSign",
			    PrefabPathArray = new string[] {
				    "Track/Common/Props/Street_RoadSign01",
				    "Track/Common/Props/Street_RoadSign02"
			    },
			    IntervalLow = 210f,
			    IntervalHigh = 310f,
			    AreaType = TrackDecoAreaType.NoDriftOnly,
			    RotationType = TrackDecoRotationType.FacePlayer,
			    StartRandom = true,
			    Layer = LayerMask.NameToLayer("OcclusionCullee")
        },
            // Trees
		    new TrackDecorationDescription() {
			    prefix = "Tree",
			    PrefabPathArray = new string[] {
				    "Track/Common/Props/Street_Tree_ver2_01",
				    "Track/Common/Props/Street_Tree_ver2_02",
				    "Track/Common/Props/Street_Tree_ver2_03"
			    },
			    IntervalLow = 110f,
			    IntervalHigh = 110f,
			    OffsetLow = 3f,
			    OffsetHigh = 3f,
			    StartDistance = 5f,
			    EndDistance = 5f,
			    OffsetType = TrackDecoOffsetType.BothSides,
			    RotationType = TrackDecoRotationType.FaceRandom,
			    VariationIndex = 1,
			    Layer = LayerMask.NameToLayer("OcclusionCullee")
        },
		    new TrackDecorationDescription() {
			    prefix = "Tree",
			    PrefabPathArray = new string[] {
				    "Track/Common/Props/Street_Tree_ver2_01",
				    "Track/Common/Props/Street_Tree_ver2_02",
				    "Track/Common/Props/Street_Tree_ver2_03"
			    },
			    IntervalLow = 110f,
			    IntervalHigh = 110f,
			    OffsetLow = 3f,
			    OffsetHigh = 3f,
			    StartDistance = 5f,
			    EndDistance = 5f,
			    OffsetType = TrackDecoOffsetType.BothSides,
			    RotationType = TrackDecoRotationType.FaceRandom,
			    VariationIndex = 2,
			    Layer = LayerMask.NameToLayer("OcclusionCullee")
        },
		    new TrackDecorationDescription() {
			    prefix = "Tree",
			    PrefabPathArray = new string[] {
				    "Track/Common/Props/Street_Tree_ver1_01",
				    "Track/Common/Props/Street_Tree_ver1_02",
				    "Track/Common/Props/Street_Tree_ver1_03"
			    },
			    IntervalLow = 110f,
			    IntervalHigh = 110f,
			    OffsetLow = 3f,
			    OffsetHigh = 3f,
			    StartDistance = 5f,
			    EndDistance = 5f,
			    OffsetType = TrackDecoOffsetType.BothSides,
			    RotationType = TrackDecoRotationType.FaceRandom,
			    VariationIndex = 3,
			    Layer = LayerMask.NameToLayer("OcclusionCullee")
        },
		    new TrackDecorationDescription() {
			    prefix = "StreetLight",
			    PrefabPath = "Track/Common/Props/Common_Props_13",
			    IntervalLow = 110f,
			    IntervalHigh = 110f,
			    OffsetLow = 1.3f,
			    OffsetHigh = 1.3f,
			    StartDistance = 60f,
			    EndDistance = 5f,
			    OffsetType = TrackDecoOffsetType.BothSides
        },
		    new TrackDecorationDescription() {
			    prefix = "GuardRail",
			    PrefabPath = "Track/Common/Props/Common_Props_25",
			    IntervalLow = 5f,
			    IntervalHigh = 5f,
			    OffsetLow = 0.6f,
			    OffsetHigh = 0.6f,
			    StartDistance = 2.5f,
			    EndDistance = 2.5f,
			    AreaType = TrackDecoAreaType.NoDriftOnly,
			    OffsetType = TrackDecoOffsetType.BothSides,
			    VariationIndex = 1
        },
		    new TrackDecorationDescription() {
			    prefix = "GuardRail",
			    PrefabPath = "Track/Common/Props/Common_Props_26",
			    IntervalLow = 5f,
			    IntervalHigh = 5f,
			    OffsetLow = 0.6f,
			    OffsetHigh = 0.6f,
			    StartDistance = 2.5f,
			    EndDistance = 2.5f,
			    AreaType = TrackDecoAreaType.NoDriftOnly,
			    OffsetType = TrackDecoOffsetType.BothSides,
			    VariationIndex = 2
        },
		    new TrackDecorationDescription() {
			    prefix = "GuardRail",
			    PrefabPath = "Track/Common/Props/Common_Props_29",
			    IntervalLow = 5f,
			    IntervalHigh = 5f,
			    OffsetLow = 0.6f,
			    OffsetHigh = 0.6f,
			    StartDistance = 2.5f,
			    EndDistance = 2.5f,
			    AreaType = TrackDecoAreaType.NoDriftOnly,
			    OffsetType = TrackDecoOffsetType.BothSides,
			    VariationIndex = 3
        },
		    new TrackDecorationDescription() {
			    prefix = "GuardRail",
			    PrefabPath = "Track/Common/Props/DriftGuardRail",
			    IntervalLow = 4f,
			    IntervalHigh = 4f,
			    OffsetLow = 0.6f,
			    OffsetHigh = 0.6f,
			    StartDistance = 2.5f,
			    EndDistance = 2.5f,
			    AreaType = TrackDecoAreaType.DriftOnly,
			    OffsetType = TrackDecoOffsetType.OuterSideOnly
        },
		    new TrackDecorationDescription() {
			    prefix = "PostBox",
			    PrefabPath = "Track/Common/Props/PostBox",
			    IntervalLow = 100f,
			    IntervalHigh = 200f,
			    OffsetLow = 2f,
			    OffsetHigh = 2f,
			    StartDistance = 30f,
			    EndDistance = 30f,
			    OffsetType = TrackDecoOffsetType.BothSides,
			    StartRandom = true
        },
		    // Sign
		    new TrackDecorationDescription() {
			    prefix = "DriftSign",
			    PrefabPath = "Track/Common/Props/DriftSign",
			    StartDistance = -100f,
			    AreaType = TrackDecoAreaType.DriftOnly,
			    RotationType = TrackDecoRotationType.FacePlayer,
			    Unique = true
        }
	    };

        /// <summary>
        /// Tells the mesh builders to use the single-lane road layout for this theme.
        /// </summary>
        public override TrackRoadMeshType RoadType
        {
            get
            {
                return TrackRoadMeshType.SingleLane;
            }
        }

        /// <summary>
        /// RoadLeft and RoadRight are both derived from this value. Changing it moves both edges at
        /// once, from -6 and 6 to the negated and plain new width.
        /// </summary>
        public override float RoadWidth
        {
            get
            {
                return 6f;
            }
        }

        /// <summary>
        /// Left edge offset, equal to the negated RoadWidth (-6 with the current width).
        /// </summary>
        public override float RoadLeft
        {
            get
            {
                return -RoadWidth;
            }
        }

        /// <summary>
        /// Right edge offset, equal to RoadWidth (6 with the current width).
        /// </summary>
        public override float RoadRight
        {
            get
            {
                return RoadWidth;
            }
        }

        public override float RoadBlockWidth
        {
            get
            {
                return 2f;
            }
        }

        public override float RoadBlockHeight
        {
            get
            {
                return 1f;
            }
        }

        /// <summary>
        /// Because this is true, GenerateRoadMesh in TrackBuilder_LO always takes the shadowed
        /// builder branch for this theme. Returning false would switch it to the plain builders,
        /// which get no lighting info for the offroad, drift-line and lane-line meshes.
        /// </summary>
        public override bool StaticShadows
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The base-theme start zone prefab. The selected Variation carries its own
        /// StartingZonePrefab array with a path per variation.
        /// </summary>
        public override string StartZonePrefab
        {
            get
            {
                return "Track/SV/SV_V1/StartingZone_SV";
            }
        }

        /// <summary>
        /// Length of the start zone. GetRoadRanges removes the stretch from 0 to this value, 0 to
        /// 85, from the road ranges.
        /// </summary>
        public override float StartZoneDistance
        {
            get
            {
                return 85f;
            }
        }

        public override string EndZonePrefab
        {
            get
            {
                return "Track/SV/SV_V1/EndingZone_SV";
            }
        }

        /// <summary>
        /// With 0, the cut that GetRoadRanges makes at the end of the track starts exactly at the
        /// goal distance.
        /// </summary>
        public override float EndZoneDistance
        {
            get
            {
                return 0f;
            }
        }

        /// <summary>
        /// Default road material. Each TrackVariation also names its own road, offroad, guard, wall
        /// and drift-line materials, and GenerateRoadMesh takes the wall material from the
        /// variation.
        /// </summary>
        public override string RoadMaterial
        {
            get
            {
                return "Track/SV/SV_Common/Materials/RoadGT_SV_2";
            }
        }

        public override string OffroadMaterial
        {
            get
            {
                return "Track/Common/Materials/OffRoad";
            }
        }

        public override string RoadGuardMaterial
        {
            get
            {
                return string.Empty;
            }
        }

        public override string[] BuildingList
        {
            get
            {
                return buildingList;
            }
        }

        /// <summary>
        /// Placement values for buildings from BuildingList: side offset 11, spacing 6, and
        /// buildings on both sides of the road because TwoSidedBuilding is true.
        /// </summary>
        public override float BuildingOffset
        {
            get
            {
                return 11f;
            }
        }

        public override float BuildingInterval
        {
            get
            {
                return 6f;
            }
        }

        public override bool TwoSidedBuilding
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the shared static propRules array itself, not a copy.
        /// </summary>
        public override TrackDecorationDescription[] Rules
        {
            get
            {
                return propRules;
            }
        }

        /// <summary>
        /// Static lighting presets shared by all instances. The constructor assigns only the _V1,
        /// _V2 or _V3 preset.
        /// </summary>
        protected static TrackLighting sNormalLighting = new TrackLighting()
        {
            AmbientColor = new Color(0.5529412f, 0.6117647f, 0.6117647f),
            DirectionalColor = new Color(0.7607843f, 0.93333334f, 0.92156863f),
            DirectionalIntensity = 1f,
            DirectionalPitch = 40f,
            CarDirectionalColor = new Color(0.7607843f, 0.93333334f, 0.92156863f),
            CarDirectionalIntensity = 1f,
            Fog = true,
            FogColor = new Color(0.5803922f, 0.5372549f, 0.35686275f),
            SkyboxColor = new Color(0.32156864f, 0.5411765f, 0.5254902f),
            SkyboxMaterial = "Effect/Sky_Ver2"
        };
        protected static TrackLighting sBossLighting = new TrackLighting()
        {
            AmbientColor = new Color(0.3882353f, 0.61960787f, 0.8901961f),
            DirectionalColor = new Color(0.78039217f, 0.8666667f, 0.9490196f),
            DirectionalIntensity = 1.1f,
            DirectionalPitch = 40f,
            CarDirectionalColor = new Color(0.78039217f, 0.8666667f, 0.9490196f),
            CarDirectionalIntensity = 1.1f,
            Fog = true,
            FogColor = new Color(0.07058824f, 0.22352941f, 0.40392157f),
            SkyboxColor = new Color(1f, 1f, 1f),
            SkyboxMaterial = "Effect/Sky_Ver2"
        };
        /// <summary>
        /// The _V1, _V2 and _V3 presets set OverwriteFogDetails, with fog density 0.005, fog start
        /// 600 and fog end 1000. They differ only in colours and directional pitch.
        /// </summary>
        protected static TrackLighting sNormalLighting_V1 = new TrackLighting()
        {
            AmbientColor = new Color(0.47843137f, 0.47843137f, 0.47843137f),
            DirectionalColor = new Color(0.9411765f, 0.9764706f, 0.99215686f),
            DirectionalIntensity = 1f,
            DirectionalPitch = 42.32103f,
            CarDirectionalColor = new Color(0.9411765f, 0.9764706f, 0.99215686f),
            CarDirectionalIntensity = 1f,
            Fog = true,
            FogColor = new Color(0.7921569f, 0.79607844f, 0.827451f),
            OverwriteFogDetails = true,
            FogDensity = 0.005f,
            FogStart = 600f,
            FogEnd = 1000f,
            SkyboxColor = new Color(0.7411765f, 0.80784315f, 1f)
        };
        protected static TrackLighting sNormalLighting_V2 = new TrackLighting()
        {
            AmbientColor = new Color(0.43529412f, 0.41960785f, 0.4117647f),
            DirectionalColor = new Color(0.84705883f, 0.5882353f, 0.49019608f),
            DirectionalIntensity = 1f,
            DirectionalPitch = 32.22331f,
            CarDirectionalColor = new Color(0.84705883f, 0.5882353f, 0.49019608f),
            CarDirectionalIntensity = 1f,
            Fog = true,
            FogColor = new Color(0.28627452f, 0.34117648f, 0.34509805f),
            OverwriteFogDetails = true,
            FogDensity = 0.005f,
            FogStart = 600f,
            FogEnd = 1000f,
            SkyboxColor = new Color(0.40392157f, 0.56078434f, 0.6901961f)
        };
        protected static TrackLighting sNormalLighting_V3 = new TrackLighting()
        {
            AmbientColor = new Color(0.48235294f, 0.5176471f, 0.5372549f),
            DirectionalColor = new Color(0.74509805f, 0.8156863f, 0.83137256f),
            DirectionalIntensity = 1f,
            DirectionalPitch = 56.57f,
            CarDirectionalColor = new Color(0.74509805f, 0.8156863f, 0.83137256f),
            CarDirectionalIntensity = 1f,
            Fog = true,
            FogColor = new Color(0.42745098f, 0.4862745f, 0.5372549f),
            OverwriteFogDetails = true,
            FogDensity = 0.005f,
            FogStart = 600f,
            FogEnd = 1000f,
            SkyboxColor = new Color(0.4862745f, 0.88235295f, 1f)
        };
        /// <summary>
        /// The preset picked by the constructor from variationID, returned by Lighting.
        /// </summary>
        private TrackLighting lighting;

        public override TrackLighting Lighting
        {
            get
            {
                return lighting;
            }
        }
        /// <summary>
        /// Material and zone-prefab sets for variation IDs 1, 2 and 3. These are static objects, so
        /// every theme built with the same ID refers to the same instance.
        /// </summary>
        public static TrackVariation sVariation_01 = new TrackVariation()
        {
            RoadMaterial = "Track/SV/SV_V1/RoadGT_SV01",
            OffRoadMaterial = "Track/SV/SV_V1/SV_Offroad_Mat_01",
            RoadGuardMaterial = "Track/Common/Materials/RoadGuard",
            WallMaterial = "Track/SV/SV_V1/SV_Wall_Mat_01",
            DriftLineMaterial = "Track/SV/SV_V1/DriftLine_SV01",
            SkyboxMaterial = "Track/SV/SV_V1/Sky_Ver3",
            SkyboxReflectionMaterial = "Track/SV/SV_V1/SkyCar_Ver3",
            SkyboxColor = new Color(0.48235294f, 0.5568628f, 0.78431374f),
            BuildingMaterial = "Track/SV/SV_V1/SV_Building_Mat_01",
            StartingZonePrefab = new string[1]
            {
                "Track/SV/SV_V1/StartingZone_SV"
            },
            EndingZonePrefab = new string[1]
            {
                "Track/SV/SV_V1/EndingZone_SV"
            }
        };
        public static TrackVariation sVariation_02 = new TrackVariation()
        {
            RoadMaterial = "Track/SV/SV_V2/RoadGT_SV02",
            OffRoadMaterial = "Track/SV/SV_V2/SV_Offroad_Mat_02",
            RoadGuardMaterial = "Track/Common/Materials/RoadGuard",
            WallMaterial = "Track/SV/SV_V2/SV_Wall_Mat_02",
            DriftLineMaterial = "Track/SV/SV_V2/DriftLine_SV02",
            SkyboxMaterial = "Track/SV/SV_V2/Sky_Ver6",
            SkyboxReflectionMaterial = "Track/SV/SV_V2/SkyCar_Ver6",
            SkyboxColor = new Color(0.7058824f, 0.5686275f, 0.5882353f),
            BuildingMaterial = "Track/SV/SV_V2/SV_Building_Mat_02",
            StartingZonePrefab = new string[1]
            {
                "Track/SV/SV_V2/StartingZone_SV_02"
            },
            EndingZonePrefab = new string[1]
            {
                "Track/SV/SV_V2/EndingZone_SV_02"
            }
        };
        public static TrackVariation sVariation_03 = new TrackVariation()
        {
            RoadMaterial = "Track/SV/SV_V3/RoadGT_SV03",
            OffRoadMaterial = "Track/SV/SV_V3/SV_Offroad_Mat_03",
            RoadGuardMaterial = "Track/Common/Materials/RoadGuard",
            WallMaterial = "Track/SV/SV_V3/SV_Wall_Mat_03",
            DriftLineMaterial = "Track/SV/SV_V3/DriftLine_SV03",
            SkyboxMaterial = "Track/SV/SV_V3/Sky_Ver9",
            SkyboxReflectionMaterial = "Track/SV/SV_V3/SkyCar_Ver9",
            SkyboxColor = new Color(0.7490196f, 0.85490197f, 0.9019608f),
            BuildingMaterial = "Track/SV/SV_V3/SV_Building_Mat_03",
            StartingZonePrefab = new string[1]
            {
                "Track/SV/SV_V3/StartingZone_SV_03"
            },
            EndingZonePrefab = new string[1]
            {
                "Track/SV/SV_V3/EndingZone_SV_03"
            }
        };
        /// <summary>
        /// The variation picked by the constructor. GenerateRoadMesh reads its WallMaterial.
        /// </summary>
        private TrackVariation variation;

        public override TrackVariation Variation
        {
            get
            {
                return variation;
            }
        }

        /// <summary>
        /// Stores the track data, then maps variationID to both a lighting preset and a variation
        /// with the same number. For example, 2 selects sNormalLighting_V2 and sVariation_02.
        /// </summary>
        public RuralTrackTheme(TrackData trackData, int lgtIndex, int variationID)
        {
            this.data = trackData;
            if (variationID == 1)
                lighting = sNormalLighting_V1;
            else if (variationID == 2)
                lighting = sNormalLighting_V2;
            else if (variationID == 3)
                lighting = sNormalLighting_V3;
            // A second chain on the same ID keeps the lighting and material choices paired, so one
            // ID always gives a matching preset and variation.
            if (variationID == 1)
                variation = sVariation_01;
            else if (variationID == 2)
                variation = sVariation_02;
            else if (variationID == 3)
                variation = sVariation_03;
            // This writes Index onto the shared static variation object. Every theme that uses the
            // same object sees the same value, which here always equals the ID that selected it.
            variation.Index = variationID;
        }

        /// <summary>
        /// Returns the track's road ranges with the start zone and the area past the goal removed.
        /// </summary>
        public override TrackRange GetRoadRanges()
        {
            // Gets the full set of road ranges from the track data, before any trimming.
            var fullRange = data.GetRoadRanges();
            var subRange = new TrackRange();
            // Marks the start zone, from 0 to StartZoneDistance, to be cut.
            subRange.Add(0f, StartZoneDistance);
            // Marks the end zone, from the goal plus EndZoneDistance to the goal plus 105.7. For a
            // goal at 1000, the cut runs from 1000 to 1105.7.
            subRange.Add(data.GoalDistance + EndZoneDistance, data.GoalDistance + 105.7f);
            // Subtracts both marked spans from the full ranges with the TrackRange minus operator.
            // TrackBuilder_LO builds its curve geometry from this result.
            return fullRange - subRange;
        }
    }

    [TrackBuilder("Small Vile")]
    public class TrackBuilder_LO : TrackBuilderBase
    {
        /// <summary>
        /// Builds the rural theme from this builder's TrackData. That data is the value the base
        /// class holds when this constructor body runs, and the theme keeps that reference for
        /// GetRoadRanges.
        /// </summary>
        public TrackBuilder_LO(int lighting, int variationid)
        {
            // lighting and variationid are passed straight to the theme, so variationid decides
            // both the lighting preset and the material variation.
            this.trackTheme = new RuralTrackTheme(this.TrackData, lighting, variationid);
        }

        /// <summary>
        /// Builds all road meshes in a fixed order. Nodes are spawned first so that TrackNodeAccess
        /// can reach them, every mesh builder writes into TrackMeshGroup, and BuildNodes runs last,
        /// after all meshes exist.
        /// </summary>
        public override void GenerateRoadMesh(ISceneLightingInfo sceneLightingInfo)
        {
            // generate nodes
            var nodemgr = this.Track.nodeManager;
            // Spawns the nodes into the mesh group before any builder runs, because every builder
            // below receives access to them.
            nodemgr.SpawnNodes(this.TrackMeshGroup);
            // Wraps the node manager and mesh group. The same access object is passed to every
            // mesh builder below.
            var nodeaccess = new TrackNodeAccess(nodemgr, this.TrackMeshGroup);

            // generate mesh
            var curveInfo = new TrackCurveGeomery(this.TrackData, this.trackTheme.GetRoadRanges());
            // Geometry for the lane lines only: the theme's road ranges with the track's drift
            // ranges removed, so the lane-line mesh is built without the drift sections.
            var curveInfoNodrift = new TrackCurveGeomery(this.TrackData, this.trackTheme.GetRoadRanges() - this.TrackData.GetDriftRanges());
            // This branch picks between the shadowed builders, which also receive
            // sceneLightingInfo for the offroad, drift-line and lane-line meshes, and the plain
            // builders.
            if (this.trackTheme.StaticShadows)
            {
                var road = new TrackShadowedRoadMeshBuilder(this.trackTheme, curveInfo.splitInfos, nodeaccess, sceneLightingInfo);
                road.GenerateMesh(this.TrackData, this.TrackMeshGroup);

                // The offroad builder takes the same split infos twice, once for each of its two
                // split-info parameters.
                var offroad = new TrackOffroadShadowedMeshBuilder(this.trackTheme, curveInfo.splitInfos, curveInfo.splitInfos, nodeaccess, sceneLightingInfo);
                offroad.GenerateMesh(this.TrackData, this.TrackMeshGroup);

                // The drift-line builder gets no split infos. It works from the theme, node access
                // and track data alone, so the start and end zone cuts do not reach it through
                // this code.
                var driftLine = new TrackDriftLineShadowedMeshBuilder(this.trackTheme, nodeaccess, sceneLightingInfo);
                driftLine.GenerateMesh(this.TrackData, this.TrackMeshGroup);
                
                // Uses the no-drift geometry, unlike the road and offroad meshes, which use the
                // full trimmed ranges.
                var line = new TrackLineShadowedMeshBuilder(this.trackTheme, curveInfoNodrift.splitInfos, nodeaccess, sceneLightingInfo);
                line.GenerateMesh(this.TrackData, this.TrackMeshGroup);
            }
            else
            {
                // This branch builds the same four mesh kinds in the same order as the shadowed
                // branch, but only the road builder receives sceneLightingInfo.
                var road = new TrackRoadMeshBuilder(this.trackTheme, curveInfo.splitInfos, nodeaccess, sceneLightingInfo);
                road.GenerateMesh(this.TrackData, this.TrackMeshGroup);

                var offroad = new TrackOffroadMeshBuilder(this.trackTheme, curveInfo.splitInfos, curveInfo.splitInfos, nodeaccess);
                offroad.GenerateMesh(this.TrackData, this.TrackMeshGroup);

                var driftLine = new TrackDriftLineMeshBuilder(this.trackTheme, nodeaccess);
                driftLine.GenerateMesh(this.TrackData, this.TrackMeshGroup);
                
                var line = new TrackLineMeshBuilder(this.trackTheme, curveInfoNodrift.splitInfos, nodeaccess);
                line.GenerateMesh(this.TrackData, this.TrackMeshGroup);
            }
            // Wallls
            var wall = new TrackSimpleWallMeshBuilder(trackTheme, nodeaccess);
            // The walls are set to offset 37 and height 3 before GenerateMesh runs, so these
            // values must be assigned before that call to take effect.
            wall.Offset = 37f;
            wall.Height = 3f;
            // The wall material comes from the selected variation, so the variation set in the
            // theme's constructor must exist before this runs.
            wall.Material = trackTheme.Variation.WallMaterial;
            wall.GenerateMesh(this.TrackData, this.TrackMeshGroup);
            // build nodes
            nodemgr.BuildNodes(this.TrackMeshGroup, true);
        }
    }

}
