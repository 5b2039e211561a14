/*
 * Defines the Vegas track theme: fixed road dimensions, building and bridge prefab lists,
 * decoration rules, and one lighting preset and one material variation, both picked by the
 * constructor from variationID. The track builder reads these through the TrackThemeBase
 * overrides, for example Variation.WallMaterial for the walls and GetRoadRanges for road geometry.
 * GetRoadRanges takes the track data's road ranges and cuts out the start zone and a stretch past
 * the goal. The preset tables are static fields, so every instance that picks the same id gets the
 * same object.
 */
using System;
using UnityEngine;

namespace Brivavel
{
    public class VegasTrackTheme : TrackThemeBase
    {
        /// <summary>
        /// Kept for GetRoadRanges, which reads its road ranges and goal distance.
        /// </summary>
        protected TrackData data;
        private TrackLighting lighting;
        private TrackVariation variation;
        /// <summary>
        /// Seventeen building prefab paths returned by BuildingList; the array is static, so all
        /// instances share it.
        /// </summary>
        private static string[] buildingList = new string[]
		{
            "Track/VG/VG_Common/Buildings/VG_Bldg_001",
			"Track/VG/VG_Common/Buildings/VG_Bldg_002",
            "Track/VG/VG_Common/Buildings/VG_Bldg_003",
            "Track/VG/VG_Common/Buildings/VG_Bldg_004",
            "Track/VG/VG_Common/Buildings/VG_Bldg_005",
            "Track/VG/VG_Common/Buildings/VG_Bldg_006",
            "Track/VG/VG_Common/Buildings/VG_Bldg_007",
            "Track/VG/VG_Common/Buildings/VG_Bldg_008",
            "Track/VG/VG_Common/Buildings/VG_Bldg_009",
            "Track/VG/VG_Common/Buildings/VG_Bldg_010",
            "Track/VG/VG_Common/Buildings/VG_Bldg_011",
            "Track/VG/VG_Common/Buildings/VG_Bldg_012",
            "Track/VG/VG_Common/Buildings/VG_Bldg_013",
            "Track/VG/VG_Common/Buildings/VG_Bldg_014",
            "Track/VG/VG_Common/Buildings/VG_Bldg_015",
            "Track/VG/VG_Common/Buildings/VG_Bldg_016",
            "Track/VG/VG_Common/Buildings/VG_Bldg_017"
		};
		
        /// <summary>
        /// Decoration rules returned by Rules. Each entry gives either one PrefabPath or a
        /// PrefabPathArray to choose from, a spacing range from IntervalLow to IntervalHigh, side
        /// offsets, and start and end margins. AreaType limits some entries to drift sections
        /// (guard rails, chevrons) or to non-drift sections (crossings, overhead signs). Where the
        /// low and high bounds are equal, as with street lights at 40 or guard rails at 4, the
        /// range has no spread.
        /// </summary>
        public static TrackDecorationDescription[] propRules = new TrackDecorationDescription[]
        {
            new TrackDecorationDescription() {
                // Crossings use a 200 to 300 range, keep 50 units from the start and end, face the
                // player and appear only outside drift sections.
                prefix = "Crossing",
                PrefabPath = "Track/Common/Props/CrossingSet1",
                IntervalLow = 200f,
                IntervalHigh = 300f,
                StartDistance = 50f,
                EndDistance = 50f,
                AreaType = TrackDecoAreaType.NoDriftOnly,
                RotationType =  TrackDecoRotationType.FacePlayer,
                StartRandom = true
            },
            new TrackDecorationDescription() {
                prefix = "OverheadRoadSign",
                PrefabPathArray = new string[] {
                    "Track/VG/VG_Common/Props/Traffic_Sign02_VG",
                    "Track/VG/VG_Common/Props/Traffic_sign_LED01",
                    "Track/VG/VG_Common/Props/Traffic_Sign_LED02"
                },
                IntervalLow = 210f,
                IntervalHigh = 310f,
                AreaType = TrackDecoAreaType.NoDriftOnly,
                RotationType =  TrackDecoRotationType.FacePlayer,
                StartRandom = true,
                Layer = LayerMask.NameToLayer("OcclusionCullee")
            },
            new TrackDecorationDescription() {
                prefix = "PalmTree",
                PrefabPathArray = new string[] {
                    "Track/VG/VG_Common/Props/VG_Tree_01",
                    "Track/VG/VG_Common/Props/VG_Tree_02",
                    "Track/VG/VG_Common/Props/VG_Tree_03"
                },
                IntervalLow = 80f,
                IntervalHigh = 80f,
                OffsetLow = 5f,
                OffsetHigh = 5f,
                StartDistance = 5f,
                EndDistance = 5f,
                OffsetType = TrackDecoOffsetType.BothSides,
                RotationType =  TrackDecoRotationType.FaceRandom
            },
            new TrackDecorationDescription() {
                prefix = "StreetLight",
                PrefabPath = "Track/VG/VG_Common/Props/StreetLightPairVG",
                IntervalLow = 40f,
                IntervalHigh = 40f,
                OffsetLow = 1.2f,
                OffsetHigh = 1.2f,
                StartDistance = 50f,
                EndDistance = 50f,
                Layer = -1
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
                prefix = "ChevronAlign",
                PrefabPath = "Track/Common/Props/ChevronAlignNight",
                Elevation = 1.8f,
                IntervalLow = 15f,
                IntervalHigh = 15f,
                OffsetLow = 0.5f,
                OffsetHigh = 0.5f,
                StartDistance = 10f,
                EndDistance = 10f,
                AreaType = TrackDecoAreaType.DriftOnly,
                OffsetType = TrackDecoOffsetType.OuterSideOnly
            }
        };
		
        /// <summary>
        /// Sets Fog without OverwriteFogDetails, so it gives no density, start or end values,
        /// unlike the _V presets.
        /// </summary>
        protected static TrackLighting sNormalLighting = new TrackLighting
		{	
			AmbientColor = new Color(0.47058824f, 0.47058824f, 0.47058824f),
			DirectionalColor = new Color(0.9843137f, 0.85882354f, 0.7529412f, 1f),
			DirectionalIntensity = 1.1f,
			DirectionalPitch = 40f,
			
			CarDirectionalColor = new Color(0.9843137f, 0.85882354f, 0.7529412f),
			CarDirectionalIntensity = 1.1f,			
			Fog = true,
			FogColor = new Color(0.40784314f, 0.5647059f, 0.75686276f, 1f),
            SkyboxColor = new Color(0.6666667f, 0.7647059f, 0.8980392f)
		};
		
        /// <summary>
        /// Same intensities and pitch as sNormalLighting, with a different ambient, directional,
        /// fog and skybox color set.
        /// </summary>
        protected static TrackLighting sBossLighting = new TrackLighting
		{	
			AmbientColor = new Color(0.3882353f, 0.61960787f, 0.8901961f),
			DirectionalColor = new Color(0.78039217f, 0.8666667f, 0.9490196f, 1f),
			DirectionalIntensity = 1.1f,
			DirectionalPitch = 40f,
			
			CarDirectionalColor = new Color(0.78039217f, 0.8666667f, 0.9490196f),
			CarDirectionalIntensity = 1.1f,			
			Fog = true,
			FogColor = new Color(0.07058824f, 0.22352941f, 0.40392157f, 1f),
            SkyboxColor = new Color(1, 1, 1)
		};

        /// <summary>
        /// Chosen when variationID is 1; it sets OverwriteFogDetails along with density 0.005 and a
        /// fog start and end of 600 and 1000.
        /// </summary>
        protected static TrackLighting sNormalLighting_V1 = new TrackLighting
        {
            AmbientColor = new Color(0.3529412f, 0.38431373f, 0.57254905f),
            DirectionalColor = new Color(0.92941177f, 0.9529412f, 0.972549f),
            DirectionalIntensity = 1f,
            DirectionalPitch = 51.38f,
            CarDirectionalColor = new Color(0.92941177f, 0.9529412f, 0.972549f),
            CarDirectionalIntensity = 1f,
            FogColor = new Color(0.56078434f, 0.6117647f, 0.69803923f),
            OverwriteFogDetails = true,
            FogDensity = 0.005f,
            FogStart = 600f,
            FogEnd = 1000f,
            SkyboxColor = new Color(0.3137255f, 0.49019608f, 0.6784314f)
        };

        /// <summary>
        /// Chosen when variationID is 2; its fog values match the V1 preset, with a directional
        /// pitch of 53.82.
        /// </summary>
        protected static TrackLighting sNormalLighting_V2 = new TrackLighting
        {
            AmbientColor = new Color(0.34117648f, 0.3647059f, 0.3764706f),
            DirectionalColor = new Color(0.7607843f, 0.8117647f, 0.8156863f),
            DirectionalIntensity = 1f,
            DirectionalPitch = 53.82f,
            CarDirectionalColor = new Color(0.7607843f, 0.8117647f, 0.8156863f),
            CarDirectionalIntensity = 1f,
            Fog = true,
            FogColor = new Color(0.54901963f, 0.59607846f, 0.5372549f),
            OverwriteFogDetails = true,
            FogDensity = 0.005f,
            FogStart = 600f,
            FogEnd = 1000f,
            SkyboxColor = new Color(0.5372549f, 0.6627451f, 0.6f)
        };

        /// <summary>
        /// Chosen when variationID is 3; same fog values as V1 and V2, with pitch 40.67.
        /// </summary>
        protected static TrackLighting sNormalLighting_V3 = new TrackLighting
        {
            AmbientColor = new Color(0.43529412f, 0.42745098f, 0.47058824f),
            DirectionalColor = new Color(1f, 0.7254902f, 0.64705884f),
            DirectionalIntensity = 1f,
            DirectionalPitch = 40.67f,
            CarDirectionalColor = new Color(1f, 0.7254902f, 0.64705884f),
            CarDirectionalIntensity = 1f,
            Fog = true,
            FogColor = new Color(0.41960785f, 0.41568628f, 0.5882353f),
            OverwriteFogDetails = true,
            FogDensity = 0.005f,
            FogStart = 600f,
            FogEnd = 1000f,
            SkyboxColor = new Color(0.43529412f, 0.52156866f, 0.7529412f)
        };

        /// <summary>
        /// Material set for variationID 1; GenerateRoadMesh reads WallMaterial from it, and the
        /// constructor writes Index into it.
        /// </summary>
        public static TrackVariation sVariation_01 = new TrackVariation
        {
            RoadMaterial = "Track/VG/VG_V1/RoadGT_VG01",
            OffRoadMaterial = "Track/VG/VG_V1/OffRoad_VG01",
            RoadGuardMaterial = "Track/UT/common/Materials/RoadGuard",
            WallMaterial = "Track/UT/UT_V1/UT_Wall_Mat_01",
            DriftLineMaterial = "Track/VG/VG_V1/DriftLine_VG01",
            SkyboxMaterial = "Track/HWN/HWN_V1/Sky_HWN_V1",
            SkyboxReflectionMaterial = "Track/HWN/HWN_V1/Sky_HWN_V1",
            SkyboxColor = new Color(0.2f, 0.3882353f, 0.5647059f),
            BuildingMaterial = "Track/UT/UT_V1/UT_Building_Mat_01",
            StartingZonePrefab = new string[] { "Track/VG/VG_V1/StartingZone_VG" },
            EndingZonePrefab = new string[] { "Track/VG/VG_V1/EndingZone_VG" }
        };

        /// <summary>
        /// Material set for variationID 2, taking most materials and both zone prefabs from the
        /// UT_V2 folders.
        /// </summary>
        public static TrackVariation sVariation_02 = new TrackVariation
        {
            RoadMaterial = "Track/VG/VG_Common/VGRoad",
            OffRoadMaterial = "Track/UT/UT_V2/UT_Offroad_Mat_02",
            RoadGuardMaterial = "Track/UT/common/Materials/RoadGuard",
            WallMaterial = "Track/UT/UT_V2/UT_Wall_Mat_02",
            DriftLineMaterial = "Track/UT/UT_V2/DriftLine_UT02",
            SkyboxMaterial = "Track/UT/UT_V2/Sky_Ver5",
            SkyboxReflectionMaterial = "Track/UT/UT_V2/SkyCar_Ver5",
            SkyboxColor = new Color(0.58431375f, 0.7176471f, 0.67058825f),
            BuildingMaterial = "Track/UT/UT_V2/UT_Building_Mat_02",
            StartingZonePrefab = new string[] { "Track/UT/UT_V2/StartingZone_UT_02" },
            EndingZonePrefab = new string[] { "Track/UT/UT_V2/EndingZone_UT_02" }
        };

        /// <summary>
        /// Material set for variationID 3, laid out like variation 2 but with UT_V3 assets.
        /// </summary>
        public static TrackVariation sVariation_03 = new TrackVariation
        {
            RoadMaterial = "Track/VG/VG_Common/VGRoad",
            OffRoadMaterial = "Track/UT/UT_V3/UT_Offroad_Mat_03",
            RoadGuardMaterial = "Track/UT/common/Materials/RoadGuard",
            WallMaterial = "Track/UT/UT_V3/UT_Wall_Mat_03",
            DriftLineMaterial = "Track/UT/UT_V3/DriftLine_UT03",
            SkyboxMaterial = "Track/UT/UT_V3/Sky_Ver8",
            SkyboxReflectionMaterial = "Track/UT/UT_V3/SkyCar_Ver8",
            SkyboxColor = new Color(0.68235296f, 0.5411765f, 0.6392157f),
            BuildingMaterial = "Track/UT/UT_V3/UT_Building_Mat_03",
            StartingZonePrefab = new string[] { "Track/UT/UT_V3/StartingZone_UT_03" },
            EndingZonePrefab = new string[] { "Track/UT/UT_V3/EndingZone_UT_03" }
        };

        public override float DistanceMapCellSize
        {
            get
            {
                return 30f;
            }
        }

        public override TrackRoadMeshType RoadType
        {
            get
            {
                return TrackRoadMeshType.SingleLane;
            }
        }

        /// <summary>
        /// This acts as a half-width: RoadLeft and RoadRight below return -6 and +6, so the road
        /// edges lie 12 units apart.
        /// </summary>
        public override float RoadWidth
        {
            get
            {
                return 6f;
            }
        }

        public override float RoadLeft
        {
            get
            {
                return -RoadWidth;
            }
        }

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

        public override string StartZonePrefab
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// GetRoadRanges subtracts 0 to this value from the road ranges, so the first 85.03931
        /// units get no road geometry from them.
        /// </summary>
        public override float StartZoneDistance
        {
            get
            {
                return 85.03931f;
            }
        }

        public override string EndZonePrefab
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Because this is zero, the cut past the goal in GetRoadRanges begins exactly at
        /// GoalDistance.
        /// </summary>
        public override float EndZoneDistance
        {
            get
            {
                return 0f;
            }
        }

        /// <summary>
        /// Returns the shared static array itself, so a change made through it is seen by every
        /// instance.
        /// </summary>
        public override string[] BuildingList
        {
            get
            {
                return buildingList;
            }
        }

        public override float BuildingOffset
        {
            get
            {
                return 10f;
            }
        }

        public override float BuildingInterval
        {
            get
            {
                return 2f;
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
        /// Builds a new array on every get, so each caller receives its own copy of the three
        /// bridge paths.
        /// </summary>
        public override string[] BridgePrefabs
        {
            get
            {
			    return new string[] {
				    "Track/VG/VG_Common/Props/Bridge01_VG",
				    "Track/VG/VG_Common/Props/Bridge02_VG",
				    "Track/VG/VG_Common/Props/Bridge03_VG"
                };
            }
        }
		
		/// <summary>
		/// Returns the static propRules array itself, shared by all instances.
		/// </summary>
		public override TrackDecorationDescription[] Rules {
            get {
                return propRules;
            }
        }
		
        /// <summary>
        /// Set once in the constructor from variationID.
        /// </summary>
        public override TrackLighting Lighting
        {
            get
            {
                return lighting;
            }
        }

        public override TrackVariation Variation
        {
            get
            {
                return variation;
            }
        }

        public VegasTrackTheme(TrackData trackData, int lgtIndex, int variationID)
        {
            data = trackData;


            // variationID must be 1, 2 or 3; any other value leaves lighting null, and the
            // CarSpecular assignment below then throws a NullReferenceException.
            if (variationID == 1)
            {
                lighting = sNormalLighting_V1;
            }
            else if(variationID == 2)
            {
                lighting = sNormalLighting_V2;
            }
            else if (variationID == 3)
            {
                lighting = sNormalLighting_V3;
            }

            if(variationID == 1)
            {
                variation = sVariation_01;
            }
            else if (variationID == 2)
            {
                variation = sVariation_02;
            }
            else if (variationID == 3)
            {
                variation = sVariation_03;
            }
           
            lighting.CarSpecular = false;
            variation.Index = variationID;
        }
		
        /// <summary>
        /// Subtracts two spans from the data's road ranges: the start zone from 0 to
        /// StartZoneDistance, and GoalDistance plus EndZoneDistance up to GoalDistance plus 105.7.
        /// For a goal at 1000, this removes 0 to 85.03931 and 1000 to 1105.7. The Vegas builder
        /// builds both of its curve geometries from this result.
        /// </summary>
        public override TrackRange GetRoadRanges()
        {
            TrackRange trackRange = data.GetRoadRanges();
            TrackRange rhs = new TrackRange();
            rhs.Add(0f, StartZoneDistance);
            rhs.Add(data.GoalDistance + EndZoneDistance, data.GoalDistance + 105.7f);
            return trackRange - rhs;
        }
    }
}
