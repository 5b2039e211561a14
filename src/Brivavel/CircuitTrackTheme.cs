/*
 * Supplies the circuit track theme: fixed road sizes, resource paths for materials, zone prefabs,
 * buildings and bridges, a table of roadside decoration rules, and lighting and variation presets
 * held in static fields. The constructor picks one lighting preset by index and keeps the caller's
 * TrackData. GetRoadRanges reads that TrackData to cut the start zone and the stretch past the
 * goal out of the track's ranges, and TrackBuilder_CI then uses the result for road meshes and
 * building placement. The static presets and the rule array are shared by every instance, so
 * changing one of their fields changes every circuit theme.
 */
using UnityEngine;

namespace Brivavel
{
    public class CircuitTrackTheme : TrackThemeBase
    {
        /// <summary>
        /// Set by the constructor and read on every GetRoadRanges call, so it must be non-null by
        /// the time ranges are requested.
        /// </summary>
        protected TrackData data;
        TrackLighting lighting;
        TrackVariation variation;

        /// <summary>
        /// lgtIndex 0 selects sNormalLighting_V1 and 1 selects sBossLighting. Any other value
        /// leaves lighting null, so the Lighting property then returns null. The variation is
        /// sVariation_01 whatever the index.
        /// </summary>
        public CircuitTrackTheme(TrackData trackData, int lgtIndex)
            : base()
        {
            data = trackData;
            if (lgtIndex == 0)
            {
                lighting = sNormalLighting_V1;
            }
            else if (lgtIndex == 1)
            {
                lighting = sBossLighting;
            }
            variation = sVariation_01;
        }

        /// <summary>
        /// Seven building prefab paths; BuildingList hands out this same array instance on every
        /// read.
        /// </summary>
        private static readonly string[] buildingList = new string[]{ 
              "Track/CI/CI_Common/Buildings/CI_Bldg_001",
              "Track/CI/CI_Common/Buildings/CI_Bldg_002",
              "Track/CI/CI_Common/Buildings/CI_Bldg_003",
              "Track/CI/CI_Common/Buildings/CI_Bldg_004",
              "Track/CI/CI_Common/Buildings/CI_Bldg_005",
              "Track/CI/CI_Common/Buildings/CI_Bldg_006",
              "Track/CI/CI_Common/Buildings/CI_Bldg_007",
        };

        /// <summary>
        /// Decoration rules returned by Rules. Each entry gives a prefix and either one prefab path
        /// or an array of them, low and high bounds for spacing and side offset, and start and end
        /// distances. Some entries also set an area type, an offset type, an interval possibility
        /// or a random start. The field is public, static and not readonly, so reassigning it or
        /// editing an entry changes the rules for every circuit theme.
        /// </summary>
        public static TrackDecorationDescription[] propRules = new TrackDecorationDescription[]{
            new TrackDecorationDescription(){
                // The chevrons and the GuardRail_D fence are both DriftOnly on the outer side,
                // while the plain GuardRail fence is NoDriftOnly on both sides. The two fences
                // share the -3.3 offset and the 2.5 start and end distances.
                prefix = "ChevronAlign", 
                PrefabPath = "Track/Common/Props/ChevronAlign1",
                Elevation = 1.7f,
                IntervalLow = 15, IntervalHigh = 15,
                OffsetLow = -0.3f, OffsetHigh = -0.3f,
                StartDistance = 10, EndDistance = 10,
                AreaType = TrackDecoAreaType.DriftOnly,           
                OffsetType = TrackDecoOffsetType.OuterSideOnly,
            },
            new TrackDecorationDescription(){
                prefix="GuardRail", 
                PrefabPath ="Track/CI/CI_Common/Props/CircuitFence_1",
                Elevation = -0.2f,
                IntervalLow = 7.5f, IntervalHigh = 7.5f,
                OffsetLow = -3.3f, OffsetHigh = -3.3f,
                StartDistance = 2.5f, EndDistance = 2.5f,
                AreaType =TrackDecoAreaType.NoDriftOnly,
                OffsetType = TrackDecoOffsetType.BothSides,
            },
            new TrackDecorationDescription(){
                prefix = "GuardRail_D", 
                PrefabPath = "Track/CI/CI_Common/Props/CircuitFence_Drift", 
                Elevation = -0.2f,
                IntervalLow=6.5f,IntervalHigh=6.5f,
                OffsetLow = -3.3f, OffsetHigh = -3.3f,
                StartDistance = 2.5f, EndDistance = 2.5f,
                AreaType = TrackDecoAreaType.DriftOnly,
                OffsetType = TrackDecoOffsetType.OuterSideOnly,
            },
            new TrackDecorationDescription(){
                prefix = "FlagSet",
                PrefabPath = "Track/CI/CI_Common/Props/CI_TrackFlag_3Set",
                Elevation = -0.6f,
                IntervalLow = 100, IntervalHigh = 200,
                OffsetLow = -2.3f, OffsetHigh = -2.3f,
                StartDistance = 50,  EndDistance = 50,
                AreaType = TrackDecoAreaType.NoDriftOnly,
                OffsetType = TrackDecoOffsetType.BothSides,
            },
            new TrackDecorationDescription(){
                    prefix = "RoadProp",
                    PrefabPathArray = new string[]{
                    "Track/CI/CI_Common/Props/RoadBlock_001",
                    "Track/CI/CI_Common/Props/RoadBlock_002",
                    "Track/CI/CI_Common/Props/RoadBlock_003",
                    "Track/CI/CI_Common/Props/RoadBlock_004",
                    "Track/CI/CI_Common/Props/RoadBlock_005",
                    "Track/CI/CI_Common/Props/RoadBlock_006",
                    "Track/CI/CI_Common/Props/RoadBlock_007",
                    "Track/CI/CI_Common/Props/RoadBlock_008",
                    "Track/CI/CI_Common/Props/RoadBlock_009",
                    "Track/CI/CI_Common/Props/RoadBlock_010",
                    },
                    IntervalLow = 20, IntervalHigh = 70,IntervalPossibility = 0.35f,
                    Elevation = -0.25f, OffsetLow = -4.5f, OffsetHigh = -5.5f,
                    StartDistance = 55, EndDistance = 5,
                    OffsetType = TrackDecoOffsetType.BothSides,
                    StartRandom = true,
            },

            new TrackDecorationDescription(){
                prefix = "Billboard",
                PrefabPathArray = new string[]{
                "Track/CI/CI_Common/Props/BillBoard_002",
                "Track/CI/CI_Common/Props/BillBoard_003",
                "Track/CI/CI_Common/Props/BillBoard_004",
                "Track/CI/CI_Common/Props/BillBoard_005",
               },
                IntervalLow = 100, IntervalHigh = 200,IntervalPossibility=0.3f,
                OffsetLow = 5, OffsetHigh = 7,
                StartDistance = 100, EndDistance = 200,
                OffsetType = TrackDecoOffsetType.BothSides,
                StartRandom = true,
            },
            new TrackDecorationDescription(){
                prefix = "Tent",
                PrefabPathArray = new string[]{
                    "Track/CI/CI_Common/Props/CI_Tent_01",
                    "Track/CI/CI_Common/Props/CI_Tent_02",
                    "Track/CI/CI_Common/Props/CI_Tent_03",
                },
                IntervalLow=100,IntervalHigh=200,IntervalPossibility=0.07f,
                OffsetLow=10,OffsetHigh=10,
                StartDistance = 100, EndDistance = 200,
                OffsetType = TrackDecoOffsetType.BothSides,
                StartRandom = true,
            },
        };

        /// <summary>
        /// Fog runs from 600 to 1000 at density 0.005; sBossLighting below carries the same values
        /// field for field.
        /// </summary>
        protected static TrackLighting sNormalLighting = new TrackLighting()
        {
            AmbientColor = new Color(0.5647059f, 0.64705884f, 0.68235296f),
            DirectionalColor = new Color(0.6666667f, 0.6862745f, 0.7254902f),
            DirectionalIntensity = 1.0f,
            DirectionalPitch = 42.68f,

            CarDirectionalColor = new Color(0.92156863f, 0.9490196f, 0.99215686f),
            CarDirectionalIntensity = 1.0f,

            Fog = true,
            FogColor = new Color(0.73333335f, 0.8352941f, 0.85882354f),
            OverwriteFogDetails = true,
            FogDensity = 0.005f,
            FogStart = 600,
            FogEnd = 1000,

            SkyboxColor = new Color(0.47058824f, 0.7411765f, 0.9411765f),
        };

        protected static TrackLighting sBossLighting = new TrackLighting()
        {
            AmbientColor = new Color(0.5647059f, 0.64705884f, 0.68235296f),
            DirectionalColor = new Color(0.6666667f, 0.6862745f, 0.7254902f),
            DirectionalIntensity = 1.0f,
            DirectionalPitch = 42.68f,

            CarDirectionalColor = new Color(0.92156863f, 0.9490196f, 0.99215686f),
            CarDirectionalIntensity = 1.0f,

            Fog = true,
            FogColor = new Color(0.73333335f, 0.8352941f, 0.85882354f),
            OverwriteFogDetails = true,
            FogDensity = 0.005f,
            FogStart = 600,
            FogEnd = 1000,

            SkyboxColor = new Color(0.47058824f, 0.7411765f, 0.9411765f),
        };

        /// <summary>
        /// The preset used for lgtIndex 0. Against sNormalLighting it has directional intensity
        /// 0.85 instead of 1.0 and a nearer fog band, 150 to 450 instead of 600 to 1000. Its skybox
        /// colour is equal to its own fog colour.
        /// </summary>
        protected static TrackLighting sNormalLighting_V1 = new TrackLighting()
        {
            AmbientColor = new Color(0.76862746f, 0.7647059f, 0.72156864f),
            DirectionalColor = new Color(0.6901961f, 0.84705883f, 0.85490197f),
            DirectionalIntensity = 0.85f,
            DirectionalPitch = 42.68f,

            CarDirectionalColor = new Color(0.6901961f, 0.84705883f, 0.85490197f),
            CarDirectionalIntensity = 1.0f,

            Fog = true,
            FogColor = new Color(0.69803923f, 0.79607844f, 0.9098039f),
            OverwriteFogDetails = true,
            FogDensity = 0.005f,
            FogStart = 150,
            FogEnd = 450,

            SkyboxColor = new Color(0.69803923f, 0.79607844f, 0.9098039f),
        };

        /// <summary>
        /// Material and zone-prefab paths returned by Variation. Its start and end zone arrays each
        /// hold the same single path that StartZonePrefab and EndZonePrefab return.
        /// </summary>
        public static TrackVariation sVariation_01 = new TrackVariation()
        {
            RoadMaterial = "Track/CI/CI_V1/RoadGT_CI01",
            RoadGuardMaterial = "Track/CI/CI_V1/RoadGuard_CI01",
            DriftLineMaterial = "Track/CI/CI_V1/DriftLine_CI01",
            BuildingMaterial = "Track/CI/CI_V1/BuildingMatereial_CI01",
            SkyboxMaterial = "Track/CI/CI_V1/Sky_CI_1",
            SkyboxReflectionMaterial = "Track/CI/CI_V1/SkyCar_CI_1",
            SkyboxColor = new Color(1, 1, 1),
            StartingZonePrefab = new string[]{"Track/CI/CI_V1/StartZone_CI_N"},
            EndingZonePrefab = new string[] { "Track/CI/CI_V1/EndingZone_CI_N" },
        };

        public override TrackRoadMeshType RoadType
        {
            get { return TrackRoadMeshType.SingleLane; }
        }

        /// <summary>
        /// RoadLeft and RoadRight are derived from this value, so the two edges sit at -6 and 6, a
        /// 12-unit span in total.
        /// </summary>
        public override float RoadWidth
        {
            get { return 6f; }
        }

        public override float ExtendRoadWidth
        {
            get { return 10f; }
        }

        /// <summary>
        /// Overriding RoadWidth moves both edges, because RoadLeft and RoadRight read it rather
        /// than holding their own numbers.
        /// </summary>
        public override float RoadLeft
        {
            get { return -RoadWidth; }
        }

        public override float RoadRight
        {
            get { return RoadWidth; }
        }

        /// <summary>
        /// Matches the guard Width of 0.7 that TrackBuilder_CI passes to its road-guard builders,
        /// though that builder sets a guard Height of 1.2 rather than this 1.0.
        /// </summary>
        public override float RoadBlockWidth
        {
            get { return 0.7f; }
        }
        public override float RoadBlockHeight
        {
            get { return 1.0f; }
        }

        public override bool StaticShadows
        {
            get { return true; }
        }

        public override string DashedTrackLineMaterial
        {
            get { return "Track/CI/CI_Common/Materials/Middleline_CI"; }
        }

        public override string StartZonePrefab
        {
            get { return "Track/CI/CI_V1/StartZone_CI_N"; }
        }

        /// <summary>
        /// GetRoadRanges drops the first 75 units. TrackBuilder_CI.BuildProps adds 500 to this
        /// value when it limits where buildings go.
        /// </summary>
        public override float StartZoneDistance
        {
            get { return 75; }
        }

        public override string EndZonePrefab
        {
            get { return "Track/CI/CI_V1/EndingZone_CI_N"; }
        }

        /// <summary>
        /// Zero means the span GetRoadRanges cuts at the end of the track starts exactly at
        /// GoalDistance.
        /// </summary>
        public override float EndZoneDistance
        {
            get { return 0; }
        }

        public override string RoadMaterial
        {
            get { return "Track/CI/CI_Common/Materials/RoadGT_Circuit"; }
        }

        public override string TerrainMaterial
        {
            get { return "Track/Common/Materials/OffRoad"; }
        }

        public override string OffroadMaterial
        {
            get { return "Track/Common/Materials/OffRoad"; }
        }

        public override string RoadGuardMaterial
        {
            get { return "Track/Common/Materials/RoadGuard"; }
        }

        public override string[] BuildingList
        {
            get { return buildingList; }
        }

        public override float BuildingOffset
        {
            get { return 15; }
        }

        public override float BuildingInterval
        {
            get { return 30; }
        }

        public override string[] BridgePrefabs
        {
            // Allocates a new two-element array on every read, unlike BuildingList and Rules,
            // which hand out shared arrays.
            get { return new string[] { "Track/CI/CI_Common/Props/CI_Obj_001", "Track/CI/CI_Common/Props/CI_Obj_002" }; }
        }

        public override TrackDecorationDescription[] Rules
        {
            get { return propRules; }
        }


        public override TrackLighting Lighting
        {
            get { return lighting; }
        }

        public override TrackVariation Variation
        {
            get
            {
                return variation;
            }
        }


        /// <summary>
        /// Takes the track's own ranges and subtracts two spans: 0 to StartZoneDistance, and
        /// GoalDistance plus EndZoneDistance up to Length. With a goal at 2000 and a length of
        /// 2100, this removes 0 to 75 and 2000 to 2100.
        /// </summary>
        public override TrackRange GetRoadRanges()
        {
            var ranges = data.GetRoadRanges();
            var ignores = new TrackRange();
            ignores.Add(0, StartZoneDistance);
            ignores.Add(data.GoalDistance + EndZoneDistance, data.Length);
            return ranges - ignores;
        }

    }
}
