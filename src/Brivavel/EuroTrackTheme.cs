/*
 * Supplies a European street track theme with the same shape as the circuit theme: fixed road
 * sizes, resource paths, roadside decoration rules, a building list, and two static lighting
 * presets chosen by index in the constructor. It keeps the caller's TrackData so that
 * GetRoadRanges can cut the start zone and a fixed-length stretch around the goal out of the
 * track's ranges. The static presets and the rule array are shared by all instances.
 */
using UnityEngine;

namespace Brivavel
{
    public class EuroTrackTheme : TrackThemeBase
    {
        /// <summary>
        /// Read by GetRoadRanges for the track ranges and GoalDistance, so it must be non-null
        /// before ranges are requested.
        /// </summary>
        protected TrackData data;
        TrackLighting lighting;

        public EuroTrackTheme(TrackData trackData, int lgtIndex)
            : base()
        {
            data = trackData;
            // lgtIndex 0 gives sNormalLighting and 1 gives sBossLighting. Any other value leaves
            // lighting null, and Lighting returns null.
            if (lgtIndex == 0)
            {
                lighting = sNormalLighting;
            }
            else if (lgtIndex == 1)
            {
                lighting = sBossLighting;
            }
        }

        /// <summary>
        /// Seventeen building paths; the same array instance is returned by every BuildingList
        /// read.
        /// </summary>
        private static readonly string[] buildingList = new string[]{ 
              "T6/EU_L_01",
              "T6/EU_L_02",
              "T6/EU_L_03",
              "T6/EU_L_04",
              "T6/EU_L_05",
              "T6/EU_L_06",
              "T6/EU_L_07",
              "T6/EU_L_08",
              "T6/EU_L_09",
              "T6/EU_L_10",
              "T6/EU_L_11",
              "T6/EU_L_12",
              "T6/EU_L_13",
              "T6/EU_L_14",
              "T6/EU_L_15",
              "T6/EU_L_16",
              "T6/EU_L_17",
        };

        /// <summary>
        /// Decoration rules returned by Rules. The field is public, static and not readonly, so
        /// edits affect every instance. Members an entry does not set, such as Crossing's offsets
        /// or DriftSign's intervals, keep whatever value a new TrackDecorationDescription starts
        /// with. Both guard-rail entries use the prefix GuardRail and differ by area type. The
        /// 5.5-spaced rail is NoDriftOnly on both sides, and the 4-spaced drift rail is DriftOnly
        /// on the outer side. DriftSign is marked Unique and has a StartDistance of -100.
        /// </summary>
        public static TrackDecorationDescription[] propRules = new TrackDecorationDescription[]{
			new TrackDecorationDescription(){
                prefix = "Crossing", 
                PrefabPath = "Track/Common/Props/CrossingSet1",
                IntervalLow = 200, IntervalHigh = 300,
                StartDistance = 50, EndDistance = 50,
                AreaType =TrackDecoAreaType.NoDriftOnly,
                RotationType = TrackDecoRotationType.FacePlayer,
                StartRandom = true,
            },

			new TrackDecorationDescription(){
                prefix = "OverheadRoadSign", 
                PrefabPathArray = new string[]{"Track/Common/Props/Street_RoadSign01", "Track/Common/Props/Street_RoadSign02"},
                IntervalLow = 210, IntervalHigh = 310,
                AreaType = TrackDecoAreaType.NoDriftOnly,
                RotationType = TrackDecoRotationType.FacePlayer,
                StartRandom = true,
            },

            new TrackDecorationDescription(){
                prefix = "StreetLight", 
                PrefabPath = "Prefabs/Battle/Track/Props/StreetLight", 
                IntervalLow=110,IntervalHigh=110,
                OffsetLow = 1.3f, OffsetHigh = 1.3f,
                StartDistance = 60,  EndDistance = 5,
                OffsetType = TrackDecoOffsetType.BothSides,
            },
            new TrackDecorationDescription(){
                prefix = "GuardRail", 
                PrefabPath = "Prefabs/Battle/Track/Props/GuardRail",
                IntervalLow=5.5f,IntervalHigh=5.5f,
                OffsetLow = 0.6f, OffsetHigh = 0.6f,
                StartDistance = 2.5f, EndDistance = 2.5f,
                AreaType =TrackDecoAreaType.NoDriftOnly,
                OffsetType = TrackDecoOffsetType.BothSides,
            },
            new TrackDecorationDescription(){
                prefix = "GuardRail", 
                PrefabPath = "Prefabs/Battle/Track/Props/DriftGuardRail", 
                IntervalLow=4,IntervalHigh=4,
                OffsetLow = 0.6f, OffsetHigh = 0.6f,
                StartDistance = 2.5f, EndDistance = 2.5f,
                AreaType = TrackDecoAreaType.DriftOnly,
                OffsetType = TrackDecoOffsetType.OuterSideOnly,
            },
            new TrackDecorationDescription(){
                prefix = "PostBox", 
                PrefabPath = "Prefabs/Battle/Track/Props/PostBox", 
                IntervalLow=100, IntervalHigh=200,               
                OffsetLow = 2, OffsetHigh = 2,
                StartDistance = 30, EndDistance = 30,
                OffsetType = TrackDecoOffsetType.BothSides,
                StartRandom = true,
            },
            new TrackDecorationDescription(){
                prefix = "DriftSign", 
                PrefabPath = "Prefabs/Battle/Track/Props/DriftSign",
                StartDistance = -100,
                AreaType = TrackDecoAreaType.DriftOnly,
                RotationType = TrackDecoRotationType.FacePlayer,
                Unique = true,
            },
        };

        /// <summary>
        /// Unlike the circuit presets, this one names a skybox material and leaves fog density, fog
        /// start and fog end unset.
        /// </summary>
        protected static TrackLighting sNormalLighting = new TrackLighting()
        {
            AmbientColor = new Color(0.47058824f, 0.47058824f, 0.47058824f),
            DirectionalColor = new Color(0.9843137f, 0.85882354f, 0.7529412f),
            DirectionalIntensity = 1.1f,
            DirectionalPitch = 40f,
            CarDirectionalColor = new Color(0.9843137f, 0.85882354f, 0.7529412f),
            CarDirectionalIntensity = 1.1f,
            Fog = true,
            FogColor = new Color(0.40784314f, 0.5647059f, 0.75686276f),
            SkyboxColor = new Color(0.6666667f, 0.7647059f, 0.8980392f),
            SkyboxMaterial = "Effect/Sky_Ver1",
        };

        /// <summary>
        /// Keeps the intensities, pitch and skybox material of sNormalLighting but changes the
        /// ambient, directional, car, fog and skybox colours.
        /// </summary>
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
            SkyboxColor = new Color(1, 1, 1),
            SkyboxMaterial = "Effect/Sky_Ver1",
        };

        public override TrackRoadMeshType RoadType
        {
            get { return TrackRoadMeshType.SingleLane; }
        }

        public override float RoadWidth
        {
            get { return 6f; }
        }

        public override float RoadLeft
        {
            get { return -RoadWidth; }
        }

        public override float RoadRight
        {
            get { return RoadWidth; }
        }

        public override float RoadBlockWidth
        {
            get { return 2f; }
        }

        public override float RoadBlockHeight
        {
            get { return 1.0f; }
        }

        public override bool StaticShadows
        {
            get { return true; }
        }

        public override string StartZonePrefab
        {
            get { return "Prefabs/Battle/Track/StartingZone_EU"; }
        }

        /// <summary>
        /// GetRoadRanges removes 0 to 93.1 from the track's ranges.
        /// </summary>
        public override float StartZoneDistance
        {
            get { return 93.1f; }
        }

        public override string EndZonePrefab
        {
            get { return "Prefabs/Battle/Track/EndingZone_EU"; }
        }

        /// <summary>
        /// Evaluates to -1.2, so the span GetRoadRanges cuts around the goal begins 1.2 units
        /// before GoalDistance. The same 105.7 appears as the upper offset in GetRoadRanges.
        /// </summary>
        public override float EndZoneDistance
        {
            get { return 104.5f - 105.7f; }
        }

        public override string RoadMaterial
        {
            get { return "Track/EU_Common/Materials/RoadGT_EU"; }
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
            get { return 4; }
        }

        /// <summary>
        /// With an offset of 4 and an interval of 3, buildings sit much closer and denser than the
        /// circuit theme's 15 and 30.
        /// </summary>
        public override float BuildingInterval
        {
            get { return 3; }
        }

        public override string[] BridgePrefabs
        {
            // Allocates a new one-element array on every read.
            get { return new string[] { "Prefabs/Battle/Track/Bridge_EU" }; }
        }

        public override TrackDecorationDescription[] Rules
        {
            get { return propRules; }
        }


        public override TrackLighting Lighting
        {
            get { return lighting; }
        }

        /// <summary>
        /// Subtracts 0 to 93.1 and GoalDistance - 1.2 to GoalDistance + 105.7 from the track's own
        /// ranges. The cut tail is therefore always 106.9 long, and it ends a fixed distance past
        /// the goal rather than at Length. With a goal at 3000, the tail is 2998.8 to 3105.7, and
        /// any range beyond 3105.7 stays in the result.
        /// </summary>
        public override TrackRange GetRoadRanges()
        {
            var ranges = data.GetRoadRanges();
            var ignores = new TrackRange();
            ignores.Add(0, StartZoneDistance);
            ignores.Add(data.GoalDistance + EndZoneDistance, data.GoalDistance + 105.7f);
            return ranges - ignores;
        }
    }
}
