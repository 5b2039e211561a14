/*
 * Builds shadow polygons for track geometry and answers whether a car's position lies in shadow. A
 * build runs StartBuild, then any number of AddCube, AddWall and AddMesh calls, then EndBuild,
 * which builds each shadow with the scene's light direction and sorts the cube and wall shadows by
 * track distance. Car position events arrive through GameEvent.onCarPos, and each event from a
 * tracked car runs PointShadowTest and sets that car's direct lighting intensity. PointShadowTest
 * first searches the sorted cube and wall shadows near the car's track distance, then falls back
 * to the mesh shadows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Brivavel {
    public class TrackLightingManager : ISceneLightingInfo, ISceneLightingBuilder {
        protected Track track;
        protected TrackData data;
        /// <summary>
        /// Degrees of tilt applied to the light rotation about its local X axis in
        /// GetLightDirection.
        /// </summary>
        protected float lightAngleShifting = 0.0f;
        /// <summary>
        /// Holds the cube and wall shadows. After BuildShadowPolygon it is ordered by Distance,
        /// which the range search in PointShadowTest relies on.
        /// </summary>
        private List<IShadowPolygon> shadowPolygons = new List<IShadowPolygon>();
        /// <summary>
        /// Holds the mesh shadows, which are kept apart and tested only after the distance-windowed
        /// search finds nothing.
        /// </summary>
        private List<ShadowPolygonTriMesh> triMeshShadowPolygons = new List<ShadowPolygonTriMesh>();
        /// <summary>
        /// Holds every added shadow of all three kinds in insertion order, never sorted;
        /// ShadowPolygons exposes it.
        /// </summary>
        private List<IShadowPolygon> allShadowPolygons = new List<IShadowPolygon>();

        public TrackLightingManager(Track track_, TrackData data_, float angleShifting)
        {
            track = track_;
            data = data_;
            lightAngleShifting = angleShifting;

            // Each car position event re-tests that car against the shadows; Release must be
            // called to remove this handler.
            GameEvent.onCarPos += ProcessCarPositionChange;
        }

        ~TrackLightingManager()
        {
            Release();
        }

        public void Release()
        {
            GameEvent.onCarPos -= ProcessCarPositionChange;
        }

        public bool PointShadowTest(Vector3 position, float distance)
        {
            // Only sorted polygons within 20 units of track distance on either side are tested.
            // For example, distance 100 on a 500-long track gives bounds 80 to 120, and near the
            // start the low bound is clamped to 0.
            float halfExtend = 20.0f;

            float lowBound = Mathf.Max(0.0f, distance - halfExtend);
            float highBound = Mathf.Min(data.Length,distance + halfExtend);
            
            if (shadowPolygons == null || shadowPolygons.Count == 0) {
                return false;
            }

            // Search in range;
            int lowIndex = 0;
            // lowIndex becomes the first polygon lying past lowBound; if none does, it stays 0.
            for (int i = 0, imax = shadowPolygons.Count; i < imax; i++) {
                if (shadowPolygons[i].Distance > lowBound) {
                    lowIndex = i;
                    break;
                }
            }

            int highIndex = shadowPolygons.Count - 1;
            // highIndex is the first polygon past highBound, and the scan below includes it, so
            // one polygon beyond the window is also tested. If none lies past the bound, highIndex
            // is the last polygon.
            for (int i = lowIndex, imax = shadowPolygons.Count; i < imax; i++) {
                if (shadowPolygons[i].Distance > highBound) {
                    highIndex = i;
                    break;
                }
            }

            ClipperLib.IntPoint p = ClipperUtility.TranslatePoint(position);
            bool isInShadow = false;
            for (int i = lowIndex; i <=highIndex; i++) {
                List<ClipperLib.IntPoint> polygon = shadowPolygons[i].Polygon;

                // Current polygon is not created by cube or wall
                if (polygon == null || polygon.Count <= 0) {
                    continue;
                }

                // Object is not in current polygon
                if (!ClipperUtility.Contains(polygon, p)) 
                    continue;

                isInShadow = true;
                break;
            }
            // Mesh shadows are checked with no distance window, and only when no cube or wall
            // shadow contains the point.
            if (!isInShadow) {
                for (int i = 0, imax = triMeshShadowPolygons.Count; i < imax; i++) {
                    ShadowPolygonTriMesh p1 = triMeshShadowPolygons[i];
                    if (p1.collisionPolygons == null) {
                        continue;
                    }

                    for (int j = 0, jmax = p1.collisionPolygons.Count; j < jmax; j++) {
                        List<ClipperLib.IntPoint> polygon = p1.collisionPolygons[j];

                        // Current polygon is not created by cube or wall
                        if (polygon == null || polygon.Count <= 0) {
                            continue;
                        }

                        // Object is not in current polygon
                        if (!ClipperUtility.Contains(polygon, p))
                            continue;

                        isInShadow = true;
                        break;
                    }

                    if (isInShadow) {
                        break;
                    }
                }
            }

            return isInShadow;
        }

        private void ProcessCarPositionChange(GameObject GO, Vector3 position, float distance) {
            // The first car seen of each kind, as decided by BattleCar.IsPlayerCar, fills the
            // player or enemy slot with its CarColor. A later, different car of the same kind
            // replaces it.
            if (GO != playerCarGO && GO != enemyCarGO) {
                BattleCar c = GO.GetComponent<BattleCar>();
                if (c.IsPlayerCar) {
                    playerCarGO = GO;
                    playerCarColor = GO.GetComponent<CarColor>();
                } else {
                    enemyCarGO = GO;
                    enemyCarColor = GO.GetComponent<CarColor>();
                }
            }

            CarColor c1 = null;
            if (GO == playerCarGO) {
                c1 = playerCarColor;
            } else if (GO == enemyCarGO) {
                c1 = enemyCarColor;
            }

            // Skipped when the car has no CarColor; otherwise direct lighting is set to 0 inside a
            // shadow and 1 outside.
            if (c1 != null) {
                bool isInShadow = PointShadowTest(position, distance);
                c1.SetDirectLightingIntensity(isInShadow ? 0f : 1f);
            }
        }

        private GameObject playerCarGO;
        private CarColor playerCarColor;

        private GameObject enemyCarGO;
        private CarColor enemyCarColor;


        public List<IShadowPolygon> ShadowPolygons {
            get {
                return allShadowPolygons;
            }
        }

        public void StartBuild()
        {
            // All shadow lists are reset so a new build starts empty.
            shadowPolygons.Clear();
            triMeshShadowPolygons.Clear();
            allShadowPolygons.Clear();
        }

        /// <summary>
        /// The proxy objects are not used. Building and sorting happen only when
        /// buildShadowPolygons is true, so the window search in PointShadowTest depends on that
        /// flag.
        /// </summary>
        public void EndBuild(GameObject shadowProxy, GameObject reflectionProxy, bool buildShadowPolygons)
        {
            if(buildShadowPolygons) {
                BuildShadowPolygon();
            }
        }

        public void AddCube(int group, float distance,
            Vector3 dimension,
            Vector3 position,
            Quaternion rotation, Color c) {
            ShadowPolygonCube shadow = new ShadowPolygonCube {
                Group = group,
                Distance = distance,
                Dimension = dimension,
                Position = position,
                Rotation = rotation
            };

            shadowPolygons.Add(shadow);
            allShadowPolygons.Add(shadow);
        }

        public void AddWall(int group, float distanceStart, float distanceEnd,
            List<Vector3> points, float heightLow, float heightHigh) {
            // A wall's distance is the midpoint of its span; for example, 100 to 140 gives 120.
            ShadowPolygonWall shadow = new ShadowPolygonWall {
                Group            = group,
                Distance         = (distanceStart + distanceEnd) * 0.5f,
                Points           = points,
                BaseHeight       = heightLow,
                WallHeight     = heightHigh
            };
            shadowPolygons.Add(shadow);
            allShadowPolygons.Add(shadow);
        }

        public void AddMesh(int group, float distanceStart, float distanceEnd,
            GameObject GO, List<List<ClipperLib.IntPoint>> collisionPolygons = null) {
            // Objects without a MeshFilter are dropped silently. The world matrix is read at add
            // time, so later moves of the object do not change the shadow.
            if (GO == null) {
                return;
            }

            MeshFilter MF = GO.GetComponent<MeshFilter>();
            if (MF == null) {
                return;
            }

            Transform t = GO.transform;
            ShadowPolygonTriMesh p = new ShadowPolygonTriMesh {
                Group = group,
                Distance = (distanceStart + distanceEnd) * 0.5f,
                transformMatrix = GO.transform.localToWorldMatrix,
                collisionPolygons = collisionPolygons
            };
            p.Initialize(MF.sharedMesh);
            triMeshShadowPolygons.Add(p);
            allShadowPolygons.Add(p);
        }

        private void BuildShadowPolygon()
        {
            // Calculate overall projection axis
            Quaternion lightDirection = Quaternion.identity;
            // The return value is ignored. If no light is found, the rotation stays identity and
            // the light vector is world forward (0,0,1).
            GetLightDirection(ref lightDirection);

            Vector3 lightVector = (lightDirection*Vector3.forward).normalized;
            float magnitude = 0.0f;
            foreach (IShadowPolygon p in shadowPolygons) {
                p.Build(lightVector, magnitude);
            }

            foreach (ShadowPolygonTriMesh p in triMeshShadowPolygons) {
                p.Build(lightVector, magnitude );
            }

            // OrderBy is stable, so equal distances keep insertion order. The list is replaced,
            // which leaves allShadowPolygons in its original order.
            shadowPolygons = shadowPolygons.OrderBy(s => s.Distance).ToList();
        }

        private bool GetLightDirection(ref Quaternion direction)
        {
            GameObject lightGO = GameObject.Find("Directional light");
            if (lightGO == null) {
                return false;
            }

            TrackDirectionalLight light = lightGO.GetComponent<TrackDirectionalLight>();
            if (light == null) {
                return false;
            }

            if (light.directionalLight == null) {
                return false;
            }
            
            direction = light.directionalLight.transform.rotation;
            // Right-multiplying rotates about the light's own X axis; for example, a shifting of
            // 10 tilts the light by -10 degrees.
            Quaternion adjustment = Quaternion.AngleAxis(-lightAngleShifting, new Vector3(1.0f, 0.0f, 0.0f));
            direction *= adjustment;
            return true;
        }
        private class GroupGeometryCollector {
            public List<Vector3> vertices = new List<Vector3>();
            public List<int> triangles = new List<int>();
            public List<Color> colors = new List<Color>();
        }
    }
}
